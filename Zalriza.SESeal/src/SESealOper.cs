/*
 * Static service layer that turns USB key hardware calls (CardApi and Ukey), native ASN.1 seal
 * packing and certificate checks into JSON strings carrying Code and Reason; most use Code 0 for
 * success and negative codes for failure, but UsbKeyIsEnable puts the number of keys found in
 * Code. Key discovery runs through UsbKeyIsEnable, whose list the auth methods parse, offer to the
 * user for a certificate choice, and map back to a device, CSP and container before opening a
 * Ukey. Seals are made by packing seal info to ASN.1, signing it on a key and writing the info and
 * seal files back to the key. Signing reads the seal from the key, re-checks the seal maker's
 * certificate, hashes the data, then packs and signs a to-be-signed structure, and
 * SESealSign_Verify checks those parts again. Several methods read the certificate from the static
 * Ukey._curX509Certificate2 after a Ukey call rather than from that call's result, so the order of
 * calls matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Net;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Zalriza.License;
using Zalriza.SESeal.asn1;
using Zalriza.Common;
using Org.BouncyCastle.Crypto;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509.Store;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;
using Org.BouncyCastle.X509;
using CAPICOM;
namespace Zalriza.SESeal
{
    /// <summary>
    /// 电子印章操作类
    /// </summary>
    public class SESealOper
    {
        /// <summary>
        /// Numeric file identifiers passed to CardApi file calls. SesSealFile holds the ASN.1 seal
        /// that SESSeal.GetInstance parses, and SesSealInfoFile holds the seal info read as XML. If
        /// a size query for PhySealFile succeeds, the key is marked UKeyType 1; its contents are
        /// never read.
        /// </summary>
        private const uint SesSealFile = 10;
        private const uint SesSealInfoFile = 11;
        private const uint PhySealFile = 17;

        /// <summary>
        /// 获取签章信息数据格式
        /// </summary>
        /// <returns></returns>
        public static string GetSealInfoDataFormat(string productName)
        {
            // Builds an XML template whose {0} to {24} slots are filled later by string.Format:
            // {0} is the seal id, {1}–{8} the property block, {9}–{12} the picture, {13}–{21} the
            // physical seal details and {22}–{24} the signer block. A caller must therefore pass
            // 25 arguments in this order or string.Format throws. productName is spliced in before
            // formatting, so it must not contain brace characters, which string.Format would read
            // as format items.
            StringBuilder str = new StringBuilder();
            str.Append("<eseal>");
            str.Append("<esealInfo>");
            str.Append("<header>");
            str.Append("<sesID>ES</sesID>");
            str.Append("<version>1</version>");
            str.Append("<makerid>" + productName + "</makerid>");
            str.Append("</header>");
            str.Append("<esID>{0}</esID>");
            str.Append("<property>");
            str.Append("<type>{1}</type><name>{2}</name><sealCertSN>{3}</sealCertSN>");
            str.Append("<certList>{4}</certList>");
            str.Append("<createDate>{5}</createDate><validStart>{6}</validStart><validEnd>{7}</validEnd><userRight>{8}</userRight>");
            str.Append("</property>");
            str.Append("<picture>");
            str.Append("<type>{9}</type><data>{10}</data><width>{11}</width><height>{12}</height>");
            str.Append("</picture>");
            str.Append("<extDatas>");
            str.Append("<PhysicalSealInfo>");
            str.Append("<phySealCode>{13}</phySealCode><phySealName>{14}</phySealName><phyApprDept>{15}</phyApprDept><phyApprDate>{16}</phyApprDate><enterprise>{17}</enterprise><orgCodeCert>{18}</orgCodeCert><legalPerson>{19}</legalPerson><sealWidth>{20}</sealWidth><sealHeight>{21}</sealHeight>");
            str.Append("</PhysicalSealInfo>");
            str.Append("</extDatas>");
            str.Append("</esealInfo>");
            str.Append("<signInfo>");
            str.Append("<cert>{22}</cert><signatureAlgorithm>{23}</signatureAlgorithm><signData>{24}</signData>");
            str.Append("</signInfo>");
            str.Append("</eseal>");
            return str.ToString();
        }

        /// <summary>
        /// 获取UKey授权信息
        /// </summary>
        /// <returns></returns>
        public static string GetUSBKeyAuthInfo()
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";
            // UsbKeyIsEnable puts the number of keys found in Code, so Code > 0 below means at
            // least one key. With no key, its JSON (Code 0 and the no-key reason) is returned
            // unchanged by the last line of this method.
            strJson = UsbKeyIsEnable();

            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(strJson);
            if (jsonObject != null)
            {
                if (int.Parse(jsonObject["Code"].ToString()) > 0)
                {
                    // Data is serialized and deserialized again to turn the JToken array into
                    // typed UKeyInfo objects, each with its ContainerInfos list.
                    List<UKeyInfo> lstUKeys = JsonConvert.DeserializeObject<List<UKeyInfo>>(JsonConvert.SerializeObject(jsonObject["Data"]));
                    if (lstUKeys.Count >= 1)
                    {
                        // First pass: every container certificate from every key goes into one
                        // CAPICOM collection, so the user chooses among all keys at once. A
                        // certificate that fails to import is logged and left out of the choice.
                        CertificatesClass lstCerts = new CertificatesClass();
                        foreach (var u in lstUKeys)
                        {
                            foreach (var c in u.ContainerInfos)
                            {
                                try
                                {
                                    CertificateClass cert = new CertificateClass();
                                    cert.Import(c.CertDataBase64);
                                    lstCerts.Add(cert);
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("GetUSBKeyAuthInfo中,解析证书失败:" + ex.Message);
                                }
                            }
                        }
                        //显示证书
                        Certificate theCertificate = null;
                        // CAPICOM collections are indexed from 1, so [1] is the first entry. With
                        // several certificates, Select shows a picker and an empty selection
                        // counts as cancel. A single certificate is taken without asking. If none
                        // remain, no container certificate could be imported.
                        if (lstCerts.Count > 1)
                        {
                            ICertificates2 certs = lstCerts.Select();
                            if (certs.Count <= 0)
                            {
                                return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                            }
                            theCertificate = certs[1] as Certificate;
                        }
                        else if (lstCerts.Count == 1)
                        {
                            theCertificate = lstCerts[1] as Certificate;
                        }
                        else
                        {
                            return "{\"Code\":-1, \"Reason\":\"读取证书失败!\"}";
                        }

                        // Values gathered for the chosen certificate. Any that stay empty are
                        // still written into the reply as empty strings.
                        string csname = "";
                        string Uname = "";
                        string csp = "";
                        string esID = "";
                        string sealName = "";
                        string SN = "";
                        string subName = "";
                        string certEncode = "";
                        string authInfoJson = "";
                        string ukeySerialId = "";
                        //查追UKey容器证书
                        foreach (var u in lstUKeys)
                        {
                            // Second pass: certificates are imported again and matched to the
                            // chosen one by serial number, which recovers its device, CSP and
                            // container. The loop does not stop at a match, so if the same serial
                            // appears in several containers, the last one wins.
                            foreach (var c in u.ContainerInfos)
                            {
                                try
                                {
                                    CertificateClass cert = new CertificateClass();
                                    cert.Import(c.CertDataBase64);
                                    if (cert.SerialNumber == theCertificate.SerialNumber)
                                    {
                                        csname = c.ContainerName;
                                        certEncode = c.CertDataBase64;
                                        SN = cert.SerialNumber;
                                        subName = cert.SubjectName;
                                        Uname = u.UKeyDevName;
                                        csp = u.UKeyCSP;
                                        // Seal id and name come from the seal file parsed during
                                        // enumeration. A key without a parsed seal, or a seal
                                        // without property info, leaves these empty.
                                        if (u.sealInfo != null)
                                        {
                                            esID = u.sealInfo.GetESID();
                                            if (u.sealInfo.GetPropertyInfo() != null)
                                            {
                                                sealName = u.sealInfo.GetPropertyInfo().GetName();
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("GetUSBKeyAuthInfo中,解析证书失败:" + ex.Message);
                                }
                            }
                        }

                        string productAuth = "";
                        string productAuthValid = "";
                        //读取授权信息
                        if (csp != "" && Uname != "")
                        {
                            // Authorization data is read only when a match supplied both the
                            // device and CSP names. The Ukey is disposed when this block ends.
                            using (Ukey Ukey = new Ukey(Uname, csp))
                            {
                                RegisterInformationV2 auth = Ukey.ReadFromXml();
                                if (auth != null)
                                {
                                    productAuth = auth.LevelOfProducts;
                                    productAuthValid = auth.ValidOfProducts;
                                }
                                // auth is serialized even when the key holds no authorization XML;
                                // Json.NET then writes null, so UKeyAuthInfo becomes a JSON null.
                                authInfoJson = JsonConvert.SerializeObject(auth);
                                // The serial id is read through the same open Ukey after the
                                // authorization XML.
                                ukeySerialId = Ukey.ReadSerialId();
                            }
                        }

                        // The reply is built by string concatenation. UKeyAuthInfo is appended as
                        // a raw JSON value, while every field before it is a quoted string.
                        return "{\"Code\":0, \"Reason\":\"获取成功\","
                                  + " \"CertSN\":\"" + SN + "\","
                                  + " \"UKeySerialNumber\":\"" + ukeySerialId + "\","
                                  + " \"SubjectName\":\"" + subName + "\","
                                  + " \"SESealID\":\"" + esID + "\","
                                  + " \"SESealName\":\"" + sealName + "\","
                                  + " \"DevName\":\"" + Uname + "\","
                                  + " \"CspName\":\"" + csp + "\","
                                  + " \"ContainerName\":\"" + csname + "\","
                                  + " \"CertRawData\":\"" + certEncode + "\","
                                  + " \"ProductAuth\":\"" + productAuth + "\","
                                  + " \"ProductAuthValid\":\"" + productAuthValid + "\","
                                  + " \"UKeyAuthInfo\":" + authInfoJson + "}";
                    }
                }
            }

            // Reached when enumeration reported no key, passing its own reply back to the caller.
            return strJson;
        }

        /// <summary>
        /// 写入UKey授权信息
        /// </summary>
        /// <returns></returns>
        public static string WriteUSBKeyAuthInfo(string xmlUserInfo)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";
            // Uses the same discovery and certificate choice as GetUSBKeyAuthInfo. The chosen
            // certificate decides which key receives xmlUserInfo.
            strJson = UsbKeyIsEnable();

            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(strJson);
            if (jsonObject != null)
            {
                if (int.Parse(jsonObject["Code"].ToString()) > 0)
                {
                    List<UKeyInfo> lstUKeys = JsonConvert.DeserializeObject<List<UKeyInfo>>(JsonConvert.SerializeObject(jsonObject["Data"]));
                    if (lstUKeys.Count >= 1)
                    {
                        CertificatesClass lstCerts = new CertificatesClass();
                        foreach (var u in lstUKeys)
                        {
                            foreach (var c in u.ContainerInfos)
                            {
                                try
                                {
                                    CertificateClass cert = new CertificateClass();
                                    cert.Import(c.CertDataBase64);
                                    lstCerts.Add(cert);
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("执行WriteUSBKeyAuthInfo函数失败,解析证书失败:" + ex.Message);
                                }
                            }
                        }
                        //显示证书
                        Certificate theCertificate = null;
                        // The picker appears only when more than one certificate was imported. An
                        // empty selection returns before anything is written to any key.
                        if (lstCerts.Count > 1)
                        {
                            ICertificates2 certs = lstCerts.Select();
                            if (certs.Count <= 0)
                            {
                                return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                            }
                            theCertificate = certs[1] as Certificate;
                        }
                        else if (lstCerts.Count == 1)
                        {
                            theCertificate = lstCerts[1] as Certificate;
                        }
                        else
                        {
                            return "{\"Code\":-1, \"Reason\":\"读取证书失败!\"}";
                        }

                        string Uname = "";
                        string csp = "";
                        bool flag = false;

                        //查追UKey容器证书
                        foreach (var u in lstUKeys)
                        {
                            // Every container whose certificate has the chosen serial number is
                            // written to, each through its own Ukey. flag records that at least
                            // one write sequence finished without throwing.
                            foreach (var c in u.ContainerInfos)
                            {
                                try
                                {
                                    CertificateClass cert = new CertificateClass();
                                    cert.Import(c.CertDataBase64);
                                    if (cert.SerialNumber == theCertificate.SerialNumber)
                                    {

                                        Uname = u.UKeyDevName;
                                        csp = u.UKeyCSP;


                                        //写入授权信息
                                        using (Ukey Ukey = new Ukey(Uname, csp))
                                        {
                                            // The registration XML is written first, and then
                                            // GenerateRegXmlSecret is run on the same XML. If
                                            // either throws, the catch blocks below return at
                                            // once, and any later matching containers are not
                                            // written.
                                            Ukey.WriteRegisterInformationXml(xmlUserInfo);
                                            Ukey.GenerateRegXmlSecret(xmlUserInfo);
                                            flag = true;
                                        }
                                    }
                                }
                                catch (Ukey.ReadError error)
                                {
                                    // Ukey.ReadError is caught before the general Exception
                                    // because C# requires the more specific handler first. Its
                                    // reply appends SESeal.Error.ReadUkeyError as text.
                                    MyLog.WritLog("执行WriteUSBKeyAuthInfo函数失败:" + error.Message);
                                    return "{\"Code\":-1, \"Reason\":\"" + error.Message + " error:" + SESeal.Error.ReadUkeyError.ToString() + "\"}";
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("执行WriteUSBKeyAuthInfo函数失败:" + ex.Message);
                                    // Line breaks in the exception message are replaced by spaces
                                    // so the reason stays on one line inside the JSON string.
                                    return "{\"Code\":-1, \"Reason\":\"写入授权失败: " + ex.Message.Replace("\r\n", " ") + "\"}";
                                }
                            }
                        }

                        // If nothing threw but no container matched the chosen serial, flag stays
                        // false and the write-failure reply is returned.
                        if (flag)
                        {
                            return "{\"Code\":0, \"Reason\":\"写入授权成功\"}";
                        }
                        else
                        {
                            return "{\"Code\":-1, \"Reason\":\"写入授权失败\"}";
                        }
                    }
                    else
                    {
                        return "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";
                    }
                }
            }

            // Reached when enumeration reported no key; its reply is returned as is.
            return strJson;
        }

        /// <summary>
        /// UKey修改密码
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public static string UKeyChangPassword(string devName, string cspName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败\"}";
            try
            {
                using (Ukey mUkey = new Ukey(devName, cspName))
                {
                    // retry is an in/out count that starts at 1000 and that ChangeUserPin may set
                    // to the tries left. Outcomes: ret 0 succeeds; any failure with retry 0
                    // reports the key as locked; other failures except ret -1 report the retry
                    // count; ret -1 with retry above 0 keeps the initial failure reply. For
                    // example, ret 5 with retry 3 gives the message ending 可重试次数：3.
                    uint retry = 1000;
                    int ret = mUkey.ChangeUserPin(ref retry);
                    if (ret == 0)
                        strJson = "{\"Code\":0, \"Reason\":\"修改密码成功\"}";
                    else if ((ret != 0) && (retry == 0))
                        strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败！该Key已经锁住，请联系我们进行解锁！\"}";
                    else if (ret != -1)
                        strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败！可重试次数：" + retry + "\"}";
                }
            }
            catch (Ukey.ReadError ex)
            {
                // A ReadError and any other exception both give the failure reply with the
                // exception text appended to it.
                strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败！" + ex.Message + "\"}";
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败！" + ex.Message + "\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 判断USBKEY是否存在
        /// </summary>
        /// <param name="cspName"></param>
        /// <param name="devName"></param>
        /// <returns></returns>
        public static bool UKeyIsExist(string cspName, string devName)
        {
            bool isExist = false;

            //校验USBKey是否为国密的
            Zalriza.Common.gm.UkeyOper ouk = new Zalriza.Common.gm.UkeyOper();
            // Loads USK218_GM.dll from the application's base directory just for this check.
            // UnLoadDll below runs after enumeration, whether or not the enumeration succeeded.
            ouk.LoadDll(AppDomain.CurrentDomain.BaseDirectory + "USK218_GM.dll");
            // devNameLen goes in as the buffer size. The names come back each ended by a zero
            // byte, for example K1\0K2\0 followed by zero padding. Trimming the zeros and
            // splitting on '\0' then gives K1 and K2.
            uint devNameLen = 1024;
            byte[] unUsedName = new byte[devNameLen];
            if (ouk.skf_EnumDev(true, unUsedName, ref devNameLen) == 0)
            {
                if (Encoding.UTF8.GetString(unUsedName) != null)
                {
                    string[] dv = Encoding.UTF8.GetString(unUsedName).Trim('\0').Split('\0');
                    // An exact, case-sensitive match with any listed name sets isExist. The loop
                    // keeps going after a match, which does not change the result.
                    for (int i = 0; i < dv.Length; i++)
                    {
                        if (devName == dv[i])
                        {
                            isExist = true;
                        }
                    }
                }
            }
            ouk.UnLoadDll();

            return isExist;
        }

        /// <summary>
        /// 获取电子印章ID
        /// </summary>
        /// <param name="seseal"></param>
        /// <returns></returns>
        public string GetSESealID(string seseal)
        {
            // Instance method, unlike the rest of the class. Returns the esID text from the first
            // esealInfo element. Malformed XML, or any other exception, yields an empty string
            // instead of an error.
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(seseal);
                IEnumerator enumerator_ = doc.GetElementsByTagName("esealInfo").GetEnumerator();
                enumerator_.MoveNext();
                return Zalriza.License.RegisterInformationV2.ReadText((XmlElement)enumerator_.Current, "esID");
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// 本地证书验证授权
        /// </summary>
        /// <returns></returns>
        public static string VerifyLocalCertAuth()
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"验证本地证书失败\"}";

            //1 先检查USBKEY 证书信息
            string UkeyCert = VerifyUsbKeyAuth();
            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(UkeyCert);
            // Code is compared as text, so only a Code that prints as "0" counts as success.
            if (jsonObject != null && jsonObject["Code"].ToString() == "0")
            {
                return UkeyCert;
            }

            //2 从证书管理器中的证书检查
            strJson = CertOper.GetMyCertBase64();

            return strJson;
        }

        /// <summary>
        /// 本地证书登录
        /// </summary>
        /// <returns></returns>
        public static string CertLogin()
        {
            string rJson = "{\"Code\":-1, \"Reason\":\"登录失败\"}";
            // Passes VerifyLocalCertAuth's reply through only on Code 0. Every failure, whatever
            // its reason, becomes the single generic login-failure reply.
            string strJson = VerifyLocalCertAuth();
            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(strJson);
            if (jsonObject != null && jsonObject["Code"].ToString() == "0")
            {
                return strJson;
            }

            return rJson;
        }


        /// <summary>
        /// 证书登录读取电子印章信息
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string CertLoginByPassword(string devName, string cspName, string conName, string password)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            // Opens the key, verifies the PIN, then reads the container's certificate, the
            // authorization XML and the seal info file, and merges them into one JSON reply. The
            // using block disposes the Ukey on every return path.
            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    // Code -2 is used here for a device that would not open, and below for an
                    // unreadable seal info file. PIN and certificate failures use -1.
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // ret 0 means the PIN matched. ret -100 keeps the generic PIN-failure reply. Any
                // other value is shown as the number of remaining attempts; for example, ret 4
                // gives 剩余次数：4次.
                int ret = mUkey.VerifyUserPin(password);
                strJson = "{\"Code\":-1, \"Reason\":\"验证密码失败\"}";
                if (ret == 0)
                {
                    try
                    {
                        //读取证书
                        ContainerInfo c = new ContainerInfo();
                        // ReadCertificate(conName) runs before mUkey.ContainerName is read. The
                        // reply takes the container name from the Ukey object rather than from
                        // conName.
                        X509Certificate2 cert = mUkey.ReadCertificate(conName);
                        c.ContainerName = mUkey.ContainerName.ToString();
                        c.CertDataBase64 = Convert.ToBase64String(cert.RawData);
                        c.PublicKey = cert.GetPublicKeyString();
                        c.CertSN = cert.SerialNumber;
                        c.Issuer = cert.Issuer;
                        c.Subject = cert.Subject;
                        c.SubjectName = cert.SubjectName.Name;
                        // The signature algorithm OID is obtained through BouncyCastle's
                        // conversion of the .NET certificate.
                        c.SignatureAlgorithm = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid;
                        c.IssuerName = cert.IssuerName.Name;
                        c.BeginVaildDate = cert.NotBefore.ToString("yyyy-MM-dd HH:mm:ss");
                        c.EndVaildDate = cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");

                        //授权信息
                        string productAuth = "";
                        string productAuthValid = "";
                        //读取授权信息
                        RegisterInformationV2 auth = mUkey.ReadFromXml();
                        if (auth != null)
                        {
                            productAuth = auth.LevelOfProducts;
                            productAuthValid = auth.ValidOfProducts;
                        }

                        //读取电子印章信息,一次可最多读取100K文件
                        byte[] Sealinfo = new byte[1024 * 100];
                        // ReadFileSealInfo fills the fixed 100 KB buffer, and any unused space
                        // stays zero. That is why the decoded text is trimmed of '\0' before it is
                        // parsed.
                        if (mUkey.ReadFileSealInfo(Sealinfo) == 0)
                        {
                            string esID = "";
                            string certJson = JsonConvert.SerializeObject(c);

                            XmlDocument doc = new XmlDocument();
                            // The text is wrapped in a root element because an XML document needs
                            // exactly one root. This way, content with several top-level elements
                            // still loads.
                            doc.LoadXml("<root>" + Encoding.UTF8.GetString(Sealinfo).Trim('\0') + "</root>");
                            // esID is taken from the first esealInfo element. An exception while
                            // reading it falls into the catch below.
                            if (doc.GetElementsByTagName("esealInfo") != null && doc.GetElementsByTagName("esealInfo").GetEnumerator() != null)
                            {
                                IEnumerator enumerator_ = doc.GetElementsByTagName("esealInfo").GetEnumerator();
                                enumerator_.MoveNext();
                                esID = Zalriza.License.RegisterInformationV2.ReadText((XmlElement)enumerator_.Current, "esID");
                            }

                            // The whole document, including the added root, becomes JSON, so
                            // callers find the seal info under a root property of SESeal.
                            string sealInfo = JsonConvert.SerializeXmlNode(doc);

                            return "{\"Code\":0, \"Reason\":\"登录成功\","
                                  + " \"CertSN\":\"" + c.CertSN + "\","
                                  + " \"SubjectName\":\"" + c.SubjectName + "\","
                                  + " \"SESealID\":\"" + esID + "\","
                                  + " \"ProductAuth\":\"" + productAuth + "\","
                                  + " \"ProductAuthValid\":\"" + productAuthValid + "\","
                                  + " \"CertInfo\":" + certJson + ","
                                  + " \"SESeal\":" + sealInfo + "}";
                        }
                        else
                        {
                            return "{\"Code\":-2, \"Reason\":\"读取电子印章信息失败\"}";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception after a correct PIN, such as a missing certificate or
                        // malformed seal XML, is logged and reported as a login failure with its
                        // message.
                        MyLog.WritLog("执行CertLoginByPassword函数异常:" + ex.Message);
                        return "{\"Code\":-1, \"Reason\":\"登录失败" + ex.Message.Replace("\r\n", " ") + "\"}";
                    }
                }
                else if (ret != -100)
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"PIN码输入错误，剩余次数：" + ret + "次\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// 获取本地证书
        /// </summary>
        /// <returns></returns>
        public static string GetLocalSignCert()
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // Builds the certificate from the bytes returned by
                // SM2CertOper.GetSM2TestPublickey and returns its DER encoding as Base64 in Data.
                // Nothing is read from a key.
                X509Certificate2 cert = new X509Certificate2(SM2CertOper.GetSM2TestPublickey());
                string certBase64 = Convert.ToBase64String(cert.RawData);
                strJson = "{\"Code\":0, \"Reason\":\"获取成功\", \"Data\":\"" + certBase64 + "\"}";
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行GetLocalSignCert函数失败:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// 本地证书进行签名
        /// </summary>
        /// <param name="UnSignedData"></param>
        /// <returns></returns>
        public static string LocalCertSignData(string UnSignedData)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"异常失败\"}";

            try
            {
                //1、取明文数据
                byte[] srcData = Encoding.UTF8.GetBytes(UnSignedData);

                // Signs the UTF-8 bytes of UnSignedData in software, using the private key from
                // SM2CertOper.GetSM2TestPrivatekey and a fixed third argument to SignatureSM2. An
                // empty result is reported as a failure, and a thrown exception is reported with
                // its message.
                byte[] pk = SM2CertOper.GetSM2TestPrivatekey();
                byte[] destArr = SM2CertOper.SignatureSM2(srcData, pk, "sesealca");
                if (destArr.Length > 0)
                {
                    string signBase64 = Convert.ToBase64String(destArr);
                    strJson = "{\"Code\":0, \"Reason\":\"签名成功\", \"Data\":\"" + signBase64 + "\"}";
                }
                else
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"签名失败\"}";
                }

            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行LocalCertSignData函数失败:" + ex.Message);
            }

            return strJson;
        }


        /// <summary>
        /// 获取UKeyS签名证书
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <returns></returns>
        public static string GetUKeySignCert(string devName, string cspName, string conName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // The certificate is taken from the static Ukey._curX509Certificate2, not from the
                // call's return value, so it must follow ReadCertificateBase64 on this key. A zero
                // return while that field is null gives the missing-certificate reply.
                using (Ukey mUkey = new Ukey(devName, cspName))
                {
                    if (mUkey.ReadCertificateBase64(conName) == 0)
                    {
                        if (Ukey._curX509Certificate2 != null)
                        {
                            string certBase64 = Convert.ToBase64String(Ukey._curX509Certificate2.RawData);
                            strJson = "{\"Code\":0, \"Reason\":\"获取成功\", \"Data\":\"" + certBase64 + "\"}";
                        }
                        else
                        {
                            strJson = "{\"Code\":-1, \"Reason\":\"证书丢失\"}";
                        }
                    }
                    else
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"获取失败\"}";
                    }
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行GetUKeySignCert函数失败:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// 证书验证
        /// </summary>
        /// <param name="CertBase64"></param>
        /// <returns></returns>
        public static string CheckCertValid(string CertBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // The X509Certificate2 constructor must accept the decoded bytes. Bad Base64 or a
                // bad certificate throws, and the catch reports it.
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(CertBase64));

                // TimeSpan.Days truncates toward zero, so only a start date at least a full day
                // ahead counts as not yet valid. A start 1.5 days ahead gives Days 1 and the
                // not-yet-valid reply; 10 hours ahead gives Days 0 and the checks continue.
                TimeSpan sp1 = cert.NotBefore - DateTime.Now;
                if (sp1.Days > 0)
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"您的证书尚未生效!距离生效日期还剩" + sp1.Days + "天\"}";
                }
                else
                {
                    DateTime? crlDateTime = null;
                    // Only -1 (revoked) stops here. Other results of VerifyCertCRLIsRevoked, such
                    // as -97 when the CRL cannot be downloaded or -99 after an error, fall through
                    // to the date checks.
                    if (VerifyCertCRLIsRevoked(cert, SM2CertOper.GetCACrlFile(cert), ref crlDateTime) == -1)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书在" + crlDateTime.ToString() + " 被吊销!\"}";
                        MyLog.WritLog("执行SESealSign_Signature:您的证书在" + crlDateTime.ToString() + " 被吊销!");

                        return strJson;
                    }


                    // Expiry bands, using truncated days: Days ≤ -45 is past the final limit; 0 to
                    // 60 is a warning that still returns Code -1; -44 to -1 is expired; above 60
                    // is valid. A certificate that expired 10 hours ago has Days 0 and gets
                    // 还有0天过期. One that expires in 61 days gets Code 0.
                    TimeSpan sp = cert.NotAfter - DateTime.Now;
                    if (sp.Days <= -45)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书已过期" + -sp.Days + " 天，超过了最后使用期限,请尽快更新!\"}";
                    }
                    else if (sp.Days >= 0 && sp.Days <= 60)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书还有" + sp.Days + "天过期，请尽快更新!\"}";
                    }
                    else if (sp.Days < 0)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书已过期" + -sp.Days + " 天，请尽快更新!\"}";
                    }
                    else
                    {
                        strJson = "{\"Code\":0, \"Reason\":\"证书在有效期内\"}";
                    }
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行CheckCertValid函数失败:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// 证书验证
        /// </summary>
        /// <param name="CertBase64"></param>
        /// <param name="isCrl"></param>
        /// <returns></returns>
        public static string CheckCertValid(string CertBase64, bool isCrl)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // Same checks as the one-argument overload, except that with isCrl false both the
                // revocation check and every expiry check are skipped. In that case only a
                // not-yet-valid certificate fails.
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(CertBase64));

                TimeSpan sp1 = cert.NotBefore - DateTime.Now;
                if (sp1.Days > 0)
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"您的证书尚未生效!距离生效日期还剩" + sp1.Days + "天\"}";
                }
                else if (isCrl)
                {
                    DateTime? crlDateTime = null;
                    if (VerifyCertCRLIsRevoked(cert, SM2CertOper.GetCACrlFile(cert), ref crlDateTime) == -1)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书在" + crlDateTime.ToString() + " 被吊销!\"}";
                        MyLog.WritLog("执行SESealSign_Signature:您的证书在" + crlDateTime.ToString() + " 被吊销!");

                        return strJson;
                    }

                    TimeSpan sp = cert.NotAfter - DateTime.Now;
                    if (sp.Days <= -45)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书已过期" + -sp.Days + " 天，超过了最后使用期限,请尽快更新!\"}";
                    }
                    else if (sp.Days >= 0 && sp.Days <= 60)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书还有" + sp.Days + "天过期，请尽快更新!\"}";
                    }
                    else if (sp.Days < 0)
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"您的证书已过期" + -sp.Days + " 天，请尽快更新!\"}";
                    }
                    else
                    {
                        strJson = "{\"Code\":0, \"Reason\":\"证书在有效期内\"}";
                    }
                }
                else
                {
                    strJson = "{\"Code\":0, \"Reason\":\"证书在有效期内\"}";
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行CheckCertValid函数失败:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// 验证签名数据
        /// </summary>
        /// <param name="certBase64"></param>
        /// <param name="data"></param>
        /// <param name="signedDataBase64"></param>
        /// <returns></returns>
        public static string VerifySignedData(string certBase64, string data, string signedDataBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"调用失败\"}";

            try
            {
                //1、取明文数据
                byte[] srcData = Encoding.UTF8.GetBytes(data);

                //2、取签名数据
                byte[] signedData = Convert.FromBase64String(signedDataBase64);

                //3、取证书
                byte[] certData = Convert.FromBase64String(certBase64);

                // data is verified as its UTF-8 bytes, so the signer must have signed that same
                // encoding. The signature and the certificate are decoded from Base64 to raw bytes
                // before SM2CertOper.VerifySM2 is called.
                if (SM2CertOper.VerifySM2(srcData, signedData, certData))
                {
                    strJson = "{\"Code\":0, \"Reason\":\"验证成功\"}";
                }
                else
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"SM2签名验证失败\"}";
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message + "\"}";
                MyLog.WritLog("执行VerifySignedData函数失败:" + ex.Message);
            }

            return strJson;
        }


        /// <summary>
        /// UKey进行签名
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <param name="UnSignedData"></param>
        /// <returns></returns>
        public static string UKeySignedData(string devName, string cspName, string conName, string UnSignedData)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                //1、取明文数据
                byte[] srcData = Encoding.UTF8.GetBytes(UnSignedData);

                //2、使用SM2签名
                using (Ukey mUkey = new Ukey(devName, cspName))
                {
                    // SM2Signature writes into a 200-byte buffer. ulSigLen goes in as the capacity
                    // and comes back as the length written, and only that many bytes are
                    // Base64-encoded.
                    byte[] pbSignature = new byte[200];
                    uint ulSigLen = 200;

                    int ret = mUkey.SM2Signature(conName, srcData, srcData.Length, pbSignature, ref ulSigLen);
                    if (ret == 0)
                    {
                        byte[] epbSignature = new byte[ulSigLen];
                        Array.Copy(pbSignature, epbSignature, ulSigLen);
                        string signBase64 = Convert.ToBase64String(epbSignature);
                        // The certificate returned alongside the signature comes from the static
                        // Ukey._curX509Certificate2 as it stands after SM2Signature, not from a
                        // separate read of conName.
                        string certBase64 = Convert.ToBase64String(Ukey._curX509Certificate2.RawData);
                        VerifySignedData(certBase64, UnSignedData, signBase64);
                        strJson = "{\"Code\":0, \"Reason\":\"签名成功\", \"Data\":\"" + signBase64 + "\", \"SignCertBase64\":\"" + certBase64 + "\"}";
                    }
                    else
                    {
                        strJson = "{\"Code\":-1, \"Reason\":\"签名失败\"}";
                    }
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行UKeySignedData函数失败:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// UsbKey验证授权
        /// </summary>
        /// <returns></returns>
        public static string VerifyUsbKeyAuth()
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";
            // A lighter variant of GetUSBKeyAuthInfo, with the same enumeration, picker and
            // serial-number matching. It returns no UKey serial id, seal name or full
            // authorization JSON. With no key, it returns the -1 default here rather than the
            // enumeration reply.
            string keysJson = UsbKeyIsEnable();

            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(keysJson);
            if (jsonObject != null)
            {
                if (int.Parse(jsonObject["Code"].ToString()) > 0)
                {
                    List<UKeyInfo> lstUKeys = JsonConvert.DeserializeObject<List<UKeyInfo>>(JsonConvert.SerializeObject(jsonObject["Data"]));
                    if (lstUKeys.Count >= 1)
                    {
                        CertificatesClass lstCerts = new CertificatesClass();
                        foreach (var u in lstUKeys)
                        {
                            foreach (var c in u.ContainerInfos)
                            {
                                try
                                {
                                    // Certificates that fail to import in this first pass are
                                    // skipped without being logged.
                                    CertificateClass cert = new CertificateClass();
                                    cert.Import(c.CertDataBase64);
                                    lstCerts.Add(cert);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        //显示证书
                        Certificate theCertificate = null;
                        if (lstCerts.Count > 1)
                        {
                            ICertificates2 certs = lstCerts.Select();
                            if (certs.Count <= 0)
                            {
                                return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                            }
                            theCertificate = certs[1] as Certificate;
                        }
                        else if (lstCerts.Count == 1)
                        {
                            theCertificate = lstCerts[1] as Certificate;
                        }
                        else
                        {
                            return "{\"Code\":-1, \"Reason\":\"读取证书失败!\"}";
                        }

                        string csname = "";
                        string Uname = "";
                        string csp = "";
                        string esID = "";
                        string SN = "";
                        string subName = "";
                        string certEncode = "";
                        string productAuth = "";
                        string productAuthValid = "";

                        //查追UKey容器证书
                        foreach (var u in lstUKeys)
                        {
                            foreach (var c in u.ContainerInfos)
                            {
                                try
                                {
                                    CertificateClass cert = new CertificateClass();
                                    cert.Import(c.CertDataBase64);
                                    // Matching is by serial number against the chosen certificate.
                                    // The loop runs to the end, so the last matching container
                                    // supplies the reported values.
                                    if (cert.SerialNumber == theCertificate.SerialNumber)
                                    {
                                        csname = c.ContainerName;

                                        certEncode = c.CertDataBase64;
                                        SN = cert.SerialNumber;
                                        subName = cert.SubjectName;
                                        Uname = u.UKeyDevName;
                                        csp = u.UKeyCSP;
                                        if (u.sealInfo != null)
                                        {
                                            esID = u.sealInfo.GetESID();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("VerifyUsbKeyAuth,解析证书异常:" + ex.Message);
                                }
                            }
                        }
                        //读取授权信息
                        if (csp != "" && Uname != "")
                        {
                            // The product authorization fields are filled only when a container
                            // matched and supplied both the device and CSP names.
                            using (Ukey Ukey = new Ukey(Uname, csp))
                            {
                                RegisterInformationV2 auth = Ukey.ReadFromXml();
                                if (auth != null)
                                {
                                    productAuth = auth.LevelOfProducts;
                                    productAuthValid = auth.ValidOfProducts;
                                }
                            }
                        }
                        return "{\"Code\":0, \"Reason\":\"获取成功\","
                                + " \"CertSN\":\"" + SN + "\","
                                + " \"SubjectName\":\"" + subName + "\","
                                + " \"SESealID\":\"" + esID + "\","
                                + " \"DevName\":\"" + Uname + "\","
                                + " \"CspName\":\"" + csp + "\","
                                + " \"ContainerName\":\"" + csname + "\","
                                + " \"CertRawData\":\"" + certEncode + "\","
                                + " \"ProductAuth\":\"" + productAuth + "\","
                                + " \"ProductAuthValid\":\"" + productAuthValid + "\"}";
                    }
                }
            }

            return strJson;
        }

        /// <summary>
        /// 获取USBKeY个数
        /// </summary>
        /// <returns></returns>
        public static int CheckUsbKeyNums()
        {
            Byte[] Items = new Byte[1024];
            // A GetDevs result of zero or less gives -1, so -1 means the query failed or listed
            // nothing.
            if (CardApi.GetDevs(Items) <= 0)
                return -1;

            // Counts the non-empty names in the zero-separated list. GetMakeSealUKey and
            // GetUKeyCerts pass these same names to ListHWNamesByCsp as CSP names.
            string[] strs = Encoding.UTF8.GetString(Items).Trim('\0').Split('\0');
            int i = 0;
            foreach (string Device in strs)
            {
                if (Device != "")
                {
                    i++;
                }
            }

            return i;
        }

        /// <summary>
        /// 返回USBKEY状态
        /// </summary>
        /// <returns></returns>
        public static string UsbKeyIsEnable()
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"获取失败\"}";

            // Only these four CSP names are searched, so a key under any other provider does not
            // appear in the result.
            string[] cspNames = new string[] { "Zhong Tian CSP V1.1", "Lin Guo CSP V1.1", "Longmai mToken GM3000 CSP V1.1", "HNCA-HaiTai Cryptographic Service Provider" };
            var uKeyInfos = new List<UKeyInfo>();

            foreach (var celectname in cspNames)
            {
                StringBuilder cspname = new StringBuilder(256);
                cspname.Append(celectname);

                Byte[] Items = new Byte[1024];
                // A buffer the call leaves untouched stays zeroed and splits into one empty name,
                // which the loop skips.
                CardApi.ListHWNamesByCsp(Items, cspname);

                string[] Devices = Encoding.UTF8.GetString(Items).Trim('\0').Split('\0');
                foreach (string Device in Devices)
                {
                    if (Device == "")
                    {
                        continue;
                    }

                    #region 解获取USBKEY列表
                    UKeyInfo uKeyInfo = new UKeyInfo();
                    uKeyInfo.UKeyCSP = cspname.ToString();
                    uKeyInfo.UKeyDevName = Device;
                    // UKeyType starts at 0 and becomes 1 only if the PhySealFile size query
                    // succeeds.
                    uKeyInfo.UKeyType = 0;
                    uKeyInfo.ContainerInfos = new List<ContainerInfo>();

                    IntPtr hDev = IntPtr.Zero;
                    // A device that cannot be connected is skipped entirely and does not appear in
                    // the result.
                    if (CardApi.ConnectDev(System.Text.Encoding.UTF8.GetBytes(Device), cspname, ref hDev) != 0)
                    {
                        continue;
                    }
                    //获取USBKEY序列号
                    Byte[] serialID = new Byte[128];
                    // The serial number is read into a 128-byte buffer and trimmed of trailing
                    // zeros. If the read fails, UKeySN is left unset.
                    if (CardApi.GetSerialID(hDev, serialID) == 0)
                    {
                        uKeyInfo.UKeySN = Encoding.UTF8.GetString(serialID).Trim('\0');
                    }

                    Byte[] containers = new Byte[1024];
                    uint uiContainer = 1024;
                    // uiContainer goes in as the buffer size. Container names come back
                    // zero-separated, like the device list.
                    if (CardApi.GetKeyContainerName(hDev, containers, ref uiContainer) == 0)
                    {
                        string[] Keys = Encoding.UTF8.GetString(containers).Trim('\0').Split('\0');
                        // count is the 1-based position of the current container. It is used to
                        // tell the last container apart from the others.
                        int count = 0;
                        foreach (string Key in Keys)
                        {
                            count++;
                            #region 读取USBKEY中证书
                            ContainerInfo containerInfo = new ContainerInfo();
                            containerInfo.ContainerName = Key;
                            Byte[] bcert = new Byte[1024 * 10];
                            uint bcertLen = 1024 * 10;
                            StringBuilder keyName = new StringBuilder(256);
                            keyName.Append(Key);
                            // bcertLen goes in as the 10 KB capacity and comes back as the
                            // certificate's length, so only that many bytes are copied and parsed.
                            // A container whose certificate cannot be read or parsed is dropped
                            // from the list.
                            if (CardApi.ReadCertFromUKey(hDev, keyName, bcert, ref bcertLen) == 0)
                            {
                                try
                                {
                                    Byte[] cert = new Byte[bcertLen];
                                    Array.Copy(bcert, cert, bcertLen);
                                    X509Certificate2 userCert = new X509Certificate2(cert);

                                    // Whether the certificate is valid at the current time,
                                    // according to SM2CertOper.VerifyCertValid. It matters only
                                    // for the filter below.
                                    bool temp = SM2CertOper.VerifyCertValid(userCert, DateTime.Now);


                                    containerInfo.CertDataBase64 = Convert.ToBase64String(cert);
                                    containerInfo.PublicKey = userCert.GetPublicKeyString();
                                    containerInfo.CertSN = userCert.SerialNumber;
                                    containerInfo.Issuer = userCert.Issuer;
                                    containerInfo.Subject = userCert.Subject;
                                    containerInfo.SubjectName = userCert.SubjectName.Name;
                                    containerInfo.SignatureAlgorithm = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(userCert).SigAlgOid;
                                    containerInfo.IssuerName = userCert.IssuerName.Name;
                                    containerInfo.BeginVaildDate = userCert.NotBefore.ToString("yyyy-MM-dd HH:mm:ss");
                                    containerInfo.EndVaildDate = userCert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");


                                    // When a key has several containers, each one except the last
                                    // is kept only if its certificate is currently valid; the last
                                    // is always kept. With three containers A, B and C where B's
                                    // certificate has expired, A and C are listed and B is
                                    // dropped.
                                    if (Keys.Length > 1 && count < Keys.Length)
                                    {
                                        //单Ukey多证书，去掉加密证书
                                        if (temp)
                                        {
                                            uKeyInfo.ContainerInfos.Add(containerInfo);
                                        }
                                    }
                                    else
                                    {
                                        uKeyInfo.ContainerInfos.Add(containerInfo);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("执行UsbKeyIsEnable函数异常:" + ex.Message);
                                }
                            }
                            #endregion
                        }
                    }

                    //读取印章信息
                    uint binfiSize = 0;
                    // Only whether the size query succeeds matters here; the file's contents are
                    // not read.
                    if (CardApi.GetFileSizeFromUKey(hDev, PhySealFile, ref binfiSize) == 0)
                    {
                        uKeyInfo.UKeyType = 1;
                    }

                    uint bifnofiSize = 0;
                    // The seal file is read at its reported size and parsed as an ASN.1 seal. A
                    // parse failure is logged and leaves sealInfo null; the key itself is still
                    // listed.
                    if (CardApi.GetFileSizeFromUKey(hDev, SesSealFile, ref bifnofiSize) == 0)
                    {
                        byte[] bbuffer = new byte[bifnofiSize];
                        uint binfoLen = bifnofiSize;
                        if (CardApi.ReadCommonFileFromUKey(hDev, SesSealFile, bbuffer, ref binfoLen) == 0)
                        {
                            try
                            {
                                SESSeal seSeal = SESSeal.GetInstance(bbuffer);
                                uKeyInfo.sealInfo = seSeal.esealInfo;
                            }
                            catch (Exception ex)
                            {
                                MyLog.WritLog("执行UsbKeyIsEnable函数异常:" + ex.Message);
                            }
                        }
                    }

                    // The raw handle is released before a Ukey reopens the same device by name. If
                    // the release fails, the key is left out of the result.
                    if (CardApi.DisconnectDevAndRelease(hDev) != 0)
                    {
                        continue;
                    }

                    // Product authorization is read through Ukey. Keys without authorization XML
                    // keep both product fields unset.
                    using (Ukey Ukey = new Ukey(Device, cspname.ToString()))
                    {
                        RegisterInformationV2 auth = Ukey.ReadFromXml();
                        if (auth != null)
                        {
                            uKeyInfo.ProductAuth = auth.LevelOfProducts;
                            uKeyInfo.ProductAuthValid = auth.ValidOfProducts;
                        }
                    }
                    // A key is added with whatever containers, seal info and authorization could
                    // be read.
                    uKeyInfos.Add(uKeyInfo);
                    #endregion
                }
            }

            // Code is the key count. For example, two keys give Code 2 with two entries in Data,
            // and no keys give Code 0, which callers in this class read as nothing found rather
            // than as success.
            if (uKeyInfos.Count > 0)
            {
                strJson = "{\"Code\":" + uKeyInfos.Count + ", \"Reason\":\"成功\", \"Data\":" + JsonConvert.SerializeObject(uKeyInfos) + "}";
            }
            else
            {
                strJson = "{\"Code\":0, \"Reason\":\"没有UKey插入\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 获取制章使用的UKEY
        /// </summary>
        /// <returns></returns>
        public static string GetMakeSealUKey()
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"获取失败\"}";

            Byte[] Items = new Byte[1024];
            // Fails early with Code -1 when GetDevs lists nothing.
            if (CardApi.GetDevs(Items) <= 0)
                return "{\"Code\":-1, \"Reason\":\"USBKey没有插入\"}";

            string[] strs = Encoding.UTF8.GetString(Items).Trim('\0').Split('\0');
            int i = 0;

            string _ukeyName = "";
            string _cspName = "";
            string _keyName = "";

            string _certBase64 = "";
            string _certSN = "";
            string _signAlg = "";

            // Names from GetDevs are used as CSP names. For each one, ListHWNamesByCsp lists its
            // devices, and every device for which SESealMakeCardIsExist is true and a certificate
            // can be read counts as one seal-making card.
            foreach (string Device in strs)
            {
                if (Device != "")
                {
                    StringBuilder cspname = new StringBuilder(256);
                    cspname.Append(Device);
                    Byte[] Items1 = new Byte[1024];
                    CardApi.ListHWNamesByCsp(Items1, cspname);

                    string[] strs1 = Encoding.UTF8.GetString(Items1).Trim('\0').Split('\0');
                    foreach (string Device1 in strs1)
                    {
                        if (Device1 != "")
                        {
                            using (Ukey mUkey = new Ukey(Device1, Device))
                            {
                                if (mUkey.SESealMakeCardIsExist())
                                {
                                    // ReadCertificate() is called without a container name. The
                                    // container name reported is whatever the Ukey holds after
                                    // that call.
                                    X509Certificate2 cert = mUkey.ReadCertificate();
                                    if (cert != null)
                                    {
                                        _ukeyName = Device1;
                                        _cspName = Device;
                                        _keyName = mUkey.ContainerName.ToString();

                                        //证书序列号
                                        _certSN = cert.SerialNumber;

                                        _certBase64 = Convert.ToBase64String(cert.RawData);

                                        _signAlg = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid;

                                        // Each hit overwrites the saved fields, so they describe
                                        // the last card found. They are reported only when exactly
                                        // one card was found.
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Exactly one card succeeds. Zero cards and two or more cards both give Code -1 with
            // different reasons; for example, two inserted cards give the only-one-card message.
            if (i == 1)
            {
                strJson = "{\"Code\":0, \"Reason\":\"成功\","
                            + " \"CertSN\":\"" + _certSN + "\","
                            + " \"DevName\":\"" + _ukeyName + "\","
                            + " \"CspName\":\"" + _cspName + "\","
                            + " \"ContainerName\":\"" + _keyName + "\","
                            + " \"CertRawData\":\"" + _certBase64 + "\","
                            + " \"SignatureAlgorithm\":\"" + _signAlg + "\"}";
            }
            else if (i == 0)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"没有制章卡插入\"}";
            }
            else
            {
                strJson = "{\"Code\":-1, \"Reason\":\"一次只能插入一个制章卡\"}";
            }
            return strJson;
        }

        /// <summary>
        /// 查找UKey
        /// </summary>
        /// <returns></returns>
        public static string SESeal_UsbKeyIsEnable()
        {
            // Returns the same reply as UsbKeyIsEnable, including the key count in Code.
            return UsbKeyIsEnable();
        }

        /// <summary>
        /// 获取当前UKEY中所有的证书
        /// </summary>
        /// <returns></returns>
        public static List<UKeyInfo> GetUKeyCerts()
        {
            Byte[] Items = new Byte[1024];
            // Returns null, not an empty list, when GetDevs lists nothing, so callers must handle
            // both null and an empty list.
            if (CardApi.GetDevs(Items) <= 0)
                return null;

            string[] strs = Encoding.UTF8.GetString(Items).Trim('\0').Split('\0');
            List<UKeyInfo> uKeyInfos = new List<UKeyInfo>();

            // Names from GetDevs are treated as CSP names, as in GetMakeSealUKey. Unlike
            // UsbKeyIsEnable, empty names are not skipped, UKeyType is not set, and no certificate
            // filtering is done, so every readable container certificate is listed.
            foreach (string Device in strs)
            {
                StringBuilder cspname = new StringBuilder(256);
                cspname.Append(Device);
                Byte[] Items1 = new Byte[1024];
                CardApi.ListHWNamesByCsp(Items1, cspname);

                string[] Devices = Encoding.UTF8.GetString(Items1).Trim('\0').Split('\0');
                foreach (string Device1 in Devices)
                {
                    #region 解获取USBKEY列表
                    UKeyInfo uKeyInfo = new UKeyInfo();
                    uKeyInfo.UKeyCSP = Device;
                    uKeyInfo.UKeyDevName = Device1;
                    uKeyInfo.ContainerInfos = new List<ContainerInfo>();

                    IntPtr hDev = IntPtr.Zero;
                    // A device that cannot be connected is skipped and not added to the list.
                    if (CardApi.ConnectDev(System.Text.Encoding.UTF8.GetBytes(Device1), cspname, ref hDev) != 0)
                    {
                        continue;
                    }

                    Byte[] serialID = new Byte[128];
                    if (CardApi.GetSerialID(hDev, serialID) == 0)
                    {
                        uKeyInfo.UKeySN = Encoding.UTF8.GetString(serialID).Trim('\0');
                    }

                    Byte[] containers = new Byte[1024];
                    uint uiContainer = 1024;
                    if (CardApi.GetKeyContainerName(hDev, containers, ref uiContainer) == 0)
                    {
                        string[] Keys = Encoding.UTF8.GetString(containers).Trim('\0').Split('\0');
                        foreach (string Key in Keys)
                        {
                            #region 读取USBKEY中证书
                            ContainerInfo containerInfo = new ContainerInfo();
                            containerInfo.ContainerName = Key;
                            Byte[] bcert = new Byte[1024 * 10];
                            uint bcertLen = 1024 * 10;
                            StringBuilder keyName = new StringBuilder(256);
                            keyName.Append(Key);
                            if (CardApi.ReadCertFromUKey(hDev, keyName, bcert, ref bcertLen) == 0)
                            {
                                try
                                {
                                    Byte[] cert = new Byte[bcertLen];
                                    Array.Copy(bcert, cert, bcertLen);
                                    X509Certificate2 userCert = new X509Certificate2(cert);
                                    containerInfo.PublicKey = userCert.PublicKey.ToString();
                                    containerInfo.CertDataBase64 = Convert.ToBase64String(cert);
                                    containerInfo.CertSN = userCert.SerialNumber;
                                    containerInfo.Issuer = userCert.Issuer;
                                    containerInfo.Subject = userCert.Subject;
                                    containerInfo.SubjectName = userCert.SubjectName.Name;
                                    containerInfo.SignatureAlgorithm = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(userCert).SigAlgOid;
                                    containerInfo.IssuerName = userCert.IssuerName.Name;
                                    // Dates use ToShortDateString, which follows the current
                                    // culture and drops the time. UsbKeyIsEnable uses a fixed
                                    // format instead.
                                    containerInfo.BeginVaildDate = userCert.NotBefore.ToShortDateString();
                                    containerInfo.EndVaildDate = userCert.NotAfter.ToShortDateString();

                                    uKeyInfo.ContainerInfos.Add(containerInfo);
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("执行GetUKeyCerts函数异常:" + ex.Message);
                                }
                            }
                            #endregion
                        }
                    }

                    //读取印章信息
                    uint bifnofiSize = 0;
                    // The size stays 0 if GetFileSizeFromUKey does not set it. sealInfo is created
                    // only when the read returns 0, and it is loaded as XML from SesSealInfoFile,
                    // not parsed from the ASN.1 seal file as in UsbKeyIsEnable.
                    CardApi.GetFileSizeFromUKey(hDev, SesSealInfoFile, ref bifnofiSize);
                    byte[] bbuffer = new byte[bifnofiSize];
                    uint binfoLen = bifnofiSize;
                    if (CardApi.ReadCommonFileFromUKey(hDev, SesSealInfoFile, bbuffer, ref binfoLen) == 0)
                    {
                        uKeyInfo.sealInfo = new SESSealInfo();
                        uKeyInfo.sealInfo.LoadByXMLString(Encoding.UTF8.GetString(bbuffer));
                    }

                    // A failed release ends the device loop for the current CSP with break. This
                    // key and any later devices of the same CSP are then left out.
                    if (CardApi.DisconnectDevAndRelease(hDev) != 0)
                    {
                        break;
                    }
                    // Added only after the handle was released, with any containers and seal info
                    // read above.
                    uKeyInfos.Add(uKeyInfo);
                    #endregion
                }
            }

            return uKeyInfos;
        }

        /// <summary>
        /// USBKEY验证用户密码
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string SESeal_VerifyPIN(string devName, string cspName, string password)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                // Code -2 marks a device that would not open, as distinct from a wrong PIN.
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // Uses the same PIN outcome mapping as CertLoginByPassword: 0 succeeds, -100 keeps
                // the generic failure, and any other value is shown as the remaining attempts.
                int ret = mUkey.VerifyUserPin(password);
                strJson = "{\"Code\":-1, \"Reason\":\"验证失败\"}";
                if (ret == 0)
                {
                    strJson = "{\"Code\":0, \"Reason\":\"验证成功\"}";
                }
                else if (ret != -100)
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"PIN码输入错误，剩余次数：" + ret + "次\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// USBKEY修改用记密码
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="oldPassword"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string SESeal_ChangePassword(string devName, string cspName, string oldPassword, string password)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // Same retry handling as UKeyChangPassword, except that both PINs come from the
                // caller and an unopened device gives -2.
                uint retry = 1000;
                int ret = mUkey.ChangeUserPin(oldPassword, password, ref retry);
                if (ret == 0)
                    strJson = "{\"Code\":0, \"Reason\":\"修改密码成功\"}";
                else if ((ret != 0) && (retry == 0))
                {
                    strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败！该Key已经锁住，请联系我们进行解锁！\"}";
                }
                else if (ret != -1)
                    strJson = "{\"Code\":-1, \"Reason\":\"修改密码失败！可重试次数：" + retry + "次\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 印章信息打包成ASN结构
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static string SESeal_EncodeSESealInfoToAsn(string xmlData)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"打包数据到ASN失败\"}";

            byte[] asnData = new byte[1024 * 100];
            // The output buffer is 100 KB, and asnDataLen goes in as that capacity and comes back
            // as the encoded length. Passing ref asnData[0] gives the native code a pointer to the
            // array's first byte. No certificate is supplied here (null), unlike
            // SESeal_EncodeSESealInfo.
            int asnDataLen = 1024 * 100;
            //安全领域ASN1解析
            bool result = CardApi.SESealParse_SESealInfoDataXmlToASN(Encoding.UTF8.GetBytes(xmlData), null, ref asnData[0], ref asnDataLen);
            // The bytes are copied out at the returned length before result is checked, and they
            // are used only when result is true.
            byte[] epbData = new byte[asnDataLen];
            Array.Copy(asnData, epbData, asnDataLen);
            if (result)
            {
                strJson = "{\"Code\":0, \"Reason\":\"打包电子印章信息成功\", \"Data\":\"" + Convert.ToBase64String(epbData).Trim('\0') + "\"}";
            }
            else
            {
                strJson = "{\"Code\":-2, \"Reason\":\"打包数据到ASN失败\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 通过App授权后将电子印章信息打包成ASN结构
        /// </summary>
        /// <param name="authDataBase64"></param>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static string SESeal_EncodeSESealInfoByAuth(string authDataBase64, string xmlData)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"打包数据到ASN失败\"}";

            byte[] asnData = new byte[1024 * 100];
            int asnDataLen = 1024 * 100;
            byte[] pbXmlData = new byte[xmlData.Length];
            // The XML goes in as its UTF-8 bytes. authDataBase64 is likewise passed as the UTF-8
            // bytes of its Base64 text, without being decoded.
            pbXmlData = Encoding.UTF8.GetBytes(xmlData);

            //安全领域ASN1解析
            bool result = CardApi.SESeal_SESealInfoDataXmlToASNByAuth(Encoding.UTF8.GetBytes(authDataBase64), pbXmlData, ref asnData[0], ref asnDataLen);
            byte[] epbData = new byte[asnDataLen];
            // Copied out at the returned length and Base64-encoded only when the native call
            // returns true.
            Array.Copy(asnData, epbData, asnDataLen);
            if (result)
            {
                strJson = "{\"Code\":0, \"Reason\":\"打包电子印章信息成功\", \"Data\":\"" + Convert.ToBase64String(epbData).Trim('\0') + "\"}";
            }
            else
            {
                strJson = "{\"Code\":-2, \"Reason\":\"打包数据到ASN失败\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 将印章信息打包成ASN格式(无签名)
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static string SESeal_EncodeSESealInfo(string devName, string cspName, string conName, string xmlData)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"打开设备失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // ReadCertificateBase64 runs before the packing call that passes mUkey.certData. A
                // non-zero result gives Code -3 and nothing is packed. Packing failure gives -2.
                int ret = mUkey.ReadCertificateBase64(conName);
                strJson = "{\"Code\":-1, \"Reason\":\"读取证书失败\"}";
                if (ret == 0)
                {
                    byte[] asnData = new byte[1024 * 100];
                    int asnDataLen = 1024 * 100;
                    //安全领域ASN1解析
                    if (CardApi.SESealParse_SESealInfoDataXmlToASN(Encoding.UTF8.GetBytes(xmlData), mUkey.certData, ref asnData[0], ref asnDataLen))
                    {
                        byte[] epbData = new byte[asnDataLen];
                        Array.Copy(asnData, epbData, asnDataLen);
                        strJson = "{\"Code\":0, \"Reason\":\"打包电子印章信息成功\", \"Data\":\"" + Convert.ToBase64String(epbData) + "\"}";
                    }
                    else
                    {
                        strJson = "{\"Code\":-2, \"Reason\":\"打包数据到ASN失败\"}";
                    }
                }
                else
                {
                    strJson = "{\"Code\":-3, \"Reason\":\"读取证书失败\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// 加密时将印章信息打包成ASN格式(无签名)
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static string SESeal_EncodeUnSignSESeal(string xmlData)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"打包未签名数据到ASN失败\"}";

            // The output buffer here is 64 KB, not the 100 KB of the seal-info packers. asnDataLen
            // goes in as that capacity and comes back as the encoded length.
            byte[] asnData = new byte[1024 * 64];
            int asnDataLen = 1024 * 64;
            //安全领域ASN1解析
            if (CardApi.SESealParse_UnSignSESealXmlToASN(Encoding.UTF8.GetBytes(xmlData), ref asnData[0], ref asnDataLen))
            {
                byte[] epbData = new byte[asnDataLen];
                Array.Copy(asnData, epbData, asnDataLen);
                strJson = "{\"Code\":0, \"Reason\":\"打包电子印章信息成功\", \"Data\":\"" + Convert.ToBase64String(epbData) + "\"}";
            }
            else
            {
                strJson = "{\"Code\":-2, \"Reason\":\"打包数据到ASN失败\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 制作电子印章
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <param name="unSignSESealAsnDataBase64"></param>
        /// <returns></returns>
        public static string SESeal_MakeSESeal(string devName, string cspName, string conName, string unSignSESealAsnDataBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";
            try
            {
                using (Ukey mUkey = new Ukey(devName, cspName))
                {
                    if (!mUkey.IsOpenDev)
                    {
                        return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                    }

                    //1、数据
                    byte[] pbData = Convert.FromBase64String(unSignSESealAsnDataBase64);

                    //2、签名证书
                    X509Certificate2 cert = mUkey.ReadCertificate(conName);

                    // signAlg is 1 when the certificate's signature algorithm OID equals the fixed
                    // value checked here, and 2 otherwise. It is passed with the signature to
                    // SESealParse_SignSESealToASN.
                    int signAlg = 1;
                    if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid == "1.2.156.10197.1.501")
                    {
                        signAlg = 1;
                    }
                    else
                    {
                        signAlg = 2;
                    }

                    //3、算签名数据
                    byte[] signedData = new byte[200];
                    uint signedLen = 200;
                    // The unsigned seal ASN.1 is signed on the key exactly as received. signedLen
                    // goes in as the 200-byte capacity and returns the length written, and only
                    // that prefix is kept in pbSign.
                    if (mUkey.SM2Signature(conName, pbData, pbData.Length, signedData, ref signedLen) != 0)
                    {
                        return "{\"Code\":-2, \"Reason\":\"签名失败\"}";
                    }

                    byte[] pbSign = new byte[signedLen];
                    Array.Copy(signedData, pbSign, signedLen);

                    //制作印章
                    byte[] asnData = new byte[1024 * 64];
                    int asnDataLen = 1024 * 64;
                    // The certificate embedded in the seal comes from the static
                    // Ukey._curX509Certificate2, not from the cert variable read above.
                    byte[] signCert = Ukey._curX509Certificate2.RawData;
                    if (signCert != null)
                    {
                        // Builds the signed seal from the unsigned data, the certificate, the
                        // algorithm flag and the signature. The output is copied at its returned
                        // length and returned as Base64 only when result is true.
                        bool result = CardApi.SESealParse_SignSESealToASN(pbData, pbData.Length, signCert, signCert.Length, signAlg, pbSign, (int)signedLen, ref asnData[0], ref asnDataLen);
                        byte[] epbData = new byte[asnDataLen];
                        Array.Copy(asnData, epbData, asnDataLen);

                        //这里是自己解析的
                        SESSeal seSeal = SESSeal.GetInstance(epbData);

                        string _signData = Convert.ToBase64String(epbData).Trim('\0');
                        if (result)
                        {
                            strJson = "{\"Code\":0, \"Reason\":\"制作电子印章成功\", \"Data\":\"" + _signData + "\"}";
                        }
                        else
                        {
                            strJson = "{\"Code\":-2, \"Reason\":\"打包ASN数据错误\"}";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions, such as invalid Base64 or a missing certificate, become Code -2 with
                // the raw exception message.
                strJson = "{\"Code\":-2, \"Reason\":\"" + ex.Message + "\"}";
                MyLog.WritLog("执行SESeal_MakeSESeal函数异常:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// 通过App授权后制作电子印章
        /// </summary>
        /// <param name="authDataBase64"></param>
        /// <param name="SESealInfoAsnDataBase64"></param>
        /// <returns></returns>
        public static string SESeal_MakeSESealByAuth(string authDataBase64, string SESealInfoAsnDataBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            //1、签名信息
            byte[] pbAuthData = new byte[authDataBase64.Length];
            // Both inputs are passed as the UTF-8 bytes of their Base64 text, without decoding.
            pbAuthData = Encoding.UTF8.GetBytes(authDataBase64);


            //2、印章Asn数据
            byte[] pbSealAsnData = new byte[SESealInfoAsnDataBase64.Length];
            pbSealAsnData = Encoding.UTF8.GetBytes(SESealInfoAsnDataBase64);

            //3、制作印章
            byte[] asnData = new byte[1024 * 100];
            // This native call signals success with 1, not 0, and no output length is passed in.
            // The 100 KB buffer is returned as UTF-8 text up to its trailing zero bytes, without
            // Base64 encoding here.
            if (CardApi.SESeal_MakeByAuth(pbAuthData, pbSealAsnData, ref asnData[0]) == 1)
            {
                strJson = "{\"Code\":0, \"Reason\":\"制作电子印章成功\", \"Data\":\"" + Encoding.UTF8.GetString(asnData).Trim('\0') + "\"}";
            }
            else
            {
                strJson = "{\"Code\":-2, \"Reason\":\"打包ASN数据错误\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 将印章生成的信息下载到UKEY中
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conName"></param>
        /// <param name="SESealInfoXML"></param>
        /// <param name="SESealAsnDataBase64"></param>
        /// <returns></returns>
        public static string SESeal_DownloadSealInfoAndSESeal(string devName, string cspName, string conName, string SESealInfoXML, string SESealAsnDataBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                try
                {
                    //1、下载电子印章
                    byte[] SESealData = Convert.FromBase64String(SESealAsnDataBase64);

                    // Both arguments are Base64-decoded before anything is written, so bad input
                    // in either one reaches the catch with the key untouched. SESealInfoXML is
                    // Base64 here, whereas SESeal_DownloadSealInfo takes plain XML text.
                    byte[] SESealInfo = Convert.FromBase64String(SESealInfoXML);

                    //2、下载印章信息
                    if (mUkey.WriteFileSealInfo(SESealInfo) == 0)
                    {

                        // The seal file is written only after the info write succeeded and
                        // SesSealInfoFile is found under the name SealInfo.xml. If the seal write
                        // then fails, the info file stays on the key.
                        if (mUkey.IsFileExist(SesSealInfoFile, "SealInfo.xml"))
                        {
                            //3、下载电子印章
                            if (mUkey.WriteFileSESeal(SESealData) == 0)
                            {
                                strJson = "{\"Code\":0, \"Reason\":\"下载电子印章成功\"}";
                            }
                            else
                            {
                                strJson = "{\"Code\":-2, \"Reason\":\"下载电子印章失败\"}";
                            }
                        }
                        else
                        {
                            strJson = "{\"Code\":-2, \"Reason\":\"下载电子印章信息失败\"}";
                        }
                    }
                    else
                    {
                        strJson = "{\"Code\":-2, \"Reason\":\"下载电子印章信息失败\"}";
                    }
                }
                catch (Exception ex)
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                    MyLog.WritLog("执行SESeal_DownloadSealInfoAndSESeal函数异常:" + ex.Message);
                }
            }

            return strJson;
        }

        /// <summary>
        /// 将印章生成的信息下载到UKEY中
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="SESealInfoXML"></param>
        /// <returns></returns>
        public static string SESeal_DownloadSealInfo(string devName, string cspName, string SESealInfoXML)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // The XML text is stored as its UTF-8 bytes, with no Base64 decoding.
                byte[] SESealInfo = Encoding.UTF8.GetBytes(SESealInfoXML);
                if (mUkey.WriteFileSealInfo(SESealInfo) == 0)
                {
                    strJson = "{\"Code\":0, \"Reason\":\"写入印章信息成功\"}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"写入印章信息失败\"}";
                }
            }

            return strJson;
        }


        /// <summary>
        /// 将电子印章下载到UKEY中
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="SesealASNBase64"></param>
        /// <returns></returns>
        public static string SESeal_DownloadSESealASN(string devName, string cspName, string SesealASNBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // The seal arrives as Base64 ASN.1 and is written decoded. Invalid Base64 throws
                // out of this method, which has no catch.
                byte[] SESealInfo = Convert.FromBase64String(SesealASNBase64);
                if (mUkey.WriteFileSESeal(SESealInfo) == 0)
                {
                    strJson = "{\"Code\":0, \"Reason\":\"下载电子印章成功\"}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"下载电子印章失败\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// 从USBKEY得到电子印章
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public static string SESeal_GetUsbKeySESealJson(string devName, string cspName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                // ReadFileSESeal takes a 100 KB buffer and updates filebytesLen to the seal's
                // length. The copy at that length happens before reLen is checked, but the bytes
                // are used only when reLen is 0.
                byte[] filebytes = new byte[1024 * 100];
                int filebytesLen = 1024 * 100;
                int reLen = mUkey.ReadFileSESeal(filebytes, ref filebytesLen);


                byte[] SESealData = new byte[filebytesLen];
                Array.Copy(filebytes, SESealData, filebytesLen);

                if (reLen == 0)
                {
                    // The ASN.1-to-XML call writes into a fixed 60 KB buffer, with no length
                    // passed. The XML is trimmed of trailing zeros and wrapped in a root element
                    // before conversion.
                    byte[] bXml = new byte[1024 * 60];

                    if (CardApi.SESealParse_SESealDataASNToXml(SESealData, SESealData.Length, ref bXml[0]))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml("<root>" + Encoding.UTF8.GetString(bXml).Trim('\0') + "</root>");

                            // SerializeXmlNode nests everything under a root property, and Data
                            // holds that JSON object directly rather than a string.
                            string jsonStr1 = JsonConvert.SerializeXmlNode(doc);

                            strJson = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":" + jsonStr1 + "}";
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("SESealOper类中,函数SESeal_GetUsbKeySESealJson异常:" + ex.Message);
                            strJson = "{\"Code\":-2, \"Reason\":\"解析xml数据失败\"}";
                        }
                    }
                    else
                    {
                        strJson = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
                    }
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
                }
            }

            return strJson;
        }


        /// <summary>
        /// Same read and ASN.1-to-XML steps as SESeal_GetUsbKeySESealJson, but Data is the XML text
        /// as a quoted JSON string escaped by JsonConvert.ToString, not an object.
        /// </summary>
        public static string SESeal_GetUsbKeySESealXML(string devName, string cspName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                byte[] filebytes = new byte[1024 * 100];
                int filebytesLen = 1024 * 100;
                int reLen = mUkey.ReadFileSESeal(filebytes, ref filebytesLen);


                byte[] SESealData = new byte[filebytesLen];
                Array.Copy(filebytes, SESealData, filebytesLen);
                if (reLen == 0)
                {
                    byte[] bXml = new byte[1024 * 60];

                    if (CardApi.SESealParse_SESealDataASNToXml(SESealData, SESealData.Length, ref bXml[0]))
                    {
                        strJson = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":" + JsonConvert.ToString(Encoding.UTF8.GetString(bXml).Trim('\0')) + "}";
                    }
                    else
                    {
                        strJson = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
                    }
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// 从USBKEY得到电子印章Asn数据
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public static string SESeal_GetUsbKeySESealASN(string devName, string cspName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                byte[] filebytes = new byte[1024 * 100];
                int filebytesLen = 1024 * 100;
                int reLen = mUkey.ReadFileSESeal(filebytes, ref filebytesLen);


                byte[] SESealData = new byte[filebytesLen];
                Array.Copy(filebytes, SESealData, filebytesLen);
                if (reLen == 0)
                {
                    // Data is the seal file exactly as stored, Base64-encoded, with no parsing or
                    // verification.
                    strJson = "{\"Code\":0, \"Reason\":\"从key中读取电子印章成功\", \"Data\":\"" + Convert.ToBase64String(SESealData).Trim('\0') + "\"}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// 从USBKEY制章信息
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public static string SESeal_GetUsbKeySealInfo(string devName, string cspName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";
            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                byte[] SESealInfo = new byte[1024 * 100];
                // ReadFileSealInfo fills a fixed 100 KB buffer and returns no length. The decoded
                // buffer is placed in Data between quotes.
                if (mUkey.ReadFileSealInfo(SESealInfo) == 0)
                {
                    strJson = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":\"" + Encoding.UTF8.GetString(SESealInfo) + "\"}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
                }
            }

            return strJson;
        }


        /// <summary>
        /// ASN格式的印章解包为XML
        /// </summary>
        /// <param name="asnDataBase64"></param>
        /// <returns></returns>
        public static string SESeal_DecodeSESeal(string asnDataBase64)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            try
            {
                byte[] asnData = Convert.FromBase64String(asnDataBase64);
                byte[] bXml = new byte[1024 * 60];

                // Takes seal bytes from the caller as Base64 instead of reading a key. The XML
                // comes back as an escaped JSON string value.
                if (CardApi.SESealParse_SESealDataASNToXml(asnData, asnData.Length, ref bXml[0]))
                {
                    strJson = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":" + JsonConvert.ToString(Encoding.UTF8.GetString(bXml).Trim('\0')) + "}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-2, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行SESeal_DecodeSESeal函数异常:" + ex.Message);
            }

            return strJson;
        }

        /// <summary>
        /// 验证电子印章数据
        /// </summary>
        /// <param name="asnDataBase64"></param>
        /// <returns></returns>
        public static string SESeal_VerifySESeal(string asnDataBase64)
        {

            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            try
            {
                byte[] asnData = Convert.FromBase64String(asnDataBase64);

                // Checks run in order, and the first failure returns: native ASN.1 verification,
                // then presence of the maker's certificate and the seal properties, the maker
                // certificate's chain to its root, its validity on the seal's creation date, its
                // revocation status, and finally the seal's own validity window at the current
                // time. Native failure gives Code -2; every later check fails with -3.
                if (CardApi.SESealParse_VerifySESealASNData(asnData, asnData.Length) == 0)
                {
                    SESSeal seseal = SESSeal.GetInstance(asnData);
                    if (seseal != null && seseal.signInfo != null && seseal.signInfo.Cert != ""
                        && seseal.esealInfo != null && seseal.esealInfo.property != null)
                    {
                        try
                        {
                            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(seseal.signInfo.Cert));
                            string resion = "";
                            // resion receives the text from VerifyCertRoot. It stays empty when no
                            // root certificate was found for the issuer.
                            if (!VerifyCertRoot(cert, ref resion))
                            {
                                return "{\"Code\":-3, \"Reason\":\"验证制章人证书的信任链根证书失败. " + resion + "\"}";
                            }

                            // Validity is judged at the seal's CreateDate, not today. A seal made
                            // while the maker's certificate was valid therefore still passes after
                            // that certificate expires.
                            if (SM2CertOper.VerifyCertValid(cert, seseal.esealInfo.property.CreateDate))
                            {
                                DateTime? crlDateTime = null;
                                // Revocation voids only seals made after the revocation date. A
                                // certificate revoked ten days after CreateDate passes; one
                                // revoked before CreateDate fails; a revoked certificate without a
                                // date fails. Any result other than -1 or 0, such as -97 when the
                                // CRL cannot be fetched, also fails.
                                int ret = VerifyCertCRLIsRevoked(cert, SM2CertOper.GetCACrlFile(cert), ref crlDateTime);
                                if (ret == -1)
                                {
                                    if (crlDateTime != null)
                                    {
                                        if (crlDateTime < seseal.esealInfo.property.CreateDate)
                                        {
                                            return "{\"Code\":-3, \"Reason\":\"制章人证书被吊销之后制作的电子印章无效\"}";
                                        }
                                    }
                                    else
                                    {
                                        return "{\"Code\":-3, \"Reason\":\"吊销时间获取失败\"}";
                                    }
                                }
                                else if (ret != 0)
                                {
                                    return "{\"Code\":-3, \"Reason\":\"验证吊销列表失败!\"}";
                                }
                            }
                            else
                            {
                                return "{\"Code\":-3, \"Reason\":\"制章人证书超期制作电子印章\"}";
                            }
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("执行SESeal_VerifySESeal函数异常:" + ex.Message + "\r\n");
                            return "{\"Code\":-3, \"Reason\":\"解析制章人证书信息错误\"}";
                        }
                    }
                    else
                    {
                        return "{\"Code\":-3, \"Reason\":\"制章人证书信息错误\"}";
                    }
                    // The seal's signer certificate list must not be empty, and ValidStart to
                    // ValidEnd must contain the current time according to
                    // SM2CertOper.VerifyDatetimeValid.
                    if (seseal != null &&
                        seseal.esealInfo != null &&
                        seseal.esealInfo.property != null &&
                        seseal.esealInfo.property.CertList != null &&
                        seseal.esealInfo.property.CertList.Count > 0)
                    {
                        if (!SM2CertOper.VerifyDatetimeValid(seseal.esealInfo.property.ValidStart, seseal.esealInfo.property.ValidEnd, DateTime.Now))
                        {
                            return "{\"Code\":-3, \"Reason\":\"电子印章不在有效期之内\"}";
                        }
                    }
                    else
                    {
                        return "{\"Code\":-3, \"Reason\":\"电子印章格式错误\"}";
                    }
                    strJson = "{\"Code\":0, \"Reason\":\"验证通过\"}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"验证失败\"}";
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-2, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行SESeal_VerifySESeal函数异常:" + ex.Message);
            }

            return strJson;
        }


        /// <summary>
        /// 验证UKey中的电子印章数据
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conatinerName"></param>
        /// <returns></returns>
        public static string SESeal_VerifySESeal_byKey(string devName, string cspName, string conatinerName)
        {
            // Logs a start timestamp and times the call with a Stopwatch. The end-of-call log
            // lines below run only when no early return fires.
            MyLog.WritLog("执行SESeal_VerifySESeal: 开始，当前时间--" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now));

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            try
            {
                string signDataBase64 = "";
                // The seal is read from the key inside this using block, so the Ukey is disposed
                // before the checks run on the copied bytes.
                using (Ukey mUkey = new Ukey(devName, cspName))
                {
                    if (!mUkey.IsOpenDev)
                    {
                        MyLog.WritLog("执行SESealSign_Signature:打开设备失败");
                        return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                    }

                    byte[] filebytes = new byte[1024 * 64];
                    // 64 KB buffer here, smaller than the 100 KB that the read-only methods use.
                    // filebytesLen comes back as the seal's length.
                    int filebytesLen = 1024 * 64;
                    //1、取印章数据
                    if (mUkey.ReadFileSESeal(filebytes, ref filebytesLen) != 0)
                    {
                        MyLog.WritLog("执行SESealSign_Signature:Ukey电子印章不存在");
                        return "{\"Code\":-2, \"Reason\":\"Ukey电子印章不存在\"}";
                    }

                    byte[] epbData = new byte[filebytesLen];
                    Array.Copy(filebytes, epbData, filebytesLen);

                    signDataBase64 = Convert.ToBase64String(epbData);
                }

                // pbData holds the same bytes as epbData. From here on, the checks and codes match
                // SESeal_VerifySESeal.
                byte[] pbData = Convert.FromBase64String(signDataBase64);

                if (CardApi.SESealParse_VerifySESealASNData(pbData, pbData.Length) == 0)
                {
                    SESSeal seseal = SESSeal.GetInstance(pbData);
                    if (seseal != null && seseal.signInfo != null && seseal.signInfo.Cert != ""
                        && seseal.esealInfo != null && seseal.esealInfo.property != null)
                    {
                        try
                        {
                            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(seseal.signInfo.Cert));
                            string resion = "";
                            if (!VerifyCertRoot(cert, ref resion))
                            {
                                return "{\"Code\":-3, \"Reason\":\"验证制章人证书的信任链根证书失败. " + resion + "\"}";
                            }

                            if (SM2CertOper.VerifyCertValid(cert, seseal.esealInfo.property.CreateDate))
                            {
                                DateTime? crlDateTime = null;
                                int ret = VerifyCertCRLIsRevoked(cert, SM2CertOper.GetCACrlFile(cert), ref crlDateTime);
                                if (ret == -1)
                                {
                                    if (crlDateTime != null)
                                    {
                                        if (crlDateTime < seseal.esealInfo.property.CreateDate)
                                        {
                                            return "{\"Code\":-3, \"Reason\":\"制章人证书被吊销之后制作的电子印章无效\"}";
                                        }
                                    }
                                    else
                                    {
                                        return "{\"Code\":-3, \"Reason\":\"吊销时间获取失败\"}";
                                    }
                                }
                                else if (ret != 0)
                                {
                                    return "{\"Code\":-3, \"Reason\":\"验证吊销列表失败!\"}";
                                }
                            }
                            else
                            {
                                return "{\"Code\":-3, \"Reason\":\"制章人证书超期制作电子印章\"}";
                            }
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("执行SESeal_VerifySESeal函数异常:" + ex.Message + "\r\n");
                            return "{\"Code\":-3, \"Reason\":\"解析制章人证书信息错误\"}";
                        }
                    }
                    else
                    {
                        return "{\"Code\":-3, \"Reason\":\"制章人证书信息错误\"}";
                    }
                    if (seseal != null &&
                        seseal.esealInfo != null &&
                        seseal.esealInfo.property != null &&
                        seseal.esealInfo.property.CertList != null &&
                        seseal.esealInfo.property.CertList.Count > 0)
                    {
                        if (!SM2CertOper.VerifyDatetimeValid(seseal.esealInfo.property.ValidStart, seseal.esealInfo.property.ValidEnd, DateTime.Now))
                        {
                            return "{\"Code\":-3, \"Reason\":\"电子印章不在有效期之内\"}";
                        }
                    }
                    else
                    {
                        return "{\"Code\":-3, \"Reason\":\"电子印章格式错误\"}";
                    }
                    strJson = "{\"Code\":0, \"Reason\":\"验证通过\"}";
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"验证失败\"}";
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-2, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行SESeal_VerifySESeal函数异常:" + ex.Message);
            }

            stopwatch.Stop();
            System.TimeSpan ts1 = stopwatch.Elapsed;

            MyLog.WritLog("执行SESeal_VerifySESeal: 结束，间隔毫秒数--" + ts1.TotalMilliseconds.ToString());
            MyLog.WritLog("执行SESeal_VerifySESeal: 结束，当前毫秒数--" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now));

            return strJson;
        }



        /// <summary>
        /// 从USBKEY得到电子印章
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <returns></returns>
        public static string SESeal_ReadUsbKeySESealXML(string devName, string cspName)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey mUkey = new Ukey(devName, cspName))
            {
                if (!mUkey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }
                byte[] filebytes = new byte[1024 * 100];
                int filebytesLen = 1024 * 100;
                int reLen = mUkey.ReadFileSESeal(filebytes, ref filebytesLen);


                byte[] SESealData = new byte[filebytesLen];
                Array.Copy(filebytes, SESealData, filebytesLen);

                if (reLen == 0)
                {
                    byte[] bXml = new byte[1024 * 60];

                    if (CardApi.SESealParse_SESealDataASNToXml(SESealData, SESealData.Length, ref bXml[0]))
                    {
                        strJson = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":" + JsonConvert.ToString(Encoding.UTF8.GetString(bXml).Trim('\0')) + "}";
                    }
                    else
                    {
                        strJson = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
                    }
                }
                else
                {
                    strJson = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
                }
            }

            return strJson;
        }

        /// <summary>
        /// 进行签名
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="cspName"></param>
        /// <param name="conatinerName"></param>
        /// <param name="data"></param>
        /// <param name="dataLen"></param>
        /// <returns></returns>
        public static string SESealSign_Signature(string devName, string cspName, string conatinerName, byte[] data, int dataLen)
        {
            // Logs a start timestamp and starts timing the whole signing call.
            MyLog.WritLog("执行SESealSign_Signature: 开始，当前时间--" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now));

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            try
            {
                // Checks the signer's certificate and the seal stored on the same key, verifies
                // the seal maker's certificate, hashes data, packs the to-be-signed structure,
                // signs it on the key and packs the final signature. Codes: -2 for device, read,
                // hash, packing or signing failures, -3 for seal checks, and -1 for an unexpected
                // exception.
                using (Ukey mUkey = new Ukey(devName, cspName))
                {
                    if (!mUkey.IsOpenDev)
                    {
                        MyLog.WritLog("执行SESealSign_Signature:打开设备失败");
                        return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                    }

                    // Reads the signer's certificate from conatinerName. A null result stops with
                    // Code -2 before the seal file is read.
                    X509Certificate2 cert = mUkey.ReadCertificate(conatinerName);
                    if (cert == null)
                    {
                        MyLog.WritLog("执行SESealSign_Signature:UKey没有证书");
                        return "{\"Code\":-2, \"Reason\":\"UKey没有证书\"}";
                    }

                    //1、获取印章数据
                    byte[] filebytes = new byte[1024 * 64];
                    // ReadFileSESeal returns the seal's length in filebytesLen. epbData then holds
                    // exactly that many bytes and is what the packing step receives.
                    int filebytesLen = 1024 * 64;

                    if (mUkey.ReadFileSESeal(filebytes, ref filebytesLen) != 0)
                    {
                        MyLog.WritLog("执行SESealSign_Signature:Ukey电子印章不存在");
                        return "{\"Code\":-2, \"Reason\":\"Ukey电子印章不存在\"}";
                    }

                    byte[] epbData = new byte[filebytesLen];
                    Array.Copy(filebytes, epbData, filebytesLen);

                    #region 验证印章格式
                    // The seal is parsed directly with SESSeal.GetInstance. The maker-certificate
                    // checks that follow match SESeal_VerifySESeal: root chain, validity at
                    // CreateDate, and revocation only after CreateDate.
                    SESSeal seseal = SESSeal.GetInstance(epbData);
                    if (seseal != null && seseal.signInfo != null && seseal.signInfo.Cert != ""
                        && seseal.esealInfo != null && seseal.esealInfo.property != null)
                    {
                        #region 制章人证书信任链验证,印章可用性验证
                        try
                        {
                            X509Certificate2 cert1 = new X509Certificate2(Convert.FromBase64String(seseal.signInfo.Cert));
                            string resion = "";
                            if (!VerifyCertRoot(cert1, ref resion))
                            {
                                MyLog.WritLog("执行SESealSign_Signature:验证制章人证书的信任链根证书失败," + resion);
                                return "{\"Code\":-3, \"Reason\":\"验证制章人证书的信任链根证书失败. " + resion + "\"}";
                            }

                            if (SM2CertOper.VerifyCertValid(cert1, seseal.esealInfo.property.CreateDate))
                            {
                                DateTime? crlDateTime = null;
                                int crlRet = VerifyCertCRLIsRevoked(cert1, SM2CertOper.GetCACrlFile(cert1), ref crlDateTime);
                                if (crlRet == -1)
                                {
                                    if (crlDateTime != null)
                                    {
                                        if (crlDateTime < seseal.esealInfo.property.CreateDate)
                                        {
                                            MyLog.WritLog("执行SESealSign_Signature:制章人证书被吊销之后制作的电子印章无效");
                                            return "{\"Code\":-3, \"Reason\":\"制章人证书被吊销之后制作的电子印章无效\"}";
                                        }
                                    }
                                    else
                                    {
                                        MyLog.WritLog("执行SESealSign_Signature:吊销时间获取失败");
                                        return "{\"Code\":-3, \"Reason\":\"吊销时间获取失败\"}";
                                    }
                                }
                                else if (crlRet != 0)
                                {
                                    MyLog.WritLog("执行SESealSign_Signature:验证吊销列表失败");
                                    return "{\"Code\":-3, \"Reason\":\"验证吊销列表失败!\"}";
                                }
                            }
                            else
                            {
                                MyLog.WritLog("执行SESealSign_Signature:制章人证书超期制作电子印章");
                                return "{\"Code\":-3, \"Reason\":\"制章人证书超期制作电子印章\"}";
                            }
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("执行SESealSign_Signature:函数异常:解析制章人证书信息错误," + ex.Message + "\r\n");
                            return "{\"Code\":-3, \"Reason\":\"解析制章人证书信息错误\"}";
                        }
                        #endregion
                    }
                    else
                    {
                        MyLog.WritLog("执行SESealSign_Signature:验证电子印章数据错误");
                        return "{\"Code\":-3, \"Reason\":\"验证电子印章数据错误\"}";
                    }
                    //判断印章格式
                    if (seseal == null ||
                        seseal.esealInfo == null ||
                        seseal.esealInfo.property == null ||
                        seseal.esealInfo.property.CertList == null ||
                        seseal.esealInfo.property.CertList.Count <= 0)
                    {
                        // A seal with no signer certificates listed cannot be used for signing.
                        MyLog.WritLog("执行SESealSign_Signature:电子印章格式错误");
                        return "{\"Code\":-3, \"Reason\":\"电子印章格式错误\"}";
                    }

                    #endregion


                    //3、对签名数据进行摘要
                    byte[] pbHashData = new byte[200];
                    // hashAlgType and signAlg are set per branch and passed to the packer. The OID
                    // branch uses signAlg 1, hashAlgType 32 and a digest from ComputeSM3, which
                    // takes the certificate as well as the data. Any other certificate uses
                    // signAlg 2, hashAlgType 100 and CertOper.ComputeHash.
                    int hashAlgType = 0;
                    int ret = -1;
                    int signAlg = 1;
                    if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid == "1.2.156.10197.1.501")
                    {
                        signAlg = 1;
                        try
                        {
                            // ComputeSM3 reports success with 1. A thrown exception is logged and
                            // leaves ret at -1, which the check below then treats as a hash
                            // failure.
                            ret = CardApi.ComputeSM3(cert.RawData, cert.RawData.Length, data, dataLen, pbHashData);
                        }
                        catch (Exception ex1)
                        {
                            MyLog.WritLog("执行SESealSign_Signature: ComputeSM3计算摘要失败:" + ex1.Message);
                        }
                        hashAlgType = 32;
                        if (ret != 1)
                        {
                            MyLog.WritLog("执行SESealSign_Signature:计算国密hash错误");
                            return "{\"Code\":-2, \"Reason\":\"计算国密hash错误\"}";
                        }
                    }
                    else
                    {
                        signAlg = 2;
                        // pbHashData is replaced by the array ComputeHash returns, so its length
                        // is whatever that method produces rather than 200 bytes.
                        pbHashData = CertOper.ComputeHash(data);
                        hashAlgType = 100;
                    }

                    //4、打包签章信息
                    byte[] epbSignatureData = new byte[512];
                    uint epbSignatureDataLen = 512;
                    byte[] asnData = new byte[1024 * 64];
                    int ansLen = 1024 * 64;

                    // The signing time is local time in yyyy-MM-dd HH:mm:ss. It goes into the
                    // structure as the time field and inside the elements JSON. SESealSign_Verify
                    // later parses the time field with Convert.ToDateTime.
                    string now1 = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    byte[] pbSignerCert = new byte[cert.RawData.Length];
                    Array.Copy(cert.RawData, pbSignerCert, cert.RawData.Length);

                    bool result = false;

                    try
                    {
                        // elements is a small JSON object with dataSize, the decimal text of
                        // dataLen, and dataSignDate; for example, dataLen 2048 gives dataSize
                        // "2048". A packing exception is logged and leaves result false, which
                        // leads to the packing-failure reply.
                        string elements = JsonConvert.SerializeObject(new Hashtable() { { "dataSize", dataLen.ToString() }, { "dataSignDate", now1 } });
                        result = CardApi.SESealParse_TBSSignDataToASN(epbData, filebytesLen, 1, Encoding.UTF8.GetBytes(now1),
                            pbHashData, hashAlgType, Encoding.UTF8.GetBytes(elements), pbSignerCert, pbSignerCert.Length, signAlg, ref asnData[0], ref ansLen);
                    }
                    catch (Exception ex1)
                    {
                        MyLog.WritLog("执行SESealSign_Signature: SESealParse_TBSSignDataToASN打包签章信息失败:" + ex1.Message);
                    }

                    if (result)
                    {
                        //5、签署数据
                        try
                        {
                            // Signs with mUkey.ContainerName, the container name held by the Ukey
                            // object, rather than with conatinerName directly. epbSignatureDataLen
                            // goes in as 512 and comes back as the signature length.
                            ret = mUkey.UKeySignature(mUkey.ContainerName.ToString(), asnData, ansLen, epbSignatureData, ref epbSignatureDataLen);
                        }
                        catch (Exception ex1)
                        {
                            MyLog.WritLog("执行SESealSign_Signature: UKeySignature失败:" + ex1.Message);
                            strJson = "{\"Code\":-2, \"Reason\":\"UKeySignature签署失败\"}";
                        }
                    }
                    else
                    {
                        MyLog.WritLog("执行SESealSign_Signature:asn打包签章信息失败");
                        return "{\"Code\":-2, \"Reason\":\"asn打包签章信息失败\"}";
                    }

                    // If UKeySignature threw, ret keeps its earlier value: 1 after the SM3 branch,
                    // or -1 otherwise. The else branch below then replaces the reply with the
                    // generic signing failure.
                    if (ret == 0)
                    {
                        byte[] pbEDataLen = new byte[1024 * 64];
                        int edataLen = 1024 * 64;

                        try
                        {
                            // Combines the unsigned structure with the signature into the final
                            // signed structure. It is written to a 64 KB buffer and returned
                            // Base64-encoded at its reported length.
                            result = CardApi.SESealParse_SESignatureToASNByUnSign(asnData, ansLen, epbSignatureData, (int)epbSignatureDataLen, ref pbEDataLen[0], ref edataLen);
                            if (result)
                            {
                                byte[] signedData = new byte[edataLen];
                                Array.Copy(pbEDataLen, signedData, edataLen);
                                strJson = "{\"Code\":0, \"Reason\":\"签署成功\", \"Data\":\"" + Convert.ToBase64String(signedData) + "\"}";
                            }
                            else
                            {
                                MyLog.WritLog("执行SESealSign_Signature:asn打包电子签章失败");
                                strJson = "{\"Code\":-2, \"Reason\":\"asn打包电子签章失败\"}";
                            }
                        }
                        catch (Exception ex1)
                        {
                            MyLog.WritLog("执行SESealSign_Signature:asn打包电子签章失败:" + ex1.Message);
                            strJson = "{\"Code\":-2, \"Reason\":\"asn打包电子签章失败\"}";
                        }
                    }
                    else
                    {
                        MyLog.WritLog("执行SESealSign_Signature:签署失败");
                        strJson = "{\"Code\":-2, \"Reason\":\"签署失败\"}";
                    }
                }

            }
            catch (Exception ex)
            {
                MyLog.WritLog("执行SESealSign_Signature: 签章异常," + ex.Message);
                strJson = "{\"Code\":-1, \"Reason\":\"签章异常: " + ex.Message + " \"}";
            }

            {
                // Runs after the try/catch on every path that did not return early, so early
                // returns leave no end-of-call log lines.
                stopwatch.Stop();
                System.TimeSpan ts1 = stopwatch.Elapsed;

                MyLog.WritLog("执行SESealSign_Signature: 结束，间隔毫秒数--" + ts1.TotalMilliseconds.ToString());
                MyLog.WritLog("执行SESealSign_Signature: 结束，当前时间--" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now));
            }
            return strJson;
        }

        /// <summary>
        /// 进行签名验证
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="sourceDataLen"></param>
        /// <param name="asnData"></param>
        /// <param name="asnDataLen"></param>
        /// <returns></returns>
        public static string SESealSign_Verify(byte[] sourceData, int sourceDataLen, byte[] asnData, int asnDataLen)
        {
            MyLog.WritLog("执行SESealSign_Verify: 开始，当前时间--" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now));

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string strJson = "{\"Code\":-1, \"Reason\":\"失败\"}";

            try
            {
                // Output buffers for the native decoder: each length argument goes in as the 64 KB
                // capacity and comes back as that part's length. signTime, extData and
                // propertyInfo have no length argument, so signTime is read up to its trailing
                // zeros.
                byte[] unSignedData = new byte[1024 * 64];
                int unSignedDataLen = 1024 * 64;
                byte[] signedData = new byte[1024 * 64];
                int signedDataLen = 1024 * 64;
                byte[] sealData = new byte[1024 * 64];
                int sealDataLen = 1024 * 64;
                byte[] signTime = new byte[1024 * 64];
                byte[] metaData = new byte[1024 * 64];
                int metaDataLen = 1024 * 64;
                byte[] extData = new byte[1024 * 64];
                byte[] signatureCert = new byte[1024 * 64];
                int signatureCertLen = 1024 * 64;
                byte[] propertyInfo = new byte[256];
                int signType = 0;

                // Splits asnData into the signed structure, signature value, signature type,
                // embedded seal, signing time, metadata, extra data and signer certificate.
                // Failure gives Code -1 with the parse-failure reason.
                if (CardApi.SESealParse_DecodeSESignatureASNData(asnData, asnDataLen,
                    ref unSignedData[0], ref unSignedDataLen, ref signedData[0], ref signedDataLen,
                    ref signType, ref sealData[0], ref sealDataLen, ref signTime[0], ref metaData[0], ref metaDataLen, ref extData[0], ref signatureCert[0], ref signatureCertLen, ref propertyInfo[0]))
                {
                    byte[] asnSealData = new byte[sealDataLen];
                    Array.Copy(sealData, asnSealData, sealDataLen);
                    // The embedded seal is checked before the signature: maker certificate
                    // present, a non-empty signer list, native seal verification, and the maker
                    // certificate chained to its root. Any failure gives Code -3.
                    SESSeal seseal = SESSeal.GetInstance(asnSealData);
                    if (seseal == null || seseal.signInfo == null || seseal.signInfo.Cert == ""
                          || seseal.esealInfo == null || seseal.esealInfo.property == null)
                    {
                        MyLog.WritLog("执行SESealSign_Verify:制章人证书信息错误");
                        return "{\"Code\":-3, \"Reason\":\"制章人证书信息错误\"}";
                    }
                    if (seseal.esealInfo.property.CertList == null ||
                        seseal.esealInfo.property.CertList.Count <= 0)
                    {
                        MyLog.WritLog("执行SESealSign_Verify:电子印章格式错误");
                        return "{\"Code\":-3, \"Reason\":\"电子印章格式错误\"}";
                    }
                    if (CardApi.SESealParse_VerifySESealASNData(asnSealData, asnSealData.Length) != 0)
                    {
                        MyLog.WritLog("执行SESealSign_Verify:验证电子印章数据错误");
                        return "{\"Code\":-3, \"Reason\":\"验证电子印章数据错误\"}";
                    }
                    string sealResion = "";
                    if (!VerifyCertRoot(new X509Certificate2(Convert.FromBase64String(seseal.signInfo.Cert)), ref sealResion))
                    {
                        MyLog.WritLog("执行SESealSign_Verify:验证制章人证书的信任链根证书失败," + sealResion);
                        return "{\"Code\":-3, \"Reason\":\"验证制章人证书的信任链根证书失败. " + sealResion + "\"}";
                    }


                    // Convert.ToDateTime parses with the current culture and throws on unreadable
                    // text, which the outer catch reports.
                    string signingTimeStr = Encoding.UTF8.GetString(signTime).Trim('\0');
                    DateTime signDateTime = Convert.ToDateTime(signingTimeStr);


                    // Each decoded part is copied out at its returned length, so comparisons and
                    // certificate parsing see only the real bytes.
                    byte[] pbMetaData = new byte[metaDataLen];
                    Array.Copy(metaData, pbMetaData, metaDataLen);

                    byte[] pbUnSignedData = new byte[unSignedDataLen];
                    Array.Copy(unSignedData, pbUnSignedData, unSignedDataLen);

                    byte[] pbSignvalue = new byte[signedDataLen];
                    Array.Copy(signedData, pbSignvalue, signedDataLen);

                    byte[] pbSignCert = new byte[signatureCertLen];
                    Array.Copy(signatureCert, pbSignCert, signatureCertLen);

                    X509Certificate2 cert = new X509Certificate2(pbSignCert);
                    // The signer must be one of the seal's listed certificates.
                    // X509Certificate.Equals compares issuer and serial number, so a reissued
                    // certificate with a new serial fails.
                    if (seseal != null &&
                        seseal.esealInfo != null &&
                        seseal.esealInfo.property != null &&
                        seseal.esealInfo.property.CertList != null &&
                        seseal.esealInfo.property.CertList.Count > 0)
                    {
                        bool isExist = false;
                        foreach (string str in seseal.esealInfo.property.CertList)
                        {
                            X509Certificate2 listCert = new X509Certificate2(Convert.FromBase64String(str));
                            if (listCert.Equals(cert))
                            {
                                isExist = true;
                            }
                        }
                        if (!isExist)
                        {
                            MyLog.WritLog("执行SESealSign_Verify:签章人证书不在电子印章签章人证书列表中");
                            return "{\"Code\":-3, \"Reason\":\"签章人证书不在电子印章签章人证书列表中\"}";
                        }
                    }
                    else
                    {
                        MyLog.WritLog("执行SESealSign_Verify:电子印章格式错误");
                        return "{\"Code\":-3, \"Reason\":\"电子印章格式错误\"}";
                    }
                    // Branches on the signer certificate's OID, as at signing. The OID branch
                    // verifies the signature over the signed structure (success is 1), then
                    // recomputes SM3 over the first sourceDataLen bytes of sourceData, with the
                    // signer certificate, and compares it with the metadata.
                    if (Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).SigAlgOid == "1.2.156.10197.1.501")
                    {
                        //1、使用HASH算法计算摘要
                        byte[] hashb = new byte[32];


                        if (CardApi.VerifySM2Signature(pbSignvalue, pbUnSignedData,
                            pbUnSignedData.Length, pbSignCert, pbSignCert.Length) == 1)
                        {
                            if (CardApi.ComputeSM3(pbSignCert, pbSignCert.Length, sourceData, sourceDataLen, hashb) == 1)
                            {
                                // If the signature verifies but the recomputed digest differs from
                                // the metadata, the signed bytes have changed; this gives Code -1.
                                if (ArrayUtility.IsEqual(hashb, pbMetaData))
                                {
                                    strJson = "{\"Code\":0, \"Reason\":\"签名验证成功,签名有效\"}";
                                }
                                else
                                {
                                    MyLog.WritLog("执行SESealSign_Verify:签名前后SM3哈希值不一致，数据被改动");
                                    strJson = "{\"Code\":-1, \"Reason\":\"签名前后SM3哈希值不一致，数据被改动\"}";
                                }
                            }
                            else
                            {
                                MyLog.WritLog("执行SESealSign_Verify:SM3哈希失败");
                                strJson = "{\"Code\":-1, \"Reason\":\"SM3哈希失败\"}";
                            }
                        }
                        else
                        {
                            MyLog.WritLog("执行SESealSign_Verify:SM3签名值验证失败");
                            strJson = "{\"Code\":-1, \"Reason\":\"SM3签名值验证失败\"}";
                        }
                    }
                    else
                    {
                        // Other algorithms: verify with CertOper.VerifyRSASign, then hash only the
                        // first sourceDataLen bytes with CertOper.ComputeHash and compare the
                        // result with the metadata.
                        if (CertOper.VerifyRSASign(pbSignCert, pbUnSignedData, pbSignvalue))
                        {
                            byte[] pbSourceData = new byte[sourceDataLen];
                            Array.Copy(sourceData, pbSourceData, sourceDataLen);
                            byte[] hashb = CertOper.ComputeHash(pbSourceData);
                            if (!ArrayUtility.IsEqual(hashb, pbMetaData))
                            {
                                MyLog.WritLog("执行SESealSign_Verify:签名前后SHA1哈希值不一致，数据被改动");
                                strJson = "{\"Code\":-1, \"Reason\":\"签名前后SHA1哈希值不一致，数据被改动\"}";
                            }
                            else
                            {
                                strJson = "{\"Code\":0, \"Reason\":\"签名验证成功,签名有效\"}";
                            }
                        }
                        else
                        {
                            MyLog.WritLog("执行SESealSign_Verify:SHA1签名值验证失败");
                            strJson = "{\"Code\":-1, \"Reason\":\"SHA1签名值验证失败\"}";
                        }
                    }
                }
                else
                {
                    MyLog.WritLog("执行SESealSign_Verify:解析签章数据格式失败");
                    strJson = "{\"Code\":-1, \"Reason\":\"解析签章数据格式失败\"}";
                }
            }
            catch (Exception ex)
            {
                strJson = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行SESealSign_Verify函数异常:" + ex.Message);
            }

            {
                // Stops timing and logs the elapsed time. Early returns above skip this block.
                stopwatch.Stop();
                System.TimeSpan ts1 = stopwatch.Elapsed;

                MyLog.WritLog("执行SESealSign_Verify: 结束，间隔毫秒数--" + ts1.TotalMilliseconds.ToString());
                MyLog.WritLog("执行SESealSign_Verify: 结束，当前时间--" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now));
            }
            return strJson;
        }

        /// <summary>
        /// 使用个人数字证书予以签名
        /// </summary>
        /// <param name="devName">硬件设备名称</param>
        /// <param name="cspName">CSP名称</param>
        /// <param name="paramSign">签名所需参数</param>
        /// <returns></returns>
        public static string SignPdfFile(string devName, string cspName, string paramSign)
        {
            return "";
        }

        #region 服务提供方

        /// <summary>
        /// 应用服务认证
        /// 根据appId及certSN返回授权用户信息
        /// </summary>
        /// <param name="url">服务地址</param>
        /// <param name="sealCode">印章编码</param>
        /// <param name="certSN">证书序列号</param>
        /// <returns></returns>
        public static string GetAuthUserInfo(string url, string sealCode, string certSN)
        {
            ReturnValBase rValBase = new ReturnValBase() { Code = -1, Reason = "获取授权用户信息失败" };

            try
            {
                // A null or empty url falls back to a built-in service address. The path
                // /GetAuthUserInfo is appended in either case.
                if (string.IsNullOrEmpty(url))
                    url = "http://localhost:4337/api/SESeal";

                // The body is a JSON object with a fixed appId, sealCode and certSN. The signature
                // below is computed over this exact serialized text.
                string json = JsonConvert.SerializeObject(new Hashtable() { { "appId", "YOUR_APP_ID" }, { "sealCode", sealCode }, { "certSN", certSN } });

                HttpHelper http = new HttpHelper();
                HttpItem item = new HttpItem()
                {
                    URL = url + "/GetAuthUserInfo",                       //URL     必需项    
                    Encoding = Encoding.UTF8,
                    Method = "post",//URL     可选项 默认为Get   
                    ContentType = "application/x-www-form-urlencoded;charset=utf8",//返回类型    可选项有默认值   
                    PostEncoding = Encoding.UTF8,
                    Postdata = json.Replace("+", "%2B"),
                };

                //请求前计算签名
                string signature = Convert.ToBase64String(CertOper.HMACSHA1_ComputeHash("YOUR_APP_SECRET", json));
                // The HMAC-SHA1 is computed over json before '+' is escaped as %2B, so the
                // receiver must check it against the decoded body. The escaping stops a
                // form-urlencoded reader from turning '+' into a space.
                item.Header.Add("Content-Signature", "HMAC-SHA1 " + signature);

                HttpResult result = http.GetHtml(item);

                //得到HTML代码  
                string html = result.Html;

                // Only an HTTP 200 reply is parsed, and the server's Code and Reason are then
                // passed through. Any other status keeps the default failure reply.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ReturnValBase returnVal = JsonConvert.DeserializeObject<ReturnValBase>(html);
                    if (returnVal.Code == 0)
                    {
                        rValBase = new ReturnValBase() { Code = 0, Reason = "成功" };
                    }
                    rValBase = new ReturnValBase() { Code = returnVal.Code, Reason = returnVal.Reason };
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown in a modal message box before being logged and returned, so
                // the call waits until the user closes the box.
                MessageBox.Show(ex.Message);
                MyLog.WritLog("执行GetAuthUserInfo函数异常:" + ex.Message);
                rValBase = new ReturnValBase() { Code = -1, Reason = ex.Message.Replace("\r\n", " ") };
            }

            return JsonConvert.SerializeObject(rValBase);
        }

        /// <summary>
        /// 印章服务器向应用服务上传印章操作日志
        /// 如果印章日志服务器无法访问需要重传。
        /// </summary>
        /// <param name="url">日志上传服务地址</param>
        /// <param name="signLog">文件签章日志</param>
        /// <returns></returns>
        public static string SendFileSignLog(string url, FileSignLog signLog)
        {
            ReturnValBase rValBase = new ReturnValBase() { Code = -1, Reason = "发送文件签章失败" };

            try
            {
                // signLog is serialized first and embedded as a string value, so fileSignLog in
                // the body is JSON text inside JSON, not a nested object.
                string singStr = JsonConvert.SerializeObject(signLog);
                string json = JsonConvert.SerializeObject(new Hashtable() { { "appId", "YOUR_APP_ID" }, { "fileSignLog", singStr } });

                HttpHelper http = new HttpHelper();
                HttpItem item = new HttpItem()
                {
                    URL = url + "/FileSign",                       //URL     必需项    
                    Encoding = Encoding.UTF8,
                    Method = "post",//URL     可选项 默认为Get   
                    ContentType = "application/x-www-form-urlencoded;charset=utf8",//返回类型    可选项有默认值   
                    PostEncoding = Encoding.UTF8,
                    Postdata = json.Replace("+", "%2B"),
                };

                //请求前计算签名
                string signature = Convert.ToBase64String(CertOper.HMACSHA1_ComputeHash("YOUR_APP_SECRET", json));
                // Uses the same HMAC-SHA1 header and '+' escaping as GetAuthUserInfo, with the
                // signature computed over the unescaped json.
                item.Header.Add("Content-Signature", "HMAC-SHA1 " + signature);

                HttpResult result = http.GetHtml(item);

                //得到HTML代码  
                string html = result.Html;
                // On HTTP 200, the server's Code and Reason are passed through. Any other status
                // keeps the default failure reply.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ReturnValBase returnVal = JsonConvert.DeserializeObject<ReturnValBase>(html);
                    if (returnVal.Code == 0)
                    {
                        rValBase = new ReturnValBase() { Code = 0, Reason = "成功" };
                    }
                    rValBase = new ReturnValBase() { Code = returnVal.Code, Reason = returnVal.Reason };
                }
            }
            catch (Exception ex)
            {
                // As in GetAuthUserInfo, a message box is shown before the error is logged.
                MessageBox.Show(ex.Message);
                rValBase = new ReturnValBase() { Code = -1, Reason = ex.Message };
                MyLog.WritLog("执行SendFileSignLog函数异常:" + ex.Message);
            }

            return JsonConvert.SerializeObject(rValBase);
        }

        /// <summary>
        /// 验证电子印章是否授权
        /// </summary>
        /// <param name="url"></param>
        /// <param name="userId"></param>
        /// <param name="certSn"></param>
        /// <returns></returns>
        public static string VerifySESealUser(string url, string userId, string certSn)
        {
            // The body is built by hand, with userId and certSn inserted as given. This method has
            // no try/catch, so network or parse exceptions reach the caller.
            string requestData = "{'userId':\"" + userId + "\", \"certSn\":\"" + certSn + "\"}";

            HttpHelper http = new HttpHelper();
            HttpItem item = new HttpItem()
            {
                URL = url + "/VerifySESealUser",           //URL     必需项    
                Encoding = null,
                Method = "post",          //URL     可选项 默认为Get   
                ContentType = "application/x-www-form-urlencoded",//返回类型    可选项有默认值   
                Postdata = requestData
            };

            CredentialCache wrapper = new CredentialCache();
            // Digest credentials are registered for url's URI and attached to the request.
            wrapper.Add(new Uri(url), "Digest", new NetworkCredential("YOUR_USER", "YOUR_PASSWORD"));

            item.ICredentials = wrapper;

            // The signature header is computed over requestData exactly as sent; there is no '+'
            // escaping here.
            string signature = Convert.ToBase64String(CertOper.HMACSHA1_ComputeHash("", requestData));
            item.Header.Add("Content-Signature", "HMAC-SHA1 " + signature);

            HttpResult result = http.GetHtml(item);

            //得到HTML代码  
            string html = result.Html;
            // On HTTP 200, server Code 0 becomes reason 成功, and other codes pass through with
            // their reason. Any other status returns Code -1.
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ReturnValBase returnVal = JsonConvert.DeserializeObject<ReturnValBase>(html);
                if (returnVal.Code == 0)
                {
                    return JsonConvert.SerializeObject(new ReturnValBase() { Code = 0, Reason = "成功" });
                }
                else
                {
                    return JsonConvert.SerializeObject(new ReturnValBase() { Code = returnVal.Code, Reason = returnVal.Reason });
                }
            }
            else
            {
                return JsonConvert.SerializeObject(new ReturnValBase() { Code = -1, Reason = "请求失败" });
            }
        }
        #endregion

        #region 证书申请

        /// <summary>
        /// 申请证书
        /// </summary>
        /// <param name="strCSPName"></param>
        /// <param name="alg">密钥类型RSA=0，ECC=1</param>
        /// <param name="subject"></param> 
        /// <returns></returns>
        public static string CreateRequestCSR(string strCSPName, int alg, string subject)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"创建证书申请失败\"}";

            byte[] containerName = new byte[256];
            byte[] csrBuffer = new byte[4000];
            uint csrBufferLen = 0;

            // alg is passed straight to CardApi. The CSR and the new container name come back in
            // fixed 4000- and 256-byte buffers. Both are decoded whole with Encoding.Default,
            // unlike the UTF-8 used elsewhere in this class.
            if (CardApi.CreateRequestCSR(strCSPName, alg, subject, ref containerName[0], ref csrBuffer[0], ref csrBufferLen) == 0)
            {
                strJson = "{\"Code\":0, \"Reason\":\"创建证书申请成功\", \"CSR\":\"" + Encoding.Default.GetString(csrBuffer) + "\", \"ContainerName\":\"" + Encoding.Default.GetString(containerName) + "\"}";
            }

            return strJson;
        }

        /// <summary>
        /// 在签名机上挂起CA签发的证书
        /// </summary>
        /// <param name="strCSPName"></param>
        /// <param name="strContainerName"></param>
        /// <param name="alg"></param>
        /// <param name="strCert"></param>
        /// <returns></returns>
        public static string InstallCertOffLine(string strCSPName, string strContainerName, int alg, StringBuilder strCert)
        {
            string strJson = "{\"Code\":-1, \"Reason\":\"安装失败\"}";

            // Succeeds only when the native call returns 0. strCert is passed on as received.
            if (CardApi.InstallCertOffLine(strCSPName, strContainerName, alg, strCert) == 0)
            {
                strJson = "{\"Code\":0, \"Reason\":\"成功安装证书到Key中\"}";
            }

            return strJson;
        }
        #endregion

        #region 证书操作
        /// <summary>
        /// 证书吊销状态验证
        /// </summary>
        /// <param name="cert">证书</param>
        /// <param name="crlFile">证书吊销列表</param>
        /// <returns></returns>
        public static int VerifyCertCRL01(X509Certificate2 cert, string crlFile)
        {
            int ret = -99;

            // Checks cert against the single CRL in crlFile with iTextSharp's
            // CertificateVerification at the current time. The return codes differ from
            // VerifyCertCRLIsRevoked: 1 means no problem, -1 revoked, -2 expired, and -99 any
            // other message, which is logged. There is no catch, so a missing or unreadable CRL
            // file throws to the caller.
            Org.BouncyCastle.X509.X509Certificate bCert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);

            ICollection<Org.BouncyCastle.X509.X509Crl> lst = new List<Org.BouncyCastle.X509.X509Crl>();
            Org.BouncyCastle.X509.X509CrlParser crlp = new Org.BouncyCastle.X509.X509CrlParser();
            using (FileStream fs = new FileStream(crlFile, FileMode.Open, FileAccess.Read))
            {
                lst.Add(crlp.ReadCrl(fs));
                String msg = iTextSharp.text.pdf.security.CertificateVerification.VerifyCertificate(bCert, lst, DateTime.Now);
                if (msg == null)
                {
                    ret = 1;
                    return ret;
                }
                else
                {
                    // The outcome is found by searching the message text for revoked or expired,
                    // so it depends on the wording of iTextSharp's messages.
                    if (msg.Contains("revoked"))
                    {
                        ret = -1;
                        MyLog.WritLog("证书被吊销。\r\n");
                    }
                    else if (msg.Contains("expired"))
                    {
                        ret = -2;
                        MyLog.WritLog("证书超期。\r\n");
                    }
                    else
                    {
                        MyLog.WritLog(msg + "\r\n");
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 验证证书的信任链
        /// </summary>
        /// <param name="cert">待验证的证书</param>
        /// <returns>true-信任     false-不信任</returns>
        public static bool VerifyCertRoot(X509Certificate2 cert, ref string errorinfo)
        {
            string sbError = "";
            Org.BouncyCastle.X509.X509Certificate bCert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);

            // The root certificate is looked up by the certificate's issuer DN through
            // SM2CertOper.GetCertRoot. An empty result returns false at once and leaves errorinfo
            // unchanged.
            string issuerDn = bCert.IssuerDN.ToString();
            string str = "";
            str = SM2CertOper.GetCertRoot(issuerDn);
            if (str == "")
            {
                return false;
            }
            //根证书                
            Org.BouncyCastle.X509.X509Certificate bCertRoot = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Encoding.UTF8.GetBytes(str));
            // The root text is parsed from its UTF-8 bytes. Both checks always run, so their
            // messages accumulate. CheckValidity tests the certificate's dates against now. Verify
            // succeeds only if the certificate was signed by the root's key, so a certificate
            // issued by an intermediate CA fails.
            bool bol = true;
            try
            {
                bCert.CheckValidity();
            }
            catch (Exception ex)
            {
                bol = false;
                sbError += "\n证书检查失败！" + ex.Message;
            }
            try
            {
                AsymmetricKeyParameter publickey = bCertRoot.GetPublicKey();
                bCert.Verify(publickey);
            }
            catch (Exception ex)
            {
                bol = false;
                sbError += "\n根证书验证失败！" + ex.Message;
            }
            // errorinfo receives the accumulated messages, which are empty when both checks pass.
            if (sbError != null || sbError != "")
            {
                errorinfo = sbError;
            }
            return bol;
        }

        /// <summary>
        /// 证书吊销状态验证
        /// </summary>
        /// <param name="cert">待验证的证书</param>
        /// <param name="crlFile">证书吊销列表文件</param>
        /// <returns>-1:证书已吊销  -99：未知状态  0：未吊销</returns>
        public static int VerifyCertCRLIsRevoked(X509Certificate2 cert, string crlFile, ref DateTime? revokeDatetime)
        {
            // Results: 0 means not listed; -1 means revoked, with revokeDatetime set to the
            // entry's date; -97 means a missing CRL file could not be downloaded; -99 means an
            // exception, which is logged. revokeDatetime is left untouched unless the certificate
            // is revoked.
            int ret = -99;
            try
            {
                Org.BouncyCastle.X509.X509Certificate bCert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);

                ICollection<Org.BouncyCastle.X509.X509Crl> lst = new List<Org.BouncyCastle.X509.X509Crl>();
                Org.BouncyCastle.X509.X509CrlParser crlp = new Org.BouncyCastle.X509.X509CrlParser();
                // A missing CRL is downloaded by issuer name into crlFile after a fixed folder is
                // created. An existing file is used as is.
                if (!File.Exists(crlFile))
                {
                    if (!Directory.Exists("C:\\tmp"))
                    {
                        Directory.CreateDirectory("C:\\tmp");
                    }

                    if (!SM2CertOper.DownloadCACrlFile(cert.IssuerName.Name, crlFile))
                    {
                        return -97;
                    }
                }
                //读取证书吊销列表
                using (FileStream fs = new FileStream(crlFile, FileMode.Open, FileAccess.Read))
                {
                    lst.Add(crlp.ReadCrl(fs));
                    // Only one CRL is loaded, so the loop checks that one. The revocation entry is
                    // looked up by serial number to get its date.
                    foreach (Org.BouncyCastle.X509.X509Crl crlc in lst)
                    {
                        if (crlc.IsRevoked(bCert))
                        {
                            Org.BouncyCastle.X509.X509CrlEntry entry = crlc.GetRevokedCertificate(bCert.SerialNumber);
                            revokeDatetime = entry.RevocationDate;
                            return -1;//证书被吊销
                        }
                    }
                    ret = 0;
                }
            }
            catch (Exception ex)
            {
                MyLog.WritLog("执行VerifyCertCRLIsRevoked函数异常:" + ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// 国密证书签名数据转ASN结构
        /// </summary>
        /// <param name="cipherData"></param>
        /// <returns></returns>
        public static byte[] CipherAsnEncode(byte[] cipherData, bool isHeigh = false)
        {
            // Input layout: R and S each sit in a 64-byte slot at offsets 0 and 64, Hash is 32
            // bytes at 128, 4 bytes at 160 are skipped, and Cipher runs from 164 to the end. Input
            // of 164 bytes or fewer returns null. With isHeigh, R and S are read from the second
            // 32 bytes of each slot. For example, a 200-byte input gives Hash 128–159 and a
            // 36-byte Cipher from 164–199.
            if (cipherData == null || cipherData.Length <= 164)
            {
                return null;
            }

            int nl = 0;
            if (isHeigh)
            {
                nl = 32;
            }

            byte[] R = new byte[32];
            byte[] S = new byte[32];
            byte[] Hash = new byte[32];
            byte[] Cipher = new byte[cipherData.Length - 164];
            for (int i = 0; i < 32; ++i)
            {
                R[i] = cipherData[i + nl];
                S[i] = cipherData[i + 64 + nl];
                Hash[i] = cipherData[i + 64 + 64];
            }

            for (int i = 0; i < cipherData.Length - 164; ++i)
                Cipher[i] = cipherData[i + 64 + 64 + 32 + 4];

            // The four parts are DER-encoded through EncryptCipherInfo.
            return new EncryptCipherInfo(R, S, Hash, Cipher).GetDerEncoded();
        }

        /// <summary>
        /// 国密证书二进制签名数据ASN结构转原结构
        /// </summary>
        /// <param name="asn"></param>
        /// <returns></returns>
        public static byte[] CipherAsnDecode(byte[] asn, bool isHeigh = false)
        {
            // Reverses CipherAsnEncode. Returns null if the ASN.1 does not parse or any of the
            // four parts is missing.
            EncryptCipherInfo cipherInfo = EncryptCipherInfo.GetInstance(asn);
            if (cipherInfo != null)
            {
                byte[] R = cipherInfo.GetR();
                byte[] S = cipherInfo.GetS();
                byte[] Hash = cipherInfo.GetHash();
                byte[] Cipher = cipherInfo.GetCipher();
                if (R != null && S != null && Hash != null && Cipher != null)
                {
                    int nl = 0;
                    if (isHeigh)
                        nl = 32;

                    // The total length is 64*2+32+4+Cipher.Length; for example, 36 cipher bytes
                    // give 200. R and S go at offset nl inside their 64-byte slots, and the other
                    // 32 bytes of each slot stay zero. R, S and Hash must each hold at least 32
                    // bytes for these copies.
                    byte[] cipherData = new byte[(int)(64 * 2 + 32 + 4 + Cipher.Length)];
                    Array.Copy(R, 0, cipherData, 0 + nl, 32);
                    Array.Copy(S, 0, cipherData, 64 + nl, 32);
                    Array.Copy(Hash, 0, cipherData, 64 * 2, 32);
                    Array.Copy(Cipher, 0, cipherData, 64 * 2 + 32 + 4, Cipher.Length);
                    // The cipher length is written from offset 160 using the bytes of
                    // ArrayUtility.IntToHex. The encoder skips these bytes and takes the cipher
                    // length from the input size.
                    byte[] len = ArrayUtility.IntToHex(Cipher.Length);
                    for (int i = 0; i < len.Length; ++i)
                    {
                        cipherData[64 * 2 + 32 + i] = len[i];
                    }

                    return cipherData;
                }
                else
                    return null;
            }
            else
                return null;
        }
        #endregion
    }
}
