/*
 * Wraps certificate and signature work around the current user's personal ("My") store and PFX/CER
 * files. It runs the external makecert tool to create a self-signed certificate with an exportable
 * key, then finds certificates by exact "CN=" subject to export them to PFX or CER files or return
 * them. Signing hashes data with SHA-1 in ComputeHash and signs that digest with RSA PKCS#1 v1.5
 * in ComputeSignature; Sign_byPfx writes the signature to a new file, and Verify_byCert and
 * VerifyRSASign check it against a certificate's public key. A CAPICOM helper lets the user pick a
 * certificate and returns its details as a JSON string. Several public methods catch exceptions
 * and return false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Diagnostics;
using CAPICOM;
using System.Web.Security;

using System.Text;

namespace Zalriza.Common
{
   /// <summary>
   /// Apart from the private ReadFile, every member is static, so instances hold no state.
   /// </summary>
   public class CertOper
    {
        /// <summary>
        /// 读取文件内容
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns>文件的字节数组</returns>
        private byte[] ReadFile(string fileName)
        {
            // 打开文件
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // 获取文件大小
            int size = (int)fs.Length;
            // 读取文件的 byte[]
            byte[] bytes = new byte[size];
            // One Read call fills a buffer sized from fs.Length; the count it returns is stored in
            // size, but the array is returned at its full length either way.
            size = fs.Read(bytes, 0, size);
            // 关闭文件
            fs.Close();
            return bytes;
        }


        #region 生成自签名证书
        /// <summary>
        /// 生成自签名证书(包括私钥)
        /// </summary>
        /// <param name="subjectName">序列号</param>
        /// <param name="makecertPath">makecert.exe文件路径</param>
        /// <returns></returns>
        public static bool CreateCertWithPrivateKey(string subjectName, string makecertPath)
        {
            // The name becomes a common name, e.g. "test1" becomes "CN=test1". This is the same
            // form that the export and lookup methods later compare against
            // X509Certificate2.Subject.
            subjectName = "CN=" + subjectName;

            // makecert -pe -ss my -n "CN=test1" 
            string arguments = " -pe -ss my -n \"" + subjectName.Replace("\"", "\\\"") + "\" ";
            try
            {
                // Quotes in the name are escaped with a backslash so the -n value stays one
                // argument. -pe makes the private key exportable, which a later PFX export needs,
                // and -ss my puts the certificate in the personal store that the other methods
                // search.
                Process ps = System.Diagnostics.Process.Start(makecertPath, arguments);
                // Waiting keeps the call synchronous, so the certificate is in the store before
                // any following export. The tool's exit code is not read, so true only means the
                // process started and ended.
                ps.WaitForExit();
                ps.Close();
            }
            catch (Exception)
            {
                // Any exception from starting the process, such as a wrong makecert path, gives
                // false.
                return false;
            }
            return true;
        }

        #endregion

        #region 从Cert导出数字证书

        /// <summary>
        /// 导出到PFX文件
        /// </summary>
        /// <param name="subjectName">使用者名称</param>
        /// <param name="pfxFileName">pfx文件名</param>
        /// <param name="password">密码</param>
        /// <param name="isDelFromStore">是否从证书存储区删除该证书</param>
        public static bool ExportToPfxFile(string subjectName, string pfxFileName, string password, bool isDelFromStore)
        {
            // Subject matching below is exact string equality, so "CN=test1" matches only a
            // certificate whose whole subject is that one name, not "CN=test1, O=x".
            subjectName = "CN=" + subjectName;
            X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // The store is opened read-write because a matched certificate may be removed when
            // isDelFromStore is set.
            my.Open(OpenFlags.ReadWrite);
            bool found = false;
            try
            {
                X509Certificate2Enumerator enumerator = my.Certificates.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509Certificate2 cer = enumerator.Current;
                    if (cer.Subject == subjectName)
                    {
                        // Every certificate with this subject is exported in turn to the same path
                        // with FileMode.Create. With duplicate subjects, the last match ends up in
                        // the file.
                        found = true;
                        // The PFX blob carries the private key, protected by password.
                        byte[] bytes = cer.Export(X509ContentType.Pfx, password);
                        using (FileStream fs = new FileStream(pfxFileName, FileMode.Create))
                        {
                            for (int i = 0; i < bytes.Length; i++)
                            {
                                fs.WriteByte(bytes[i]);
                            }
                            // After writing byte by byte, the stream is rewound and each byte is
                            // read back and compared. A mismatch returns false before any removal
                            // from the store.
                            fs.Seek(0, SeekOrigin.Begin);

                            for (int i = 0; i < fs.Length; i++)
                            {
                                if (bytes[i] != fs.ReadByte())
                                {
                                    fs.Close();
                                    return false;
                                }
                            }
                            fs.Close();
                        }

                        // Removal happens only after the written file has matched the exported
                        // bytes.
                        if (isDelFromStore)
                        {
                            my.Remove(cer);
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early return false and exceptions from Export
                // or file I/O, so the store is always closed.
                my.Close();
            }
            my = null;
            // False here means no certificate had exactly this subject.
            return found;
        }

        /// <summary>
        /// 导出到CER文件
        /// </summary>
        /// <param name="subjectName">使用者名称</param>
        /// <param name="cerFileName">cert文件名</param>
        public static bool ExportToCerFile(string subjectName, string cerFileName)
        {
            subjectName = "CN=" + subjectName;
            X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            my.Open(OpenFlags.ReadWrite);
            bool found = false;
            try
            {
                X509Certificate2Enumerator enumerator = my.Certificates.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    X509Certificate2 cer = enumerator.Current;
                    if (cer.Subject == subjectName)
                    {
                        found = true;
                        // Cert content is the DER-encoded public certificate only, with no private
                        // key and no password. This is the file form that Verify_byCert loads.
                        byte[] bytes = cer.Export(X509ContentType.Cert);
                        using (FileStream fs = new FileStream(cerFileName, FileMode.Create))
                        {
                            for (int i = 0; i < bytes.Length; i++)
                            {
                                fs.WriteByte(bytes[i]);
                            }
                            fs.Seek(0, SeekOrigin.Begin);

                            // Same read-back check as the PFX export; a mismatch returns false,
                            // and finally still closes the store.
                            for (int i = 0; i < fs.Length; i++)
                            {
                                if (bytes[i] != fs.ReadByte())
                                {
                                    fs.Close();
                                    return false;
                                }
                            }
                            fs.Close();
                        } 
                    }
                }
            }
            finally
            {
                my.Close();
            }
            my = null;
            return found;
        }


        #endregion

        #region 读取pfx文件
        /// <summary>
        /// 从pfx文件中获取私钥
        /// </summary>
        /// <param name="pfxFileName">pfx文件地址</param>
        /// <param name="password">私钥密码</param>
        /// <returns></returns>
        public static X509Certificate2 GetCertificateFromPfxFile(string pfxFileName, string password)
        {
            try
            {
                //创建证书对象
                X509Certificate2 X509Cert2 = new X509Certificate2(pfxFileName,
                password, X509KeyStorageFlags.Exportable);
                //不设置 X509KeyStorageFlags.Exportable 用以生成私钥
                //不能再次导出X509Cert2, 使的无法使用X509Cert2.PrivateKey
                //取得证书中的私钥信息和
                return X509Cert2;
            }
            catch (Exception)
            {
                // Any failure, such as a wrong password or a missing file, returns null instead of
                // throwing.
                return null;
            }
        }

        #endregion

        #region 从证书存储中读取证书
        /// <summary>  
        /// 从当前用户的个人证书存储区中查找并返回指定通用名称的 <see cref="T:System.Security.Cryptography.X509Certificates.X509Certificate2"/> 证书。  
        /// </summary>  
        /// <param name="subjectName">数字证书通用名称。</param>  
        /// <returns>找到的证书，未找到时返回 null。</returns>  
        public static X509Certificate2 GetCertificateFromStore(string subjectName)
        {
            // Returns the first certificate whose subject equals "CN=" plus the name exactly,
            // closing the store before it returns. Null means no match.
            subjectName = "CN=" + subjectName;
            X509Store my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            my.Open(OpenFlags.ReadWrite);

            X509Certificate2Enumerator enumerator = my.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 cer = enumerator.Current;
                if (cer.Subject == subjectName)
                {
                    my.Close();
                    return cer;
                }
            }
            my.Close();
            my = null;
            return null;
        }
        #endregion

        #region RSA 加解密

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="xmlPrivateKey"></param>
        /// <param name="m_strDecryptString"></param>
        /// <returns></returns>
        private static string RSADecrypt(string xmlPrivateKey, string m_strDecryptString)
        {
            //RSA算法类
            System.Security.Cryptography.RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            // The XML must be an RSAKeyValue that includes the private parameters, since
            // decryption needs them.
            provider.FromXmlString(xmlPrivateKey);

            //OAEP 密钥交换算法
            bool fOAEP = false; 

            //解密
            byte[] rgb = provider.Decrypt(Convert.FromBase64String(m_strDecryptString), fOAEP);

            // Decryption uses PKCS#1 v1.5 padding (fOAEP false). The bytes are decoded as UTF-16,
            // matching the UnicodeEncoding used by RSAEncrypt, and the input must be the Base64
            // text that RSAEncrypt produces.
            UnicodeEncoding converter = new UnicodeEncoding();

            return converter.GetString(rgb);
        }

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="xmlPublicKey"></param>
        /// <param name="m_strEncryptString"></param>
        /// <returns></returns>
        private static string RSAEncrypt(string xmlPublicKey, string m_strEncryptString)
        {
            //RSA算法类
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            //加载公钥
            provider.FromXmlString(xmlPublicKey);

            //使用UnicodeEncoding编码字符串
            UnicodeEncoding converter = new UnicodeEncoding();

            // UTF-16 takes two bytes per character, and PKCS#1 v1.5 allows at most key bytes minus
            // 11. For example, a 1024-bit key allows 128 − 11 = 117 bytes, so at most 58
            // characters.
            byte[] rgb = converter.GetBytes(m_strEncryptString);

            //OAEP 密钥交换算法
            bool fOAEP = false;

            //加密
            return Convert.ToBase64String(provider.Encrypt(rgb, fOAEP));
        }

        #endregion

        #region 生成签名、验证签名
        /// <summary>
        /// 产生数字签名
        /// </summary>
        /// <param name="privateKey">用于非对称算法QB数字签名的密钥对</param>
        /// <param name="hashBytes">计算哈希值的方法数组</param>
        /// <returns></returns>
        public static byte[] ComputeSignature(AsymmetricAlgorithm privateKey, byte[] hashBytes)
        {
            // hashBytes must already be a SHA-1 digest (20 bytes), e.g. from ComputeHash.
            // SetHashAlgorithm("SHA1") tells the formatter which algorithm identifier to embed,
            // and privateKey must hold the RSA private part.
            RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(privateKey);
            formatter.SetHashAlgorithm("SHA1");
            return formatter.CreateSignature(hashBytes);
        }
        /// <summary>
        /// Hash代码计算 一字节数组的形式返回加密的字节数组
        /// </summary>
        /// <param name="bytes">待计算的字节数组</param>
        /// <returns></returns>
        public static byte[] ComputeHash(byte[] bytes)
        {
            //SHA1加密算法实现
            HashAlgorithm hash = new SHA1Managed();
            //返回哈希值计算来自指定字节数组
            return hash.ComputeHash(bytes);
        }
        #endregion



        #region X509Certificate2证书签名
        /// <summary>
        /// pfx电子证书数字签名
        /// </summary>
        /// <param name="sourceData">待签名数据(字节数组，需计算sha1值)</param>
        /// <param name="signedFile">证书签名文件的路径</param>
        /// <param name="pfxFileName">pfx证书文件路径</param>
        /// <param name="pfxPassword">pfx证书密码</param>
        /// <returns>true, false</returns>
        public static bool Sign_byPfx(byte[] sourceData, String signedFile, string pfxFileName, string pfxPassword)
        {
            // Loads the PFX with an exportable key, hashes sourceData with SHA-1 and signs the
            // digest. Any exception in these steps returns false.
            try
            {
                //获取.pfx电子证书对象
                X509Certificate2 pfxCertificate = new X509Certificate2(pfxFileName, pfxPassword, X509KeyStorageFlags.Exportable);
                //计算sha1值
                byte[] signDataBytes = CertOper.ComputeSignature(pfxCertificate.PrivateKey, CertOper.ComputeHash(sourceData));
                //保存签名文件signedFile
                using (FileStream sr = new FileStream(signedFile, FileMode.CreateNew))
                {
                    // FileMode.CreateNew throws if signedFile already exists, so an existing
                    // signature file makes the method return false rather than overwrite it.
                    sr.Write(signDataBytes, 0, signDataBytes.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
        #region X509Certificate2证书验签
        /// <summary>
        /// pfx电子证书验证签名
        /// </summary>
        /// <param name="sourceData">原始数据</param>
        /// <param name="signedFile">签名文件的路径</param>
        /// <param name="certFile">证书文件(.cer)路径</param>
        /// <returns>true, false</returns>
        public static bool Verify_byCert(byte[] sourceData, String signedFile, String certFile)
        {
            // Stays false on any exception, such as a missing file, an unreadable certificate or a
            // key that is not RSA, because the catch is empty.
            bool isVerify = false;
            try
            {
                using (FileStream FsSign = new FileStream(signedFile, System.IO.FileMode.Open))
                {
                    //读取signedDataFile到byte[]中
                    Byte[] signedDataBytes = new byte[FsSign.Length];
                    // The whole signature file is read in one call into a buffer of the file's
                    // length.
                    FsSign.Read(signedDataBytes, 0, (int)FsSign.Length);

                    //获取电子证书公钥对象
                    X509Certificate2 cert = new X509Certificate2(certFile);
                    //设置解密格式和使用的哈希算法
                    RSAPKCS1SignatureDeformatter formatter = new RSAPKCS1SignatureDeformatter(cert.PublicKey.Key);
                    // Must match the SHA-1 used by ComputeSignature. A signature from Sign_byPfx
                    // verifies against the .cer from ExportToCerFile for the same certificate and
                    // the same sourceData.
                    formatter.SetHashAlgorithm("SHA1");
                    //验证签名
                    isVerify = formatter.VerifySignature(CertOper.ComputeHash(sourceData), signedDataBytes);
                }
            }
            catch (Exception)
            {
            }
            return isVerify;
        }
        #endregion


        /// <summary>
        /// 将Base64编码的ASCII公钥证书转换为X509Certificate2
        /// </summary>
        /// <param name="certData">公钥证书的内容</param>
        /// <returns>X509Certificate2</returns> 
        public static X509Certificate2 ConvertToX509Cert2(string certData)
        {
            // The string is converted to UTF-16 bytes (Encoding.Unicode) before Import. If Import
            // throws, null is returned instead of an empty certificate.
            X509Certificate2 cert2 = new X509Certificate2();
            try
            {
                cert2.Import(Encoding.Unicode.GetBytes(certData));
            }
            catch { cert2 = null; }
            return cert2;
        }

        /// <summary>
        /// 从Win32 CAPI获取证书(Base64)
        /// </summary>
        /// <returns>证书Base64编码内容</returns>
        public static string GetMyCertBase64()
        {
            string strJSON = "{\"Code\":-1, \"Reason\":\"异常\"}";

            // CAPICOM collections are 1-based, which is why the loop runs from 1 to Count.
            CAPICOM.Store store = new CAPICOM.Store();
            store.Open(CAPICOM.CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, "My", CAPICOM.CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_WRITE);
            CAPICOM.ICertificates certFromStore = store.Certificates;

            CAPICOM.Certificates certs = new CAPICOM.Certificates();
            for (int i = 1; i <= certFromStore.Count; i++)
            {
                CAPICOM.Certificate cert = certFromStore[i] as CAPICOM.Certificate;
                CAPICOM.Certificate cert1 = new CAPICOM.Certificate();
                // Each store certificate is copied through a Base64 export and import into a new
                // collection, and the selection dialog is shown over that copy.
                cert1.Import(cert.Export(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64));
                certs.Add(cert1);
            }
            if (certs.Count <= 0)
            {
                // An empty personal store gives Code -1 without showing a dialog.
                return "{\"Code\":-1, \"Reason\":\"本地没有可用证书\"}";
            }

            // The last argument turns off multi-select. Cancelling yields a null or empty
            // collection, which is reported as a user cancellation.
            CAPICOM.Certificates selectedCerts = certs.Select("选择证书", "请选择要使用的用户证书", false);
            if (selectedCerts == null || selectedCerts.Count <= 0)
            {
                return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
            }

            CAPICOM.Certificate selectedCert = new CAPICOM.Certificate();
            // The first selected certificate is taken, at index 1 because the collection is
            // 1-based.
            CAPICOM.Certificate c = selectedCerts[1] as CAPICOM.Certificate;
            selectedCert.Import(c.Export(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64));
            string certData = selectedCert.Export(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            // Line breaks are removed so the Base64 text fits in one JSON string value.
            certData = certData.Replace("\r\n", "");

            // Only SubjectName goes through JavaScriptStringEncode, since a subject can contain
            // quotes or commas. The serial number and Base64 data are inserted directly, and Code
            // 0 marks success.
            strJSON = "{\"Code\":" + "0"
                + ", \"Reason\":\"成功\" , \"CertSN\":\"" + selectedCert.SerialNumber
                + "\", \"SubjectName\":\"" + HttpUtility.JavaScriptStringEncode(selectedCert.SubjectName)
                + "\",  \"CertRawData\":\"" + certData + "\"}";
            return strJSON;
        }
        /// <summary>
        /// 获取DN字段的内容
        /// </summary>
        /// <param name="dn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string ReadDN(string dn, string name)
        {
            // The first occurrence of name anywhere in dn is used, and the value runs to the next
            // comma or the end. For example, dn "CN=abc, O=def" with name "O=" gives "def", and
            // with name "CN=" gives "abc". No match gives "".
            int p = dn.IndexOf(name);
            if (p < 0)
            {
                return "";
            }
            p += name.Length;
            string val = dn.Substring(p, dn.Length - p);
            int end = val.IndexOf(",");
            if (end != -1)
            {
                val = val.Substring(0, end);
            }
            return val;
        }

        /// <summary>
        /// 验证RSA签名
        /// </summary>
        /// <param name="cert">cert文件内容</param>
        /// <param name="sourceData">原文数据</param>
        /// <param name="signData">签名数据</param>
        /// <returns>验证结果</returns>
        public static bool VerifyRSASign(byte[] cert, byte[] sourceData, byte[] signData)
        {
            bool isVerify = false;
            try
            {
                // Checks in memory what Verify_byCert checks from files: cert holds the
                // certificate bytes and signData the raw signature. Any exception leaves the
                // result false.
                X509Certificate2 cert2 = new X509Certificate2(cert);
                //设置解密格式和使用的哈希算法
                RSAPKCS1SignatureDeformatter formatter = new RSAPKCS1SignatureDeformatter(cert2.PublicKey.Key);
                // SHA-1 here must match the hash used when the signature was made.
                formatter.SetHashAlgorithm("SHA1");
                //验证签名
                isVerify = formatter.VerifySignature(CertOper.ComputeHash(sourceData), signData);
            }
            catch (Exception)
            {
            }

            return isVerify;
        }

        /// <summary>
        /// HMAC SHA1加密
        /// </summary>
        /// <param name="appSecret">加密密钥</param>
        /// <param name="data">待加密数据</param>
        /// <returns>加密结果</returns>
        public static byte[] HMACSHA1_ComputeHash(string appSecret, string data)
        {
            HMACSHA1 hmac = new HMACSHA1();
            // Setting Key replaces the random key the constructor generates with the UTF-8 bytes
            // of appSecret. The 20-byte result is raw, and the caller chooses an encoding.
            hmac.Key = Encoding.UTF8.GetBytes(appSecret);
            byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(data);

            byte[] hashBytes = hmac.ComputeHash(dataBuffer);
            return hashBytes;
        }
    }
}
