/*
 * Holds a licence's product map and signature, and restricts which types deserialization may
 * create. IsValidate rebuilds a canonical string from the map, hashes it with SHA-1 and verifies
 * _secret against the public key from resources, returning false on any exception. The binder,
 * once set on a formatter, throws for any type name not in its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Zalriza.License.Properties;

namespace Zalriza.License
{
    /// <summary>
    /// 产品授权文件（ZyProductLic.lic）中的许可证：已注册的产品及其级别，和对它们的签名
    /// </summary>
    [Serializable]
    public class StaticCertInfo
    {
        private readonly Dictionary<String, String> _registeredProducts = new Dictionary<String, String>();

        /// <summary>
        /// 产品名 -> 级别，例如 "pdf" -> "标准版"
        /// </summary>
        public Dictionary<String, String> RegisteredProducts
        {
            get { return _registeredProducts; }
        }

        /// <summary>
        /// 对注册产品的RSA签名（SHA1）
        /// </summary>
        private Byte[] _secret;

        /// <summary>
        /// 用验证公钥检查签名，保证注册产品未被修改
        /// </summary>
        public bool IsValidate()
        {
            try
            {
                // Entries are sorted ordinally by key and joined as key=value with ';', e.g.
                // {pdf=A, ofd=B} gives "ofd=B;pdf=A"; the signer must build the same UTF-8 bytes.
                var products = String.Join(";", _registeredProducts.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
                var hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(products));
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(Resources.ValidationPublicKey);
                return _secret != null && rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), _secret);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 反序列化授权文件时只允许 StaticCertInfo 及其字典类型
    /// </summary>
    public class StaticCertInfoBinder : SerializationBinder
    {
        private static readonly Type[] AllowedTypes =
        {
            typeof(StaticCertInfo),
            typeof(Dictionary<String, String>),
            typeof(KeyValuePair<String, String>),
            typeof(KeyValuePair<String, String>[]),
            EqualityComparer<String>.Default.GetType()
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (var type in AllowedTypes)
            {
                // Only the type name is compared; the assembly name is ignored.
                if (type.FullName == typeName)
                {
                    return type;
                }
            }
            throw new SerializationException(String.Format("授权文件中的类型[{0}]不支持", typeName));
        }
    }
}
