/*
 * Gathers static entry points that work with USB keys through CardApi and Ukey, with the seal
 * encoding functions of that native interface, and with a remote HTTP service; most of them report
 * results as JSON text with Code and Reason. Discovery starts at UsbKeyIsEnable, which lists CSPs
 * and devices and reads each key's certificates, seal information file and product authorization
 * into UKeyInfo objects. VerifyUsbKeyAuth and GetUSBKeyAuthInfo parse its output, let the user
 * choose a certificate and find the key holding it. Signing packs seal, hash and certificate into
 * to-be-signed ASN.1, signs it on the key and adds the signature; SESealSign_Verify decodes and
 * checks that result.
 */
using CAPICOM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalriza.Common;
using Zalriza.License;
using Zalriza.SESeal.asn1;
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Collections;


namespace Zalriza.SESeal
{
    public class SESealOper
    {
        // 电子印章信息的XML格式模板
        public static string GetSealInfoDataFormat(string productName)
        {
            // Returns a composite format string with placeholders {0} to {24} for string.Format.
            // The product name is inserted at once, so any braces in it become part of the format
            // and must be doubled to survive formatting.
            StringBuilder sb = new StringBuilder();
            sb.Append("<eseal>");
            sb.Append("<esealInfo>");
            sb.Append("<header>");
            sb.Append("<sesID>ES</sesID>");
            sb.Append("<version>1</version>");
            sb.Append("<makerid>" + productName + "</makerid>");
            sb.Append("</header>");
            sb.Append("<esID>{0}</esID>");
            sb.Append("<property>");
            sb.Append("<type>{1}</type><name>{2}</name><sealCertSN>{3}</sealCertSN>");
            sb.Append("<certList>{4}</certList>");
            sb.Append("<createDate>{5}</createDate><validStart>{6}</validStart><validEnd>{7}</validEnd><userRight>{8}</userRight>");
            sb.Append("</property>");
            sb.Append("<picture>");
            sb.Append("<type>{9}</type><data>{10}</data><width>{11}</width><height>{12}</height>");
            sb.Append("</picture>");
            // Placeholders {13} to {21} fill the physical seal fields inside extDatas, the layout
            // that SESSealInfo.LoadByXML handles specially when it finds PhysicalSealInfo.
            sb.Append("<extDatas>");
            sb.Append("<PhysicalSealInfo>");
            sb.Append("<phySealCode>{13}</phySealCode><phySealName>{14}</phySealName><phyApprDept>{15}</phyApprDept><phyApprDate>{16}</phyApprDate><enterprise>{17}</enterprise><orgCodeCert>{18}</orgCodeCert><legalPerson>{19}</legalPerson><sealWidth>{20}</sealWidth><sealHeight>{21}</sealHeight>");
            sb.Append("</PhysicalSealInfo>");
            sb.Append("</extDatas>");
            sb.Append("</esealInfo>");
            sb.Append("<signInfo>");
            // {22} to {24} fill the signature part: certificate, signature algorithm and signature
            // data.
            sb.Append("<cert>{22}</cert><signatureAlgorithm>{23}</signatureAlgorithm><signData>{24}</signData>");
            sb.Append("</signInfo>");
            sb.Append("</eseal>");
            return sb.ToString();
        }

        public static string GetUSBKeyAuthInfo()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";

            ret = SESealOper.UsbKeyIsEnable();
            // UsbKeyIsEnable puts the number of keys found in Code, so only a positive Code comes
            // with a Data array; its 0 and -1 results are returned unchanged.
            JObject jret = (JObject)JsonConvert.DeserializeObject(ret);
            if (jret != null && int.Parse(jret["Code"].ToString()) > 0)
            {
                // Data is serialized again and parsed into UKeyInfo objects to reuse the fields
                // UsbKeyIsEnable filled in.
                string UkeyListStr = JsonConvert.SerializeObject(jret["Data"]);
                List<UKeyInfo> ukeys = JsonConvert.DeserializeObject<List<UKeyInfo>>(UkeyListStr);
                if (ukeys.Count < 1)
                {
                    return ret;
                }
                // Every container certificate that imports goes into one CAPICOM collection for
                // the selection step; one that fails to import is logged and skipped.
                CAPICOM.CertificatesClass certs = new CAPICOM.CertificatesClass();
                foreach (UKeyInfo ukeyInfo in ukeys)
                {
                    foreach (ContainerInfo conInfo in ukeyInfo.ContainerInfos)
                    {
                        try
                        {
                            CertificateClass certClass = new CAPICOM.CertificateClass();
                            certClass.Import(conInfo.CertDataBase64);
                            certs.Add(certClass);
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("GetUSBKeyAuthInfo中,解析证书失败:" + ex.Message);
                        }
                    }
                }
                Certificate mycert = null;
                // With several certificates the user picks one in CAPICOM's single-selection
                // dialog, and an empty selection counts as cancel. CAPICOM collections are indexed
                // from 1, so [1] is the first item.
                if (certs.Count > 1)
                {
                    Certificates selectedCerts = certs.Select("", "", false);
                    if (selectedCerts.Count > 0)
                    {
                        mycert = (Certificate)selectedCerts[1];
                    }
                    else
                    {
                        return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                    }
                }
                else if (certs.Count == 1)
                {
                    // A single certificate is used without asking the user.
                    mycert = (Certificate)certs[1];
                }
                else
                {
                    return "{\"Code\":-1, \"Reason\":\"读取证书失败!\"}";
                }
                string containerName = "";
                string UkeyDevName = "";
                string UkeyCsp = "";
                string sesealID = "";
                string sesealName = "";
                string subjectName = "";
                string certSN = "";
                string rawData = "";
                string ProductAuth = "";
                string ProductAuthValid = "";
                // The chosen certificate is matched back to its key and container by comparing
                // serial number strings; if several containers hold the same serial number, the
                // last match wins.
                foreach (UKeyInfo ukeyInfo in ukeys)
                {
                    foreach (ContainerInfo conInfo in ukeyInfo.ContainerInfos)
                    {
                        try
                        {
                            CertificateClass certClass = new CAPICOM.CertificateClass();
                            certClass.Import(conInfo.CertDataBase64);

                            if (certClass.SerialNumber == mycert.SerialNumber)
                            {
                                containerName = conInfo.ContainerName;
                                rawData = conInfo.CertDataBase64;
                                certSN = certClass.SerialNumber;
                                subjectName = certClass.SubjectName;

                                UkeyDevName = ukeyInfo.UKeyDevName;
                                UkeyCsp = ukeyInfo.UKeyCSP;
                                // Seal ID and name come from the seal information file that
                                // UsbKeyIsEnable parsed, when one was read. GetESID throws when
                                // that file had no esID; the catch logs it, and fields already set
                                // for this container stay.
                                if (ukeyInfo.sealInfo != null)
                                {
                                    sesealID = ukeyInfo.sealInfo.GetESID();
                                    if (ukeyInfo.sealInfo.GetPropertyInfo() != null)
                                        sesealName = ukeyInfo.sealInfo.GetPropertyInfo().GetName();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("GetUSBKeyAuthInfo中,解析证书失败:" + ex.Message);
                        }
                    }
                }

                // 产品授权
                string ukeyAuthInfo = "";
                string ukeySerialNumber = "";
                // Authorization is read only when a matching key was found; otherwise ProductAuth,
                // ProductAuthValid, ukeyAuthInfo and the key serial number stay empty.
                if (UkeyCsp != "" && UkeyDevName != "")
                {
                    using (Ukey myUKey = new Ukey(UkeyDevName, UkeyCsp))
                    {
                        RegisterInformationV2 rcV2 = myUKey.ReadFromXml();
                        if (rcV2 != null)
                        {
                            ProductAuth = rcV2.LevelOfProducts;
                            ProductAuthValid = rcV2.ValidOfProducts;
                        }
                        // rcV2 is serialized even when it is null, which gives the JSON literal
                        // null.
                        ukeyAuthInfo = JsonConvert.SerializeObject(rcV2);
                        ukeySerialNumber = myUKey.ReadSerialId();
                    }
                }

                // Values are placed between quotes as they are, and UKeyAuthInfo is inserted as
                // raw JSON, not as a quoted string.
                return "{\"Code\":0, \"Reason\":\"获取成功\", "
                    + " \"CertSN\":\"" + certSN + "\", "
                    + " \"UKeySerialNumber\":\"" + ukeySerialNumber + "\", "
                    + " \"SubjectName\":\"" + subjectName + "\", "
                    + " \"SESealID\":\"" + sesealID + "\", "
                    + " \"SESealName\":\"" + sesealName + "\", "
                    + " \"DevName\":\"" + UkeyDevName + "\", "
                    + " \"CspName\":\"" + UkeyCsp + "\", "
                    + " \"ContainerName\":\"" + containerName + "\", "
                    + " \"CertRawData\":\"" + rawData + "\", "
                    + " \"ProductAuth\":\"" + ProductAuth + "\", "
                    + " \"ProductAuthValid\":\"" + ProductAuthValid + "\", "
                    + " \"UKeyAuthInfo\":" + ukeyAuthInfo + "}";
            }

            return ret;
        }

        public static string UKeyChangPassword(string devName, string cspName)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"修改密码失败\"}";
            try
            {
                using (Ukey ukey = new Ukey(devName, cspName))
                {
                    // retries is passed by reference and read back after the call; 1000 is only
                    // its starting value, and 0 afterwards is treated as a locked key.
                    uint retries = 1000;
                    int ret4 = ukey.ChangeUserPin(ref retries);
                    // Outcomes: 0 is success; nonzero with retries 0 reports a locked key; -1 with
                    // retries left keeps the generic failure text; any other nonzero result
                    // reports the remaining retries.
                    if (ret4 == 0)
                        ret = "{\"Code\":0, \"Reason\":\"修改密码成功\"}";
                    else if (ret4 != 0 && retries == 0)
                        ret = "{\"Code\":-1, \"Reason\":\"修改密码失败！该Key已经锁住，请联系我们进行解锁！\"}";
                    else if (ret4 != -1)
                        ret = "{\"Code\":-1, \"Reason\":\"修改密码失败！可重试次数：" + retries + "\"}";
                }
            }
            catch (Ukey.ReadError ex)
            {
                // Ukey.ReadError is caught on its own but produces the same message form as any
                // other exception.
                ret = "{\"Code\":-1, \"Reason\":\"修改密码失败！" + ex.Message + "\"}";
            }
            catch (Exception ex)
            {
                ret = "{\"Code\":-1, \"Reason\":\"修改密码失败！" + ex.Message + "\"}";
            }
            return ret;
        }

