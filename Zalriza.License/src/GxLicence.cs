/*
 * Builds a licence from register bytes and a signature, then exposes the owner and the product
 * levels and validity periods it grants. The first constructor runs in a fixed order. It checks
 * the signature over the raw bytes, parses them as a binary UserInfo or as XML, and then requires
 * the serial stored in the licence to equal the caller's subject id. The second constructor only
 * stores the given values and grants the "pdf" product at the standard level. Both product maps
 * are filled only by the loaders.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Zalriza.License.Properties;
using Zalriza.Utility;
using SHA1 = System.Security.Cryptography.SHA1;

namespace Zalriza.License
{

    /// <summary>
    ///本系统中所用的许可
    /// </summary>
    public class GxLicence
    {
        /// <summary>
        /// Only the verifying constructor changes this; a licence built with the second constructor
        /// stays valid.
        /// </summary>
        private readonly Boolean _isValid = true;
        public Boolean IsValid
        {
            get { return _isValid; }
        }

        /// <summary>
        /// Holds the serial taken from the register data, decoded as UTF-8. It is null when the
        /// binary record has no SerialID, and then the subject match always fails.
        /// </summary>
        private String _subjectIdInLicence;
        private readonly OwnerInformation _owner = new OwnerInformation();
        public OwnerInformation Owner
        {
            get { return _owner; }
        }
        public UserInfo UserInfo
        {
            get { return Owner.ToUserInfo(); }
        }

        #region Support

        /// <summary>
        /// Maps a product key to its level text. SupportLevelProduct looks up keys exactly as
        /// stored, so "PDF" and "pdf" are different keys.
        /// </summary>
        private readonly Dictionary<String, String> _supportLevelProducts = new Dictionary<String, String>();
        /// <summary>
        /// Maps a product key to its validity text. From XML this is "validStart||validEnd".
        /// </summary>
        private readonly Dictionary<String, String> _supportValidProducts = new Dictionary<String, String>();

        #endregion

        /// <summary>
        /// 使用先验签名验证的构造函数
        /// </summary>
        /// <param name="subjectId"></param>
        /// <param name="secret"></param>
        /// <param name="registerInformation"></param>
        /// <param name="format"></param>
        /// <param name="validateOptions"></param>
        public GxLicence(String subjectId,
            Byte[] secret, Byte[] registerInformation,
            RegisterInformationFormat format, ValidateOptions validateOptions = ValidateOptions.ThrowInvalid)
        {
            // Parsing runs even when the signature check fails, so malformed data throws from the
            // loaders whatever validateOptions says. Unknown passes Validate but then reaches the
            // default case and throws.
            _isValid = Validate(secret, registerInformation, format);
            switch (format)
            {
                case RegisterInformationFormat.V1UserInfo:
                    LoadUserInfo(registerInformation);
                    break;
                case RegisterInformationFormat.V3Xml:
                    LoadXml(registerInformation);
                    break;
                default:
                    throw new RegisterInformationParseException(String.Format("注册消息格式[{0}]不支持", format));
            }
            // Only the caller's id is stripped of NUL padding. For example, "ABC\0\0" becomes
            // "ABC" and matches a licence serial of "ABC".
            _isValid = _isValid && _subjectIdInLicence == subjectId.Trim('\0');
            // With any other option, an invalid licence is still returned, with IsValid false.
            if (validateOptions == ValidateOptions.ThrowInvalid && !_isValid)
            {
                throw new RegisterInformationParseException("许可证非法，请确认已正确注册");
            }
        }

        /// <summary>
        /// 用于造证书，不需要一些验完整性的参数
        /// </summary>
        /// <param name="subjectId"></param>
        /// <param name="owner"></param>
        public GxLicence(String subjectId, OwnerInformation owner)
        {
            _subjectIdInLicence = subjectId;
            _owner = owner;
            _supportLevelProducts["pdf"] = "标准版";
        }

        /// <summary>
        /// 验证注册信息，保证用户注册信息不被修改
        /// </summary>
        /// <param name="secret"></param>
        /// <param name="registerInformation"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        private bool Validate(Byte[] secret, Byte[] registerInformation, RegisterInformationFormat format)
        {
            if (format == RegisterInformationFormat.Unknown)
            {
                return true;
            }
            // Verifies an RSA signature over the SHA-1 hash of the exact register bytes, using the
            // public key kept in resources.
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(Resources.ValidationPublicKey);
            var keyInfo = System.Security.Cryptography.SHA1.Create().ComputeHash(registerInformation);
            var isValid = rsa.VerifyHash(keyInfo, CryptoConfig.MapNameToOID("SHA1"), secret);
            //当公钥验证失败的时候，用私钥解密
            if (!isValid)
            {
                // If the signature check fails, the secret is decrypted with the private key from
                // resources, using PKCS#1 v1.5 padding. The result passes only if
                // ArrayUtility.IsEqual matches it to the hash, and any exception counts as a
                // failure.
                try
                {
                    var rsIn = new RSACryptoServiceProvider();
                    rsIn.FromXmlString(Resources.ValidationPrivateKey);
                    var vKeyinf = rsIn.Decrypt(secret, false);
                    return ArrayUtility.IsEqual(keyInfo, vKeyinf);
                }
                catch (Exception)
                {
                    return false;
                }

            }
            return isValid;
        }

        #region 加载各种格式的注册文件

        private void LoadUserInfo(byte[] bytes)
        {
            var userInfo = RegisterInformationParser.Parse(bytes);
            var registerInformationV2 = userInfo as RegisterInformationV2;
            if (registerInformationV2 != null)
            {
                LoadRegisterInformationV2(registerInformationV2);
            }
            else
            {
                LoadUserInfo(userInfo);
                // This has to follow LoadUserInfo(userInfo), because that call clears both product
                // maps. A plain UserInfo record grants only "pdf" at the standard level.
                _supportLevelProducts["pdf"] = "标准版";
            }
        }

        private void LoadUserInfo(UserInfo userInfo)
        {
            _owner.FromUserInfo(userInfo);
            _subjectIdInLicence = userInfo.SerialID != null ? Encoding.UTF8.GetString(userInfo.SerialID) : null;
            // Clearing here lets the V2 loader add its entries without colliding with earlier
            // ones.
            _supportLevelProducts.Clear();
            _supportValidProducts.Clear();
        }

        private void LoadRegisterInformationV2(RegisterInformationV2 registerInformationV2)
        {
            // RegisterInformationV2 derives from UserInfo, so the owner and serial come through
            // the same path, which also empties the maps before the loops below add to them.
            LoadUserInfo(registerInformationV2);
            foreach (var item in registerInformationV2.LevelOfProductDic)
            {
                _supportLevelProducts.Add(item.Key, item.Value);
            }
            foreach (var item in registerInformationV2.ValidOfProductDic)
            {
                _supportValidProducts.Add(item.Key, item.Value);
            }
        }

        private void LoadXml(Byte[] bytes)
        {
            // The XML bytes are decoded as UTF-8, the same encoding ToXml output would need when
            // stored as bytes.
            var registerInformationV2 = RegisterInformationV2.FromXml(Encoding.UTF8.GetString(bytes));
            LoadRegisterInformationV2(registerInformationV2);
        }
        #endregion

        public Boolean SupportLevelProduct(String productType)
        {
            return _supportLevelProducts.ContainsKey(productType);
        }

        public String SupportValidProduct(String productType)
        {
            String supportValidTime = "";
            // When the product is absent, TryGetValue overwrites the "" with null, so callers get
            // null rather than an empty string.
            _supportValidProducts.TryGetValue(productType, out supportValidTime);
            return supportValidTime;
        }
        public Boolean SupportLevelFeature(String productType, String feature)
        {
            return _supportLevelProducts.ContainsKey(productType) && _supportLevelProducts.ContainsValue(feature);
        }
    }
}
