/*
 * Signs PDFs for COM clients by driving one shared PDFSignImpl engine through three back ends: a
 * cloud server, a USB key that signs with SM2, and a GA3ESeal device reached through EPS_* calls.
 * The signing paths call signImpl in one order: load the PDF, set signature XML from
 * CloudServer.SignInfo, create the stamper, hash the prepared content, get a signature value,
 * optionally timestamp it, embed it with AddSignData, then read the output as base64. The static
 * SystemConfig.SYSTEM_SERVER_TYPE selects the back end, and both configuration calls and signing
 * calls rewrite it. Finished signings become FileSignLog records, which go to a local SQLite cache
 * that SyncSignLogCache uploads from.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using TeldeZo.server.util;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X500;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Math;
using Zalriza.License;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using JhPdfSignLib;
using Org.BouncyCastle.Utilities;
using System.IO;
using System.Data;
using Zalriza.SESeal;
using TeldeZo.server;
using TeldeZo.pdfsign.config;
using TeldeZo.pdfsign.param;
using Zalriza.SESeal.asn1;
using Zalriza.Common;
using System.Xml;
using Zalriza.SESeal.interfaces;
using Zalriza.Ga3ESeal;
using InputPinCodeForm = Zalriza.Ga3ESeal.InputPinCodeForm;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using TeldeZo.server.config;
using TeldeZo.pdfsign.error;
using TeldeZo.pdfsign.template;
using TeldeZo.pdfsign;

namespace TeldeZo
{
    /// <summary>
    /// Registered for COM under a fixed GUID. With ClassInterfaceType.None, COM clients see only
    /// the members of JhPdfSignInterface, and JhPdfSignEvent is declared as the outgoing event
    /// interface. One instance keeps state across calls (signImpl, credentials, timestamp URL,
    /// m_cloudServer), so a call that loads a document and a later call that signs it work on the
    /// same engine.
    /// </summary>
    [Guid("13DF20E6-8496-446A-8BFB-B60A8C3BF1B5")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(JhPdfSignEvent))]
    public class JhPdfSignImpl : JhPdfSignInterface
    {
        /// <summary>
        /// Progress text that the signing methods overwrite at each step, most often in the
        /// GA3ESeal device flow, and that GetProgressTipInfo returns. It keeps its last value after
        /// a method returns, including failure text.
        /// </summary>
        private string infoTip = "";
        /// <summary>
        /// Prefix of every string-form error, followed by a numeric code, e.g. "ERROR:5145".
        /// Callers detect failure with Contains(ERROR_FLAG). A success value is base64 (letters,
        /// digits, '+', '/', '=') or a GUID, and neither can contain a colon, so the test cannot
        /// misfire on a success value.
        /// </summary>
        const String ERROR_FLAG = "ERROR:";

        /// <summary>
        /// Compared with EPS status codes from Ga3CardApi. EPS_ERROR_MORE_DEVICE is also assigned
        /// locally when more than one USB device is listed, so the error path reports it like a
        /// device code. EPS_ERROR_PIN_ERROR marks a rejected PIN, after which the device has
        /// written the remaining retries.
        /// </summary>
        private const uint EPS_ERROR_MORE_DEVICE = 0xE0170027;
        private const uint EPS_ERROR_PIN_ERROR = 0xE0170044;
        /// <summary>
        /// Passed as the last EPS_Sign argument (nTimestamp) when the one-byte flag read with
        /// EPS_ReadExtFile is 0x01. Otherwise 0 is passed, and the on-screen hash comparison may
        /// run.
        /// </summary>
        private const uint EPS_SIGN_NEED_HASH = 2;

        /// <summary>
        /// Credentials set by SetAppAccount. The network-sign check in the USB key methods requires
        /// both to be non-blank, and both are passed to the CloudServer constructors that take a
        /// ParamSign.
        /// </summary>
        private String esignAccount;
        private String esignPwd;
        /// <summary>
        /// Stored by SetSignProject.
        /// </summary>
        private String projectFlag;
        /// <summary>
        /// Timestamp service URL from SetTimestamp. When StringUtil.IsNull reports it empty, each
        /// signing path skips AddTimestamp.
        /// </summary>
        private String timestampURI;
        private String signInfoURI;

        /// <summary>
        /// Server object that BeginSign creates and EndSign reads. It carries SignInfo (dates,
        /// certificate, Sid) between the two calls; EndSign refuses to run while it is null.
        /// </summary>
        private TeldeZo.server.CloudServer m_cloudServer;

        /// <summary>
        /// Shared document engine. The methods here rely on its loaded PDF, stamper and output
        /// carrying over between calls; e.g. UsbKeySign opens the file and KeywordSign then signs
        /// that same loaded document. GetFileContentB64 uses its own local engine instead.
        /// </summary>
        PDFSignInterface signImpl = new PDFSignImpl();

        /// <summary>
        /// Returns whatever infoTip last held, so a caller can read the current step text during a
        /// long device signing.
        /// </summary>
        public string GetProgressTipInfo()
        {
            return infoTip;
        }

        /// <summary>
        /// Loads the PDF at fileName into signImpl with an empty password, then signs it with
        /// DoSign. A positive SetReader result is a failure code and comes back as
        /// "ERROR:&lt;code&gt;"; zero or a negative value continues.
        /// </summary>
        private String DoSignFile(CloudServer server, String fileName)
        {
            int ret = 0;
            if ((ret = signImpl.SetReader(fileName, "")) > 0)
            {
                return ERROR_FLAG + ret;
            }
            return DoSign(server);
        }

        /// <summary>
        /// Same as DoSignFile, but reloads from memory. SetReaderByte takes base64, so the bytes
        /// are re-encoded. KeywordSign01 uses this to sign the previous placement's output again.
        /// </summary>
        private String DoSignByte(CloudServer server, byte[] fileByte)
        {
            int ret = 0;
            if ((ret = signImpl.SetReaderByte(Convert.ToBase64String(fileByte))) > 0)
            {
                return ERROR_FLAG + ret;
            }
            return DoSign(server);
        }

        /// <summary>
        /// Signs the loaded document through the cloud server. SetSignatureInfo must precede
        /// CreateSignStamper, and GetFileContent is read only after the stamper exists; the content
        /// hashed here is what AddSignData later pairs with the signature. The hash goes into
        /// server.SignInfo for SignFromServer, the result is optionally timestamped and embedded,
        /// and UpdateSignToServer reports the final SignDate. Returns the signed PDF as base64, or
        /// "ERROR:&lt;code&gt;".
        /// </summary>
        private String DoSign(CloudServer server)
        {
            int ret = 0;
            if ((ret = signImpl.SetSignatureInfo(server.SignInfo.ToSignXMLString())) > 0)
            {
                return ERROR_FLAG + ret;
            }
            if ((ret = signImpl.CreateSignStamper()) > 0)
            {
                return ERROR_FLAG + ret;
            }
            // calc file sha1
            String inB64 = signImpl.GetFileContent();
            // A SHA-1 hash is computed locally only when the configured algorithm is not SM3 with
            // SM2. In the SM3/SM2 case, HashB64 keeps whatever value SignInfo already had when
            // SignFromServer is called.
            if (SystemConfig.SYSTEM_SIGN_ALGORITHM != SystemConfig.SignatureAlgorithm.SGD_SM3_SM2)
            {
                byte[] sourceBytes = Convert.FromBase64String(inB64);
                // TransformBlock over the whole buffer, followed by an empty TransformFinalBlock,
                // gives the same result as ComputeHash: a 20-byte digest, which base64-encodes to
                // 28 characters.
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                //计算指定Stream 对象的哈希值(Hash)
                sha1.TransformBlock(sourceBytes, 0, sourceBytes.Length, sourceBytes, 0);
                //TransformFinalBlock：用指定大小和偏移量的计算对象的加密流中的最后一个块   
                sha1.TransformFinalBlock(sourceBytes, 0, 0);
                //返回SHA1 哈希值(Hash) 的字符串表示形式
                string calcHashB64 = Convert.ToBase64String(sha1.Hash);
                server.SignInfo.HashB64 = calcHashB64;
            }
            // The following steps read SignInfo.SignResult, so this call is expected to fill it
            // from the hash and settings already in SignInfo.
            if ((ret = server.SignFromServer()) > 0)
            {
                return ERROR_FLAG + ret;
            }
            // The timestamped value replaces SignResult. A null or empty reply from AddTimestamp
            // aborts with 5149 before anything is embedded.
            if (!StringUtil.IsNull(timestampURI))
            {
                String newSign = signImpl.AddTimestamp(server.SignInfo.SignResult, timestampURI);
                if (StringUtil.IsNull(newSign))
                {
                    return "ERROR:5149";
                }
                server.SignInfo.SignResult = newSign;
            }
            // Embeds the signature value together with the same HashB64 that was signed. A
            // positive code aborts before the server is updated.
            if ((ret = signImpl.AddSignData(server.SignInfo.SignResult, server.SignInfo.HashB64)) > 0)
            {
                return ERROR_FLAG + ret;
            }
            // SignDate is refreshed from the engine after embedding, so UpdateSignToServer records
            // the date the engine reports rather than the earlier one.
            server.SignInfo.SignDate = signImpl.GetSignDate();
            if ((ret = server.UpdateSignToServer()) > 0)
            {
                return ERROR_FLAG + ret;
            }
            // The finished document as base64; callers decode it and write it to disk.
            return signImpl.GetOutputB64();
        }

        /// <summary>
        /// Signs one document at every place a keyword occurs. The search result is parsed as
        /// "page,x,y" entries joined by '|', and each x and y is shifted by param.File.PosX and
        /// PosY. Example: "2,100,300|5,40,80" with PosX=10 and PosY=-5 signs page 2 at (110,295),
        /// then page 5 at (50,75). The first placement signs the file on disk; later ones re-sign
        /// the previous output, so all signatures end up in one document.
        /// </summary>
        private String KeywordSign01(ParamSign param, CloudServer server)
        {
            // An empty search result returns 5145 before anything is signed.
            String keySetInfo = SearchKeyword(param.File.FileName, param.File.Keyword);
            if (string.IsNullOrEmpty(keySetInfo))
            {
                return "ERROR:5145";
            }
            String[] arr = keySetInfo.Split('|');
            String retStr = null;
            for (int i = 0; i < arr.Length; i++)
            {
                String[] tmp = arr[i].Split(',');
                // Entries with more than three comma-separated fields are skipped without signing.
                if (tmp.Length == 0 || tmp.Length > 3)
                {
                    continue;
                }
                // SignInfo.SignType is set to 1 before each placement is signed, and the page and
                // coordinates come from this entry.
                server.SignInfo.SignType = 1;
                server.SignInfo.PosPage = tmp[0];
                server.SignInfo.PosX = Convert.ToSingle(tmp[1]) + param.File.PosX;
                server.SignInfo.PosY = Convert.ToSingle(tmp[2]) + param.File.PosY;
                if (i == 0)
                {
                    retStr = DoSignFile(server, param.File.FileName);
                }
                else
                {
                    // retStr holds the previous placement's base64 output. It is decoded here and
                    // re-encoded inside DoSignByte.
                    byte[] fileByte = Convert.FromBase64String(retStr);
                    retStr = DoSignByte(server, fileByte);
                }
                // The first "ERROR:" result stops the loop, and later placements are not
                // attempted.
                if (retStr.Contains(ERROR_FLAG))
                {
                    return retStr;
                }
            }
            return retStr;
        }

        //========USB BEGIN============

        private BigInteger[] DerDecode(byte[] encoding)
        {
            // Parses a DER SEQUENCE of two INTEGERs into {r, s}. A sequence whose count is not 2
            // gives null. The pair is then re-encoded with DerEncode and compared with the input
            // in constant time, so any input whose canonical re-encoding differs (padded integers,
            // extra bytes) also gives null.
            Asn1Sequence s = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(encoding));
            if (s.Count != 2)
            {
                return null;
            }
            BigInteger r = DerInteger.GetInstance(s[0]).Value;
            BigInteger sp = DerInteger.GetInstance(s[1]).Value;
            if (!Arrays.ConstantTimeAreEqual(DerEncode(r, sp), encoding))
            {
                return null;
            }
            return new BigInteger[] { r, sp };
        }

        /// <summary>
        /// Encodes a signature pair as DER SEQUENCE { INTEGER r, INTEGER s }. DerInteger adds a
        /// leading zero byte when the top bit is set, so a 32-byte r whose first byte is 0x80 or
        /// above takes 33 content bytes.
        /// </summary>
        private byte[] DerEncode(BigInteger r, BigInteger s)
        {
            return new DerSequence(new Asn1Encodable[] { new DerInteger(r), new DerInteger(s) }).GetEncoded("DER");
        }
        /// <summary>
        /// Hashes sourceData with the digest named by alg, taking the public key from the DER
        /// certificate pubCert. For SM3, the SM2 identity value Z from GMUtils.CreateZ (public key
        /// plus a fixed user identifier) is fed in first, so the result is SM3(Z || data); other
        /// digests hash the data alone. Every failure returns null after logging, including an
        /// unknown algorithm name or a certificate whose key is not an EC key (the cast throws).
        /// </summary>
        public byte[] ComputeDigestHash(string alg, byte[] pubCert, byte[] sourceData)
        {
            ECPublicKeyParameters publicKeyParameters;
            X509CertificateParser parser;
            Org.BouncyCastle.X509.X509Certificate cert2;

            try
            {
                parser = new X509CertificateParser();
                cert2 = parser.ReadCertificate(pubCert);
                publicKeyParameters = (ECPublicKeyParameters)cert2.GetPublicKey();

                Org.BouncyCastle.Crypto.IDigest digest = DigestUtilities.GetDigest(alg);
                // The output buffer is sized from the chosen digest, e.g. 32 bytes for SM3 or
                // SHA-256.
                byte[] msgHash = new byte[digest.GetDigestSize()];
                if (digest is Org.BouncyCastle.Crypto.Digests.SM3Digest)
                {
                    var sm3Digest = (Org.BouncyCastle.Crypto.Digests.SM3Digest)digest;
                    var pubkeyParam = (Org.BouncyCastle.Crypto.Parameters.ECKeyParameters)publicKeyParameters;
                    byte[] userId = Strings.ToByteArray("1234567812345678");
                    byte[] z = Zalriza.Common.gm.GMUtils.CreateZ(sm3Digest, publicKeyParameters, userId);
                    sm3Digest.BlockUpdate(z, 0, z.Length);
                }
                digest.BlockUpdate(sourceData, 0, sourceData.Length);
                digest.DoFinal(msgHash, 0);
                return msgHash;
            }
            catch (Exception e)
            {
                MyLog.WritLog("ComputeDigestHash中，失败:" + e.Message);
            }
            return null;
            
        }

        /// <summary>
        /// Asks a fresh PDFSignImpl to build the authenticated attributes from the certificate
        /// rawData, the content hash and the signing time; these are the bytes the USB key signs.
        /// The out argument replaces the 200-byte array, so that size does not limit the result.
        /// Returns null when the engine reports failure.
        /// </summary>
        public byte[] GetSignAttrDer(byte[] rawData, byte[] hash, DateTime now)
        {
            PDFSignImpl pdfSignImpl = new PDFSignImpl();
            byte[] signAttr = new byte[200];
            if (pdfSignImpl.GetAuthenicatedAttribute(rawData, hash, now, out signAttr))
            {
                return signAttr;
            }
            return null;
        }

        /// <summary>
        /// Signs the already-loaded document with the USB key. It prepares the stamper, hashes the
        /// content with SM3, and has the key SM2-sign the authenticated attributes built from that
        /// hash and the time now. PdfGenSig then packs the signature value before timestamping and
        /// embedding. Unlike DoSign, nothing is sent back to a server. Returns base64 output or
        /// "ERROR:..." text.
        /// </summary>
        private String DoUsbKeySign(CloudServer server)
        {
            int ret = 0;
            if ((ret = signImpl.SetSignatureInfo(server.SignInfo.ToSignXMLString())) > 0)
            {
                return ERROR_FLAG + ret;
            }
            if ((ret = signImpl.CreateSignStamper()) > 0)
            {
                return ERROR_FLAG + ret;
            }
            // The same now is written into SignDate and built into the signed attributes. SignDate
            // is later parsed back for PdfGenSig, so the attribute time and the container time
            // agree to the second.
            DateTime now = DateTime.Now;

            server.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
            try
            {
                byte[] content = Convert.FromBase64String(signImpl.GetFileContent());

                // DigestAlgorithms.Digest with "SM3" gives a 32-byte hash. Its 44-character base64
                // form is stored as HashB64, which AddSignData later receives.
                byte[] hash = DigestAlgorithms.Digest("SM3", content);

                server.SignInfo.HashB64 = Convert.ToBase64String(hash);
                // Ukey(true) opens the device, and the using block disposes it even when signing
                // throws. The certificate comes from the static Ukey._curX509Certificate2, not
                // from this instance.
                using (Ukey ukey = new Ukey(true))
                {    
                    string container = ukey.ReadKeyContainerName();
                    byte[] signAttr = GetSignAttrDer(Ukey._curX509Certificate2.RawData, hash, now);
                    uint SignedByteLen = 200;
                    byte[] SignedHash = new byte[200];
                    // SignedByteLen goes in as the buffer capacity (200) and comes back by ref as
                    // the number of bytes written. Only that many bytes are copied into appHash.
                    ukey.SM2Signature(container.Trim('\0'), signAttr, signAttr.Length, SignedHash, ref SignedByteLen);
                    byte[] appHash = new byte[SignedByteLen];
                    for (int i = 0; i < SignedByteLen; i++)
                    {
                        appHash[i] = SignedHash[i];
                    }
                    string hexR = "";
                    string hexS = "";
                    // r and s are read as 32-byte fields at fixed offsets: bytes 32–63 form r and
                    // bytes 96–127 form s. For a 128-byte result, hexR and hexS each get 64 hex
                    // digits; when the result is shorter, the bounds checks skip the missing bytes
                    // and the strings are shorter.
                    for (int i = 0; i < 32; i++)
                    {
                        if (appHash.Length > 32 + i)
                        {
                            hexR = hexR + appHash[32 + i].ToString("X2");
                        }
                        if (appHash.Length > 96 + i)
                        {
                            hexS = hexS + appHash[96 + i].ToString("X2");
                        }
                    }
                    byte[] signVal = DerEncode(new BigInteger(hexR, 16), new BigInteger(hexS, 16));
                    // SignedAttrB64 holds the DER-encoded signature value, not the attributes, and
                    // PdfGenSig reads it as the signed bytes.
                    server.SignInfo.SignedAttrB64 = Convert.ToBase64String(signVal);
                }
            }
            catch (Ukey.ReadError e)
            {
                MyLog.WritLog("DoUsbKeySign中，Ukey签署失败:" + e.Message);
                return ERROR_FLAG + "读取证书异常";
            }
            // PdfGenSig runs only when hash, certificate and signature value are all present. This
            // method does not set CertB64, so it must already be on SignInfo; if any of the three
            // is null, SignResult keeps its earlier value for the steps below.
            if (server.SignInfo.HashB64 != null && server.SignInfo.CertB64 != null && server.SignInfo.SignedAttrB64 != null)
            {
                byte[] certBytes = Convert.FromBase64String(server.SignInfo.CertB64);
                byte[] signedBytes = Convert.FromBase64String(server.SignInfo.SignedAttrB64);
                byte[] hashValue = Convert.FromBase64String(server.SignInfo.HashB64);
                DateTime signDate = DateTime.Parse(server.SignInfo.SignDate);
                byte[] signResult = new byte[4000];
                // The out result replaces the preallocated 4000-byte array, so signResult has
                // whatever length PdfGenSig produces.
                signImpl.PdfGenSig(certBytes, signedBytes, hashValue, signDate, out signResult);
                server.SignInfo.SignResult = Convert.ToBase64String(signResult);
            }
            if (!StringUtil.IsNull(timestampURI))
            {
                String newSign = signImpl.AddTimestamp(server.SignInfo.SignResult, timestampURI);
                if (StringUtil.IsNull(newSign))
                {
                    return "ERROR:5149";
                }
                server.SignInfo.SignResult = newSign;
            }
            if ((ret = signImpl.AddSignData(server.SignInfo.SignResult, server.SignInfo.HashB64)) > 0)
            {
                return ERROR_FLAG + ret;
            }
            // The engine's sign date is kept in SignInfo only; unlike DoSign, nothing is reported
            // to a server.
            server.SignInfo.SignDate = signImpl.GetSignDate();
            return signImpl.GetOutputB64();
        }

        /// <summary>
        /// Forwards to DoUsbKeySign, which signs whatever document signImpl already holds, so the
        /// PDF must be loaded before this call.
        /// </summary>
        private String DoUsbKeySignFile(CloudServer server, String fileName)
        {
            return DoUsbKeySign(server);
        }

        //==========USB END===========

        public int SetSystemConfig(string configParams)
        {
            // Applies an XML configuration. signServerType 0–3 selects the static
            // SystemConfig.SYSTEM_SERVER_TYPE, and other numbers leave it unchanged; timeServerUrl
            // and timeServerPort go to SetRemoteServer when both are present. Returns 0, or -1 for
            // empty input, -2 when SetRemoteServer rejects the values, -3 for malformed XML or a
            // non-numeric type or port. Example: signServerType 3 with no server elements switches
            // to GA3ESeal_Server and returns 0.
            if (string.IsNullOrEmpty(configParams))
            {
                return -1;
            }

            XmlDocument doc = new XmlDocument();
            // Clearing XmlResolver stops LoadXml from resolving external entities or DTDs
            // referenced by the input.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(configParams);
                XmlElement root = doc.DocumentElement;
                string signServerType = XmlUtil.GetElementText(root, "signServerType");
                if (!string.IsNullOrEmpty(signServerType))
                {
                    int type = Convert.ToInt32(signServerType);
                    switch (type)
                    {
                        case 0:
                            SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.Local_Server;
                            break;
                        case 1:
                            SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ESign_Server;
                            break;
                        case 2:
                            SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ZYSign_Server;
                            break;
                        case 3:
                            SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.GA3ESeal_Server;
                            break;
                    }
                }

                string serverURL = XmlUtil.GetElementText(root, "timeServerUrl");
                string serverPort = XmlUtil.GetElementText(root, "timeServerPort");
                // Port "0" or a negative port makes SetRemoteServer return 5100, which becomes -2
                // here. A server type already applied above stays in effect.
                if (!string.IsNullOrEmpty(serverURL) && !string.IsNullOrEmpty(serverPort))
                {
                    int retCode = this.SetRemoteServer(serverURL, Convert.ToInt32(serverPort));
                    if (retCode != 0)
                    {
                        MyLog.WritLog("执行SetSystemConfig失败:设置服务器地址失败");
                        return -2;
                    }
                }
            }
            catch (Exception e)
            {
                MyLog.WritLog("执行SetSystemConfig失败:" + e.Message);
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Checks the USB key licence for the requested seal signing model and answers with JSON.
        /// The input needs a non-empty sealSignModel, and exactly one key must be plugged in. Among
        /// the licence products read from the key, a "pdf" entry gives Code 0, but model "3" also
        /// requires one specific edition value and otherwise gives Code -2. With no "pdf" entry,
        /// the default Code -3 is returned.
        /// </summary>
        public string CheckSignAuth(string configParams)
        {
            if (string.IsNullOrEmpty(configParams))
            {
                return "{\"Code\":-1, \"Reason\":\"参数错误\"}";
            }
            string retStr = "{\"Code\":-3, \"Reason\":\"授权检测失败.\"}";
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(configParams);
                string sealSignModel = XmlUtil.GetElementText(doc.DocumentElement, "sealSignModel");
                if (!string.IsNullOrEmpty(sealSignModel))
                {
                    // ListHW fills the 128-character buffer and returns the number of keys found.
                    // A count of 0 or more than 1 is rejected before the key is opened.
                    int keyCount = CardApi.ListHW(new StringBuilder(128));
                    if (keyCount == 0)
                    {
                        return "{\"Code\":-1, \"Reason\":\"未检测到UKEY\"}";
                    }
                    if (keyCount > 1)
                    {
                        return "{\"Code\":-1, \"Reason\":\"检测到多个UKEY，请拔去多余的UKEY\"}";
                    }
                    try
                    {
                        using (Ukey ukey = new Ukey(true))
                        {
                            // The loop does not stop at the "pdf" entry; only that key changes
                            // retStr.
                            foreach (KeyValuePair<string, string> product in ukey.ReadFromXml().LevelOfProductDic)
                            {
                                if (product.Key == "pdf")
                                {
                                    retStr = "{\"Code\":0, \"Reason\":\"授权检测成功.\"}";
                                    if (sealSignModel == "3" && product.Value != "旗舰版")
                                    {
                                        retStr = "{\"Code\":-2, \"Reason\":\"非授权不能签署.\"}";
                                    }
                                }
                            }
                        }
                    }
                    catch (Ukey.ReadError e)
                    {
                        MyLog.WritLog("CheckSignAuth方法异常:" + e.ToString() + "\r\n");
                        return "{\"Code\":-1, \"Reason\":\"程序异常:" + e.ToString() + "\"}";
                    }
                    catch (Exception e)
                    {
                        MyLog.WritLog("CheckSignAuth方法异常:" + e.Message + "\r\n");
                        return "{\"Code\":-1, \"Reason\":\"程序异常:" + e.Message.Replace("\r\n", " ") + "\"}";
                    }
                }
                else
                {
                    return "{\"Code\":-1, \"Reason\":\"参数错误\"}";
                }
            }
            catch (Exception e)
            {
                // Malformed XML, or another failure outside the key block, gives Code 5101 with
                // the exception message, line breaks replaced by spaces.
                MyLog.WritLog("执行SetReader失败:" + e.Message);
                return "{\"Code\":5101, \"Reason\":\"异常错误:" + e.Message.Replace("\r\n", " ") + "\"}";
            }

            return retStr;
        }

        /// <summary>
        /// Queries the signing server's time through a fresh CloudServer and formats it as
        /// "yyyy-MM-dd HH:mm:ss". On failure it returns a plain message rather than JSON or an
        /// "ERROR:" code, so callers have to tell success from failure by the format.
        /// </summary>
        public string GetSignServerTime()
        {
            CloudServer cloundServer = new CloudServer();
            DateTime? serverTime = cloundServer.GetServerSignTime();
            if (serverTime != null)
            {
                return Convert.ToDateTime(serverTime).ToString("yyyy-MM-dd HH:mm:ss");
            }
            return "网络签章，获取服务器时间失败";
        }

        /// <summary>
        /// Keyword signing for the USB key methods. Each placement, parsed as "page,x,y" and
        /// shifted by param.File.PosX and PosY, is signed in turn. Every iteration after the first
        /// reloads signImpl from the previous output, so the placements accumulate. Each placement
        /// gets a new Sid and its own sign dates, then either the GA3ESeal device flow or the USB
        /// key SM2 flow, then optional timestamping and AddSignData. signImpl must already hold the
        /// file for the first placement; returns base64 or "ERROR:&lt;code&gt;".
        /// </summary>
        private string KeywordSign(ParamSign param, CloudServer cloudServer)
        {
            String keySetInfo = SearchKeyword(param.File.FileName, param.File.Keyword);
            if (string.IsNullOrEmpty(keySetInfo))
            {
                return "ERROR:5145";
            }
            String[] arr = keySetInfo.Split('|');
            int ret = 0;
            String retStr = null;
            //二次次签署
            for (int i = 0; i < arr.Length; i++)
            {
                String[] tmp = arr[i].Split(',');
                if (tmp.Length == 0 || tmp.Length > 3)
                {
                    continue;
                }
                cloudServer.SignInfo.SignType = 1;
                cloudServer.SignInfo.PosPage = tmp[0];
                cloudServer.SignInfo.PosX = Convert.ToSingle(tmp[1]) + param.File.PosX;
                cloudServer.SignInfo.PosY = Convert.ToSingle(tmp[2]) + param.File.PosY;

                // From the second placement on, the previous base64 output is decoded and
                // re-encoded for SetReaderByte. retStr here is the GetOutputB64 result of the last
                // iteration.
                if (i != 0)
                {
                    byte[] fileByte = Convert.FromBase64String(retStr);
                    if ((ret = signImpl.SetReaderByte(Convert.ToBase64String(fileByte))) > 0)
                    {
                        return ERROR_FLAG + ret;
                    }
                }

                // Each placement is a separate signature with its own Sid; when the loop ends,
                // cloudServer.SignInfo keeps only the last one.
                cloudServer.SignInfo.Sid = System.Guid.NewGuid().ToString();

                DateTime now = DateTime.Now;
                // With ESign_Server, the server's time becomes now and feeds the signed attributes
                // and PdfGenSig, while SignDate records local time; without a server time this
                // mode fails with 5146. Other modes sign with local time and record the server
                // time in SignServerDate only when it is available.
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
                {
                    DateTime? serverTime = cloudServer.GetServerSignTime();
                    if (serverTime != null)
                    {
                        now = Convert.ToDateTime(serverTime);
                        cloudServer.SignInfo.SignServerDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                        cloudServer.SignInfo.SignDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        return "ERROR:5146";
                    }
                }
                else
                {
                    DateTime? serverTime = CloudServer.GetServerTime();
                    if (serverTime != null)
                    {
                        cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                        DateTime serSignTime = Convert.ToDateTime(serverTime);
                        cloudServer.SignInfo.SignServerDate = serSignTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }

                // The signature XML, including the dates just set, must be applied before the
                // stamper is created, and the content is read only after that.
                if ((ret = signImpl.SetSignatureInfo(cloudServer.SignInfo.ToSignXMLString())) > 0)
                {
                    return ERROR_FLAG + ret;
                }
                if ((ret = signImpl.CreateSignStamper()) > 0)
                {
                    return ERROR_FLAG + ret;
                }

                infoTip = "开始签署文件...";
                //三所电子印章签章流程
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
                {
                    // GA3ESeal flow: ESealDigest provides the hash and the device produces the
                    // signature itself. PdfGenSig and the USB key SM2 steps are not used;
                    // SignResult comes straight from the EPS_SIGNATURE_INFO bytes.
                    cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                    byte[] content = Convert.FromBase64String(signImpl.GetFileContent());
                    infoTip = "三所电子印章签署:ESealDigest...";
                    // ESealDigest answers JSON, and its HashB64 becomes the hash embedded with the
                    // signature. A reply without Code 0 returns 5152.
                    string strJson = ESealOper.ESealDigest(content, "");
                    
                    JObject jsonResult = (JObject)JsonConvert.DeserializeObject(strJson);
                    if (jsonResult != null && int.Parse(jsonResult["Code"].ToString()) == 0)
                    {
                        cloudServer.SignInfo.HashB64 = jsonResult["HashB64"].ToString();
                        UInt32 retCode = 0;
                        bool blSigned = false;
                        try
                        {
                            //================USBKey alg select==============
                            infoTip = "三所电子印章签署:EPS_Initialize...";
                            // Every exit after EPS_Initialize calls EPS_Finalize: the success path
                            // before goto endEPS_Sign, each early return in the PIN handling, the
                            // catch block, and the error label.
                            retCode = Ga3CardApi.EPS_Initialize(0);
                            if (retCode != 0)
                            {
                                goto error;
                            }

                            UInt32 nDevice = 0;
                            unsafe
                            {
                                char** ppDevice = null;
                                infoTip = "三所电子印章签署:EPS_GetDeviceList...";
                                // 2: USB devices
                                retCode = Ga3CardApi.EPS_GetDeviceList(&(ppDevice), ref nDevice, 2);
                                // ppDevice receives a native array of device name pointers and
                                // nDevice their count; only the first entry is used below.
                                if (retCode != 0)
                                {
                                    goto error;
                                }
                                // More than one key is refused with EPS_ERROR_MORE_DEVICE, so the
                                // error path reports its text through EPS_GetLastErrString.
                                if (nDevice > 1)
                                {
                                    retCode = EPS_ERROR_MORE_DEVICE;
                                    goto error;
                                }
                                char* pDevice = *ppDevice;
                                infoTip = "三所电子印章签署:EPS_GetDeviceInfo...";
                                Ga3CardApi.EPS_DEVICE_INFO deviceInfo = new Ga3CardApi.EPS_DEVICE_INFO();
                                retCode = Ga3CardApi.EPS_GetDeviceInfo(*(ppDevice), ref deviceInfo, 0);
                                if (retCode != 0)
                                {
                                    goto error;
                                }
                                // EPS_SealVerify checks the device seal against
                                // ESealOper.VERIFY_URL. The unmanaged buffer sized for
                                // EPS_VERIFY_INFO is freed right after the call, before the result
                                // is tested, and its contents are not read here.
                                int size = Marshal.SizeOf(typeof(Ga3CardApi.EPS_VERIFY_INFO));
                                IntPtr ptr = IntPtr.Zero;
                                ptr = Marshal.AllocHGlobal(size);
                                int pnSize = 0;
                                infoTip = "三所电子印章签署:EPS_SealVerify...";
                                retCode = Ga3CardApi.EPS_SealVerify(ESealOper.VERIFY_URL, pDevice, ptr, ref pnSize, IntPtr.Zero, IntPtr.Zero, 0);
                                Marshal.FreeHGlobal(ptr);
                                if (retCode != 0)
                                {
                                    goto error;
                                }

                                //================USBKey pwd input==============
                                UInt32 nUserpin = 6;
                                // A PIN cached in ESealOper.lastUserPinCode from an earlier
                                // accepted entry is tried first, without prompting. A rejected
                                // cached PIN clears the cache, shows the remaining retries and
                                // returns 5147 instead of prompting; any other error goes to the
                                // error path.
                                if (ESealOper.lastUserPinCode != null && ESealOper.lastUserPinCode != "")
                                {
                                    infoTip = "三所电子印章签署:EPS_VerifyPIN...";
                                    retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), ESealOper.lastUserPinCode, &nUserpin, 0);
                                    if (retCode == 0)
                                    {
                                        goto eps_sign;
                                    }
                                    else
                                    {
                                        if (EPS_ERROR_PIN_ERROR == retCode)
                                        {
                                            MessageBox.Show("PIN码输入错误，剩余次数：" + nUserpin + "!\n");
                                            ESealOper.lastUserPinCode = null;
                                            Ga3CardApi.EPS_Finalize(0);
                                            return ERROR_FLAG + 5147;
                                        }
                                        else
                                        {
                                            goto error;
                                        }
                                    }
                                }
                                // Prompts until the PIN is accepted, the user cancels, or no
                                // retries remain. With a PIN pad (bPinBoardSupport 1), the PIN is
                                // typed on the device and null is passed; otherwise a dialog
                                // collects it. EPS_VerifyPIN writes the remaining tries into
                                // nUserpin, which starts at 6; once a wrong PIN leaves it at 0,
                                // the loop exits through the error path.
                                while (1 == 1)
                                {
                                    if (1 == deviceInfo.bPinBoardSupport)
                                    {
                                        infoTip = "请在设备上输入PIN码...";
                                        MessageBox.Show("请点击确定后，在设备上输入PIN码...");
                                        retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), null, &nUserpin, 0);
                                    }
                                    else
                                    {
                                        using (InputPinCodeForm userPinCodeFrm = new InputPinCodeForm())
                                        {
                                            userPinCodeFrm.TopMost = true;
                                            userPinCodeFrm.m_passType = "请输入4至16位数字PIN码:";
                                            if (userPinCodeFrm.ShowDialog() != DialogResult.OK)
                                            {
                                                Ga3CardApi.EPS_Finalize(0);
                                                return ERROR_FLAG + 5148;
                                            }
                                            string lastUserPinCode = userPinCodeFrm.LastUserPinCode;
                                            infoTip = "三所电子印章签署:EPS_VerifyPIN circle...";
                                            // Input that is not 4 to 16 digits, e.g. "123" or
                                            // "12a4", is rejected before it reaches the device, so
                                            // it costs no device retry; continue disposes the
                                            // dialog and opens a new one.
                                            if (!Regex.IsMatch(lastUserPinCode, "^[0-9]{4,16}$"))
                                            {
                                                MessageBox.Show("PIN码格式错误");
                                                continue;
                                            }
                                            // Only a PIN the device accepts is cached, so later
                                            // signings in this process can skip the prompt.
                                            retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), lastUserPinCode, &nUserpin, 0);
                                            if (retCode == 0)
                                            {
                                                ESealOper.lastUserPinCode = lastUserPinCode;
                                            }
                                        }
                                    }
                                    if (retCode == 0)
                                    {
                                        goto eps_sign;
                                    }
                                    else
                                    {
                                        infoTip = "三所电子印章签署:input PIN error...";
                                        // A wrong PIN asks whether to retry, and Cancel returns
                                        // 5149, the same code DoSign uses for a failed timestamp.
                                        // Other EPS errors abort through the error path.
                                        if (EPS_ERROR_PIN_ERROR == retCode)
                                        {
                                            if (MessageBox.Show("PIN码输入错误，剩余次数：" + nUserpin + "!\n是否重新输入？", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Cancel)
                                            {
                                                Ga3CardApi.EPS_Finalize(0);
                                                return ERROR_FLAG + 5149;
                                            }
                                        }
                                        else
                                        {
                                            goto error;
                                        }
                                    }
                                    if (nUserpin <= 0)
                                    {
                                        goto error;
                                    }
                                }
                                eps_sign:
                                //================USBKey hash comfirm==============
                                byte[] pDstBuffer = new byte[1];
                                infoTip = "三所电子印章签署:EPS_ReadExtFile...";
                                // One byte is read from an extension file on the device. If it is
                                // 0x01, EPS_Sign gets EPS_SIGN_NEED_HASH as its last argument and
                                // the hash display below is skipped.
                                retCode = Ga3CardApi.EPS_ReadExtFile(pDevice, 2, 10000, pDstBuffer, (uint)(pDstBuffer.Length), 0);
                                if (retCode != 0)
                                {
                                    goto error;
                                }
                                uint nTimestamp = 0;

                                if (pDstBuffer[0] == 0x01)
                                {
                                    nTimestamp = EPS_SIGN_NEED_HASH;
                                }

                                String showHash = "HASH：";

                                // When the device has a display (bViewSupport 1) and the flag was
                                // not 0x01, the device computes a digest of content with its
                                // certificate info. Bytes 16–31 of the 32-byte result are shown as
                                // 32 hex digits after "HASH：" for the user to compare with the
                                // device screen. If EPS_GetCertInfo or EPS_Digest fails, the
                                // display is skipped and signing still continues.
                                if (1 == deviceInfo.bViewSupport && nTimestamp == 0)
                                {
                                    byte[] pHash = new byte[32];
                                    uint pHashLen = (uint)(pHash.Length);
                                    Ga3CardApi.EPS_CERT_INFO certinfo = new Ga3CardApi.EPS_CERT_INFO();
                                    infoTip = "三所电子印章签署:EPS_GetCertInfo circle...";
                                    retCode = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certinfo, 0);
                                    if (retCode == 0)
                                    {
                                        int certInfoSize = Marshal.SizeOf(typeof(Ga3CardApi.EPS_CERT_INFO));
                                        IntPtr ptrParam = IntPtr.Zero;
                                        ptrParam = Marshal.AllocHGlobal(certInfoSize);
                                        // StructureToPtr copies certinfo into unmanaged memory for
                                        // EPS_Digest, and the buffer is freed right after that
                                        // call.
                                        Marshal.StructureToPtr(certinfo, ptrParam, false);
                                        infoTip = "三所电子印章签署:EPS_Digest circle...";
                                        retCode = Ga3CardApi.EPS_Digest(content, (uint)(content.Length), pHash, &pHashLen, ptrParam, "", 0);
                                        Marshal.FreeHGlobal(ptrParam);
                                        if (retCode == 0)
                                        {
                                            for (uint k = 16; k < 32; k++)
                                            {
                                                showHash = showHash + pHash[k].ToString("X2");
                                            }
                                            infoTip = "请比对字符串\"" + showHash + "\",与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮";
                                            MessageBox.Show(showHash + "\r\n请点击确定后，比对以上字符串与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮");
                                        }
                                    }
                                    else
                                    {
                                        infoTip = "三所电子印章签署:EPS_GetCertInfo circle error...";
                                    }
                                }

                                Ga3CardApi.EPS_SIGNATURE_INFO signInfo = new Ga3CardApi.EPS_SIGNATURE_INFO();
                                // EPS_Sign signs content on the device, passing
                                // ESealOper.TIMESTAMP_URL and the flag chosen above. A non-zero
                                // code goes to the error path.
                                retCode = Ga3CardApi.EPS_Sign(ESealOper.TIMESTAMP_URL, pDevice, content, (uint)content.Length, "", ref signInfo, IntPtr.Zero, IntPtr.Zero, nTimestamp);
                                if (retCode != 0)
                                {
                                    goto error;
                                }

                                infoTip = "三所电子印章签署:签署结束...";

                                // The EPS_SIGNATURE_INFO structure is serialized with Struct2Bytes
                                // and base64-encoded into SignResult, which is later timestamped
                                // and embedded.
                                string signature = Convert.ToBase64String(Ga3CardApi.Struct2Bytes(signInfo));
                                cloudServer.SignInfo.SignResult = signature;
                                // blSigned is set only after EPS_Sign succeeds, and the goto then
                                // jumps past the error label to endEPS_Sign.
                                blSigned = true;
                                Ga3CardApi.EPS_Finalize(0);
                                goto endEPS_Sign;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any managed exception inside the device flow finalizes the EPS
                            // library and returns 5150.
                            Ga3CardApi.EPS_Finalize(0);
                            MyLog.WritLog("三所电子印章,签章失败:" + e.Message);
                            return ERROR_FLAG + 5150;
                        }
                    // Reached only through goto error. It writes retCode and its
                    // EPS_GetLastErrString text to the log and infoTip, finalizes, and returns
                    // 5151.
                    error:
                        if (!blSigned)
                        {
                            string strErr = Ga3CardApi.EPS_GetLastErrString(retCode);
                            infoTip = "三所电子印章签署:EPS_GetLastErrString...";
                            infoTip = "三所电子印章签署:failed " + strErr;
                            MyLog.WritLog("三所电子印章,签章失败, 错误代码:" + retCode.ToString() + ",错误信息:" + strErr);
                            Ga3CardApi.EPS_Finalize(0);
                            return ERROR_FLAG + 5151;
                        }
                    endEPS_Sign:
                        infoTip = "三所电子印章签署:finish";
                    }
                    else
                    {
                        return ERROR_FLAG + 5152;
                    }
                }
                else
                {
                    // USB key flow: SM3 hash of the prepared content, then a PIN check with the
                    // cached Ukey.lastUserPinCode (a non-zero result returns 5170, an unopened
                    // device 5171). The key SM2-signs the attributes built from the hash and now,
                    // and r and s are taken from the same offsets as in DoUsbKeySign and
                    // DER-encoded. Ukey.ReadError returns 5172 and other exceptions 5173.
                    try
                    {
                        byte[] content = Convert.FromBase64String(signImpl.GetFileContent());

                        byte[] hash = DigestAlgorithms.Digest("SM3", content);

                        cloudServer.SignInfo.HashB64 = Convert.ToBase64String(hash);

                        using (Ukey ukey = new Ukey(true))
                        {
                            if (ukey.IsOpenDev)
                            {
                                if (ukey.VerifyUserPin(Ukey.lastUserPinCode) != 0)
                                {
                                    return ERROR_FLAG + 5170;
                                }
                                string container = ukey.ReadKeyContainerName();
                                byte[] signAttr = GetSignAttrDer(Ukey._curX509Certificate2.RawData, hash, now);
                                uint SignedByteLen = 200;
                                byte[] SignedHash = new byte[200];
                                ukey.SM2Signature(container.Trim('\0'), signAttr, signAttr.Length, SignedHash, ref SignedByteLen);

                                byte[] appHash = new byte[SignedByteLen];
                                for (int k = 0; k < SignedByteLen; k++)
                                {
                                    appHash[k] = SignedHash[k];
                                }
                                string hexR = "";
                                string hexS = "";
                                for (int k = 0; k < 32; k++)
                                {
                                    if (appHash.Length > 32 + k)
                                    {
                                        hexR = hexR + appHash[32 + k].ToString("X2");
                                    }
                                    if (appHash.Length > 96 + k)
                                    {
                                        hexS = hexS + appHash[96 + k].ToString("X2");
                                    }
                                }
                                byte[] signVal = DerEncode(new BigInteger(hexR, 16), new BigInteger(hexS, 16));

                                cloudServer.SignInfo.SignedAttrB64 = Convert.ToBase64String(signVal);
                            }
                            else
                            {
                                return ERROR_FLAG + 5171;
                            }
                        }
                    }
                    catch (Ukey.ReadError e)
                    {
                        MyLog.WritLog("UsbKeySign中，UKey签署异常:" + e.Message);
                        return ERROR_FLAG + 5172;
                    }
                    catch (Exception e)
                    {
                        MyLog.WritLog("UsbKeySign中，UKey签署异常:" + e.Message);
                        return ERROR_FLAG + 5173;
                    }
                    // PdfGenSig uses now directly, which in ESign_Server mode is the server time.
                    // The out result replaces the 6000-byte array.
                    if (cloudServer.SignInfo.HashB64 != null && cloudServer.SignInfo.CertB64 != null && cloudServer.SignInfo.SignedAttrB64 != null)
                    {
                        byte[] certBytes = Convert.FromBase64String(cloudServer.SignInfo.CertB64);
                        byte[] signedBytes = Convert.FromBase64String(cloudServer.SignInfo.SignedAttrB64);
                        byte[] hashValue = Convert.FromBase64String(cloudServer.SignInfo.HashB64);
                        DateTime signDate = now;
                        byte[] signResult = new byte[6000];
                        signImpl.PdfGenSig(certBytes, signedBytes, hashValue, signDate, out signResult);
                        cloudServer.SignInfo.SignResult = Convert.ToBase64String(signResult);
                    }
                }
                // A failed timestamp returns 5174 here, unlike the 5149 that DoSign and EndSign
                // use.
                if (!StringUtil.IsNull(timestampURI))
                {
                    retStr = signImpl.AddTimestamp(cloudServer.SignInfo.SignResult, timestampURI);
                    if (StringUtil.IsNull(retStr))
                    {
                        MyLog.WritLog("执行AddTimestamp异常:" + ret);
                        return ERROR_FLAG + 5174;
                    }
                    cloudServer.SignInfo.SignResult = retStr;
                }
                if ((ret = signImpl.AddSignData(cloudServer.SignInfo.SignResult, cloudServer.SignInfo.HashB64)) > 0)
                {
                    MyLog.WritLog("执行AddSignData异常:" + ret);
                    return ERROR_FLAG + ret;
                }
                // The output is read before Dispose. The next iteration reloads signImpl from this
                // base64 through SetReaderByte, and the last value is what the method returns.
                retStr = signImpl.GetOutputB64();
                signImpl.Dispose();
                if (retStr.Contains(ERROR_FLAG))
                {
                    return retStr;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Signs one PDF in place with the USB key or the GA3ESeal device and answers with JSON. It
        /// parses signParams, sets the server type, runs the mode checks, opens the file, reads
        /// certificate and seal into param, builds a CloudServer and, for network signing, confirms
        /// the seal with the server. It then signs (KeywordSign for SignType 4, otherwise one
        /// inline placement), writes the result over the original file and sends the sign log.
        /// Success returns Code 0 with the Sid in Data.
        /// </summary>
        public string UsbKeySign(string signParams)
        {
            infoTip = "准备签署文件.";

            ParamSign param = new ParamSign();
            int ret = 0;
            if ((ret = param.LoadByXML(signParams)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"加载签署参数错误:" + ret + "\"}";
            }
            // Overrides the static server type for this call and for later calls; a value outside
            // 0–3 keeps the previous setting.
            switch (param.SignServerType)
            {
                case 0:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.Local_Server;
                    break;
                case 1:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ESign_Server;
                    break;
                case 2:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ZYSign_Server;
                    break;
                case 3:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.GA3ESeal_Server;
                    break;
            }

            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
            {
                //三所签章系统 检查签章日期期限
                DateTime? dt = WebTimeOper.getWebTime();
                DateTime dt2 = new DateTime(2021, 12, 8, 0, 0, 0);//到2021.12.08时，需要软件发布
                // GA3ESeal mode refuses to sign when the network time cannot be fetched or is
                // later than the fixed cutoff in dt2, so signing in this mode needs network
                // access.
                if (dt==null)
                {
                    return "{\"Code\":-1, \"Reason\":\"网络连接失败，请确认当前网络连接正常.\"}";
                }
                if (dt > dt2)
                {
                    return "{\"Code\":-1, \"Reason\":\"签章软件有新版本, 请升级软件.\"}";
                }
            }
            else if (param.IsNetSign)
            {
                // Network signing outside GA3ESeal forces ESign_Server and needs credentials from
                // SetAppAccount that VerifyLogin accepts.
                SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ESign_Server;
                if (esignAccount == null || esignPwd == null || esignAccount.Trim() == "" || esignPwd.Trim() == "")
                {
                    return "{\"Code\":-1, \"Reason\":\"网络签章，请设置用户名和密码.\"}";
                }
                if (!CloudServer.VerifyLogin(esignAccount, esignPwd))
                {
                    return "{\"Code\":-1, \"Reason\":\"验证用户名" + this.esignAccount + "和密码失败.\"}";
                }
            }

            // The file is opened with its own password before the device is touched, so a bad path
            // or password fails first.
            if ((ret = signImpl.SetReader(param.File.FileName, param.File.FilePaswd)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"打开pdf文件失败:" + ret + "\"}";
            }
            // algorithmType defaults to 2 and is replaced by the certificate algorithm read from
            // the USB key, while the GA3ESeal path keeps 2. It is passed to the CloudServer
            // constructor.
            int algorithmType = 2;
            infoTip = "正在读取USBKey中的电子印章...";
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server) 
            {
                // GetUkeyESeal answers JSON with the certificate serial and base64, the seal XML
                // and the seal id. A reply without Code 0 is returned unchanged as this method's
                // result.
                string sealJson = ESealOper.GetUkeyESeal();
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(sealJson);
                if (jsonResult != null && int.Parse(jsonResult["Code"].ToString()) == 0)
                {
                    param.Cert.CertId = jsonResult["CertSN"].ToString();
                    param.Cert.CertB64 = jsonResult["CertB64"].ToString();
                    string eseal_xml_str = jsonResult["xmlSESeal"].ToString();
                    param.Seal.SealId = jsonResult["SealId"].ToString();
                    // In both branches the seal XML is stored as base64 of its UTF-8 bytes, the
                    // form SESSeal.LoadByBase64XML reads later.
                    param.Seal.SealData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(eseal_xml_str));
                }
                else
                {
                    return sealJson;
                }
            }
            else
            {
                try
                {
                    // Certificate and seal come from the key. An unopened device, Ukey.ReadError
                    // and any other exception all return the same certificate-read reply.
                    using (Ukey ukey = new Ukey(true))
                    {
                        if (ukey.IsOpenDev)
                        {
                            param.Cert.CertB64 = ukey.ReadCertificateBase64();
                            param.Cert.CertId = Ukey._curX509Certificate2.SerialNumber;

                            algorithmType = ukey.GetCertAlgType();
                            // (check seal valid)
                            String seal_xml_str = ukey.ReadSESealInfo();
                            param.Seal.SealId = ukey.GetSESealID(seal_xml_str);
                            ukey.GetSESealIMGMd5(seal_xml_str);
                            param.Seal.SealData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(seal_xml_str));
                        }
                        else
                        {
                            return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                        }
                    }
                }
                catch (Ukey.ReadError e)
                {
                    MyLog.WritLog("UsbKeySign中，读取证书异常:" + e.Message);
                    return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                }
                catch (Exception e)
                {
                    MyLog.WritLog("UsbKeySign中，读取证书异常:" + e.Message);
                    return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                }
            }

            // A new Sid for each request, written into param before the CloudServer is built from
            // it.
            param.SId = System.Guid.NewGuid().ToString();

            CloudServer cloudServer = new CloudServer(param, algorithmType, this.esignAccount, this.esignPwd);

            // For network signing, the seal id read from the device is checked with the server.
            // Only a present Code other than "0" rejects, so a reply with no Code lets signing
            // continue.
            if (param.IsNetSign)
            {
                string verifyStr = cloudServer.VerifySESeal(this.esignAccount, param.Seal.SealId);
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(verifyStr);
                if (jsonResult != null)
                {
                    if (jsonResult["Code"] != null && jsonResult["Code"].ToString() != "0")
                    {
                        return "{\"Code\":-1, \"Reason\":\"验证电子公章状态失败:" + jsonResult["Reason"].ToString() + "\"}";
                    }
                }
            }

            String retStr;
            // SignType 4 hands the whole placement loop to KeywordSign, and its "ERROR:" text is
            // wrapped into JSON below. Other types sign one placement inline with the same steps
            // as KeywordSign, but with JSON error replies.
            if (param.SignType == 4)
            {
                retStr = this.KeywordSign(param, cloudServer);
            }
            else
            {
                // now stays local time unless ESign_Server supplies the server time. The same
                // value feeds the signed attributes, TBSSign and PdfGenSig below.
                DateTime now = DateTime.Now;
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
                {
                    DateTime? serverTime = cloudServer.GetServerSignTime();
                    if (serverTime != null)
                    {
                        now = Convert.ToDateTime(serverTime);
                        cloudServer.SignInfo.SignServerDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                        cloudServer.SignInfo.SignDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        return "{\"Code\":-1, \"Reason\":\"网络签章，获取服务器时间失败.\"}";
                    }
                }
                else
                {
                    DateTime? serverTime = CloudServer.GetServerTime();
                    if (serverTime != null)
                    {
                        cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                        DateTime serSignTime = Convert.ToDateTime(serverTime);
                        cloudServer.SignInfo.SignServerDate = serSignTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                // As in KeywordSign, the signature XML with the dates just set is applied before
                // the stamper, and the content is read only after both.
                if ((ret = signImpl.SetSignatureInfo(cloudServer.SignInfo.ToSignXMLString())) > 0)
                {
                    return "{\"Code\":-1, \"Reason\":\"执行SetSignatureInfo异常:" + ret + "\"}";
                }
                if ((ret = signImpl.CreateSignStamper()) > 0)
                {
                    return "{\"Code\":-1, \"Reason\":\"执行CreateSignStamper异常:" + ret + "\"}";
                }

                //三所电子印章签章流程
                infoTip = "开始签署文件...";
                // Same GA3ESeal device flow as in KeywordSign, but each failure returns a JSON
                // reply with the reason or EPS error text instead of a numeric code.
                if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
                {
                    cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                    byte[] content = Convert.FromBase64String(signImpl.GetFileContent());
                    infoTip = "三所电子印章签署:ESealDigest...";
                    string strJson = ESealOper.ESealDigest(content, "");
                    JObject jsonResult = (JObject)JsonConvert.DeserializeObject(strJson);
                    if (jsonResult != null && int.Parse(jsonResult["Code"].ToString()) == 0)
                    {
                        cloudServer.SignInfo.HashB64 = jsonResult["HashB64"].ToString();
                        UInt32 retCode = 0;
                        bool blSigned = false;
                        try
                        {
                            //================USBKey alg select==============
                            infoTip = "三所电子印章签署:EPS_Initialize...";
                            retCode = Ga3CardApi.EPS_Initialize(0);
                            if (retCode != 0)
                            {
                                goto error;
                            }

                            UInt32 nDevice = 0;
                            unsafe
                            {
                                char** ppDevice = null;
                                infoTip = "三所电子印章签署:EPS_GetDeviceList...";
                                // 2: USB devices
                                retCode = Ga3CardApi.EPS_GetDeviceList(&(ppDevice), ref nDevice, 2);
                                if (retCode != 0)
                                {
                                    goto error;
                                }
                                if (nDevice > 1)
                                {
                                    retCode = EPS_ERROR_MORE_DEVICE;
                                    goto error;
                                }
                                char* pDevice = *ppDevice;
                                infoTip = "三所电子印章签署:EPS_GetDeviceInfo...";
                                Ga3CardApi.EPS_DEVICE_INFO deviceInfo = new Ga3CardApi.EPS_DEVICE_INFO();
                                retCode = Ga3CardApi.EPS_GetDeviceInfo(*(ppDevice), ref deviceInfo, 0);
                                if (retCode != 0)
                                {
                                    goto error;
                                }
                                int size = Marshal.SizeOf(typeof(Ga3CardApi.EPS_VERIFY_INFO));
                                IntPtr ptr = IntPtr.Zero;
                                ptr = Marshal.AllocHGlobal(size);
                                int pnSize = 0;
                                infoTip = "三所电子印章签署:EPS_SealVerify...";
                                retCode = Ga3CardApi.EPS_SealVerify(ESealOper.VERIFY_URL, pDevice, ptr, ref pnSize, IntPtr.Zero, IntPtr.Zero, 0);
                                Marshal.FreeHGlobal(ptr);
                                if (retCode != 0)
                                {
                                    goto error;
                                }

                                //================USBKey pwd input==============
                                UInt32 nUserpin = 6;
                                // The cached PIN is tried first, exactly as in KeywordSign.
                                if (ESealOper.lastUserPinCode != null && ESealOper.lastUserPinCode != "")
                                {
                                    infoTip = "三所电子印章签署:EPS_VerifyPIN...";
                                    retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), ESealOper.lastUserPinCode, &nUserpin, 0);
                                    if (retCode == 0)
                                    {
                                        goto eps_sign;
                                    }
                                    else
                                    {
                                        if (EPS_ERROR_PIN_ERROR == retCode)
                                        {
                                            MessageBox.Show("PIN码输入错误，剩余次数：" + nUserpin + "!\n");
                                            ESealOper.lastUserPinCode = null;
                                            // A rejected cached PIN clears the cache and reports
                                            // the remaining retries in JSON, so the next call
                                            // prompts again.
                                            strJson = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + nUserpin + "\"}";
                                            Ga3CardApi.EPS_Finalize(0);
                                            return strJson;
                                        }
                                        else
                                        {
                                            goto error;
                                        }
                                    }
                                }
                                // Cancelling the dialog returns a JSON reply. PIN pad use, the
                                // 4–16 digit format check and the retry handling match
                                // KeywordSign.
                                while (1 == 1)
                                {
                                    if (1 == deviceInfo.bPinBoardSupport)
                                    {
                                        infoTip = "请在设备上输入PIN码...";
                                        MessageBox.Show("请点击确定后，在设备上输入PIN码...");
                                        retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), null, &nUserpin, 0);
                                    }
                                    else
                                    {
                                        using (InputPinCodeForm userPinCodeFrm = new InputPinCodeForm())
                                        {
                                            userPinCodeFrm.TopMost = true;
                                            userPinCodeFrm.m_passType = "请输入4至16位数字PIN码:";
                                            if (userPinCodeFrm.ShowDialog() != DialogResult.OK)
                                            {
                                                strJson = "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                                                Ga3CardApi.EPS_Finalize(0);
                                                return strJson;
                                            }
                                            string lastUserPinCode = userPinCodeFrm.LastUserPinCode;
                                            infoTip = "三所电子印章签署:EPS_VerifyPIN circle...";
                                            if (!Regex.IsMatch(lastUserPinCode, "^[0-9]{4,16}$"))
                                            {
                                                MessageBox.Show("PIN码格式错误");
                                                continue;
                                            }
                                            retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), lastUserPinCode, &nUserpin, 0);
                                            if (retCode == 0)
                                            {
                                                ESealOper.lastUserPinCode = lastUserPinCode;
                                            }
                                        }
                                    }
                                    if (retCode == 0)
                                    {
                                        goto eps_sign;
                                    }
                                    else
                                    {
                                        infoTip = "三所电子印章签署:input PIN error...";
                                        if (EPS_ERROR_PIN_ERROR == retCode)
                                        {
                                            if (MessageBox.Show("PIN码输入错误，剩余次数：" + nUserpin + "!\n是否重新输入？", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Cancel)
                                            {
                                                strJson = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + nUserpin + "\"}";
                                                Ga3CardApi.EPS_Finalize(0);
                                                return strJson;
                                            }
                                        }
                                        else
                                        {
                                            goto error;
                                        }
                                    }
                                    if (nUserpin <= 0)
                                    {
                                            goto error;
                                    }
                                }
                            eps_sign:
                                //================USBKey hash comfirm==============
                                byte[] pDstBuffer = new byte[1];
                                infoTip = "三所电子印章签署:EPS_ReadExtFile...";
                                retCode = Ga3CardApi.EPS_ReadExtFile(pDevice, 2, 10000, pDstBuffer, (uint)(pDstBuffer.Length), 0);
                                if (retCode != 0)
                                {
                                    goto error;
                                }
                                uint nTimestamp = 0;

                                if (pDstBuffer[0] == 0x01)
                                {
                                    nTimestamp = EPS_SIGN_NEED_HASH;
                                }

                                String showHash = "HASH：";

                                if (1 == deviceInfo.bViewSupport && nTimestamp == 0)
                                {
                                    byte[] pHash = new byte[32];
                                    uint pHashLen = (uint)(pHash.Length);
                                    Ga3CardApi.EPS_CERT_INFO certinfo = new Ga3CardApi.EPS_CERT_INFO();
                                    infoTip = "三所电子印章签署:EPS_GetCertInfo circle...";
                                    retCode = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certinfo, 0);
                                    if (retCode == 0)
                                    {
                                        int certInfoSize = Marshal.SizeOf(typeof(Ga3CardApi.EPS_CERT_INFO));
                                        IntPtr ptrParam = IntPtr.Zero;
                                        ptrParam = Marshal.AllocHGlobal(certInfoSize);
                                        Marshal.StructureToPtr(certinfo, ptrParam, false);
                                        infoTip = "三所电子印章签署:EPS_Digest circle...";
                                        retCode = Ga3CardApi.EPS_Digest(content, (uint)(content.Length), pHash, &pHashLen, ptrParam, "", 0);
                                        Marshal.FreeHGlobal(ptrParam);
                                        if (retCode == 0)
                                        {
                                            for (uint i = 16; i < 32; i++)
                                            {
                                                showHash = showHash + pHash[i].ToString("X2");
                                            }
                                            infoTip = "请比对字符串\"" + showHash + "\",与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮";
                                            MessageBox.Show(showHash + "\r\n请点击确定后，比对以上字符串与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮");
                                        }
                                    }
                                    else
                                    {
                                        infoTip = "三所电子印章签署:EPS_GetCertInfo circle error...";
                                    }
                                }

                                Ga3CardApi.EPS_SIGNATURE_INFO signInfo = new Ga3CardApi.EPS_SIGNATURE_INFO();
                                retCode = Ga3CardApi.EPS_Sign(ESealOper.TIMESTAMP_URL, pDevice, content, (uint)content.Length, "", ref signInfo, IntPtr.Zero, IntPtr.Zero, nTimestamp);
                                if (retCode != 0)
                                {
                                    goto error;
                                }

                                infoTip = "三所电子印章签署:签署结束...";

                                string signature = Convert.ToBase64String(Ga3CardApi.Struct2Bytes(signInfo));
                                cloudServer.SignInfo.SignResult = signature;
                                blSigned = true;
                                Ga3CardApi.EPS_Finalize(0);
                                goto endEPS_Sign;
                            }
                        }
                        catch (Exception e)
                        {
                            Ga3CardApi.EPS_Finalize(0);
                            MyLog.WritLog("三所电子印章,签章失败:" + e.Message);
                            strJson = "{\"Code\":-1, \"Reason\":\"三所电子印章,签章失败:" + e.Message.Replace("\r\n", " ") + "\"}";
                            return strJson;
                        }
                    // The JSON reply carries retCode in decimal and the EPS error text.
                    error:
                        if (!blSigned)
                        {
                            string strErr = Ga3CardApi.EPS_GetLastErrString(retCode);
                            infoTip = "三所电子印章签署:EPS_GetLastErrString...";
                            infoTip = "三所电子印章签署:failed " + strErr;
                            MyLog.WritLog("三所电子印章,签章失败, 错误代码:" + retCode.ToString() + ",错误信息:" + strErr);
                            strJson = "{\"Code\":-1, \"Reason\":\"三所电子印章,签章失败, 错误代码:" + retCode.ToString() + ",错误信息:" + strErr + "\"}";
                            Ga3CardApi.EPS_Finalize(0);
                            return strJson;
                        }
                    endEPS_Sign:
                        infoTip = "三所电子印章签署:finish";
                    }
                    else
                    {
                        return strJson;
                    }
                }
                else
                {
                    // USB key flow as in KeywordSign, with two differences. The container name
                    // comes from Ukey._curContainerName, and the key also signs a DER-encoded
                    // TBSSign built from the seal, now, the hash and the certificate; a null
                    // encoding or a non-zero UKeySignature result rejects the request. The SM2
                    // value in SignedAttrB64 is what PdfGenSig packs afterwards.
                    try
                    {
                        //calc hash value
                        byte[] content = Convert.FromBase64String(signImpl.GetFileContent());
                        byte[] hash = DigestAlgorithms.Digest("SM3", content);
                        cloudServer.SignInfo.HashB64 = Convert.ToBase64String(hash);

                        using (Ukey ukey = new Ukey(true))
                        {
                            if (ukey.IsOpenDev)
                            {
                                // The cached Ukey.lastUserPinCode is verified before any signing,
                                // and a non-zero result ends the request with a PIN failure reply.
                                if (ukey.VerifyUserPin(Ukey.lastUserPinCode) != 0)
                                {
                                    return "{\"Code\":-1, \"Reason\":\"验证用户PIN码失败\"}";
                                }
                                string container = Ukey._curContainerName.ToString();
                                byte[] signAttr = GetSignAttrDer(Ukey._curX509Certificate2.RawData, hash, now);
                                uint SignedByteLen = 200;
                                byte[] SignedHash = new byte[200];
                                ukey.SM2Signature(container.Trim('\0'), signAttr, signAttr.Length, SignedHash, ref SignedByteLen);
                                byte[] appHash = new byte[SignedByteLen];
                                for (int i = 0; i < SignedByteLen; i++)
                                {
                                    appHash[i] = SignedHash[i];
                                }

                                string hexR = "";
                                string hexS = "";
                                for (int i = 0; i < 32; i++)
                                {
                                    if (appHash.Length > 32 + i)
                                    {
                                        hexR = hexR + appHash[32 + i].ToString("X2");
                                    }
                                    if (appHash.Length > 96 + i)
                                    {
                                        hexS = hexS + appHash[96 + i].ToString("X2");
                                    }
                                }
                                byte[] signVal = DerEncode(new BigInteger(hexR, 16), new BigInteger(hexS, 16));

                                cloudServer.SignInfo.SignedAttrB64 = Convert.ToBase64String(signVal);

                                byte[] certBytes = Convert.FromBase64String(param.Cert.CertB64);
                                // The seal is rebuilt from param.Seal.SealData, the base64 seal
                                // XML set above, so that TBSSign can include it.
                                SESSeal keySeal = new SESSeal();
                                keySeal.LoadByBase64XML(param.Seal.SealData, null, 0);
                                TBSSign tbsSign = new TBSSign(1, keySeal, now, hash, "all", certBytes, "1.2.156.10197.1.501");
                                byte[] derTbsSign = tbsSign.GetDerEncoded();

                                if (derTbsSign != null)
                                {
                                    byte[] signBytes = new byte[512];
                                    uint signBytesLen = 512;
                                    // signBytesLen passes in the 512-byte capacity and returns the
                                    // number of bytes written.
                                    int retCode = ukey.UKeySignature(container.Trim('\0'), derTbsSign, derTbsSign.Length, signBytes, ref signBytesLen);
                                    if (retCode == 0)
                                    {
                                        SESSignature sessig = new SESSignature(tbsSign, signBytes);
                                    }
                                    else
                                    {
                                        return "{\"Code\":-1, \"Reason\":\"电子签章签署失败\"}";
                                    }
                                }
                                else
                                {
                                    return "{\"Code\":-1, \"Reason\":\"电子签章打包\"}";
                                }
                            }
                            else
                            {
                                return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                            }
                        }
                    }
                    catch (Ukey.ReadError e)
                    {
                        MyLog.WritLog("UsbKeySign中，UKey签署异常:" + e.Message);
                        return "{\"Code\":-1, \"Reason\":\"UKey签署异常\"}";
                    }
                    catch (Exception e)
                    {
                        MyLog.WritLog("UsbKeySign中，UKey签署异常:" + e.Message);
                        return "{\"Code\":-1, \"Reason\":\"UKey签署异常\"}";
                    }
                    // PdfGenSig runs when HashB64, CertB64 and SignedAttrB64 are all set. CertB64
                    // on SignInfo is not assigned in this method, so it has to be set already.
                    if (cloudServer.SignInfo.HashB64 != null && cloudServer.SignInfo.CertB64 != null && cloudServer.SignInfo.SignedAttrB64 != null)
                    {
                        byte[] certBytes = Convert.FromBase64String(cloudServer.SignInfo.CertB64);
                        byte[] signedBytes = Convert.FromBase64String(cloudServer.SignInfo.SignedAttrB64);
                        byte[] hashValue = Convert.FromBase64String(cloudServer.SignInfo.HashB64);
                        DateTime signDate = now;
                        byte[] signResult = new byte[6000];
                        signImpl.PdfGenSig(certBytes, signedBytes, hashValue, signDate, out signResult);
                        cloudServer.SignInfo.SignResult = Convert.ToBase64String(signResult);
                    }
                }
                // A failed timestamp here reports 5149 inside JSON.
                if (!StringUtil.IsNull(timestampURI))
                {
                    retStr = signImpl.AddTimestamp(cloudServer.SignInfo.SignResult, timestampURI);
                    if (StringUtil.IsNull(retStr))
                    {
                        MyLog.WritLog("执行AddTimestamp异常:" + ret);
                        return "{\"Code\":-1, \"Reason\":\"执行AddTimestamp异常:5149\"}";
                    }
                    cloudServer.SignInfo.SignResult = retStr;
                }
                if ((ret = signImpl.AddSignData(cloudServer.SignInfo.SignResult, cloudServer.SignInfo.HashB64)) > 0)
                {
                    MyLog.WritLog("执行AddSignData异常:" + ret);
                    return "{\"Code\":-1, \"Reason\":\"执行AddSignData异常:" + ret + "\"}";
                }
                retStr = signImpl.GetOutputB64();
            }
            infoTip = "签署文件完成...";
            // KeywordSign returns "ERROR:<code>" text on failure, and base64 output cannot contain
            // that prefix, so this test separates the two.
            if (retStr.Contains(ERROR_FLAG))
            {
                return "{\"Code\":-1, \"Reason\":\"签署pdf文件失败:" + retStr + "\"}";
            }

            try
            {
                // Write output file
                using (FileStream fs = new FileStream(param.File.FileName, FileMode.Create))
                {
                    // FileMode.Create truncates the original file, so the signed PDF replaces the
                    // input at param.File.FileName.
                    byte[] fileOut = Convert.FromBase64String(retStr);
                    fs.Write(fileOut, 0, fileOut.Length);
                }
                // Logging runs inside the same try. An exception while building or sending the log
                // is therefore reported as a write failure, although the file is already written.
                ExecSendSignLog(cloudServer);
            }
            catch (Exception e)
            {
                MyLog.WritLog("UsbKeySign中，签署后写入文件失败:" + e.Message);
                return "{\"Code\":-1, \"Reason\":\"签署后写入文件失败:" + e.Message + "\"}";
            }
            // With keyword signing, Data carries the Sid of the last placement signed.
            return "{\"Code\":0, \"Reason\":\"签署成功\", \"Data\":\"" + cloudServer.SignInfo.Sid + "\"}";
        }

        //写日志
        public void ExecSendSignLog(CloudServer cloudServer)
        {
            // Builds a FileSignLog from the finished signing in cloudServer: file path and bare
            // name, Sid, seal id, certificate serial, local and server sign times, content hash,
            // signature, sign type and pages, plus host identifiers from HostInformation. SysFlag
            // is 1 for GA3ESeal and 2 otherwise. SaveSignLogToLocal is subscribed to sendSignEvent
            // before SendSignLog runs, so whatever that event passes is stored in the local cache.
            FileSignLog attLog = new FileSignLog();
            String fileName = cloudServer.ParamSign.File.FileName;
            attLog.FilePath = fileName;
            // Takes the text between the last backslash and the last dot. For C:\docs\a.b.pdf,
            // LastIndexOf("\\") is 7 and LastIndexOf(".") is 11, so Substring(8, 3) gives "a.b".
            attLog.FileName = fileName.Substring(fileName.LastIndexOf("\\") + 1, fileName.LastIndexOf(".") - fileName.LastIndexOf("\\") - 1);
            attLog.SignId = cloudServer.SignInfo.Sid;
            attLog.SealCode = cloudServer.ParamSign.Seal.SealId;

            Zalriza.Common.WinOper.HostInformation hostinfo = new Zalriza.Common.WinOper.HostInformation();
            hostinfo.LoadFromSystem();
            attLog.MainboardId = hostinfo.MainboardId;
            attLog.HostName = hostinfo.HostName;
            if (hostinfo.LocalIPs != null)
            {
                attLog.ClientIP = string.Join(",", hostinfo.LocalIPs);
            }
            if (hostinfo.CpuIds != null)
            {
                attLog.CpuIds = string.Join(",", hostinfo.CpuIds);
            }
            if (hostinfo.DiskIds != null)
            {
                attLog.DiskIds = string.Join(",", hostinfo.DiskIds);
            }

            attLog.CertSn = cloudServer.ParamSign.Cert.CertId;
            attLog.SignLocalTime = cloudServer.SignInfo.SignDate;
            attLog.SignServerTime = cloudServer.SignInfo.SignServerDate;
            attLog.OriginalFileHash = cloudServer.SignInfo.HashB64;
            attLog.SignatureBytes = cloudServer.SignInfo.SignResult;
            attLog.SignType = cloudServer.ParamSign.SignType;
            attLog.SignPages = cloudServer.ParamSign.File.PosPage;
            attLog.IsActive = 0;

            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
            {
                attLog.SysFlag = 1;
            }
            else
            {
                attLog.SysFlag = 2;
            }
            attLog.sendSignEvent += SaveSignLogToLocal;
            attLog.SendSignLog();
        }

        //批量签章
        public string UsbKeySignMutilFiles(string signParams)
        {
            // Batch version of UsbKeySign. Certificate and seal are read once. Then each *.pdf in
            // param.File.SourceFilePath gets its own Sid and CloudServer, is signed, written under
            // DestFilePath with the same name, and logged. The first failure returns JSON at once,
            // and files already written stay in place. On success, Data lists the Sids.
            infoTip = "准备签署文件.";

            ParamSign param = new ParamSign();
            int ret = 0;
            if ((ret = param.LoadByXML(signParams)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"加载签署参数错误:" + ret + "\"}";
            }
            switch (param.SignServerType)
            {
                case 0:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.Local_Server;
                    break;
                case 1:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ESign_Server;
                    break;
                case 2:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ZYSign_Server;
                    break;
                case 3:
                    SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.GA3ESeal_Server;
                    break;
            }

            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
            {
                //三所签章系统 检查签章日期期限
                DateTime? dt = WebTimeOper.getWebTime();
                DateTime dt2 = new DateTime(2021, 12, 8, 0, 0, 0);//到2021.12.08时，需要软件发布
                if (dt == null)
                {
                    return "{\"Code\":-1, \"Reason\":\"网络连接失败，请确认当前网络连接正常.\"}";
                }
                if (dt > dt2)
                {
                    return "{\"Code\":-1, \"Reason\":\"签章软件有新版本, 请升级软件.\"}";
                }
            }
            else if (param.IsNetSign)
            {
                SystemConfig.SYSTEM_SERVER_TYPE = SystemConfig.ServerType.ESign_Server;
                if (esignAccount == null || esignPwd == null || esignAccount.Trim() == "" || esignPwd.Trim() == "")
                {
                    return "{\"Code\":-1, \"Reason\":\"网络签章，请设置用户名和密码.\"}";
                }
                if (!CloudServer.VerifyLogin(esignAccount, esignPwd))
                {
                    return "{\"Code\":-1, \"Reason\":\"验证用户名" + this.esignAccount + "和密码失败.\"}";
                }
            }

            // algorithmType is read from the key once and shared by every file's CloudServer.
            int algorithmType = 2;
            infoTip = "正在读取USBKey中的电子印章...";
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
            {
                string sealJson = ESealOper.GetUkeyESeal();
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(sealJson);
                if (jsonResult != null && int.Parse(jsonResult["Code"].ToString()) == 0)
                {
                    param.Cert.CertId = jsonResult["CertSN"].ToString();
                    param.Cert.CertB64 = jsonResult["CertB64"].ToString();
                    string eseal_xml_str = jsonResult["xmlSESeal"].ToString();
                    param.Seal.SealId = jsonResult["SealId"].ToString();
                    param.Seal.SealData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(eseal_xml_str));
                }
                else
                {
                    return sealJson;
                }
            }
            else
            {
                try
                {
                    using (Ukey ukey = new Ukey(true))
                    {
                        if (ukey.IsOpenDev)
                        {
                            string container = ukey.ReadKeyContainerName();

                            param.Cert.CertB64 = ukey.ReadCertificateBase64();
                            param.Cert.CertId = Ukey._curX509Certificate2.SerialNumber;

                            algorithmType = ukey.GetCertAlgType();
                            // (check seal valid)
                            String seal_xml_str = ukey.ReadSESealInfo();
                            param.Seal.SealId = ukey.GetSESealID(seal_xml_str);
                            ukey.GetSESealIMGMd5(seal_xml_str);
                            param.Seal.SealData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(seal_xml_str));
                        }
                        else
                        {
                            return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                        }
                    }
                }
                catch (Ukey.ReadError e)
                {
                    MyLog.WritLog("UsbKeySign中，读取证书异常:" + e.Message);
                    return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                }
                catch (Exception e)
                {
                    MyLog.WritLog("UsbKeySign中，读取证书异常:" + e.Message);
                    return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                }
            }

            //循环获取签署参数-
            String retSIds = "";

            // GetFiles below returns only the top directory's matches, in the order the file
            // system gives them.
            DirectoryInfo dirInfo = new DirectoryInfo(param.File.SourceFilePath);
            //判断目录是否存在
            if (!Directory.Exists(param.File.SourceFilePath))
            {
                return "{\"Code\":-1, \"Reason\":\"原目录不存在:" + param.File.SourceFilePath + "\"}";
            }

            foreach (FileInfo fInfo in dirInfo.GetFiles("*.pdf"))
            {
                // param is reused for every file, so each file overwrites the previous file's Sid
                // in it.
                param.SId = System.Guid.NewGuid().ToString();
                // retSIds starts with a comma: two files give ",id1,id2".
                retSIds = retSIds + "," + param.SId;
                // A new CloudServer per file picks up the Sid just written into param.
                CloudServer cloudServer = new CloudServer(param, algorithmType, this.esignAccount, this.esignPwd);
                // Each file is opened into the shared signImpl. For SignType 4, the file name is
                // also put into param so that KeywordSign searches this file.
                if ((ret = signImpl.SetReader(fInfo.FullName, param.File.FilePaswd)) > 0)
                {
                    return "{\"Code\":-1, \"Reason\":\"打开pdf文件失败:" + ret + "\"}";
                }


                String strRet;
                if (param.SignType == 4)
                {
                    param.File.FileName = fInfo.FullName;
                    strRet = this.KeywordSign(param, cloudServer);
                }
                else
                {
                    // The single-placement steps below repeat those of UsbKeySign for the current
                    // file, including the ESign_Server time rule.
                    DateTime now = DateTime.Now;
                    if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.ESign_Server)
                    {
                        DateTime? serverTime = cloudServer.GetServerSignTime();
                        if (serverTime != null)
                        {
                            now = Convert.ToDateTime(serverTime);
                            cloudServer.SignInfo.SignServerDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                            cloudServer.SignInfo.SignDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            // A missing server time in ESign_Server mode stops the batch at this
                            // file.
                            return "{\"Code\":-1, \"Reason\":\"网络签章，获取服务器时间失败.\"}";
                        }
                    }
                    else
                    {
                        DateTime? serverTime = CloudServer.GetServerTime();
                        if (serverTime != null)
                        {
                            cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                            DateTime serSignTime = Convert.ToDateTime(serverTime);
                            cloudServer.SignInfo.SignServerDate = serSignTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    if ((ret = signImpl.SetSignatureInfo(cloudServer.SignInfo.ToSignXMLString())) > 0)
                    {
                        return "{\"Code\":-1, \"Reason\":\"执行SetSignatureInfo异常:" + ret + "\"}";
                    }
                    if ((ret = signImpl.CreateSignStamper()) > 0)
                    {
                        return "{\"Code\":-1, \"Reason\":\"执行CreateSignStamper异常:" + ret + "\"}";
                    }

                    
                    //三所电子印章签章流程
                    infoTip = "开始签署文件...";
                    // Same GA3ESeal device flow and JSON replies as in UsbKeySign.
                    if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
                    {
                        cloudServer.SignInfo.SignDate = now.ToString("yyyy-MM-dd HH:mm:ss");
                        byte[] content = Convert.FromBase64String(signImpl.GetFileContent());
                        infoTip = "三所电子印章签署:ESealDigest...";
                        string strJson = ESealOper.ESealDigest(content, "");
                        JObject jsonResult = (JObject)JsonConvert.DeserializeObject(strJson);
                        if (jsonResult != null && int.Parse(jsonResult["Code"].ToString()) == 0)
                        {
                            cloudServer.SignInfo.HashB64 = jsonResult["HashB64"].ToString();
                            UInt32 retCode = 0;
                            bool blSigned = false;
                            try
                            {
                                //================USBKey alg select==============
                                infoTip = "三所电子印章签署:EPS_Initialize...";
                                retCode = Ga3CardApi.EPS_Initialize(0);
                                if (retCode != 0)
                                {
                                    goto error;
                                }

                                UInt32 nDevice = 0;
                                unsafe
                                {
                                    char** ppDevice = null;
                                    infoTip = "三所电子印章签署:EPS_GetDeviceList...";
                                    // 2: USB devices
                                    retCode = Ga3CardApi.EPS_GetDeviceList(&(ppDevice), ref nDevice, 2);
                                    if (retCode != 0)
                                    {
                                        goto error;
                                    }
                                    if (nDevice > 1)
                                    {
                                        retCode = EPS_ERROR_MORE_DEVICE;
                                        goto error;
                                    }
                                    char* pDevice = *ppDevice;
                                    infoTip = "三所电子印章签署:EPS_GetDeviceInfo...";
                                    Ga3CardApi.EPS_DEVICE_INFO deviceInfo = new Ga3CardApi.EPS_DEVICE_INFO();
                                    retCode = Ga3CardApi.EPS_GetDeviceInfo(*(ppDevice), ref deviceInfo, 0);
                                    if (retCode != 0)
                                    {
                                        goto error;
                                    }
                                    int size = Marshal.SizeOf(typeof(Ga3CardApi.EPS_VERIFY_INFO));
                                    IntPtr ptr = IntPtr.Zero;
                                    ptr = Marshal.AllocHGlobal(size);
                                    int pnSize = 0;
                                    infoTip = "三所电子印章签署:EPS_SealVerify...";
                                    retCode = Ga3CardApi.EPS_SealVerify(ESealOper.VERIFY_URL, pDevice, ptr, ref pnSize, IntPtr.Zero, IntPtr.Zero, 0);
                                    Marshal.FreeHGlobal(ptr);
                                    if (retCode != 0)
                                    {
                                        goto error;
                                    }

                                    //================USBKey pwd input==============
                                    UInt32 nUserpin = 6;
                                    // Once the first file's PIN entry is accepted, it stays
                                    // cached, so later files in the batch sign without prompting.
                                    if (ESealOper.lastUserPinCode != null && ESealOper.lastUserPinCode != "")
                                    {
                                        infoTip = "三所电子印章签署:EPS_VerifyPIN...";
                                        retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), ESealOper.lastUserPinCode, &nUserpin, 0);
                                        if (retCode == 0)
                                        {
                                            goto eps_sign;
                                        }
                                        else
                                        {
                                            if (EPS_ERROR_PIN_ERROR == retCode)
                                            {
                                                MessageBox.Show("PIN码输入错误，剩余次数：" + nUserpin + "!\n");
                                                ESealOper.lastUserPinCode = null;
                                                strJson = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + nUserpin + "\"}";
                                                Ga3CardApi.EPS_Finalize(0);
                                                return strJson;
                                            }
                                            else
                                            {
                                                goto error;
                                            }
                                        }
                                    }
                                    while (1 == 1)
                                    {
                                        if (1 == deviceInfo.bPinBoardSupport)
                                        {
                                            infoTip = "请在设备上输入PIN码...";
                                            MessageBox.Show("请点击确定后，在设备上输入PIN码...");
                                            retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), null, &nUserpin, 0);
                                        }
                                        else
                                        {
                                            using (InputPinCodeForm userPinCodeFrm = new InputPinCodeForm())
                                            {
                                                userPinCodeFrm.TopMost = true;
                                                userPinCodeFrm.m_passType = "请输入4至16位数字PIN码:";
                                                if (userPinCodeFrm.ShowDialog() != DialogResult.OK)
                                                {
                                                    strJson = "{\"Code\":-1, \"Reason\":\"用户取消操作\"}";
                                                    Ga3CardApi.EPS_Finalize(0);
                                                    return strJson;
                                                }
                                                string lastUserPinCode = userPinCodeFrm.LastUserPinCode;
                                                infoTip = "三所电子印章签署:EPS_VerifyPIN circle...";
                                                if (!Regex.IsMatch(lastUserPinCode, "^[0-9]{4,16}$"))
                                                {
                                                    MessageBox.Show("PIN码格式错误");
                                                    continue;
                                                }
                                                retCode = Ga3CardApi.EPS_VerifyPIN((*(ppDevice)), lastUserPinCode, &nUserpin, 0);
                                                if (retCode == 0)
                                                {
                                                    ESealOper.lastUserPinCode = lastUserPinCode;
                                                }
                                            }
                                        }
                                        if (retCode == 0)
                                        {
                                            goto eps_sign;
                                        }
                                        else
                                        {
                                            infoTip = "三所电子印章签署:input PIN error...";
                                            if (EPS_ERROR_PIN_ERROR == retCode)
                                            {
                                                if (MessageBox.Show("PIN码输入错误，剩余次数：" + nUserpin + "!\n是否重新输入？", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Cancel)
                                                {
                                                    strJson = "{\"Code\":-1, \"Reason\":\"PIN码错误，重试次数为:" + nUserpin + "\"}";
                                                    Ga3CardApi.EPS_Finalize(0);
                                                    return strJson;
                                                }
                                            }
                                            else
                                            {
                                                goto error;
                                            }
                                        }
                                        if (nUserpin <= 0)
                                        {
                                            goto error;
                                        }
                                    }
                                eps_sign:
                                    //================USBKey hash comfirm==============
                                    byte[] pDstBuffer = new byte[1];
                                    infoTip = "三所电子印章签署:EPS_ReadExtFile...";
                                    retCode = Ga3CardApi.EPS_ReadExtFile(pDevice, 2, 10000, pDstBuffer, (uint)(pDstBuffer.Length), 0);
                                    if (retCode != 0)
                                    {
                                        goto error;
                                    }
                                    uint nTimestamp = 0;

                                    if (pDstBuffer[0] == 0x01)
                                    {
                                        nTimestamp = EPS_SIGN_NEED_HASH;
                                    }

                                    String showHash = "HASH：";

                                    if (1 == deviceInfo.bViewSupport && nTimestamp == 0)
                                    {
                                        byte[] pHash = new byte[32];
                                        uint pHashLen = (uint)(pHash.Length);
                                        Ga3CardApi.EPS_CERT_INFO certinfo = new Ga3CardApi.EPS_CERT_INFO();
                                        infoTip = "三所电子印章签署:EPS_GetCertInfo circle...";
                                        retCode = Ga3CardApi.EPS_GetCertInfo(pDevice, ref certinfo, 0);
                                        if (retCode == 0)
                                        {
                                            int certInfoSize = Marshal.SizeOf(typeof(Ga3CardApi.EPS_CERT_INFO));
                                            IntPtr ptrParam = IntPtr.Zero;
                                            ptrParam = Marshal.AllocHGlobal(certInfoSize);
                                            Marshal.StructureToPtr(certinfo, ptrParam, false);
                                            infoTip = "三所电子印章签署:EPS_Digest circle...";
                                            retCode = Ga3CardApi.EPS_Digest(content, (uint)(content.Length), pHash, &pHashLen, ptrParam, "", 0);
                                            Marshal.FreeHGlobal(ptrParam);
                                            if (retCode == 0)
                                            {
                                                for (uint i = 16; i < 32; i++)
                                                {
                                                    showHash = showHash + pHash[i].ToString("X2");
                                                }
                                                infoTip = "请比对字符串\"" + showHash + "\",与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮";
                                                MessageBox.Show(showHash + "\r\n请点击确定后，比对以上字符串与uKey屏幕显示的字符串是否一致，一致则在uKey键盘点击确认按钮");
                                            }
                                        }
                                        else
                                        {
                                            infoTip = "三所电子印章签署:EPS_GetCertInfo circle error...";
                                        }
                                    }

                                    Ga3CardApi.EPS_SIGNATURE_INFO signInfo = new Ga3CardApi.EPS_SIGNATURE_INFO();
                                    retCode = Ga3CardApi.EPS_Sign(ESealOper.TIMESTAMP_URL, pDevice, content, (uint)content.Length, "", ref signInfo, IntPtr.Zero, IntPtr.Zero, nTimestamp);
                                    if (retCode != 0)
                                    {
                                        goto error;
                                    }

                                    infoTip = "三所电子印章签署:签署结束...";

                                    string signature = Convert.ToBase64String(Ga3CardApi.Struct2Bytes(signInfo));
                                    cloudServer.SignInfo.SignResult = signature;
                                    blSigned = true;
                                    Ga3CardApi.EPS_Finalize(0);
                                    goto endEPS_Sign;
                                }
                            }
                            catch (Exception e)
                            {
                                Ga3CardApi.EPS_Finalize(0);
                                MyLog.WritLog("三所电子印章,签章失败:" + e.Message);
                                strJson = "{\"Code\":-1, \"Reason\":\"三所电子印章,签章失败:" + e.Message.Replace("\r\n", " ") + "\"}";
                                return strJson;
                            }
                        error:
                            if (!blSigned)
                            {
                                string strErr = Ga3CardApi.EPS_GetLastErrString(retCode);
                                infoTip = "三所电子印章签署:EPS_GetLastErrString...";
                                infoTip = "三所电子印章签署:failed " + strErr;
                                MyLog.WritLog("三所电子印章,签章失败, 错误代码:" + retCode.ToString() + ",错误信息:" + strErr);
                                strJson = "{\"Code\":-1, \"Reason\":\"三所电子印章,签章失败, 错误代码:" + retCode.ToString() + ",错误信息:" + strErr + "\"}";
                                Ga3CardApi.EPS_Finalize(0);
                                return strJson;
                            }
                        endEPS_Sign:
                            infoTip = "三所电子印章签署:finish";
                        }
                        else
                        {
                            return strJson;
                        }
                    }
                    else
                    {
                        // Same USB key flow as in KeywordSign, with JSON replies; no TBSSign step
                        // is made in this loop.
                        try
                        {
                            //calc hash value
                            byte[] content = Convert.FromBase64String(signImpl.GetFileContent());
                            byte[] hash = DigestAlgorithms.Digest("SM3", content);
                            cloudServer.SignInfo.HashB64 = Convert.ToBase64String(hash);

                            using (Ukey ukey = new Ukey(true))
                            {
                                if (ukey.IsOpenDev)
                                {
                                    // Ukey.lastUserPinCode is verified for each file, because the
                                    // key is opened anew for each file.
                                    if (ukey.VerifyUserPin(Ukey.lastUserPinCode) != 0)
                                    {
                                        return "{\"Code\":-1, \"Reason\":\"验证用户PIN码失败\"}";
                                    }
                                    string container = ukey.ReadKeyContainerName();
                                    byte[] signAttr = GetSignAttrDer(Ukey._curX509Certificate2.RawData, hash, now);
                                    uint SignedByteLen = 200;
                                    byte[] SignedHash = new byte[200];
                                    ukey.SM2Signature(container.Trim('\0'), signAttr, signAttr.Length, SignedHash, ref SignedByteLen);

                                    byte[] appHash = new byte[SignedByteLen];
                                    for (int i = 0; i < SignedByteLen; i++)
                                    {
                                        appHash[i] = SignedHash[i];
                                    }
                                    string hexR = "";
                                    string hexS = "";
                                    for (int i = 0; i < 32; i++)
                                    {
                                        if (appHash.Length > 32 + i)
                                        {
                                            hexR = hexR + appHash[32 + i].ToString("X2");
                                        }
                                        if (appHash.Length > 96 + i)
                                        {
                                            hexS = hexS + appHash[96 + i].ToString("X2");
                                        }
                                    }
                                    byte[] signVal = DerEncode(new BigInteger(hexR, 16), new BigInteger(hexS, 16));

                                    cloudServer.SignInfo.SignedAttrB64 = Convert.ToBase64String(signVal);
                                }
                                else
                                {
                                    return "{\"Code\":-1, \"Reason\":\"读取证书异常\"}";
                                }
                            }
                        }
                        catch (Ukey.ReadError e)
                        {
                            MyLog.WritLog("UsbKeySign中，UKey签署异常:" + e.Message);
                            return "{\"Code\":-1, \"Reason\":\"UKey签署异常\"}";
                        }
                        catch (Exception e)
                        {
                            MyLog.WritLog("UsbKeySign中，UKey签署异常:" + e.Message);
                            return "{\"Code\":-1, \"Reason\":\"UKey签署异常\"}";
                        }
                        if (cloudServer.SignInfo.HashB64 != null && cloudServer.SignInfo.CertB64 != null && cloudServer.SignInfo.SignedAttrB64 != null)
                        {
                            byte[] certBytes = Convert.FromBase64String(cloudServer.SignInfo.CertB64);
                            byte[] signedBytes = Convert.FromBase64String(cloudServer.SignInfo.SignedAttrB64);
                            byte[] hashValue = Convert.FromBase64String(cloudServer.SignInfo.HashB64);
                            DateTime signDate = now;
                            byte[] signResult = new byte[6000];
                            signImpl.PdfGenSig(certBytes, signedBytes, hashValue, signDate, out signResult);
                            cloudServer.SignInfo.SignResult = Convert.ToBase64String(signResult);
                        }
                    }
                    // strRet first holds the timestamped value and then the base64 output.
                    if (!StringUtil.IsNull(timestampURI))
                    {
                        strRet = signImpl.AddTimestamp(cloudServer.SignInfo.SignResult, timestampURI);
                        if (StringUtil.IsNull(strRet))
                        {
                            MyLog.WritLog("执行AddTimestamp异常:" + ret);
                            return "{\"Code\":-1, \"Reason\":\"执行AddTimestamp异常:5149\"}";
                        }
                        cloudServer.SignInfo.SignResult = strRet;
                    }
                    if ((ret = signImpl.AddSignData(cloudServer.SignInfo.SignResult, cloudServer.SignInfo.HashB64)) > 0)
                    {
                        MyLog.WritLog("执行AddSignData异常:" + ret);
                        return "{\"Code\":-1, \"Reason\":\"执行AddSignData异常:" + ret + "\"}";
                    }
                    strRet = signImpl.GetOutputB64();
                    // Disposed after this file's output is read; the next file is loaded with
                    // SetReader on the same instance.
                    signImpl.Dispose();
                }

                infoTip = "签署文件完成...";
                // For SignType 4, strRet is KeywordSign's result, which may be "ERROR:" text.
                if (strRet.Contains(ERROR_FLAG))
                {
                    return "{\"Code\":-1, \"Reason\":\"签署pdf文件失败:" + strRet + "\"}";
                }
                try
                {
                    // DestFilePath is created on first use. Output goes to DestFilePath plus the
                    // source file's name, so source files stay unchanged.
                    if (!Directory.Exists(param.File.DestFilePath))
                    {
                        Directory.CreateDirectory(param.File.DestFilePath);
                    }
                    using (FileStream fs = new FileStream(param.File.DestFilePath + "\\" + fInfo.Name, FileMode.Create))
                    {
                        byte[] fileOut = Convert.FromBase64String(strRet);
                        fs.Write(fileOut, 0, fileOut.Length);
                    }

                    // The log record repeats the fields of ExecSendSignLog but records the source
                    // path fInfo.FullName as FilePath.
                    FileSignLog attLog = new FileSignLog();
                    String fileName2 = fInfo.FullName;
                    attLog.FilePath = fileName2;
                    attLog.FileName = fileName2.Substring(fileName2.LastIndexOf("\\") + 1, fileName2.LastIndexOf(".") - fileName2.LastIndexOf("\\") - 1);
                    attLog.SignId = cloudServer.SignInfo.Sid;
                    attLog.SealCode = cloudServer.ParamSign.Seal.SealId;

                    Zalriza.Common.WinOper.HostInformation hostinfo = new Zalriza.Common.WinOper.HostInformation();
                    hostinfo.LoadFromSystem();
                    attLog.MainboardId = hostinfo.MainboardId;
                    attLog.HostName = hostinfo.HostName;
                    if (hostinfo.LocalIPs != null)
                    {
                        attLog.ClientIP = string.Join(",", hostinfo.LocalIPs);
                    }
                    if (hostinfo.CpuIds != null)
                    {
                        attLog.CpuIds = string.Join(",", hostinfo.CpuIds);
                    }
                    if (hostinfo.DiskIds != null)
                    {
                        attLog.DiskIds = string.Join(",", hostinfo.DiskIds);
                    }

                    attLog.CertSn = cloudServer.ParamSign.Cert.CertId;
                    attLog.SignLocalTime = cloudServer.SignInfo.SignDate;
                    attLog.SignServerTime = cloudServer.SignInfo.SignServerDate;
                    attLog.OriginalFileHash = cloudServer.SignInfo.HashB64;
                    attLog.SignatureBytes = cloudServer.SignInfo.SignResult;
                    attLog.SignType = cloudServer.ParamSign.SignType;
                    attLog.SignPages = cloudServer.ParamSign.File.PosPage;
                    attLog.IsActive = 0;

                    if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
                    {
                        attLog.SysFlag = 1;
                    }
                    else
                    {
                        attLog.SysFlag = 2;
                    }
                    attLog.sendSignEvent += SaveSignLogToLocal;
                    attLog.SendSignLog();
                }
                catch (Exception e)
                {
                    MyLog.WritLog("UsbKeySign中，签署后写入文件失败:" + e.Message);
                    return "{\"Code\":-1, \"Reason\":\"签署后写入文件失败:" + e.Message + "\"}";
                }
            }
            return "{\"Code\":0, \"Reason\":\"多文件批量签署成功,请打开输出文件夹查看签署后文件\", \"Data\":\"" + retSIds + "\"}";
        }

        /// <summary>
        /// Handler for FileSignLog.sendSignEvent: creates the SQLite cache on first use, then
        /// inserts the record.
        /// </summary>
        private void SaveSignLogToLocal(FileSignLog fileSignLog)
        {
            if (!ZySignDBCache.IsExistsSqliteDB())
            {
                ZySignDBCache.CreateSqliteDB();
            }
            ZySignDBCache.InsertSignLog(fileSignLog);
        }

        /// <summary>
        /// Cloud signing. The server supplies the certificate and seal, AddSignToServer registers
        /// the signing, and then DoSignFile (or KeywordSign01 for SignType 4) has the server sign
        /// the hash. The signed PDF replaces the input file. Returns the Sid or
        /// "ERROR:&lt;code&gt;", with 3001 when the output cannot be decoded or written.
        /// </summary>
        public string CloudSign(string signParams)
        {
            ParamSign param = new ParamSign();
            int retCode = 0;
            if ((retCode = param.LoadByXML(signParams)) > 0)
            {
                return ERROR_FLAG + retCode;
            }
            // Each server step returns a positive code on failure, which stops the method before
            // the document is touched.
            CloudServer server = new CloudServer(param, this.esignAccount, this.esignPwd);
            //获取服务器证书
            if ((retCode = server.GetCertFromServer()) > 0)
            {
                return ERROR_FLAG + retCode;
            }
            // (check seal valid)
            if ((retCode = server.GetSealFromServer()) > 0)
            {
                return ERROR_FLAG + retCode;
            }
            if ((retCode = server.AddSignToServer()) > 0)
            {
                return ERROR_FLAG + retCode;
            }
            string signedData;
            if (param.SignType == 4)
            {
                signedData = KeywordSign01(param, server);
            }
            else
            {
                signedData = DoSignFile(server, param.File.FileName);
            }
            if (signedData.Contains(ERROR_FLAG))
            {
                return signedData;
            }
            try
            {
                // Write output file
                byte[] fileOut = Convert.FromBase64String(signedData);
                // FileMode.Create truncates the input, so the signed bytes replace it in place.
                using (FileStream fs = new FileStream(param.File.FileName, FileMode.Create))
                {
                    fs.Write(fileOut, 0, fileOut.Length);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (Exception)
            {
                return "ERROR:3001";
            }
            return server.SignInfo.Sid;
        }

        /// <summary>
        /// Sets the static host and port that ServerURLConfig uses for later server calls in the
        /// process. An empty host or a non-positive port returns 5100 and leaves both unchanged.
        /// </summary>
        public int SetRemoteServer(string serverHost, int port)
        {
            if (string.IsNullOrEmpty(serverHost) || port <= 0)
            {
                return 5100;
            }
            ServerURLConfig.SERVER_HOST = serverHost;
            ServerURLConfig.SERVER_PORT = port;
            return 0;
        }

        /// <summary>
        /// Asks the server to send a signing password to mobile. A positive server code is returned
        /// as is; zero or negative becomes 0.
        /// </summary>
        public int SendSignPwd(string mobile)
        {
            if (string.IsNullOrEmpty(mobile))
            {
                return 5100;
            }
            CloudServer server = new CloudServer();
            int ret = 0;
            if ((ret = server.SendSignPwd(mobile)) > 0)
            {
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// Returns "" for missing arguments, which the keyword signers treat as not found (5145).
        /// Otherwise returns the engine's placement string, which they parse as "page,x,y" entries
        /// joined by '|'.
        /// </summary>
        public string SearchKeyword(string fileName, string keyword)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(keyword))
            {
                return "";
            }
            return signImpl.SearchKeyword(fileName, keyword);
        }

        /// <summary>
        /// Like CloudSign, but instead of fetching a seal it renders param.Seal.ApproveText as an
        /// image with the given font and size and uploads it with UploadSealToServer, then signs.
        /// An empty image returns 5146.
        /// </summary>
        public string CloudApprove(string signParams)
        {
            ParamSign param = new ParamSign();
            int ret = 0;
            if ((ret = param.LoadByXML(signParams)) > 0)
            {
                return ERROR_FLAG + ret;
            }
            CloudServer server = new CloudServer(param, this.esignAccount, this.esignPwd);
            //获取服务器证书
            if ((ret = server.GetCertFromServer()) > 0)
            {
                return ERROR_FLAG + ret;
            }
            String newImage = signImpl.GenerateImage(param.Seal.ApproveText, param.Seal.FontType, param.Seal.FontSize, "", param.Seal.Width, param.Seal.Height);
            if (string.IsNullOrEmpty(newImage))
            {
                return "ERROR:5146";
            }
            if ((ret = server.UploadSealToServer(newImage)) > 0)
            {
                return ERROR_FLAG + ret;
            }
            if ((ret = server.AddSignToServer()) > 0)
            {
                return ERROR_FLAG + ret;
            }
            string signedData;
            if (param.SignType == 4)
            {
                signedData = KeywordSign01(param, server);
            }
            else
            {
                signedData = DoSignFile(server, param.File.FileName);
            }
            if (signedData.Contains(ERROR_FLAG))
            {
                return signedData;
            }
            try
            {
                // Write output file
                byte[] fileOut = Convert.FromBase64String(signedData);
                using (FileStream fs = new FileStream(param.File.FileName, FileMode.Create))
                {
                    fs.Write(fileOut, 0, fileOut.Length);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (Exception)
            {
                return "ERROR:3001";
            }
            return server.SignInfo.Sid;
        }

        /// <summary>
        /// Stores the credentials used by the network-sign checks and CloudServer constructors. If
        /// either is empty, it returns 5100 and keeps the old values.
        /// </summary>
        public int SetAppAccount(string account, string password)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
            {
                return 5100;
            }
            esignAccount = account;
            esignPwd = password;
            return 0;
        }

        /// <summary>
        /// Stores the flag; empty input returns 5100.
        /// </summary>
        public int SetSignProject(string projectFlag)
        {
            if (string.IsNullOrEmpty(projectFlag))
            {
                return 5100;
            }
            this.projectFlag = projectFlag;
            return 0;
        }

        /// <summary>
        /// Returns "" for an empty path, otherwise the engine's description of all signatures in
        /// the file.
        /// </summary>
        public string SignatureInfo(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return "";
            }
            return signImpl.GetAllSignature(filePath);
        }

        /// <summary>
        /// Empty paths give 5100, and any non-zero result from the engine's conversion is reported
        /// as 8002.
        /// </summary>
        public int ConvertWordToPdf(string srcFilePath, string dstFilePath)
        {
            if (string.IsNullOrEmpty(srcFilePath) || string.IsNullOrEmpty(dstFilePath))
            {
                return 5100;
            }
            if (signImpl.ConvertWordToPdf(srcFilePath, dstFilePath) != 0)
            {
                return 8002;
            }
            return 0;
        }

        /// <summary>
        /// Looks up the message text for a numeric code, such as the ones after "ERROR:".
        /// </summary>
        public string GetErrorMsg(int errorCode)
        {
            ErrorMsg msgUtil = new ErrorMsg();
            return msgUtil.GetErrorMsg(errorCode);
        }

        /// <summary>
        /// Loads a template through Template.LoadByXML with templatePath, then fills it with data
        /// into outPath. The first positive code is returned, otherwise 0.
        /// </summary>
        public int Convert2PDFJson(string templatePath, string data, string outPath)
        {
            Template tmpFile = new Template();
            int ret = 0;
            if ((ret = tmpFile.LoadByXML(templatePath)) > 0)
            {
                return ret;
            }
            if ((ret = tmpFile.CreatePDFJSON(outPath,data)) > 0)
            {
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// Any value is accepted. A null or empty value turns timestamping off in the signing
        /// paths, and the method returns 0.
        /// </summary>
        public int SetTimestamp(string tsurl)
        {
            timestampURI = tsurl;
            return 0;
        }

        //非-com接口
        public byte[] GetFileContentByte()
        {
            // Decodes the shared engine's current content, the prepared content that the signing
            // methods hash after CreateSignStamper.
            if (signImpl == null)
            {
                return null;
            }
            return Convert.FromBase64String(signImpl.GetFileContent());
        }

        //非-com接口. 给WEBSIGN用.
        public string GetFileContentB64(string signParams)
        {
            // Uses a local PDFSignImpl, so the shared signImpl keeps its state. It loads the file,
            // applies the signature XML from a CloudServer built with algorithm type 2, creates
            // the stamper, and returns the prepared content as base64 in JSON Data. The local
            // engine is disposed after the content is read.
            PDFSignImpl signImpl = new PDFSignImpl();
            ParamSign param = new ParamSign();
            int ret = 0;
            if ((ret = param.LoadByXML(signParams)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"加载参数错误:" + ret + "\"}";
            }
            CloudServer cloudServer = new CloudServer(param, 2, this.esignAccount, this.esignPwd);
            if ((ret = signImpl.SetReader(param.File.FileName, param.File.FilePaswd)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"打开pdf文件失败:" + ret + "\"}";
            }
            if ((ret = signImpl.SetSignatureInfo(cloudServer.SignInfo.ToSignXMLString())) > 0)
            {
                return "{\"Code\":" + ret + ", \"Reason\":\"设置签章信息失败\", \"Data\":\"" + "\"}";
            }
            if ((ret = signImpl.CreateSignStamper()) > 0)
            {
                return "{\"Code\":" + ret + ", \"Reason\":\"创建签章戳失败\", \"Data\":\"" + "\"}";
            }
            string retStr = signImpl.GetFileContent();
            String retData = "{\"Code\":0, \"Reason\":\"success\", \"Data\":\"" + retStr + "\"}";
            signImpl.Dispose();
            return retData;
        }

        //非-com接口. 给WEBSIGN用.
        public string BeginSign(string signParams)
        {
            // First half of a two-step signing. It stores the CloudServer in m_cloudServer and
            // prepares the shared signImpl (file, signature XML, stamper), leaving EndSign to
            // embed a hash and signature value supplied by the caller. For SignType 4 it runs
            // KeywordSign instead, which signs with the device itself.
            ParamSign param = new ParamSign();
            int ret = 0;
            if ((ret = param.LoadByXML(signParams)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"加载参数错误:" + ret + "\"}";
            }
            m_cloudServer = new CloudServer(param, 2, this.esignAccount, this.esignPwd);
            if ((ret = signImpl.SetReader(param.File.FileName, param.File.FilePaswd)) > 0)
            {
                return "{\"Code\":-1, \"Reason\":\"打开pdf文件失败:" + ret + "\"}";
            }
            if (param.SignType == 4)
            {
                this.KeywordSign(param, m_cloudServer);
            }
            else
            {
                // Only the server time is recorded here. SignDate is not set in this method,
                // although EndSign parses it from SignInfo.
                DateTime? serverTime = CloudServer.GetServerTime();
                if (serverTime != null)
                {
                    DateTime serSignTime = Convert.ToDateTime(serverTime);
                    m_cloudServer.SignInfo.SignServerDate = serSignTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                if ((ret = signImpl.SetSignatureInfo(m_cloudServer.SignInfo.ToSignXMLString())) > 0)
                {
                    return "{\"Code\":" + ret + ", \"Reason\":\"设置签章信息失败\", \"Data\":\"" + "\"}";
                }
                if ((ret = signImpl.CreateSignStamper()) > 0)
                {
                    return "{\"Code\":" + ret + ", \"Reason\":\"创建签章戳失败\", \"Data\":\"" + "\"}";
                }
            }
            return "{\"Code\":0, \"Reason\":\"开始签署成功\", \"Data\":\"\"}";
        }

        /// <summary>
        /// Completes BeginSign. It takes the caller's hash and DER signature value, packs them with
        /// the certificate from SignInfo through PdfGenSig, timestamps if configured, and embeds
        /// them. Returns JSON with Sid, signature XML, signed PDF base64 and signature. Codes: 4001
        /// without a prior BeginSign, 5002 when either argument is empty, 5149 for a failed
        /// timestamp, the engine's code when AddSignData fails. No file is written here.
        /// </summary>
        public string EndSign(string hashB64, string signedAttrB64, string fileName)
        {
            if (m_cloudServer == null || m_cloudServer.ParamSign == null || m_cloudServer.SignInfo == null)
            {
                return "{\"Code\":" + 4001 + ", \"Reason\":\"参数错误\", \"Data\":\"" + "\"}";
            }
            if (signImpl == null)
            {
                return "{\"Code\":" + 5001 + ", \"Reason\":\"参数错误\", \"Data\":\"" + "\"}";
            }
            if (fileName == null || string.IsNullOrEmpty(fileName))
            {
                fileName = m_cloudServer.ParamSign.File.FileName;
            }
            // Both values are required, and they replace whatever BeginSign left in SignInfo.
            if (!string.IsNullOrEmpty(hashB64) && !string.IsNullOrEmpty(signedAttrB64))
            {
                m_cloudServer.SignInfo.HashB64 = hashB64;
                m_cloudServer.SignInfo.SignedAttrB64 = signedAttrB64;
            }
            else
            {
                return "{\"Code\":" + 5002 + ", \"Reason\":\"传入参数错误\", \"Data\":\"" + "\"}";
            }
            // CertB64 must already be on SignInfo. If it is null, PdfGenSig is skipped and
            // AddSignData receives the existing SignResult.
            if (m_cloudServer.SignInfo.HashB64 != null && m_cloudServer.SignInfo.CertB64 != null && m_cloudServer.SignInfo.SignedAttrB64 != null)
            {
                byte[] certBytes = Convert.FromBase64String(m_cloudServer.SignInfo.CertB64);
                byte[] signedBytes = Convert.FromBase64String(m_cloudServer.SignInfo.SignedAttrB64);
                byte[] hashValue = Convert.FromBase64String(m_cloudServer.SignInfo.HashB64);
                // SignDate must hold a date DateTime.Parse can read; otherwise it throws, and
                // nothing here catches that.
                DateTime signDate = DateTime.Parse(m_cloudServer.SignInfo.SignDate);
                byte[] signResult = new byte[6000];
                signImpl.PdfGenSig(certBytes, signedBytes, hashValue, signDate, out signResult);
                m_cloudServer.SignInfo.SignResult = Convert.ToBase64String(signResult);
            }

            if (!StringUtil.IsNull(timestampURI))
            {
                String newSign = signImpl.AddTimestamp(m_cloudServer.SignInfo.SignResult, timestampURI);
                if (StringUtil.IsNull(newSign))
                {
                    return "{\"Code\":" + 5149 + ", \"Reason\":\"参数错误\", \"Data\":\"" + "\"}";
                }
                m_cloudServer.SignInfo.SignResult = newSign;
            }

            int ret = 0;
            if ((ret = signImpl.AddSignData(m_cloudServer.SignInfo.SignResult, m_cloudServer.SignInfo.HashB64)) > 0)
            {
                return "{\"Code\":" + ret + ", \"Reason\":\"添加签名值失败\", \"Data\":\"" + "\"}";
            }
            // SignXmlInfo is built after SignDate is refreshed, so it carries the engine's date.
            m_cloudServer.SignInfo.SignDate = signImpl.GetSignDate();
            String retDATA = signImpl.GetOutputB64();
            return "{\"Code\":0, \"Reason\":\"签章成功\", \"Data\":\"\", \"SignId\":\"" + m_cloudServer.SignInfo.Sid + "\", \"SignXmlInfo\":\"" + m_cloudServer.SignInfo.ToSignXMLString() + "\", \"FileContentB64\":\"" + retDATA + "\", \"SignData\":\"" + m_cloudServer.SignInfo.SignResult + "\"}";
        }

        /// <summary>
        /// Adds a QR code with text at the given page and position, then writes the engine's base64
        /// result back over filePath. If the result is not base64, the decode throws and the reply
        /// is Code -1 with the exception message.
        /// </summary>
        public string AddQRCode(string filePath, string filePwd, string text, int page, float posX, float posY, int xrefId)
        {
            // The password is set on the shared engine before the QR call reads the file.
            signImpl.SetPdfPassword(filePwd);
            String qrRet = signImpl.AddQRCode(filePath, text, page, posX, posY, xrefId);
            try
            {
                // Write output file
                byte[] fileOut = Convert.FromBase64String(qrRet);
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(fileOut, 0, fileOut.Length);
                }
                return "{\"Code\":0, \"Reason\":\"二维码添加成功\"}";
            }
            catch (Exception e)
            {
                return "{\"Code\":-1, \"Reason\":\"添加二维码失败:" + e.Message + "\"}";
            }
        }

        /// <summary>
        /// Records a signature removal. The log is filled from the removed signature's XML
        /// (/signInfo/signId as seal code, certsn, signDate, signServerDate, pageno), with a new
        /// random SignId, empty hash and signature, SignType 99 and the current host identifiers,
        /// then sent with the local cache handler attached. Malformed XML throws from LoadXml, and
        /// this method does not catch it.
        /// </summary>
        public void ExecSendDeleteSignLog(string fileName, string signInfoXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(signInfoXml);
            MyLog.WritLog("加载xml文件");
            FileSignLog attLog = new FileSignLog();
            String fileName2 = fileName;
            attLog.FilePath = fileName2;
            attLog.FileName = fileName2.Substring(fileName2.LastIndexOf("\\") + 1, fileName2.LastIndexOf(".") - fileName2.LastIndexOf("\\") - 1);
            attLog.SignId = Guid.NewGuid().ToString();
            attLog.SealCode = XmlUtil.GetSingleNodeText(doc, "/signInfo/signId");

            Zalriza.Common.WinOper.HostInformation hostinfo = new Zalriza.Common.WinOper.HostInformation();
            hostinfo.LoadFromSystem();
            attLog.MainboardId = hostinfo.MainboardId;
            attLog.HostName = hostinfo.HostName;
            if (hostinfo.LocalIPs != null)
            {
                attLog.ClientIP = string.Join(",", hostinfo.LocalIPs);
            }
            if (hostinfo.CpuIds != null)
            {
                attLog.CpuIds = string.Join(",", hostinfo.CpuIds);
            }
            if (hostinfo.DiskIds != null)
            {
                attLog.DiskIds = string.Join(",", hostinfo.DiskIds);
            }

            attLog.CertSn = XmlUtil.GetSingleNodeText(doc, "/signInfo/certsn");
            attLog.SignLocalTime = XmlUtil.GetSingleNodeText(doc, "/signInfo/signDate");
            attLog.SignServerTime = XmlUtil.GetSingleNodeText(doc, "/signInfo/signServerDate");
            attLog.OriginalFileHash = "";
            attLog.SignatureBytes = "";
            // A fixed SignType of 99 is used instead of a ParamSign value.
            attLog.SignType = 99;
            attLog.SignPages = XmlUtil.GetSingleNodeText(doc, "/signInfo/pageno");
            attLog.IsActive = 0;

            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
            {
                attLog.SysFlag = 1;
            }
            else
            {
                attLog.SysFlag = 2;
            }
            attLog.sendSignEvent += SaveSignLogToLocal;
            attLog.SendSignLog();
            MyLog.WritLog("发送日志");
        }

        /// <summary>
        /// Removes the signature at xrefId after getting the signer certificate from the device:
        /// GetUsbKeySignCert for GA3ESeal, otherwise the USB key. Returns 10 when no certificate is
        /// available, 11 when xrefId is not a signature, otherwise the engine's result. On 0, a
        /// removal log is sent with the signature info read before deleting.
        /// </summary>
        public int DeleteSignature(string filePath, string filePwd, int xrefId)
        {
            signImpl.SetPdfPassword(filePwd);
            string pubCert = "";
            // The branch follows the static server type left by the last configuration or signing
            // call.
            if (SystemConfig.SYSTEM_SERVER_TYPE == SystemConfig.ServerType.GA3ESeal_Server)
            {
                string certJson = ESealOper.GetUsbKeySignCert();
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(certJson);
                if (jsonResult != null && int.Parse(jsonResult["Code"].ToString()) == 0)
                {
                    pubCert = jsonResult["CertB64"].ToString();
                }
                else
                {
                    return 10;
                }
            }
            else
            {
                try
                {
                    // Only Ukey.ReadError is caught here; other exceptions leave the method.
                    using (Ukey ukey = new Ukey(true))
                    {
                        if (ukey.IsOpenDev)
                        {
                            string container = ukey.ReadKeyContainerName();
                            pubCert = ukey.ReadCertificateBase64();
                        }
                    }
                }
                catch (Ukey.ReadError e)
                {
                    MyLog.WritLog("DeleteSignature中，失败:" + e.Message);
                    return 10;
                }
            }
            // An unopened USB key leaves pubCert empty, which ends here with 10.
            if (pubCert == "")
            {
                return 10;
            }
            if (signImpl.IsSignature(filePath, xrefId) != 0)
            {
                return 11;
            }
            // Read before DeleteSignature, so the removal log can describe the signature.
            String signInfoXml = signImpl.GetSignatureInfo(filePath, xrefId);
            MyLog.WritLog("获取签章信息");
            int retInt = signImpl.DeleteSignature(filePath, xrefId, pubCert);
            if (retInt == 0)
            {
                MyLog.WritLog("签章删除完成");
                ExecSendDeleteSignLog(filePath, signInfoXml);
            }
            return retInt;
        }

        /// <summary>
        /// Sets the file password on the shared engine, then returns its check for xrefId;
        /// DeleteSignature treats 0 as a signature.
        /// </summary>
        public int IsSignature(string filePath, string filePwd, int xrefId)
        {
            signImpl.SetPdfPassword(filePwd);
            return signImpl.IsSignature(filePath, xrefId);
        }

        /// <summary>
        /// Sets the file password on the shared engine, then returns the xref id of the file's last
        /// signature.
        /// </summary>
        public long GetLastSignatureXrefId(string filePath, string filePwd)
        {
            signImpl.SetPdfPassword(filePwd);
            return signImpl.GetLastSignatureXrefId(filePath);
        }

        /// <summary>
        /// Sets the file password on the shared engine, then returns the ids of all signatures in
        /// the file.
        /// </summary>
        public string GetAllSignId(string filePath, string filePwd)
        {
            signImpl.SetPdfPassword(filePwd);
            return signImpl.GetAllSignId(filePath);
        }

        /// <summary>
        /// Reads the signature ids in the file and passes them to CleanSignLogCache on the local
        /// cache when there are any. Returns "" in every case.
        /// </summary>
        public string CleanSignLogCache(string filePath, string filePwd)
        {
            signImpl.SetPdfPassword(filePwd);
            string signIds = signImpl.GetAllSignId(filePath);
          
            if (signIds != "")
            {
                ZySignDBCache.CleanSignLogCache(signIds);
            }
            return "";
        }

        /// <summary>
        /// Uploads the cached log records for the signatures in this file. UpdateUnSignLogCache and
        /// QuerySignLogCache receive the file's signature ids, and each returned row is posted as
        /// form fields. On HTTP 200 with Code 0, the row's SignId is passed to UpdateSignLogCache.
        /// Failures are logged per row, the loop continues, and nothing is returned.
        /// </summary>
        public void SyncSignLogCache(string filePath, string filePwd)
        {
            signImpl.SetPdfPassword(filePwd);
            string signIds = signImpl.GetAllSignId(filePath);

            // A file without signatures sends nothing.
            if (signIds == "")
            {
                return;
            }
            try
            {
                // UpdateUnSignLogCache runs before the query, with the same id list.
                ZySignDBCache.UpdateUnSignLogCache(signIds);

                DataTable dataTable = new DataTable();
                dataTable = ZySignDBCache.QuerySignLogCache(signIds);
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    try
                    {
                        string data = "";
                        // Builds "name=value&name=value" from every column, URL-encoding each
                        // value in UTF-8 but not the names. E.g. columns SignId and HostName
                        // holding "x1" and "pc" give "SignId=x1&HostName=pc".
                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            if (data == "")
                            {
                                data = dc.ColumnName + "=" + HttpHelper.UrlEncode(dataRow[dc.ColumnName].ToString(), Encoding.UTF8);
                            }
                            else
                            {
                                data += "&" + dc.ColumnName + "=" + HttpHelper.UrlEncode(dataRow[dc.ColumnName].ToString(), Encoding.UTF8);
                            }
                        }

                        // Each row is sent as its own POST to ServerURLConfig.ZyURIFileSignInfo.
                        HttpHelper helper = new HttpHelper();
                        HttpItem item = new HttpItem()
                        {
                            URL = ServerURLConfig.ZyURIFileSignInfo,
                            Encoding = Encoding.UTF8,
                            Method = "POST",
                            ContentType = "application/x-www-form-urlencoded",
                            Postdata = data
                        };
                        HttpResult result = helper.GetHtml(item);
                        // A non-200 status logs the status description, and the row is not passed
                        // to UpdateSignLogCache.
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            ReturnValBase resultObj = JsonConvert.DeserializeObject<ReturnValBase>(result.Html);
                            if (resultObj.Code != 0)
                            {
                                MyLog.WritLog(dataRow["SignId"].ToString() + "签章记录, 上传失败:" + resultObj.Reason);
                                MyLog.WritLog(ServerURLConfig.ZyURIFileSignInfo);
                                MyLog.WritLog(data);
                            }
                            else
                            {
                                // Only an OK status with Code 0 in the ReturnValBase reply reaches
                                // UpdateSignLogCache for this row.
                                ZySignDBCache.UpdateSignLogCache(dataRow["SignId"].ToString());
                            }
                        }
                        else
                        {
                            MyLog.WritLog(dataRow["SignId"].ToString() + "签章记录, 上传" + ServerURLConfig.ZyURIFileSignInfo + "失败:" + result.StatusDescription);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in one row, including an unparsable reply, is logged and the
                        // next row is tried.
                        MyLog.WritLog("执行SyncSignLogCache, 上传记录失败:" + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                MyLog.WritLog("执行SyncSignLogCache, 失败:" + e.Message);
            }
        }

        /// <summary>
        /// Uploads all cached records, passing "" as the id filter. Each row is serialized as a
        /// JSON object of its columns, URL-encoded, and posted with a JSON content type; success
        /// handling matches the per-file overload.
        /// </summary>
        public void SyncSignLogCache()
        {
            try
            {
                ZySignDBCache.UpdateUnSignLogCache("");
                DataTable dataTable = new DataTable();
                dataTable = ZySignDBCache.QuerySignLogCache("");
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    try
                    {
                        Dictionary<String, Object> dic = new Dictionary<string, object>();
                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            // Values keep their database types in the dictionary, so numeric
                            // columns serialize as JSON numbers.
                            dic.Add(dc.ColumnName, dataRow[dc.ColumnName]);
                        }
                        // The JSON text is URL-encoded before sending, so the body is the
                        // URL-encoded form of the JSON object.
                        String postData = HttpHelper.UrlEncode(JsonConvert.SerializeObject(dic), System.Text.Encoding.UTF8);
                        HttpHelper helper = new HttpHelper();
                        HttpItem item = new HttpItem()
                        {
                            URL = ServerURLConfig.ZyURIFileSignInfo,
                            Encoding = Encoding.UTF8,
                            Method = "POST",
                            ContentType = "application/json; charset=UTF-8",
                            Postdata = postData
                        };
                        HttpResult result = helper.GetHtml(item);
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            ReturnValBase resultObj = JsonConvert.DeserializeObject<ReturnValBase>(result.Html);
                            if (resultObj.Code != 0)
                            {
                                MyLog.WritLog(dataRow["SignId"].ToString() + "签章记录, 上传失败:" + resultObj.Reason);
                            }
                            else
                            {
                                ZySignDBCache.UpdateSignLogCache(dataRow["SignId"].ToString());
                            }
                        }
                        else
                        {
                            MyLog.WritLog(dataRow["SignId"].ToString() + "签章记录, 上传" + ServerURLConfig.ZyURIFileSignInfo + "失败:" + result.StatusDescription);
                        }
                    }
                    catch (Exception e)
                    {
                        MyLog.WritLog("执行SyncSignLogCache, 上传记录失败:" + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                MyLog.WritLog("执行SyncSignLogCache, 失败:" + e.Message);
            }
        }

        /// <summary>
        /// Shows the sign log cache window modally; the call returns when the window closes.
        /// </summary>
        public void ViewSignCacheDlg()
        {
            SESealSignLogForm signLogForm = new SESealSignLogForm();
            signLogForm.ShowDialog();
        }
    }

}