        public string GetSESealID(string seseal)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(seseal);
                // Only the first esealInfo element in document order is read; malformed XML or any
                // exception gives an empty string.
                IEnumerator ienum = doc.GetElementsByTagName("esealInfo").GetEnumerator();
                ienum.MoveNext();
                XmlElement esealInfo = (XmlElement)ienum.Current;
                return RegisterInformationV2.ReadText(esealInfo, "esID");
            }
            catch (Exception)
            {
                return "";
            }
        }




        #region test
        public static string VerifyLocalCertAuth()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"验证本地证书失败\"}";
            //先从UsbKey中验证
            string usbVerify = SESealOper.VerifyUsbKeyAuth();
            // A USB key result with Code 0 is returned first; any other result falls back to
            // CertOper.GetMyCertBase64, whose text is returned unchanged.
            JObject jret = (JObject)JsonConvert.DeserializeObject(usbVerify);
            if (jret != null && jret["Code"].ToString() == "0")
            {

                return usbVerify;

            }

            //如果不成功，再从本机证书中验证
            ret = CertOper.GetMyCertBase64();
            return ret;
        }
        public static string CertLogin()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"登录失败\"}";
            string verifyData = VerifyLocalCertAuth();

            JObject jret = (JObject)JsonConvert.DeserializeObject(verifyData);
            // Only Code 0 passes through; every other outcome becomes the generic login failure,
            // and the inner reason is dropped.
            if (jret != null && jret["Code"].ToString() == "0")
            {
                return verifyData;

            }
            return ret;
        }

        // 设置了密码，通过密码进入系统
        public static string CertLoginByPassword(string devName, string cspName, string conName, string password)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            // The using block disposes the Ukey on every return path, the early -2 return
            // included.
            using (Ukey ukey = new Ukey(devName, cspName))
            {
                // -2 separates a device that could not be opened from a wrong PIN, which gives -1.
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                // VerifyUserPin returns 0 on success; -100 keeps the generic failure text, and any
                // other value is reported as the number of attempts left.
                int ret4 = ukey.VerifyUserPin(password);
                ret = "{\"Code\":-1, \"Reason\":\"验证密码失败\"}";
                if (ret4 == 0)
                {

                    try
                    {
                        // Certificate fields are copied into a ContainerInfo, which is serialized
                        // as the CertInfo object; both dates use the yyyy-MM-dd HH:mm:ss pattern.
                        ContainerInfo containerInfo = new ContainerInfo();
                        X509Certificate2 cert = ukey.ReadCertificate(conName);
                        // The container name is the one the Ukey holds after ReadCertificate, not
                        // the conName argument.
                        containerInfo.ContainerName = ukey.ContainerName.ToString();
                        containerInfo.CertDataBase64 = Convert.ToBase64String(cert.RawData);
                        containerInfo.PublicKey = cert.GetPublicKeyString();
                        containerInfo.CertSN = cert.SerialNumber;
                        containerInfo.Issuer = cert.Issuer;
                        containerInfo.Subject = cert.Subject;
                        containerInfo.SubjectName = cert.SubjectName.Name;
                        containerInfo.SignatureAlgorithm = cert.SignatureAlgorithm.ToString();
                        containerInfo.IssuerName = cert.IssuerName.Name;
                        containerInfo.BeginVaildDate = cert.NotBefore.ToString("yyyy-MM-dd HH:mm:ss");
                        containerInfo.EndVaildDate = cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");

                        // 产品授权
                        string ProductAuth = "";
                        string ProductAuthValid = "";
                        RegisterInformationV2 rcV2 = ukey.ReadFromXml();
                        if (rcV2 != null)
                        {
                            //赋值
                            ProductAuth = rcV2.LevelOfProducts;
                            ProductAuthValid = rcV2.ValidOfProducts;
                        }

                        // 读取印章信息 
                        byte[] byteSealInfo = new byte[102400];
                        // The seal information file is read into a fixed 100 KiB buffer (102400
                        // bytes); bytes past the file's end stay zero.
                        int retSealInfo = ukey.ReadFileSealInfo(byteSealInfo);
                        if (retSealInfo == 0)
                        {
                            string sesID = "";
                            string containerInfoStr = JsonConvert.SerializeObject(containerInfo);
                            XmlDocument doc = new XmlDocument();
                            // Trailing NUL bytes are trimmed, and the text is wrapped in a root so
                            // that several top-level elements in the file still parse.
                            doc.LoadXml("<root>" + Encoding.UTF8.GetString(byteSealInfo).Trim('\0') + "</root>");
                            // The conditions hold for any document that loaded, so the first
                            // esealInfo element is looked up whenever parsing succeeded.
                            if (doc != null && doc.GetElementsByTagName("esealInfo") != null && doc.GetElementsByTagName("esealInfo").GetEnumerator() != null)
                            {
                                IEnumerator ienum = doc.GetElementsByTagName("esealInfo").GetEnumerator();
                                ienum.MoveNext();
                                XmlElement esealInfo = (XmlElement)ienum.Current;
                                sesID = RegisterInformationV2.ReadText(esealInfo, "esID");
                            }


                            // The whole wrapped document is converted by Json.NET's XML
                            // conversion, so the SESeal field is an object with a root property
                            // holding the file's elements.
                            string sealListXmlStr = JsonConvert.SerializeXmlNode(doc);
                            return "{\"Code\":0, \"Reason\":\"登录成功\", "
                             + " \"CertSN\":\"" + containerInfo.CertSN + "\", "
                             + " \"SubjectName\":\"" + containerInfo.SubjectName + "\", "
                             + " \"SESealID\":\"" + sesID + "\", "             // esID
                             + " \"ProductAuth\":\"" + ProductAuth + "\", "
                             + " \"ProductAuthValid\":\"" + ProductAuthValid + "\", "
                             + " \"CertInfo\":" + containerInfoStr + ", "
                             + " \"SESeal\":" + sealListXmlStr + "}";
                        }
                        // Reached only when the seal information file could not be read; a valid
                        // PIN and certificate alone do not produce Code 0.
                        ret = "{\"Code\":-2, \"Reason\":\"读取电子印章信息失败\"}";
                    }
                    catch (System.Exception ex)
                    {
                        MyLog.WritLog("执行CertLoginByPassword函数异常:" + ex.Message);
                        // Line breaks in the message are replaced so the text stays on one line
                        // inside the quoted Reason.
                        ret = "{\"Code\":-1, \"Reason\":\"登录失败" + ex.Message.Replace("\r\n", " ") + "\"}";
                    }

                }
                else if (ret4 != -100)
                {
                    ret = "{\"Code\":-1, \"Reason\":\"PIN码输入错误，剩余次数：" + ret4 + "次\"}";
                }
            }
            return ret;
        }

        public static string GetLocalSignCert()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // Builds the certificate from the bytes SM2CertOper.GetSM2TestPublickey returns
                // and hands back its raw bytes as base64.
                X509Certificate2 cer = new X509Certificate2(SM2CertOper.GetSM2TestPublickey());

                string buffer = Convert.ToBase64String(cer.RawData);

                ret = "{\"Code\":0, \"Reason\":\"获取成功\", \"Data\":\"" + buffer + "\"}";
            }
            catch (System.Exception ex)
            {
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                MyLog.WritLog("执行GetLocalSignCert函数失败:" + ex.Message);
            }

            return ret;
        }

        public static string LocalCertSignData(string UnSignedData)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"异常失败\"}";
            try
            {
                byte[] sourceData = Encoding.UTF8.GetBytes(UnSignedData);
                // Signs the UTF-8 bytes of the text with the key bytes from
                // SM2CertOper.GetSM2TestPrivatekey; an empty signature counts as failure.
                byte[] privatekey = SM2CertOper.GetSM2TestPrivatekey();
                byte[] sign = SM2CertOper.SignatureSM2(sourceData, privatekey, "sesealca");
                if (sign.Length != 0)
                {
                    string signedData = Convert.ToBase64String(sign);
                    ret = "{\"Code\":0, \"Reason\":\"签名成功\", \"Data\":\"" + signedData + "\"}";
                }
                else
                {
                    ret = "{\"Code\":-1, \"Reason\":\"签名失败\"}";
                }
            }
            catch (System.Exception ex)
            {
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                Zalriza.Common.MyLog.WritLog("执行LocalCertSignData函数失败:" + ex.Message);
            }
            return ret;
        }


        // 获取签名证书
        public static string GetUKeySignCert(string devName, string cspName, string conName)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {

                using (Ukey ukey = new Ukey(devName, cspName))
                {
                    // A 0 result means success, after which the certificate is read from the
                    // static Ukey._curX509Certificate2, shared by all Ukey instances; a null there
                    // is reported as a lost certificate.
                    int ret1 = ukey.ReadCertificateBase64(conName);
                    if (ret1 == 0)
                    {
                        if (Ukey._curX509Certificate2 != null)
                        {
                            string buffer = Convert.ToBase64String(Ukey._curX509Certificate2.RawData);

                            ret = "{\"Code\":0, \"Reason\":\"获取成功\", \"Data\":\"" + buffer + "\"}";

                        }
                        else
                            ret = "{\"Code\":-1, \"Reason\":\"证书丢失\"}";

                    }
                    else
                    {
                        ret = "{\"Code\":-1, \"Reason\":\"获取失败\"}";
                    }
                }

            }
            catch (System.Exception ex)
            {
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                Zalriza.Common.MyLog.WritLog("执行GetUKeySignCert函数失败:" + ex.Message);
            }
            return ret;
        }

        // 验证签名证书
        public static string CheckCertValid(string CertBase64)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // 用户签名证书
                byte[] certdata = Convert.FromBase64String(CertBase64);
                X509Certificate2 cert = new X509Certificate2(certdata);
                // TimeSpan.Days truncates toward zero, so a certificate that starts in 20 hours
                // gives Days 0 and passes this check.
                TimeSpan span1 = cert.NotBefore - DateTime.Now;
                if (span1.Days > 0)
                {
                    ret = "{\"Code\":-1, \"Reason\":\"您的证书尚未生效!距离生效日期还剩" + span1.Days + "天\"}";
                    return ret;
                }
                TimeSpan span = cert.NotAfter - DateTime.Now;
                // The days left decide the outcome. More than 60 gives Code 0; 0 to 60 gives an
                // expiry warning; -1 to -44 reports expiry; -45 or fewer reports expiry past the
                // last day of use. For example, 70 days left gives Code 0, and 10.5 days past
                // gives Days -10 and a reported expiry of 10 days.
                if (span.Days > -45)
                {

                    if (span.Days >= 0 && span.Days <= 60)
                        ret = "{\"Code\":-1, \"Reason\":\"您的证书还有" + span.Days + "天过期，请尽快更新!\"}";
                    else if (span.Days < 0)
                        ret = "{\"Code\":-1, \"Reason\":\"您的证书已过期" + (-span.Days) + " 天，请尽快更新!\"}";
                    else
                        ret = "{\"Code\":0, \"Reason\":\"证书在有效期内\"}";

                    return ret;
                }

                ret = "{\"Code\":-1, \"Reason\":\"您的证书已过期" + (-span.Days) + " 天，超过了最后使用期限,请尽快更新!\"}";
            }
            catch (System.Exception ex)
            {
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                Zalriza.Common.MyLog.WritLog("执行CheckCertValid函数失败:" + ex.Message);
            }

            return ret;
        }

        // 验证签名
        public static string VerifySignedData(string certBase64, string data, string signedDataBase64)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"调用失败\"}";
            try
            {
                byte[] recvdata = Encoding.UTF8.GetBytes(data);
                byte[] retSignedData = Convert.FromBase64String(signedDataBase64);
                byte[] UserCert = Convert.FromBase64String(certBase64);

                // 验证签名
                bool r = SM2CertOper.VerifySM2(recvdata, retSignedData, UserCert);
                if (r)
                    ret = "{\"Code\":0, \"Reason\":\"验证成功\"}";
                else
                    ret = "{\"Code\":-1, \"Reason\":\"SM2签名验证失败\"}";
            }
            catch (System.Exception ex)
            {
                // Unlike the other handlers, this one keeps line breaks in the message.
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message + "\"}";
                Zalriza.Common.MyLog.WritLog("执行VerifySignedData函数失败:" + ex.Message);
            }

            return ret;
        }

        // UKey中带证书签名
        public static string UKeySignedData(string devName, string cspName, string conName, string UnSignedData)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"验证失败\"}";

            try
            {
                // 测试签名验签
                byte[] sourceData = Encoding.UTF8.GetBytes(UnSignedData);

                using (Ukey ukey = new Ukey(devName, cspName))
                {
                    // The signature buffer holds 200 bytes. signlen goes in as 200 and comes back
                    // as the actual signature length, which limits the copy.
                    byte[] sign = new byte[200];//预留200个字节存储签名值
                    uint signlen = 200;
                    int ret2 = ukey.SM2Signature(conName, sourceData, sourceData.Length, sign, ref signlen);
                    if (ret2 == 0)
                    {
                        byte[] retSignedData = new byte[signlen];
                        Array.Copy(sign, retSignedData, signlen);
                        string signedData = Convert.ToBase64String(retSignedData);
                        // 证书原始数据
                        string certBase64 = Convert.ToBase64String(Ukey._curX509Certificate2.RawData);
                        VerifySignedData(certBase64, UnSignedData, signedData);
                        ret = "{\"Code\":0, \"Reason\":\"签名成功\", \"Data\":\"" + signedData + "\", \"SignCertBase64\":\"" + certBase64 + "\"}";
                    }
                    else
                        ret = "{\"Code\":-1, \"Reason\":\"签名失败\"}";
                }
            }
            catch (System.Exception ex)
            {
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                Zalriza.Common.MyLog.WritLog("执行UKeySignedData函数失败:" + ex.Message);
            }
            return ret;
        }
        #endregion


        #region UKEY认证


        public static string VerifyUsbKeyAuth()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"没有UKey插入\"}";

            ret = SESealOper.UsbKeyIsEnable();
            JObject jret = (JObject)JsonConvert.DeserializeObject(ret);
            // Runs the same discovery and selection as GetUSBKeyAuthInfo but returns fewer fields,
            // without seal name, key serial number or raw authorization data.
            if (jret != null && int.Parse(jret["Code"].ToString()) > 0)
            {
                string UkeyListStr = JsonConvert.SerializeObject(jret["Data"]);
                List<UKeyInfo> ukeys = JsonConvert.DeserializeObject<List<UKeyInfo>>(UkeyListStr);
                if (ukeys.Count < 1)
                {
                    return ret;
                }
                CAPICOM.CertificatesClass certs = new CAPICOM.CertificatesClass();
                foreach (UKeyInfo ukeyInfo in ukeys)
                {

                    foreach (ContainerInfo conInfo in ukeyInfo.ContainerInfos)
                    {
                        // Certificates that fail to import are skipped here without logging.
                        try
                        {
                            CertificateClass certClass = new CAPICOM.CertificateClass();
                            certClass.Import(conInfo.CertDataBase64);
                            certs.Add(certClass);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                Certificate mycert = null;
                if (certs.Count > 1)
                {
                    Certificates selectedCerts = certs.Select("", "", false);
                    if (selectedCerts.Count > 0)
                    {
                        mycert = (Certificate)selectedCerts[1];
                    }
                    else
                    {
                        return "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                    }
                }
                else if (certs.Count == 1)
                {
                    mycert = (Certificate)certs[1];
                }
                else
                {
                    return "{\"Code\":-1, \"Reason\":\"读取证书失败!\"}";
                }
                string containerName = "";
                string UkeyDevName = "";
                string UkeyCsp = "";
                string sesealID = "";
                string subjectName = "";
                string certSN = "";
                string rawData = "";
                string ProductAuth = "";
                string ProductAuthValid = "";
                foreach (UKeyInfo ukeyInfo in ukeys)
                {
                    foreach (ContainerInfo conInfo in ukeyInfo.ContainerInfos)
                    {
                        try
                        {
                            CertificateClass certClass = new CAPICOM.CertificateClass();
                            certClass.Import(conInfo.CertDataBase64);

                            // Matching compares serial number strings; if containers share a
                            // serial number, the last match supplies the fields.
                            if (certClass.SerialNumber == mycert.SerialNumber)
                            {
                                containerName = conInfo.ContainerName;
                                rawData = conInfo.CertDataBase64;
                                certSN = certClass.SerialNumber;
                                subjectName = certClass.SubjectName;

                                UkeyDevName = ukeyInfo.UKeyDevName;
                                UkeyCsp = ukeyInfo.UKeyCSP;
                                if (ukeyInfo.sealInfo != null)
                                    sesealID = ukeyInfo.sealInfo.GetESID();
                            }
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("VerifyUsbKeyAuth,解析证书异常:" + ex.Message);
                        }
                    }
                }

                // 产品授权
                if (UkeyCsp != "" && UkeyDevName != "")
                {
                    // A Ukey is opened only for the matched device, to read product authorization;
                    // when no key matched, both fields stay empty.
                    using (Ukey myUKey = new Ukey(UkeyDevName, UkeyCsp))
                    {
                        RegisterInformationV2 rcV2 = myUKey.ReadFromXml();
                        if (rcV2 != null)
                        {
                            //赋值
                            ProductAuth = rcV2.LevelOfProducts;
                            ProductAuthValid = rcV2.ValidOfProducts;
                        }
                    }
                }

                return "{\"Code\":0, \"Reason\":\"获取成功\", "
                    + " \"CertSN\":\"" + certSN + "\", "
                    + " \"SubjectName\":\"" + subjectName + "\", "
                    + " \"SESealID\":\"" + sesealID + "\", "
                    + " \"DevName\":\"" + UkeyDevName + "\", "
                    + " \"CspName\":\"" + UkeyCsp + "\", "
                    + " \"ContainerName\":\"" + containerName + "\", "
                    + " \"CertRawData\":\"" + rawData + "\", "
                    + " \"ProductAuth\":\"" + ProductAuth + "\", "
                    + " \"ProductAuthValid\":\"" + ProductAuthValid + "\"}";
            }

            return ret;
        }

        public static string UsbKeyIsEnable()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"获取失败\"}";
            int ret1 = 0;
            // GetDevs fills a 1 KiB buffer with NUL-separated names that are used as CSP names
            // below; a result of 0 or less means no key is present.
            byte[] szDevs = new byte[1024];
            ret1 = CardApi.GetDevs(szDevs);
            if (ret1 <= 0)
            {
                return "{\"Code\":-1, \"Reason\":\"USBKey没有插入\"}";
            }
            string str = Encoding.UTF8.GetString(szDevs);
            // Trailing NULs from the unused part of the buffer are trimmed before splitting, so
            // "A\0B\0\0\0" gives A and B, while an all-NUL buffer gives one empty name.
            string[] strList = str.Trim('\0').Split('\0');
            List<UKeyInfo> retUKeys = new List<UKeyInfo>();
            foreach (string csp in strList)
            {
                StringBuilder cspName = new StringBuilder(256);
                cspName.Append(csp);
                byte[] szDevs1 = new byte[1024];
                // Device names for each CSP come back in the same NUL-separated form; an empty
                // list yields one empty device name, which goes to ConnectDev like any other.
                ret1 = CardApi.ListHWNamesByCsp(szDevs1, cspName);
                string str1 = Encoding.UTF8.GetString(szDevs1);
                string[] strList1 = str1.Trim('\0').Split('\0');
                foreach (string device in strList1)
                {
                    UKeyInfo ukeyInfo = new UKeyInfo();
                    ukeyInfo.UKeyCSP = csp;
                    ukeyInfo.UKeyDevName = device;
                    // UKeyType starts at 0 and ContainerInfos starts empty, so a key with no
                    // readable containers still appears in the result.
                    ukeyInfo.UKeyType = 0;
                    ukeyInfo.ContainerInfos = new List<ContainerInfo>();
                    IntPtr phDev = IntPtr.Zero;
                    ret1 = CardApi.ConnectDev(Encoding.UTF8.GetBytes(device), cspName, ref phDev);
                    // A device that cannot be connected is left out of the result.
                    if (ret1 != 0)
                    {
                        continue;
                    }
                    byte[] serialID = new byte[128];
                    // UKeySN stays unset when the serial ID cannot be read.
                    ret1 = CardApi.GetSerialID(phDev, serialID);
                    if (ret1 == 0)
                        ukeyInfo.UKeySN = Encoding.UTF8.GetString(serialID).Trim('\0');

                    //读取证书
                    byte[] szContainerName = new byte[1024];
                    uint uiContainerNameLen = 1024;
                    // Container names also come back NUL-separated, in a 1 KiB buffer whose size
                    // is passed by reference.
                    ret1 = CardApi.GetKeyContainerName(phDev, szContainerName, ref uiContainerNameLen);
                    if (ret1 == 0)
                    {
                        string[] strConList = Encoding.UTF8.GetString(szContainerName).Trim('\0').Split('\0');
                        foreach (string container in strConList)
                        {
                            ContainerInfo conInfo = new ContainerInfo();
                            conInfo.ContainerName = container;
                            // certDataLen goes in as the 10 KiB buffer size and comes back as the
                            // certificate length, which limits the copy.
                            uint certDataLen = 10240;
                            byte[] certData = new byte[certDataLen];
                            StringBuilder strContainer = new StringBuilder(256);
                            strContainer.Append(container);
                            if (CardApi.ReadCertFromUKey(phDev, strContainer, certData, ref certDataLen) == 0)
                            {
                                try
                                {
                                    byte[] CertBuff = new byte[certDataLen];
                                    Array.Copy(certData, CertBuff, certDataLen);
                                    // A container whose certificate does not parse is logged and
                                    // left out, so ContainerInfos lists only parsed certificates.
                                    X509Certificate2 cert1 = new X509Certificate2(CertBuff);
                                    conInfo.CertDataBase64 = Convert.ToBase64String(CertBuff);
                                    conInfo.PublicKey = cert1.GetPublicKeyString();
                                    conInfo.CertSN = cert1.SerialNumber;
                                    conInfo.Issuer = cert1.Issuer;
                                    conInfo.Subject = cert1.Subject;
                                    conInfo.SubjectName = cert1.SubjectName.Name;
                                    conInfo.SignatureAlgorithm = cert1.SignatureAlgorithm.ToString();
                                    conInfo.IssuerName = cert1.IssuerName.Name;
                                    conInfo.BeginVaildDate = cert1.NotBefore.ToString("yyyy-MM-dd HH:mm:ss");
                                    conInfo.EndVaildDate = cert1.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");

                                    ukeyInfo.ContainerInfos.Add(conInfo);
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("执行UsbKeyIsEnable函数异常:" + ex.Message);
                                }

                            }
                        }
                    }

                    // 读取子文件作为类型的判断
                    uint iFSize = 0;
                    // File 0x11 is only probed: a 0 result from the size read sets UKeyType to 1,
                    // otherwise it stays 0.
                    int ret3 = CardApi.GetFileSizeFromUKey(phDev, 0x11, ref iFSize);
                    if (ret3 == 0)
                    {
                        ukeyInfo.UKeyType = 1;
                    }

                    // 读取电子印章
                    int ret2 = CardApi.GetFileSizeFromUKey(phDev, 0x0B, ref iFSize);
                    // File 0x0B is read only when its size is known, into a buffer of exactly that
                    // size, and its UTF-8 text is parsed as seal information XML. A key whose file
                    // does not parse still gets a SESSealInfo, holding only what loaded before the
                    // failure.
                    if (ret2 == 0)
                    {
                        byte[] retFilebuff = new byte[iFSize];
                        uint outLen = iFSize;
                        ret2 = CardApi.ReadCommonFileFromUKey(phDev, 0x0B, retFilebuff, ref outLen);
                        if (ret2 == 0)
                        {
                            ukeyInfo.sealInfo = new SESSealInfo();
                            ukeyInfo.sealInfo.LoadByXMLString(Encoding.UTF8.GetString(retFilebuff));
                        }
                    }

                    // The handle is released before Ukey opens the same device by name. If the
                    // release fails, the loop over this CSP's devices stops and this key is not
                    // added.
                    ret1 = CardApi.DisconnectDevAndRelease(phDev);
                    if (ret1 != 0)
                    {
                        break;
                    }

                    // 产品授权
                    using (Ukey myUKey = new Ukey(device, csp))
                    {
                        // Product authorization is read through a new Ukey connection; a null
                        // result leaves both fields unset.
                        RegisterInformationV2 rcV2 = myUKey.ReadFromXml();
                        if (rcV2 != null)
                        {
                            //赋值
                            ukeyInfo.ProductAuth = rcV2.LevelOfProducts;
                            ukeyInfo.ProductAuthValid = rcV2.ValidOfProducts;
                        }
                    }

                    retUKeys.Add(ukeyInfo);
                }
            }


            // Code carries the number of keys found, for example 2 for two keys, which is why
            // callers test Code > 0; 0 means devices were listed but none connected.
            if (retUKeys.Count > 0)
                ret = "{\"Code\":" + retUKeys.Count + ", \"Reason\":\"成功\", \"Data\":" + JsonConvert.SerializeObject(retUKeys) + "}";
            else
                ret = "{\"Code\":0, \"Reason\":\"没有UKey插入\"}";
            return ret;
        }

        public static string GetMakeSealUKey()
        {
            string ret = "{\"Code\":-1, \"Reason\":\"获取失败\"}";
            int ret1 = 0;
            byte[] szDevs = new byte[1024];
            ret1 = CardApi.GetDevs(szDevs);
            if (ret1 <= 0)
            {
                return "{\"Code\":-1, \"Reason\":\"USBKey没有插入\"}";
            }
            string str = Encoding.UTF8.GetString(szDevs);
            string[] strList = str.Trim('\0').Split('\0');
            int iMakeCard = 0;
            string devAdd = "";
            string cspAdd = "";
            string containerNameAdd = "";
            string certRawDataAdd = "";
            string signatureAlg = "";
            string certSN = "";


            foreach (string csp in strList)
            {
                // Empty names from the NUL-split lists are skipped here, unlike in UsbKeyIsEnable.
                if (csp == "")
                {
                    continue;
                }
                StringBuilder cspName = new StringBuilder(256);
                cspName.Append(csp);
                byte[] szDevs1 = new byte[1024];
                ret1 = CardApi.ListHWNamesByCsp(szDevs1, cspName);
                string str1 = Encoding.UTF8.GetString(szDevs1);
                string[] strList1 = str1.Trim('\0').Split('\0');
                foreach (string dev in strList1)
                {
                    if (dev == "")
                    {
                        continue;
                    }
                    using (Ukey myUKey = new Ukey(dev, csp))
                    {
                        // A key counts only when SESealMakeCardIsExist holds and a certificate can
                        // be read; the last one found supplies the returned fields.
                        if (myUKey.SESealMakeCardIsExist())
                        {
                            X509Certificate2 cert1 = myUKey.ReadCertificate();
                            if (cert1 != null)
                            {
                                devAdd = dev;
                                cspAdd = csp;
                                containerNameAdd = myUKey.ContainerName.ToString();
                                certSN = cert1.SerialNumber;
                                certRawDataAdd = Convert.ToBase64String(cert1.RawData);
                                signatureAlg = cert1.SignatureAlgorithm.Value;
                                iMakeCard++;
                            }
                        }
                    }
                }
            }
            // Exactly one such card is required; 0 or more than 1 returns an error.
            // SignatureAlgorithm here is the OID value string.
            if (iMakeCard == 1)
                ret = "{\"Code\":0, \"Reason\":\"成功\", "
                            + " \"CertSN\":\"" + certSN + "\", "
                            + " \"DevName\":\"" + devAdd + "\", "
                            + " \"CspName\":\"" + cspAdd + "\", "
                            + " \"ContainerName\":\"" + containerNameAdd + "\", "
                            + " \"CertRawData\":\"" + certRawDataAdd + "\", "
                            + " \"SignatureAlgorithm\":\"" + signatureAlg + "\"}";
            else if (iMakeCard == 0)
                ret = "{\"Code\":-1, \"Reason\":\"没有制章卡插入\"}";
            else
                ret = "{\"Code\":-1, \"Reason\":\"一次只能插入一个制章卡\"}";

            return ret;


        }
        #endregion


        #region 电子印章操作
        public static string SESeal_UsbKeyIsEnable()
        {
            return SESealOper.UsbKeyIsEnable();

        }

        public static List<UKeyInfo> GetUKeyCerts()
        {
            int ret = 0;
            byte[] szDevs = new byte[1024];
            ret = CardApi.GetDevs(szDevs);
            if (ret <= 0)
            {
                // Returns null, not an empty list, when GetDevs reports no key, so callers must
                // handle both.
                return null;
            }
            string str = Encoding.UTF8.GetString(szDevs);
            string[] strList = str.Trim('\0').Split('\0');
            List<UKeyInfo> retUKeys = new List<UKeyInfo>();
            foreach (string csp in strList)
            {
                StringBuilder cspName = new StringBuilder(256);
                cspName.Append(csp);
                byte[] szDevs1 = new byte[1024];
                ret = CardApi.ListHWNamesByCsp(szDevs1, cspName);
                string str1 = Encoding.UTF8.GetString(szDevs1);
                string[] strList1 = str1.Trim('\0').Split('\0');
                foreach (string device in strList1)
                {
                    UKeyInfo ukeyInfo = new UKeyInfo();
                    ukeyInfo.UKeyCSP = csp;
                    ukeyInfo.UKeyDevName = device;
                    ukeyInfo.ContainerInfos = new List<ContainerInfo>();
                    IntPtr phDev = IntPtr.Zero;
                    ret = CardApi.ConnectDev(Encoding.UTF8.GetBytes(device), cspName, ref phDev);
                    if (ret != 0)
                    {
                        continue;
                    }
                    byte[] serialID = new byte[128];
                    ret = CardApi.GetSerialID(phDev, serialID);
                    if (ret == 0)
                        ukeyInfo.UKeySN = Encoding.UTF8.GetString(serialID).Trim('\0');

                    //读取证书
                    byte[] szContainerName = new byte[1024];
                    uint uiContainerNameLen = 1024;
                    ret = CardApi.GetKeyContainerName(phDev, szContainerName, ref uiContainerNameLen);
                    if (ret == 0)
                    {
                        string[] strConList = Encoding.UTF8.GetString(szContainerName).Trim('\0').Split('\0');
                        foreach (string container in strConList)
                        {
                            ContainerInfo conInfo = new ContainerInfo();
                            conInfo.ContainerName = container;
                            uint certDataLen = 10240;
                            byte[] certData = new byte[certDataLen];
                            StringBuilder strContainer = new StringBuilder(256);
                            strContainer.Append(container);
                            if (CardApi.ReadCertFromUKey(phDev, strContainer, certData, ref certDataLen) == 0)
                            {
                                try
                                {
                                    byte[] CertBuff = new byte[certDataLen];
                                    Array.Copy(certData, CertBuff, certDataLen);
                                    X509Certificate2 cert1 = new X509Certificate2(CertBuff);
                                    conInfo.PublicKey = cert1.PublicKey.ToString();
                                    conInfo.CertDataBase64 = Convert.ToBase64String(CertBuff);
                                    conInfo.CertSN = cert1.SerialNumber;
                                    conInfo.Issuer = cert1.Issuer;
                                    conInfo.Subject = cert1.Subject;
                                    conInfo.SubjectName = cert1.SubjectName.Name;
                                    conInfo.SignatureAlgorithm = cert1.SignatureAlgorithm.ToString();
                                    conInfo.IssuerName = cert1.IssuerName.Name;
                                    // Dates here use the current culture's short date format, not
                                    // the fixed pattern UsbKeyIsEnable uses.
                                    conInfo.BeginVaildDate = cert1.NotBefore.ToShortDateString();
                                    conInfo.EndVaildDate = cert1.NotAfter.ToShortDateString();
                                    ukeyInfo.ContainerInfos.Add(conInfo);
                                }
                                catch (Exception ex)
                                {
                                    MyLog.WritLog("执行GetUKeyCerts函数异常:" + ex.Message);
                                }
                            }
                        }
                    }

                    // 读取电子印章
                    uint iFSize = 0;
                    // If the size read fails, iFSize stays 0 and a zero-length buffer is passed;
                    // sealInfo is created only when the read itself returns 0.
                    CardApi.GetFileSizeFromUKey(phDev, 0x0B, ref iFSize);
                    byte[] retFilebuff = new byte[iFSize];
                    uint outLen = iFSize;
                    int ret2 = CardApi.ReadCommonFileFromUKey(phDev, 0x0B, retFilebuff, ref outLen);
                    if (ret2 == 0)
                    {
                        ukeyInfo.sealInfo = new SESSealInfo();
                        ukeyInfo.sealInfo.LoadByXMLString(Encoding.UTF8.GetString(retFilebuff));
                    }

                    // As in UsbKeyIsEnable, a failed release stops this CSP's device loop before
                    // the key is added; no product authorization is read here.
                    ret = CardApi.DisconnectDevAndRelease(phDev);
                    if (ret != 0)
                    {
                        break;
                    }
                    retUKeys.Add(ukeyInfo);
                }
            }
            return retUKeys;
        }

        public static string SESeal_VerifyPIN(string devName, string cspName, string password)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                // Uses the same result mapping as CertLoginByPassword: 0 is success, -100 keeps
                // the generic failure text, and other values are reported as attempts left.
                int ret4 = ukey.VerifyUserPin(password);
                ret = "{\"Code\":-1, \"Reason\":\"验证失败\"}";
                if (ret4 == 0)
                {
                    ret = "{\"Code\":0, \"Reason\":\"验证成功\"}";
                }
                else if (ret4 != -100)
                {
                    ret = "{\"Code\":-1, \"Reason\":\"PIN码输入错误，剩余次数：" + ret4 + "次\"}";
                }
            }
            return ret;
        }


        public static string SESeal_ChangePassword(string devName, string cspName, string oldPassword, string password)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                uint retries = 1000;
                // retries is read back after the call, and the results map as in
                // UKeyChangPassword.
                int ret4 = ukey.ChangeUserPin(oldPassword, password, ref retries);
                if (ret4 == 0)
                {
                    ret = "{\"Code\":0, \"Reason\":\"修改密码成功\"}";
                }
                else if (ret4 != 0 && retries == 0)
                    ret = "{\"Code\":-1, \"Reason\":\"修改密码失败！该Key已经锁住，请联系我们进行解锁！\"}";
                else if (ret4 != -1)
                {
                    ret = "{\"Code\":-1, \"Reason\":\"修改密码失败！可重试次数：" + retries + "次\"}";
                }
            }
            return ret;
        }


        public static string SESeal_GetUsbKeySESealXML(string devName, string cspName)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                byte[] byteFileData = new byte[102400];
                int localFileLen = 102400;
                // localFileLen goes in as the 100 KiB buffer size and comes back as the seal
                // length; the copy to that length is made before ret1 is checked.
                int ret1 = ukey.ReadFileSESeal(byteFileData, ref localFileLen);
                byte[] buff2 = new byte[localFileLen];
                Array.Copy(byteFileData, buff2, localFileLen);
                if (ret1 == 0)
                {
                    byte[] szOutXmlString = new byte[61440];
                    // The native parser writes XML through a reference to the first byte of a 60
                    // KiB buffer; the whole buffer, trailing NULs included, is decoded into Data.
                    bool ret2 = CardApi.SESealParse_SESealDataASNToXml(buff2, buff2.Length, ref szOutXmlString[0]);
                    if (ret2)
                    {
                        ret = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":\"" + Encoding.UTF8.GetString(szOutXmlString) + "\"}";

                    }
                    else
                        ret = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
                }
                else
                    ret = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
            }
            return ret;
        }



        public static string SESeal_GetUsbKeySESealJson(string devName, string cspName)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                byte[] byteFileData = new byte[102400];
                int localFileLen = 102400;
                int ret1 = ukey.ReadFileSESeal(byteFileData, ref localFileLen);
                byte[] buff2 = new byte[localFileLen];
                Array.Copy(byteFileData, buff2, localFileLen);
                if (ret1 == 0)
                {
                    byte[] szOutXmlString = new byte[61440];
                    bool ret2 = CardApi.SESealParse_SESealDataASNToXml(buff2, buff2.Length, ref szOutXmlString[0]);
                    if (ret2)
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // Trailing NULs are trimmed and a root is added so Json.NET can
                            // convert the XML; output that does not parse gives -2.
                            doc.LoadXml("<root>" + Encoding.UTF8.GetString(szOutXmlString).Trim('\0') + "</root>");
                            string data = JsonConvert.SerializeXmlNode(doc);
                            ret = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":" + data + "}";
                        }
                        catch (Exception ex1)
                        {
                            MyLog.WritLog("SESealOper类中,函数SESeal_GetUsbKeySESealJson异常:" + ex1.Message);
                            ret = "{\"Code\":-2, \"Reason\":\"解析xml数据失败\"}";
                        }
                    }
                    else
                        ret = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
                }
                else
                    ret = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";

            }
            return ret;
        }

        public static string SESeal_GetUsbKeySESealASN(string devName, string cspName)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                byte[] byteFileData = new byte[102400];
                int localFileLen = 102400;
                int ret1 = ukey.ReadFileSESeal(byteFileData, ref localFileLen);
                byte[] buff2 = new byte[localFileLen];
                Array.Copy(byteFileData, buff2, localFileLen);
                if (ret1 == 0)
                {
                    // Returns the stored seal bytes, cut to the reported length, as base64.
                    ret = "{\"Code\":0, \"Reason\":\"从key中读取电子印章成功\", \"Data\":\"" + Convert.ToBase64String(buff2).Trim('\0') + "\"}";
                }
                else
                    ret = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
            }
            return ret;
        }

        public static string SESeal_GetUsbKeySealInfo(string devName, string cspName)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                // 读取印章信息 
                byte[] byteSealInfo = new byte[102400];
                // Data holds the whole 100 KiB buffer decoded as UTF-8, with trailing NULs left
                // in.
                int retSealInfo1 = ukey.ReadFileSealInfo(byteSealInfo);
                if (retSealInfo1 == 0)
                {
                    ret = "{\"Code\":0, \"Reason\":\"从key中读取读取电子印章XML成功\", \"Data\":\"" + Encoding.UTF8.GetString(byteSealInfo) + "\"}";
                }
                else
                    ret = "{\"Code\":-2, \"Reason\":\"读取电子印章失败\"}";
            }
            return ret;
        }


        public static string SESeal_DecodeSESeal(string asnDataBase64)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";
            try
            {
                // 解析ASN数据为Xml格式
                byte[] asnBuf = Convert.FromBase64String(asnDataBase64);
                byte[] szOutXmlString = new byte[61440];
                bool ret2 = CardApi.SESealParse_SESealDataASNToXml(asnBuf, asnBuf.Length, ref szOutXmlString[0]);
                if (ret2)
                {
                    ret = "{\"Code\":0, \"Reason\":\"成功\", \"Data\":\"" + Encoding.UTF8.GetString(szOutXmlString) + "\"}";
                }
                else
                    ret = "{\"Code\":-2, \"Reason\":\"解析Asn数据失败\"}";
            }
            catch (System.Exception ex)
            {
                ret = "{\"Code\":-2, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                Zalriza.Common.MyLog.WritLog("执行SESeal_DecodeSESeal函数异常:" + ex.Message);
            }
            return ret;
        }




        public static string SESealSign_Signature(string devName, string cspName, string conatinerName, byte[] data, int dataLen)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";
            // dataLen must lie between 0 and data.Length; the SM2 branch hashes the first dataLen
            // bytes, while the RSA branch hashes the whole array.
            if (data == null || dataLen < 0 || dataLen > data.Length)
            {
                return "{\"Code\":-1, \"Reason\":\"参数错误\"}";
            }
            using (Ukey ukey = new Ukey(devName, cspName))
            {
                if (!ukey.IsOpenDev)
                {
                    return "{\"Code\":-2, \"Reason\":\"打开设备失败\"}";
                }

                // The named container must hold a certificate; its signature algorithm selects the
                // hash and signature type below.
                X509Certificate2 cert = ukey.ReadCertificate(conatinerName);
                if (cert == null)
                {
                    return "{\"Code\":-2, \"Reason\":\"UKey没有证书\"}";
                }

                // 读取印章信息 
                byte[] byteFileData = new byte[65536];
                int localFileLen = 65536;
                // Seal data is read into a 64 KiB buffer and cut to the reported length; it
                // becomes the seal part of the to-be-signed structure.
                int retSealInfo1 = ukey.ReadFileSESeal(byteFileData, ref localFileLen);
                if (retSealInfo1 != 0)
                    return "{\"Code\":-2, \"Reason\":\"Ukey电子印章不存在\"}";
                byte[] buff2 = new byte[localFileLen];
                Array.Copy(byteFileData, buff2, localFileLen);

                byte[] hashData = new byte[200];
                int hashLen = 0;
                int ret4 = -1;
                int signDataType = 1;
                // This OID selects the branch the inline comment calls SM2. ComputeSM3 takes the
                // certificate and the data and returns 1 on success with a 32-byte hash; any other
                // algorithm goes to the RSA branch.
                if (cert.SignatureAlgorithm.Value == "1.2.156.10197.1.501")
                {
                    signDataType = 1; // SM2
                    ret4 = CardApi.ComputeSM3(cert.RawData, cert.RawData.Length, data, dataLen, hashData);
                    hashLen = 32;
                    if (ret4 != 1) return "{\"Code\":-2, \"Reason\":\"计算国密hash错误\"}";
                }
                else
                {
                    signDataType = 2; // RSA
                    hashData = CertOper.ComputeHash(data);
                    hashLen = 100;
                }

                byte[] signatureValue = new byte[512];
                uint signatureValueLen = 512;
                byte[] szOutXmlString = new byte[65536];
                int szOutXmlStringLen = 65536;
                // The signing time is local time as yyyy-MM-dd HH:mm:ss text, and PropertyExtDatas
                // is the fixed text "all".
                string signingTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string PropertyExtDatas = "all";
                // CertBase64 is a copy of the raw DER certificate bytes.
                byte[] CertBase64 = new byte[cert.RawData.Length];
                Array.Copy(cert.RawData, CertBase64, cert.RawData.Length);

                // Packs seal data, signing time, hash, property text and certificate into the
                // to-be-signed ASN.1 in a 64 KiB buffer; szOutXmlStringLen comes back as its
                // length.
                bool ret2 = CardApi.SESealParse_TBSSignDataToASN(buff2, localFileLen, 1, Encoding.UTF8.GetBytes(signingTime),
                    hashData, hashLen, Encoding.UTF8.GetBytes(PropertyExtDatas),
                     CertBase64, CertBase64.Length, signDataType,
                    ref szOutXmlString[0], ref szOutXmlStringLen);
                if (ret2)
                {
                    // Signs the to-be-signed bytes on the key with the container name the Ukey
                    // holds after ReadCertificate; signatureValueLen goes in as 512 and comes back
                    // as the signature's length.
                    ret4 = ukey.UKeySignature(ukey.ContainerName.ToString(), szOutXmlString, szOutXmlStringLen, signatureValue, ref signatureValueLen);
                }
                else
                    return "{\"Code\":-2, \"Reason\":\"asn打包签章信息失败\"}";

                if (ret4 == 0)
                {
                    byte[] outStr = new byte[65536];
                    int oStrLen = 65536;
                    // Combines the unsigned structure and the signature into the final signed
                    // ASN.1, which is returned as base64.
                    ret2 = CardApi.SESealParse_SESignatureToASNByUnSign(szOutXmlString, szOutXmlStringLen, signatureValue, (int)signatureValueLen, ref outStr[0], ref oStrLen);
                    if (ret2)
                    {
                        byte[] retSignedData = new byte[oStrLen];
                        Array.Copy(outStr, retSignedData, oStrLen);
                        ret = "{\"Code\":0, \"Reason\":\"签署成功\", \"Data\":\"" + Convert.ToBase64String(retSignedData) + "\"}";
                    }
                    else
                        ret = "{\"Code\":-2, \"Reason\":\"asn打包电子签章失败\"}";
                }
                else
                    ret = "{\"Code\":-2, \"Reason\":\"签署失败\"}";

            }

            return ret;
        }


        public static string SESealSign_Verify(byte[] sourceData, int sourceDataLen, byte[] asnData, int asnDataLen)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"失败\"}";

            // 调用接口解析数据 
            byte[] TBSSignatureData = new byte[65536];
            // Every output buffer is 64 KiB; each Len variable goes in as that size and comes back
            // as the length the decoder wrote.
            int TBSSignatureDataLen = 65536;
            byte[] PropertyInfo = new byte[65536];
            int PropertyInfoLen = 65536;
            byte[] ESealInfo = new byte[65536];
            int ESealInfoLen = 65536;

            byte[] SignatureValue = new byte[65536];
            byte[] SignDateTime = new byte[65536];
            int SignDateTimeLen = 65536;
            byte[] Cert = new byte[65536];
            byte[] CertData = new byte[65536];
            int CertDataLen = 65536;

            byte[] szUtcTime = new byte[256];
            int retId = 0;

            try
            {
                // Both lengths must lie within their arrays, since only the first asnDataLen and
                // sourceDataLen bytes are used.
                if (asnData == null || asnDataLen < 0 || asnDataLen > asnData.Length
                    || sourceData == null || sourceDataLen < 0 || sourceDataLen > sourceData.Length)
                {
                    return "{\"Code\":-1, \"Reason\":\"参数错误\"}";
                }

                bool retYn;
                // Decodes into the named buffers. Below, the text in SignatureValue is read as a
                // date, PropertyInfo's bytes are used as the signature, SignDateTime's bytes as
                // the stored hash, TBSSignatureData as the signed bytes and CertData as the
                // certificate.
                retYn = CardApi.SESealParse_DecodeSESignatureASNData(asnData, asnDataLen, ref TBSSignatureData[0], ref TBSSignatureDataLen,
                                                                 ref PropertyInfo[0], ref PropertyInfoLen, ref retId, ref ESealInfo[0], ref ESealInfoLen,
                                                                 ref SignatureValue[0], ref SignDateTime[0], ref SignDateTimeLen, ref Cert[0], ref CertData[0], ref CertDataLen, ref szUtcTime[0]);
                // Any reported length outside 0 to its buffer size is treated as a decode failure,
                // so the copies below stay within the buffers.
                if (retYn && (TBSSignatureDataLen < 0 || TBSSignatureDataLen > TBSSignatureData.Length
                    || PropertyInfoLen < 0 || PropertyInfoLen > PropertyInfo.Length
                    || SignDateTimeLen < 0 || SignDateTimeLen > SignDateTime.Length
                    || CertDataLen < 0 || CertDataLen > CertData.Length))
                {
                    retYn = false;
                }
                if (retYn)
                {
                    string retDate = Encoding.UTF8.GetString(SignatureValue).Trim('\0');
                    string retEntTime = Encoding.UTF8.GetString(szUtcTime);
                    // Convert.ToDateTime throws FormatException on text it cannot parse, and the
                    // catch reports that message.
                    DateTime signTime = Convert.ToDateTime(retDate);
                    byte[] retSignDate = new byte[SignDateTimeLen];
                    Array.Copy(SignDateTime, retSignDate, SignDateTimeLen);
                    byte[] retSignData = new byte[TBSSignatureDataLen];
                    Array.Copy(TBSSignatureData, retSignData, TBSSignatureDataLen);
                    byte[] signValue = new byte[PropertyInfoLen];
                    Array.Copy(PropertyInfo, signValue, PropertyInfoLen);
                    byte[] retCert = new byte[CertDataLen];
                    Array.Copy(CertData, retCert, CertDataLen);
                    X509Certificate2 cert1 = new X509Certificate2(retCert);
                    // SM2 branch: the signature over the signed bytes is checked with the
                    // certificate, then the SM3 hash of the first sourceDataLen bytes is compared
                    // with the stored hash. Each step reports its own failure text.
                    if (cert1.SignatureAlgorithm.Value == "1.2.156.10197.1.501")
                    {
                        byte[] hashData = new byte[32];
                        // SM2验证签名
                        int ret1 = CardApi.VerifySM2Signature(signValue, retSignData, TBSSignatureDataLen, retCert, CertDataLen);
                        if (ret1 == 1)
                        {
                            ret1 = CardApi.ComputeSM3(retCert, CertDataLen, sourceData, sourceDataLen, hashData);
                            if (ret1 == 1)
                            {
                                // 将后报文和源数据进行对比
                                if (ArrayUtility.IsEqual(hashData, retSignDate))
                                {
                                    ret = "{\"Code\":0, \"Reason\":\"签名验证成功,签名有效\"}";
                                }
                                else
                                    ret = "{\"Code\":-1, \"Reason\":\"签名前后SM3哈希值不一致，数据被改动\"}";
                            }
                            else
                                ret = "{\"Code\":-1, \"Reason\":\"SM3哈希失败\"}";
                        }
                        else
                            ret = "{\"Code\":-1, \"Reason\":\"SM3签名值验证失败\"}";
                    }
                    else // RSA 1024 的签名、验证 
                    {
                        // 使用rsa进行验证
                        retYn = CertOper.VerifyRSASign(retCert, retSignData, signValue);
                        // RSA branch: CertOper checks the signature, then CertOper.ComputeHash
                        // over the first sourceDataLen bytes is compared with the stored hash; the
                        // messages call this hash SHA1.
                        if (retYn)
                        {
                            // 取出签名数据 
                            byte[] retSourceData = new byte[sourceDataLen];
                            Array.Copy(sourceData, retSourceData, sourceDataLen);
                            byte[] ret1 = CertOper.ComputeHash(retSourceData);
                            if (ArrayUtility.IsEqual(ret1, retSignDate))
                            {
                                ret = "{\"Code\":0, \"Reason\":\"签名验证成功,签名有效\"}";
                            }
                            else
                                ret = "{\"Code\":-1, \"Reason\":\"签名前后SHA1哈希值不一致，数据被改动\"}";

                        }
                        else
                            ret = "{\"Code\":-1, \"Reason\":\"SHA1签名值验证失败\"}";
                    }
                }
                else
                    ret = "{\"Code\":-1, \"Reason\":\"解析签章数据格式失败\"}";

            }
            catch (System.Exception ex)
            {
                // Any exception, such as an unparseable date or certificate, becomes Code -1 with
                // the message on one line.
                ret = "{\"Code\":-1, \"Reason\":\"" + ex.Message.Replace("\r\n", " ") + "\"}";
                Zalriza.Common.MyLog.WritLog("执行SESeal_Verify函数异常:" + ex.Message);
            }
            return ret;
        }

        public static string SignPdfFile(string devName, string cspName, string paramSign)
        {
            return "";

        }

        #endregion


        #region 业务操作

        // 获取签名用户信息接口
        /*
        * 参数：
            appId:            // 接入客户号标示
            sealCode:         // 印章编码
            certSN:           // 证书编码
        * */
        public static string GetAuthUserInfo(string url, string sealCode, string certSN)
        {
            ReturnValBase ret = new ReturnValBase { Code = -1, Reason = "获取授权用户信息失败" };

            try
            {
                // An empty url falls back to a fixed local default address.
                if (string.IsNullOrEmpty(url))
                    url = "http://localhost:4337/api/SESeal";
                Hashtable ht = new Hashtable();
                ht.Add("appId", "YOUR_APP_ID");
                ht.Add("sealCode", sealCode);
                ht.Add("certSN", certSN);
                // The body is a JSON object serialized from a Hashtable, so its key order is not
                // fixed; the HMAC below is computed over this same text.
                string szPostData = JsonConvert.SerializeObject(ht);

                HttpHelper http = new HttpHelper();
                // The JSON body is posted as form data with "+" replaced by %2B, so that a plus
                // sign survives form decoding; the signature header uses the text from before that
                // replacement.
                HttpItem item = new HttpItem()
                {
                    URL = url + "/GetAuthUserInfo",//URL
                    Encoding = Encoding.UTF8,
                    Method = "post",
                    ContentType = "application/x-www-form-urlencoded;charset=utf8",
                    PostEncoding = Encoding.UTF8,
                    Postdata = szPostData.Replace("+", "%2B")
                };
                // Content-Signature carries "HMAC-SHA1 " followed by the base64 HMAC-SHA1 of the
                // body computed with a fixed key.
                byte[] buff = CertOper.HMACSHA1_ComputeHash("YOUR_APP_SECRET", szPostData);
                string signString1 = Convert.ToBase64String(buff);
                item.Header.Add("Content-Signature", "HMAC-SHA1 " + signString1);
                HttpResult result = http.GetHtml(item);
                // Only HTTP 200 replaces the default failure, and the server's Code and Reason
                // pass through; other status codes keep Code -1 with the default reason.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    string s = result.Html;
                    ReturnValBase rst = JsonConvert.DeserializeObject<ReturnValBase>(s);
                    ret = new ReturnValBase { Code = rst.Code, Reason = rst.Reason };
                }
            }
            catch (System.Exception ex)
            {
                // An exception first shows a message box, which blocks until dismissed, then
                // returns Code -1 with the message on one line.
                MessageBox.Show(ex.Message);
                ret = new ReturnValBase { Code = -1, Reason = ex.Message.Replace("\r\n", " ") };
                Zalriza.Common.MyLog.WritLog("执行GetAuthUserInfo函数异常:" + ex.Message);
            }
            return JsonConvert.SerializeObject(ret);
        }

        public static string SendFileSignLog(string url, FileSignLog signLog)
        {
            ReturnValBase ret = new ReturnValBase { Code = -1, Reason = "发送文件签章失败" };

            try
            {
                // The log is serialized to a JSON string and nested as a string value, so it is
                // JSON-encoded twice in the body.
                string tempStr = JsonConvert.SerializeObject(signLog);
                Hashtable ht = new Hashtable();
                {
                    ht.Add("appId", "YOUR_APP_ID");
                    ht.Add("fileSignLog", tempStr);
                }
                string szPostData = JsonConvert.SerializeObject(ht);

                HttpHelper http = new HttpHelper();
                HttpItem item = new HttpItem()
                {
                    URL = url + "/FileSign",//URL
                    Encoding = Encoding.UTF8,
                    Method = "post",
                    ContentType = "application/x-www-form-urlencoded;charset=utf8",
                    PostEncoding = Encoding.UTF8,
                    Postdata = szPostData.Replace("+", "%2B")
                };
                byte[] buff = CertOper.HMACSHA1_ComputeHash("YOUR_APP_SECRET", szPostData);
                string signString1 = Convert.ToBase64String(buff);
                item.Header.Add("Content-Signature", "HMAC-SHA1 " + signString1);
                // Signing, posting and result handling follow GetAuthUserInfo, with the FileSign
                // path appended to url.
                HttpResult result = http.GetHtml(item);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    string s = result.Html;
                    ReturnValBase rst = JsonConvert.DeserializeObject<ReturnValBase>(s);
                    ret = new ReturnValBase { Code = rst.Code, Reason = rst.Reason };
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Here the message keeps its line breaks.
                ret = new ReturnValBase { Code = -1, Reason = ex.Message };
                Zalriza.Common.MyLog.WritLog("执行SendFileSignLog函数异常:" + ex.Message);
            }
            return JsonConvert.SerializeObject(ret);
        }



        #region 版本二
        public static string VerifySESealUser(string url, string userId, string certSn)
        {
            // The body is assembled by hand, and userId and certSn are inserted as they are.
            string szPostData = "{'userId':\"" + userId + "\", \"certSn\":\"" + certSn + "\"}";

            HttpHelper http = new HttpHelper();
            HttpItem item = new HttpItem()
            {
                URL = url + "/VerifySESealUser",//URL
                Encoding = null,
                Method = "post",
                ContentType = "application/x-www-form-urlencoded",
                Postdata = szPostData
            };
            // 支持HTTP Digest access authentication 认证
            CredentialCache myCache = new CredentialCache();
            // url must be absolute, since new Uri throws UriFormatException otherwise; the Digest
            // credentials are registered for that URL prefix.
            myCache.Add(new Uri(url), "Digest", new NetworkCredential("YOUR_USER_NAME", "YOUR_PASSWORD"));
            item.ICredentials = myCache;

            byte[] buff = CertOper.HMACSHA1_ComputeHash("", szPostData);
            string signString1 = Convert.ToBase64String(buff);
            item.Header.Add("Content-Signature", "HMAC-SHA1 " + signString1);
            HttpResult result = http.GetHtml(item);

            // There is no exception handling here, so errors from the request or the JSON parsing
            // reach the caller.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                string s = result.Html;
                ReturnValBase ret = JsonConvert.DeserializeObject<ReturnValBase>(s);
                // Code 0 gets a fixed success text; other codes pass through with the server's
                // reason.
                if (ret.Code == 0)
                {
                    return JsonConvert.SerializeObject(new ReturnValBase { Code = 0, Reason = "成功" });
                }
                else
                    return JsonConvert.SerializeObject(new ReturnValBase { Code = ret.Code, Reason = ret.Reason });
            }
            else
                return JsonConvert.SerializeObject(new ReturnValBase { Code = -1, Reason = "请求失败" });
        }






        #endregion

        #endregion

        #region 制印操作


        /* 制章卡操作start */

        // 每个USBKey操作，如设置电子印章，修改密码前，先进行验证PIN操作，才可以进行其它操作。而验证密码操作之前必须得先获取设备上的容器名称数据。 
        // USB制章卡产生证书申求，返回产生证书的申请
        public static string CreateRequestCSR(string strCSPName, int alg, string subject)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"创建证书申请失败\"}";
            // The native call fills a 256-byte container name and a 4000-byte CSR buffer through
            // references to their first bytes. Both are decoded in full with the system default
            // code page, so trailing NULs stay in the strings.
            byte[] containerName = new byte[256];
            byte[] CSR = new byte[4000];
            uint iCSR = 0;

            // Only a 0 result counts as success.
            long ret1 = CardApi.CreateRequestCSR(strCSPName, alg, subject, ref containerName[0], ref CSR[0], ref iCSR);
            if (ret1 == 0)
                ret = "{\"Code\":0, \"Reason\":\"创建证书申请成功\", \"CSR\":\"" + Encoding.Default.GetString(CSR) + "\", \"ContainerName\":\"" + Encoding.Default.GetString(containerName) + "\"}";

            return ret;
        }

        // 将证书安装到USBKey中 
        public static string InstallCertOffLine(string strCSPName, string strContainerName, int alg, StringBuilder strCert)
        {
            string ret = "{\"Code\":-1, \"Reason\":\"安装失败\"}";

            // Only a 0 result counts as success; any other code gives the generic installation
            // failure.
            long ret1 = CardApi.InstallCertOffLine(strCSPName, strContainerName, alg, strCert);
            if (ret1 == 0)
                ret = "{\"Code\":0, \"Reason\":\"成功安装证书到Key中\"}";

            return ret;
        }

        /* 制章卡操作end */

        #endregion





    }
}
