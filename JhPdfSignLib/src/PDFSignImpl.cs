using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using System.Security.Cryptography.X509Certificates;

using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

using Zalriza.SESeal;
using Zalriza.Common;
using Zalriza.License;
using System.IO;
using Org.BouncyCastle.X509;
using JhPdfSignLib.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JhPdfSignLib
{
    using XmlUtil = Zalriza.SESeal.XmlUtil;
    /// <summary>
    /// Holds one signing session per instance: the reader, stamper, appearance and output stream
    /// are built by SetReader and CreateSignStamper and torn down together by iTextRelease.
    /// m_pdfPassword outlives sessions and is handed to the readers that most methods open. The
    /// merge list also outlives sessions, until ClearMergeInfo or DeleteAllSignature empties it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7C387F0D-304C-4BBB-B983-D59723E33094")]
    [ComSourceInterfaces(typeof(PDFSignEvent))]
    public class PDFSignImpl : PDFSignInterface
    {
        //PdfReader对象
        private PdfReader m_reader;
        //数字信封
        private Signature m_signInfo;

        /// <summary>
        /// Appearance of the pending signature, taken from m_stamp in CreateSignStamper or
        /// mergePdf. Its PreClose reserves the Contents gap and fixes the byte ranges,
        /// GetRangeStream yields the bytes to sign, and Close in AddSignData writes the signature
        /// value into m_streamOutput. The hash and content getters return empty while it is null.
        /// </summary>
        private PdfSignatureAppearance m_signatureAppearance;

        //创建PDF数字签章对象的prepareSender,readSender,postSender三个阶段采用以下变量来使用传递相关资料。
        // mstreamOut用作创建数字签章阶段传递PDF资料的临时变量，
        // 执行PDFSign.SetOutputToPdf()后置此为Null。
        private Stream m_streamOutput;
        //PdfStamper用作创建数字签章阶段用的PdfStamper实例对象
        private PdfStamper m_stamp;

        //pdf密码保护
        private byte[] m_pdfPassword;

        //签章服务类型
        private static int SYSTEM_SERVER_TYPE = 0;

        //保留签名空间
        private static int SIGN_RANGE_SIZE = 6000;

        //批签需要暂存datatosign
        private List<Signature> m_mergeSignInfo = new List<Signature>();

        //总签章进度
        static int m_totalProgress = 0;
        //当前完成进度
        static int m_currentProgress = 0;
        //生成签名临时文件
        private static int m_tmp = 0;

        //签章业务标志(用于区分自然资源业务)
        private static int m_ProjectFlag = 0;

        /// <summary>
        /// 签章证书
        /// </summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// 授权信息
        /// </summary>
        public GxLicence Licence { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        ~PDFSignImpl()
        {
            // An exception escaping a finalizer ends the process, so any failure while releasing
            // the iText objects is swallowed here.
            try
            {
                iTextRelease();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Dispose()
        {
            // Releases the output stream, reader and stamper of the current session. After this,
            // GetOutputB64 returns empty and SetOutputToPdf returns -1 until a new stamper is
            // created.
            iTextRelease();
        }

        /// <summary>
        /// Reads the signServerType element from the XML in configParams into the static
        /// SYSTEM_SERVER_TYPE, which changes how GetSESealInfo behaves for every instance. Returns
        /// 5100 for an empty argument, 5101 when the XML does not parse or the value is not an
        /// integer, and 0 otherwise. A missing or empty element leaves the earlier server type in
        /// place.
        /// </summary>
        public int SetSystemConfig(string configParams) {
            if (string.IsNullOrEmpty(configParams)) {
                return 5100;
            }
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            try
            {
                // LoadXml throws on malformed text, and the catch below turns that into 5101.
                XmlDoc.LoadXml(configParams);
                System.Xml.XmlElement root = XmlDoc.DocumentElement;
                //获取节点的值
                string signServerType = XmlUtil.GetElementText(root, "signServerType");
                if (!string.IsNullOrEmpty(signServerType)) {
                    SYSTEM_SERVER_TYPE = Convert.ToInt32(signServerType);
                }
                String sealSignModel = XmlUtil.GetElementText(root, "sealSignModel");
                if (!string.IsNullOrEmpty(sealSignModel)) {
                }
            }
            catch (System.Exception ex) {
                int ret = 5101;
                MyLog.WritLog("执行SetReader失败:" + ex.Message);
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 所有方式(UT、无UT加密狗、盾加密)验证授权 
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public string CheckSignAuth(string configParams) {
            // Returns a JSON string with Code and Reason. The XML argument must carry a non-empty
            // sealSignModel element, and exactly one key must be attached, since the count from
            // ListHW is rejected both at 0 and above 1. Code starts at -3 and becomes 0 only when
            // the key's registration has an entry keyed pdf; model 3 also requires that entry's
            // value to equal the edition string compared below, otherwise Code is -2.
            if (string.IsNullOrEmpty(configParams)) {
                return "{\"Code\":-1, \"Reason\":\"参数错误\"}";
            }
            string ret = "{\"Code\":-3, \"Reason\":\"授权检测失败.\"}";
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            try {
                XmlDoc.LoadXml(configParams);
                System.Xml.XmlElement root = XmlDoc.DocumentElement;
                string sealSignModel = XmlUtil.GetElementText(root, "sealSignModel");
                if (!string.IsNullOrEmpty(sealSignModel)) {
                    //sealSignModel = 3 时需要旗舰版授权
                    int nRet = CardApi.ListHW(new StringBuilder(128));
                    if (0 == nRet) {
                        return "{\"Code\":-1, \"Reason\":\"未检测到UKEY\"}";
                    }
                    if (nRet > 1) {
                        return "{\"Code\":-1, \"Reason\":\"检测到多个UKEY，请拔去多余的UKEY\"}";
                    }

                    try
                    {
                        // The key object sits in a using block, so it is disposed on every path,
                        // including the two catch blocks that return early.
                        using (Ukey ukey = new Ukey(true))
                        {
                            // A null registration from the key means no licence record exists,
                            // which gives Code -2 instead of the initial -3.
                            RegisterInformationV2 registerInfo = ukey.ReadFromXml();
                            if (registerInfo == null)
                            {
                                ret = "{\"Code\":-2, \"Reason\":\"签章授权不存在，不能签章.\"}";
                            }
                            else
                            {
                                Dictionary<string, string> keyValuePairs = registerInfo.LevelOfProductDic;

                                // Only the entry keyed pdf changes ret; a registration without it
                                // keeps the initial Code -3. Example: model 3 with pdf mapped to
                                // any other level ends at Code -2, and any model other than 3 with
                                // a pdf entry ends at Code 0.
                                foreach (KeyValuePair<string, string> kvPair in keyValuePairs) {
                                    if (kvPair.Key == "pdf") {
                                        ret = "{\"Code\":0, \"Reason\":\"授权检测成功.\"}";
                                        if (sealSignModel == "3"
                                            && kvPair.Value != "旗舰版") {
                                            ret = "{\"Code\":-2, \"Reason\":\"非授权不能签署.\"}";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Ukey.ReadError ex)
                    {
                        // ReadError is reported with its full ToString text, while other
                        // exceptions below report only the message, with line breaks replaced by
                        // spaces so the JSON Reason stays on one line.
                        MyLog.WritLog("CheckSignAuth方法异常:" + ex.ToString() + "\r\n");
                        return "{\"Code\":-1, \"Reason\":\"程序异常:" + ex.ToString() + "\"}";
                    }
                    catch (System.Exception e)
                    {
                        MyLog.WritLog("CheckSignAuth方法异常:" + e.Message + "\r\n");
                        return "{\"Code\":-1, \"Reason\":\"程序异常:" + e.Message.Replace("\r\n", " ") + "\"}";
                    }                   
                }
                else {
                    return "{\"Code\":-1, \"Reason\":\"参数错误\"}";
                }
            } catch (System.Exception ex) {
                // Reached when the configuration XML itself cannot be loaded; the code 5101 is
                // placed in the JSON Code rather than returned as an integer.
                MyLog.WritLog("执行SetReader失败:" + ex.Message);
                return "{\"Code\":5101, \"Reason\":\"异常错误:" + ex.Message.Replace("\r\n", " ") + "\"}";
            }
            return ret;
        }

        /// <summary>
        /// 验证文件加密状态
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="userPassWord"></param>
        /// <returns></returns>
        public int PdfIsEncrypted(string srcFile, string userPassWord)
        {
            // Returns 1 when the password opens the file without full permissions, 2 when the file
            // is encrypted but opened with full permissions, 0 when it is not encrypted, 3 when
            // the library reports a bad user password, and 0x64 (100) for any other failure. The
            // reader is opened only to inspect these flags and is disposed before returning on the
            // success path.
            int ret = 0;
            try
            {
                byte[] pdfPassword = Encoding.UTF8.GetBytes(userPassWord);
                PdfReader reader = new PdfReader(srcFile, pdfPassword);
                // Permissions are checked before encryption, so an encrypted file opened with only
                // its user password gives 1, never 2.
                if (!reader.IsOpenedWithFullPermissions)
                {
                    ret = 0x0001;
                }
                else
                {
                    if (reader.IsEncrypted())
                    {
                        ret = 0x0002;
                    }
                    else
                    {
                        ret = 0x0000;
                    }
                }
                reader.Dispose();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行PdfIsEncrypted失败:" + e.Message);
                // The bad-password case is recognised only by the text of the exception message,
                // so it depends on the wording the library uses.
                if (e.Message != "" && e.Message.Contains("Bad user password"))
                {
                    ret = 0x0003;
                }
                else
                {
                    ret = 0x0064;
                }
            }
            return ret;
        }

        /// <summary>
        /// 加密文件
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="desFile"></param>
        /// <param name="userPassWord"></param>
        /// <returns></returns>
        public int PdfEncrypt(string srcFile, string desFile, string userPassWord)
        {
            // Writes an AES-128 encrypted copy of srcFile to desFile, with userPassWord as the
            // user password and permission to modify contents and copy. FileMode.CreateNew makes
            // the call fail with 0x64 (100) when desFile already exists; 0 means success.
            int ret = 0;
            try
            {
                PdfReader reader = new PdfReader(srcFile);
                // The stamper writes straight into the new file stream, so nothing exists at
                // desFile beyond what stamp.Close flushes.
                PdfStamper stamp = new PdfStamper(reader, new System.IO.FileStream(desFile, System.IO.FileMode.CreateNew));
                // With no owner password given, iText generates one itself, so the caller only
                // ever knows the user password.
                stamp.SetEncryption(Encoding.UTF8.GetBytes(userPassWord), null, PdfWriter.ALLOW_MODIFY_CONTENTS | PdfWriter.ALLOW_COPY, PdfWriter.ENCRYPTION_AES_128);
                stamp.Close();
                reader.Close();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行PdfEncrypt失败:" + e.Message);
                ret = 0x0064;
            }
            return ret;
        }

        /// <summary>
        /// 去除文档密码
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="userPassWord"></param>
        /// <param name="desFile"></param>
        /// <returns></returns>
        public int PdfDecrypt(string srcFile, string userPassWord, string desFile)
        {
            // Opens srcFile with the given password, marks the reader as unencrypted, and saves a
            // copy to desFile, which must not exist yet (CreateNew). Returns 3 on a bad password,
            // 0x64 (100) on any other failure and 0 on success.
            int ret = 0;
            try
            {
                PdfReader reader = new PdfReader(srcFile, Encoding.UTF8.GetBytes(userPassWord));
                reader.SetEncrypted(false);
                // The stamper is built after the reader is marked unencrypted, so it writes its
                // copy from a reader in that state.
                PdfStamper stamp = new PdfStamper(reader, new System.IO.FileStream(desFile, System.IO.FileMode.CreateNew));
                stamp.Close();
                reader.Close();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行PdfEncrypt失败:" + e.Message);
                if (e.Message != "" && e.Message.Contains("Bad user password"))
                {
                    ret = 0x0003;
                }
                else
                {
                    ret = 0x0064;
                }
            }
            return ret;
        }

        /// <summary>
        /// 函数说明：设置PDF的读取(创建文档阅读器)。
        /// SetReader()，SetReaderByte()，两个方法必须调用其一.
        /// </summary>
        /// <param name="srcFile">提供待签章的PDF文档的路径.</param>
        /// <param name="srcPwd">读取加密文档的口令(如果PDFDoc是加密文档，请设置口令).</param>
        /// <returns>返回值-1002 创建阅读器失败；1003 无完全权限；1001 参数错误；0 成功</returns>
        public int SetReader(String srcFile, String srcPwd)
        {
            // Releases the whole previous session first, so any signed output that was not yet
            // saved is discarded. Returns 1001 for an empty path, 1002 when the reader cannot be
            // created (including a wrong password), 1003 when an encrypted file opens without full
            // permissions, and 0 on success.
            try
            {
                iTextRelease();

                if (string.IsNullOrEmpty(srcFile))
                {
                    return 1001;
                }
                // An empty srcPwd keeps whatever password was stored earlier, by this method or
                // SetPdfPassword, so that password is still tried on the new file.
                if (!string.IsNullOrEmpty(srcPwd))
                {
                    m_pdfPassword = Encoding.UTF8.GetBytes(srcPwd);
                }
                m_reader = new PdfReader(srcFile, m_pdfPassword);
                if (m_reader.IsEncrypted())
                {
                    // Signing needs full permissions on an encrypted file; without them the reader
                    // is dropped and the session has no usable document, so callers must stop
                    // before CreateSignStamper.
                    if (!m_reader.IsOpenedWithFullPermissions)
                    {
                        m_reader.Dispose();
                        return 1003;
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行SetReader失败:" + e.Message);
                return 1002;
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：设置PDF的读取(创建文档阅读器)。
        /// SetReader()，SetReaderByte()，两个方法必须调用其一.
        /// </summary>
        /// <param name="srcByteB64">提供待签章的PDF文档的Base64格式字符串。</param>
        /// <returns>返回值 1002 创建阅读器失败；1001 参数错误；0 成功</returns>
        public int SetReaderByte(string srcByteB64)
        {
            // Replaces only m_reader, unlike SetReader: the stamper, output stream and merge list
            // stay as they are, which mergePdf relies on when it reloads each intermediate output.
            // The stored password is reused for the decoded bytes. Returns 1001 for null or empty
            // input, 1002 when the Base64 text or the PDF cannot be read, and 0 on success.
            try
            {
                if (srcByteB64 == null || srcByteB64.Equals(""))
                {
                    return 1001;
                }
                // The old reader is released before decoding, so a failed decode leaves m_reader
                // null and the session without a document.
                if (m_reader != null)
                {
                    m_reader.Close();
                    m_reader.Dispose();
                    m_reader = null;
                }
                m_reader = new PdfReader(Convert.FromBase64String(srcByteB64), m_pdfPassword);
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行SetReaderByte失败:" + e.Message);
                return 1002;
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：设置PDF签名信息。
        /// </summary>
        /// <param name="xmlInfo">封装签名信息的XML字符串，签章XML格式说明如下表所示：（见开发手册）</param>
        /// <returns>返回值 1009 签名信息无效；0 成功</returns>
        public int SetSignatureInfo(string xmlInfo)
        {
            // Must run before CreateSignStamper, which refuses to start without signature info.
            // Returns 1009 for null or empty XML.
            if (xmlInfo == null || xmlInfo.Equals(""))
            {
                return 1009;
            }
            else
            {
                // A fresh Signature is created on each call, so nothing from an earlier signature
                // carries over; it receives the static project flag before loading.
                m_signInfo = new Signature();
                m_signInfo.SetProjectFlag(m_ProjectFlag);
                int errCode = m_signInfo.LoadByXML(xmlInfo);
                // LoadByXML reports failure as a positive code, which is collapsed into 1009 here;
                // 0 or below counts as success.
                if (errCode > 0)
                {
                    return 1009;
                }
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：创建PDF数字签章对象。
        /// </summary>
        /// <returns>返回值 1010 签名信息为空；1020 创建失败；0 成功</returns>
        public int CreateSignStamper()
        {
            // Builds the signature stamper for the current reader. It closes any earlier stamper
            // and output stream, writes into a new self-deleting temp stream, lets m_signInfo lay
            // out the field and appearance, and calls PreClose to fix the byte ranges. After this,
            // GetFileContent or a hash getter reads the bytes to sign, and AddSignData completes
            // the signature. Returns 1010 without signature info, a positive code from m_signInfo,
            // 1020 on exceptions and 0 on success.
            if (m_signInfo == null)
            {
                return 1010;
            }
            try
            {
                // An earlier stamper and output stream are closed before new ones are made, so
                // calling this twice discards the first prepared signature.
                if (m_stamp != null)
                {
                    m_stamp.Close();
                    m_stamp.Dispose();
                }
                if (m_streamOutput != null)
                {
                    m_streamOutput.Close();
                    m_streamOutput.Dispose();
                }
                m_streamOutput = CreateBufferedStream();
                // The '\0' keeps the source PDF version, the temp file path keeps the document
                // bytes out of memory, and append mode adds an incremental update, so signatures
                // already in the file keep covering their original bytes.
                m_stamp = PdfStamper.CreateSignature(m_reader, m_streamOutput, '\0', getCreateSignatureTmpFile(), true);
                m_signatureAppearance = m_stamp.SignatureAppearance;
                int errCode = 0;
                // m_signInfo places the visible field, image and signature dictionary on the
                // appearance; a positive return stops here, before any space is reserved.
                if ((errCode = m_signInfo.CreateSignStamper(m_signatureAppearance, m_stamp)) > 0)
                {
                    return errCode;
                }
                Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                // Reserves the Contents hex string: each of the SIGN_RANGE_SIZE signature bytes
                // takes two hex digits, plus two for the delimiters, so 6000 * 2 + 2 = 12002.
                // AddSignData pads every signature to SIGN_RANGE_SIZE bytes so that it fills
                // exactly this space.
                exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
                // PreClose writes the document up to the reserved gap and fixes the byte ranges
                // that GetRangeStream later returns.
                m_signatureAppearance.PreClose(exc);

            }
            catch (System.Exception e)
            {
                MyLog.WritLog("CreateSignStamper方法中,执行异常:" + e.Message);
                return 1020;
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：获取最终文档的B64数据摘要。
        /// </summary>
        /// <returns>文档摘要（B64编码）。</returns>
        public string GetFileContentHash2()
        {
            // Returns the Base64 SHA-1 digest of the byte ranges that PreClose fixed, or empty
            // when CreateSignStamper has not run or reading fails. Example: the 20-byte digest
            // becomes a 28-character Base64 string.
            if (m_signatureAppearance == null)
            {
                return "";
            }
            string base64 = ""; // 文档摘要（B64编码）
            try
            {
                //获得要签名的内容
                Stream sap = m_signatureAppearance.GetRangeStream();
                Org.BouncyCastle.Security.DigestUtilities.GetDigest("SHA-1");
                // DigestAlgorithms.Digest reads the range stream to its end, so the stream is
                // closed only afterwards.
                base64 = Convert.ToBase64String(DigestAlgorithms.Digest(sap, "SHA-1"));
                sap.Close();
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行GetFileContentHash2失败:" + ex.Message);
                return "";
            }
            return base64;
        }


        /// <summary>
        /// 函数说明：获取签名原文数据。
        /// m_reader读取的PDF文档所有的数据，用于ukey签名。
        /// </summary>
        /// <returns>签名原文数据。</returns>
        public byte[] GetFileContentByte()
        {
            // Unlike GetFileContent, builds its own ordinary stamper over m_reader in a fresh temp
            // stream instead of using the session's appearance, and returns the range stream's
            // bytes as an array. Returns null on failure. The stamper and stream made here are not
            // kept on the instance.
            try
            {
                Stream stm = CreateBufferedStream();
                PdfStamper stmp = new PdfStamper(this.m_reader, stm);
                Stream sap = stmp.SignatureAppearance.GetRangeStream();
                sap.Seek(0, SeekOrigin.Begin);
                byte[] OriStr = new byte[sap.Length];
                // The buffer is filled by one Read of up to 2048 bytes, then one byte at a time
                // until n reaches the stream length.
                int n = sap.Read(OriStr, 0, 2048);
                while (n < sap.Length)
                {
                    OriStr[n++] = Convert.ToByte(sap.ReadByte());
                }
                sap.Close();
                return OriStr;
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetFileContentByte失败:" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// 函数说明：按照B64格式获取文件签名内容 签名原文数据。
        /// m_reader读取的PDF文档所有的数据，用于ukey签名。
        /// </summary>
        /// <returns>String 签名原文数据。</returns>
        public string GetFileContent()
        {
            // Returns the bytes covered by the signature ranges, Base64-encoded, for a signer that
            // hashes the data itself. Returns empty when CreateSignStamper has not run or reading
            // fails.
            if (m_signatureAppearance == null)
            {
                return "";
            }
            string OriStr = "";
            try
            {
                Stream sap = m_signatureAppearance.GetRangeStream();
                // The range stream is rewound before the block-then-byte fill below, which stops
                // once n equals the stream length.
                sap.Seek(0, SeekOrigin.Begin);
                byte[] OriBA = new byte[sap.Length];
                int n = sap.Read(OriBA, 0, 2048);
                while (n < sap.Length)
                {
                    OriBA[n++] = Convert.ToByte(sap.ReadByte());
                }
                OriStr = Convert.ToBase64String(OriBA);
                sap.Close();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetFileContent失败:" + e.Message);
                return "";
            }
            return OriStr;
        }

        /// <summary>
        /// 函数说明：添加签名结果数据到创建签章的数字文档。
        /// </summary>
        /// <param name="signResultB64">是ukey设备部件返回签名结果的base64。无UT的情况下，GetFileContent改为GetFileContentByte，把返回的字节数组进行base64编码</param>
        /// <param name="hashB64">摘要的base64</param>
        /// <returns>返回值 1030 添加签名数据失败；0 成功</returns>
        public int AddSignData(string signResultB64, string hashB64)
        {
            // The public entry for a normal signature: mergePDF false both writes the signature
            // and records it for later merging.
            return AddSignData(signResultB64, hashB64, false);
        }

        /// <summary>
        /// Decodes the external signature, pads it with zeros to SIGN_RANGE_SIZE bytes, and closes
        /// the appearance, which writes the value into the reserved Contents gap of m_streamOutput.
        /// A signature longer than SIGN_RANGE_SIZE bytes makes Array.Copy throw, giving 1030. In
        /// normal mode it also stores the result and hash on m_signInfo and may record it in
        /// m_mergeSignInfo; mergePdf passes true to skip that bookkeeping.
        /// </summary>
        private int AddSignData(string signResultB64, string hashB64, bool mergePDF)
        {
            try
            {
                byte[] sss = Convert.FromBase64String(signResultB64);
                //计算得到的签名值
                byte[] paddedSig = new byte[SIGN_RANGE_SIZE];
                // Example: a 1500-byte signature fills the first 1500 bytes and leaves the other
                // 4500 as zeros, so the hex string always has 12000 digits and fits the
                // 12002-character reservation with its delimiters.
                System.Array.Copy(sss, 0, paddedSig, 0, sss.Length);
                PdfString contents = new PdfString(paddedSig);
                // Hex writing is required because the reserved gap was sized in hex digits, two
                // per byte.
                contents = contents.SetHexWriting(true);
                PdfDictionary dic2 = new PdfDictionary();
                //必须按照一定的顺序来封装字典,否则认证PDF数字签名后PDF文件的签章信息会被走掉
                dic2.Put(PdfName.CONTENTS, contents);

                if (!mergePDF)
                {
                    // These values are stored on the same m_signInfo object that is added to the
                    // merge list below, so GetMergeInfo sees them later.
                    m_signInfo.SignResult = signResultB64;
                    m_signInfo.HashB64 = hashB64;
                    //用于签名合并
                    string mergeHash;
                    // Entries after the first are computed with the first recorded entry's
                    // MergeRange; the first one passes 0.
                    if (m_mergeSignInfo.Count > 0)
                        mergeHash = m_signInfo.GetHashFromMergeInfo(m_signatureAppearance, m_stamp, m_mergeSignInfo[0].MergeRange);
                    else
                        mergeHash = m_signInfo.GetHashFromMergeInfo(m_signatureAppearance, m_stamp, 0);
                    // An empty merge hash means the signature takes no part in merging and is not
                    // recorded.
                    if (mergeHash.Length > 0)
                        m_mergeSignInfo.Add(m_signInfo);
                }
                m_signatureAppearance.Close(dic2);
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行AddSignData失败:" + e.Message);
                return 1030;
            }
            finally
            {
                // The reader is disposed whether or not the write succeeded, so another signature
                // on this document needs MakeOutputB64AndLoad2Reader or a new SetReader first.
                if (m_reader != null)
                    m_reader.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：辅助接口，输出PDF被签字里给pdfReader赋值 
        /// 目的是给重复而逐签的PDF提供数据。
        /// 带密码的PDF也可以重复逐签。
        /// </summary>
        /// <returns>返回值-true成功，false失败</returns>
        public bool MakeOutputB64AndLoad2Reader()
        {
            // Reopens m_reader on the signed bytes held in m_streamOutput, so the next
            // CreateSignStamper appends another signature on top of this one; the stamper and
            // output stream stay until CreateSignStamper replaces them. Returns false on any
            // failure, and m_reader stays null if the old reader had already been released.
            bool ret = true;
            try
            {
                //取出签章
                byte[] outdata = new byte[m_streamOutput.Length];
                m_streamOutput.Seek(0, SeekOrigin.Begin);
                m_streamOutput.Read(outdata, 0, (int)m_streamOutput.Length);
                if (m_reader != null)
                {
                    m_reader.Close();
                    m_reader.Dispose();
                    m_reader = null;
                }

                // The stored password is applied when one is set, which is what lets
                // password-protected files be signed repeatedly.
                if (m_pdfPassword != null)
                {
                    m_reader = new PdfReader(outdata, m_pdfPassword);
                }
                else
                {
                    m_reader = new PdfReader(outdata);
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行MakeOutputB64AndLoad2Reader失败:" + e.Message);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 函数说明：获取签章后输出的PDF
        /// </summary>
        /// <returns>输出PDF的Base64格式。</returns>
        public string GetOutputB64()
        {
            if (m_streamOutput == null)
            {
                return "";
            }
            string b64 = "";
            try
            {
                // Copies the whole temp output into one array with a single Read from position 0;
                // the stream stays open, so the call can be repeated.
                byte[] outdata = new byte[m_streamOutput.Length];
                m_streamOutput.Seek(0, SeekOrigin.Begin);
                m_streamOutput.Read(outdata, 0, (int)m_streamOutput.Length);
                b64 = Convert.ToBase64String(outdata);
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetOutputB64失败:" + e.Message);
                return "";
            }
            return b64;
        }

        /// <summary>
        /// 函数说明：输出PDF到文件，执行SetOutputTempFile()，AddSignData()，RebuildPdfByMergeInfo()后执行，作为签署流程的结尾步骤。
        /// </summary>
        /// <returns>返回值-0，成功；-1，失败</returns>
        public int SetOutputToPdf(string pdfpath)
        {
            // Copies the temp output to pdfpath, created or overwritten, then releases the
            // session. Returns -1 when no output exists or copying fails, and 0 on success.
            if (m_streamOutput == null)
            {
                return -1;
            }
            int ret;
            try
            {
                //文件流
                FileStream fo = new FileStream(pdfpath, FileMode.Create);
                // The copy buffer is 512 * 1024 = 524288 bytes; the loop writes chunks until Read
                // returns 0.
                int bufferSize = 512 * 1024;
                byte[] btmp = new byte[bufferSize];
                BufferedStream buffStream = new BufferedStream(fo);
                m_streamOutput.Seek(0, SeekOrigin.Begin);
                // Reading starts again from position 0, so the copy is complete whatever earlier
                // reads did to the stream position.
                int n = m_streamOutput.Read(btmp, 0, bufferSize);
                while (n > 0)
                {
                    buffStream.Write(btmp, 0, n);
                    n = m_streamOutput.Read(btmp, 0, bufferSize);
                }
                buffStream.Flush();
                buffStream.Close();
                fo.Close();
                // Releasing closes the temp stream, and because it was opened with DeleteOnClose
                // its file is removed. Later calls need SetReader and a new stamper, while the
                // merge list is kept.
                iTextRelease();
                ret = 0;
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行SetOutputToPdf失败:" + e.Message);
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// 函数说明：获取签名时间（在添加数字签章后调用）
        /// </summary>
        /// <returns>String 签名时间.</returns>
        public string GetSignDate()
        {
            // Returns whatever date m_signInfo holds after signing; empty when no signature info
            // has been set.
            if (m_signInfo != null)
                return m_signInfo.SignDate;
            return "";
        }

        /// <summary>
        /// 方法说明：查找指定文本(查找关键字支持正则表达式).
        /// </summary>
        /// <param name="fileName">查找文件.</param>
        /// <param name="keyword">需要查找的关键字支持正则表达式,关键字可以为多个,关键字之间以|分割.</param>
        /// <returns>string-{"page":1,"posX":50.23,"posX":500.23}.</returns>
        public string SearchKeyword(string fileName, string keyword)
        {
            // Opens fileName separately from the session reader and asks each page's location
            // strategy for keyword hits, joining the non-empty page results with '|' in page
            // order. Example: hits on pages 1 and 3 give the page-1 text, a '|', then the page-3
            // text. Returns empty for empty arguments, no hits, or any failure.
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(keyword))
            {
                return "";
            }
            PdfReader pdfReader = null;
            StringBuilder posListStr = new StringBuilder();
            try
            {
                // The stored password is used, so a password set through SetPdfPassword or
                // SetReader also unlocks the searched file.
                pdfReader = new PdfReader(fileName, m_pdfPassword);
                iTextSharp.text.pdf.parser.PdfReaderContentParser parser = new iTextSharp.text.pdf.parser.PdfReaderContentParser(pdfReader);
                for (int i = 1; i <= pdfReader.NumberOfPages; i++)
                {
                    // A new strategy per page keeps text positions from earlier pages out of each
                    // page's search.
                    iTextSharp.text.pdf.parser.LocationTextExtractionStrategy filter = new iTextSharp.text.pdf.parser.LocationTextExtractionStrategy();
                    parser.ProcessContent(i, filter);
                    string posStr = filter.GetKeywordLocation(i, keyword);
                    if (!string.IsNullOrEmpty(posStr))
                    {
                        if (posListStr.Length > 0)
                        {
                            posListStr.Append("|");
                        }
                        posListStr.Append(posStr);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行SearchKeyword失败:" + ex.Message);
                return "";
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return posListStr.ToString();
        }

        /// <summary>
        /// Matches exactly one character in the range U+4E00 to U+9FA5; any string of another
        /// length does not match.
        /// </summary>
        private bool IsChinese(string str)
        {
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^[\u4e00-\u9fa5]$");
            return rx.IsMatch(str);
        }

        /// <summary>
        /// 获取文字控制宽度
        /// </summary>
        /// <param name="textContent"></param>
        private int GetTextSize(string textContent)
        {
            // Counts display units: two for each character IsChinese matches and one for any
            // other. Example: ab中 gives 1 + 1 + 2 = 4.
            int size = 0;
            for (int i = 0; i < textContent.Length; i++)
            {
                string temp = textContent.Substring(i, 1);
                if (IsChinese(temp))
                {
                    size += 2;
                }
                else
                {
                    ++size;
                }
            }
            return size;
        }

        /*
         * 字体标准大小 字号UNIT
         * 一号 26
         * 二号 22
         * _二号 18
         * 三号 16
         * 四号 14
         * 五号 10.5
         * 六号 9
         * 七号 7.5
         * 八号 5.25
        */
        public string GenerateImage(string textContent, int fontType, float fontSize, string color, float imgWidth, float imgHeight)
        {
            // Renders textContent as a PNG with a transparent background and returns it as Base64,
            // or empty for empty text or a drawing failure. fontType 0 and 1 pick two named fonts,
            // and any other value picks a third. With imgWidth 0 the text stays on one line;
            // otherwise newlines are inserted so that lines break near imgWidth pixels.
            string base64 = "";
            if (string.IsNullOrEmpty(textContent))
            {
                return "";
            }

            int R = 0;
            int G = 0;
            int B = 0;

            if (!string.IsNullOrEmpty(color))
            {
                //R,G,B
                string[] colors = color.Split(',');
                // color must split into exactly three parts. Example: 255,0,0 gives R 255, G 0, B
                // 0, while 255,0 or 1,2,3,4 keep the default 0,0,0.
                if (colors.Length > 2 && colors.Length <= 3)
                {
                    R = Convert.ToInt32(colors[0]);
                    G = Convert.ToInt32(colors[1]);
                    B = Convert.ToInt32(colors[2]);
                }
            }
            System.Drawing.Font font;
            switch (fontType)
            {
                case 0://fangsong
                    font = new System.Drawing.Font("仿宋", fontSize, System.Drawing.FontStyle.Regular);
                    break;
                case 1://heiti
                    font = new System.Drawing.Font("黑体", fontSize, System.Drawing.FontStyle.Regular);
                    break;
                default://宋体
                    font = new System.Drawing.Font("宋体", fontSize, System.Drawing.FontStyle.Regular);
                    break;
            }

            System.Drawing.SizeF sizeF = new System.Drawing.SizeF();
            int countLen = 0;
            int drawWidth = 0;
            int countLine = 1;

            if (imgWidth != 0)
            {
                //换行处理
                System.Drawing.Bitmap bit1 = new System.Drawing.Bitmap(100, 100, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Graphics g1 = System.Drawing.Graphics.FromImage(bit1);
                // MeasureString gives the width of the whole unwrapped text. Dividing it by the
                // unit count from GetTextSize estimates the width of one unit.
                sizeF = g1.MeasureString(textContent, font);
                int textSize = GetTextSize(textContent);
                // Example: a measured width of 120 for text of 8 units gives floor(120 / 8) = 15,
                // so each CJK character counts 30 and any other character 15.
                int letteLen = (int)Math.Floor((sizeF.Width / textSize));
                g1.Dispose();
                bit1.Dispose();
                string srcText = textContent;
                for (int idx = 0; idx < srcText.Length; idx++)
                {
                    string temp = srcText.Substring(idx, 1);
                    if (IsChinese(temp))
                    {
                        drawWidth += 2 * letteLen;
                    }
                    else
                    {
                        drawWidth += 1 * letteLen;
                    }

                    // A break is made once the running width reaches imgWidth, but only when the
                    // line already holds more than the current character. This keeps one over-wide
                    // character from looping forever. The newline goes before the current
                    // character, drawWidth restarts, and idx-- measures that character again on
                    // the new line.
                    if (drawWidth >= imgWidth && drawWidth > (IsChinese(temp) ? 2 : 1) * letteLen)
                    {
                        //文字数达到指定宽度进行换行，当前文字移到下一行重新计算
                        textContent = textContent.Insert(countLen, "\n");
                        drawWidth = 0;
                        countLine++;
                        idx--;
                    }
                    // countLen is the current character's index in textContent, which equals idx
                    // plus the number of newlines inserted so far, so the next Insert lands before
                    // the right character.
                    countLen++;
                }
            }
            System.Drawing.Bitmap bitmap;
            // Without wrapping, the canvas is sized from the character count. Example: 4
            // characters at fontSize 12 give width ceil(4 * 27) = 108 and height 4 * 12 = 48.
            if (imgWidth == 0)
            {
                //根据未换行文字创建图片
                bitmap = new System.Drawing.Bitmap((int)Math.Ceiling(textContent.Length * (fontSize + 15f)), textContent.Length * (int)fontSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }
            else
            {
                //根据换行后文字创建图片
                float imgHeitht = sizeF.Height * countLine + 1;
                // Height is the measured one-line height times the line count, plus 1, raised to
                // at least 55. Example: a height of 20 with 2 lines gives 41, which becomes 55.
                imgHeitht = imgHeitht < 55 ? 55 : imgHeitht;
                // The width is the measured one-line width when that is narrower than imgWidth,
                // otherwise imgWidth itself.
                if (sizeF.Width < imgWidth)
                {
                    bitmap = new System.Drawing.Bitmap((int)Math.Ceiling(sizeF.Width), (int)Math.Ceiling(imgHeitht), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                }
                else
                {
                    bitmap = new System.Drawing.Bitmap((int)Math.Ceiling(imgWidth * 1.0), (int)Math.Ceiling(imgHeitht), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                }
            }

            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bitmap);
            try
            {
                graph.Clear(System.Drawing.Color.White);
                // Both gradient colours are the same, so the brush paints the text in one solid
                // colour.
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Color.FromArgb(R, G, B), System.Drawing.Color.FromArgb(R, G, B), 1.2f, true);
                graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                // Single-bit rendering leaves glyph edges free of grey blends with the white
                // background, so the MakeTransparent step below removes the background without
                // leaving a halo.
                graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                // 写字
                graph.DrawString(textContent, font, brush, 0, 0);
                // Every pure white pixel becomes transparent after drawing, so white text would
                // vanish as well.
                bitmap.MakeTransparent(System.Drawing.Color.White);
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    base64 = Convert.ToBase64String(ms.ToArray());
                }
                //释放 GraphicsBuffer
                graph.Dispose();
                bitmap.Dispose();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GenerateImage失败:" + e.Message);
                return "";
            }
            return base64;
        }

        /// <summary>
        /// 模板pdf处理
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="newPDFPath"></param>
        public void testTemplate(string templatePath, string newPDFPath)
        {
            FileStream os = null;
            try
            {

                // Fills the template's form fields with fixed sample values, in the order the
                // Fields dictionary returns its keys, flattens them into page content, and writes
                // the result to newPDFPath. Only IO and document exceptions are logged here;
                // others reach the caller.
                os = new FileStream(newPDFPath, FileMode.Create);
                //创建 PdfStamper（ pdf模板文件 ， 生成的pdf文件 ）
                PdfStamper stamper = new PdfStamper(new PdfReader(templatePath), os);
                //创建 AcroFields
                AcroFields afs = stamper.AcroFields;

                //模拟 java 程序中插入表单域数据
                String[] values = { "123456789", "张三", "男", "1994-00-00", "130222111133338888", "河北省唐山市" };
                int i = 0;
                foreach (String key in afs.Fields.Keys)
                {
                    //set 表单的值
                    afs.SetField(key, values[i++]);
                }

                //设置表单域不可编辑
                stamper.FormFlattening = true;
                //关闭 stamper
                stamper.Close();

                Document doc = new Document();
                PdfCopy copy = new PdfCopy(doc, os);
                doc.Open();

                PdfReader reader = new PdfReader(os);
                PdfImportedPage page = copy.GetImportedPage(reader, 1);

                copy.AddPage(page);
                doc.Close();

            }
            catch (System.IO.IOException ex)
            {
                MyLog.WritLog("执行testTemplate失败:" + ex.Message);
            }
            catch (DocumentException ex)
            {
                MyLog.WritLog("执行testTemplate失败:" + ex.Message);
            }
        }

        /// <summary>
        /// 恢复签章被改后继续签署的PDF文档的签章
        /// 如果已经签署的签章不带id，即没有签署原因
        /// 加印时类似  xrefXX_QRCodeh4  则不做印章还原
        /// </summary>
        /// <param name="filePath">被尝试签署的PDF文档路径</param>
        /// <param name="outputFile">PDF文档的签署后的输出路径</param>
        /// <returns>返回值0，L验签操作正常执行</returns>
        public int ChangeSignImgStatus(string filePath, string outputFile)
        {
            // Writes filePath to outputFile with the appearance of each seal signature rebuilt
            // from the seal stored in its ContactInfo, with VerifyStatus set to false. Fields
            // named with _QF_, _DY_ or _QRCode are skipped. The result starts at 1, becomes 0 once
            // a seal is rewritten, and the loop stops at the first field lacking a position (-3),
            // ContactInfo (-4) or seal image (-5). -1 means no path or no form; -2 means an
            // exception.
            int result = 0x0001;
            if (string.IsNullOrEmpty(filePath))
            {
                return -0x0001;
            }
            PdfReader pdfReader = null;
            PdfStamper pdfStamper = null;
            FileStream fos = null;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return -0x0001;
                }
                fos = new FileStream(outputFile, FileMode.Create);
                // This stamper is not in append mode, so outputFile receives a full rewrite of the
                // document.
                pdfStamper = new PdfStamper(pdfReader, fos);
                PdfDictionary catalog = pdfReader.Catalog;
                PdfDictionary acro = (PdfDictionary)PdfReader.GetPdfObject(catalog.Get(PdfName.ACROFORM), catalog);
                if (acro != null)
                {
                    // Removing NeedAppearances stops viewers from regenerating field appearances,
                    // which would otherwise replace the rebuilt seal images.
                    acro.Remove(PdfName.NEEDAPPEARANCES);
                }

                AcroFields fields = pdfReader.AcroFields;
                List<String> names = pdfReader.AcroFields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;

                    // The list of signature names limits the loop to signature fields; the three
                    // name tags mark QR codes and auxiliary fields that carry no seal of their
                    // own.
                    if (names.Contains(name)
                        && !name.Contains("_QF_")
                        && !name.Contains("_DY_")
                        && !name.Contains("_QRCode"))
                    {
                        //获取数字签章属性对象,设置数字签章属性
                        PdfPKCS7 pk = fields.VerifySignature(name);
                        pk.Verify();

                        PdfDictionary se = fields.GetSignatureDictionary(name);
                        //获取序列的位置,仅当该元素是画面位置时才返回序列的位置(如果域不存在或者该域不是签名域,返回null,如果是隐藏的位置为0)
                        IList<AcroFields.FieldPosition> AllPositions = fields.GetFieldPositions(name);
                        // A field without a signature dictionary or a visible widget stops the
                        // whole loop with -3.
                        if (se != null && AllPositions != null && AllPositions.Count > 0)
                        {
                            PdfString contactInfo = se.GetAsString(PdfName.CONTACTINFO);
                            if (contactInfo != null)
                            {
                                string contact = contactInfo.ToUnicodeString();
                                // ContactInfo holds Base64 text of UTF-8 XML; decoding it yields
                                // the Signature XML that LoadSignedByXML reads.
                                byte[] data = System.Convert.FromBase64String(contact);
                                contact = System.Text.Encoding.UTF8.GetString(data);
                                Signature newSignInfo = new Signature();
                                newSignInfo.LoadSignedByXML(contact);
                                // All four levels of the seal structure must exist; a seal without
                                // a grey image stops the loop with -5.
                                if (newSignInfo.SESSeal != null
                                    && newSignInfo.SESSeal.GetSealInfo() != null
                                    && newSignInfo.SESSeal.GetSealInfo().GetPictureInfo() != null
                                    && newSignInfo.SESSeal.GetSealInfo().GetPictureInfo().GetGrayImage() != null)
                                {
                                    Rectangle signRect = new Rectangle(AllPositions[0].position);
                                    // The new appearance reuses the existing field's first widget
                                    // rectangle and page and the signing date taken from the
                                    // PKCS#7 data, so only the drawn image changes.
                                    PdfSignatureAppearance appearance = new PdfSignatureAppearance(pdfStamper.Stamper, signRect, AllPositions[0].page, pk.SignDate, name);
                                    appearance.SetTempFile(getCreateSignatureTmpFile());
                                    // The appearance writes through the same file stream as the
                                    // stamper, with a fresh temp file for its own buffering.
                                    appearance.Originalout = fos;
                                    newSignInfo.VerifyStatus = false;
                                    newSignInfo.ModifySignStamper(appearance, pdfStamper);
                                    result = 0;
                                }
                                else
                                {
                                    result = -0x0005;
                                    break;
                                }
                            }
                            else
                            {
                                result = -0x0004;
                                break;
                            }
                        }
                        else
                        {
                            result = -0x0003;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行GetAllSignature失败:" + ex.Message);
                result = -0x0002;
            }
            finally
            {
                // The stamper is closed first so the rewritten document is flushed into fos before
                // that stream and the reader are closed.
                if (pdfStamper != null)
                {
                    pdfStamper.Close();
                }
                if (fos != null)
                {
                    fos.Close();
                }
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 方法说明：检测PDF是否篡改标志.
        /// </summary>
        /// <param name="filePath">待检测PDF路径.</param>
        /// <returns>返回类型-int值.</returns>
        public int VerifyPdfIsChange(string filePath)
        {
            // Returns 1 when any seal signature's current verification result differs from the
            // VerifyStatus recorded in its ContactInfo XML. Returns 0 when all agree or none carry
            // that XML, -1 for an empty path, -2 when the file has no form, -3 on a bad password,
            // and -0x64 (-100) on other failures. Fields named with _QF_, _DY_ or _QRCode are
            // skipped, as are fields with no position or no ContactInfo.
            if (string.IsNullOrEmpty(filePath))
            {
                return -0x0001;
            }
            PdfReader pdfReader = null;
            bool result = true;
            int resultCode = 0;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null)
                {
                    return -0x0001;
                }
                if (pdfReader.AcroForm == null)
                {
                    return -0x0002;
                }
                List<String> names = pdfReader.AcroFields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;

                    if (names.Contains(name)
                        && !name.Contains("_QF_")
                        && !name.Contains("_DY_")
                        && !name.Contains("_QRCode"))
                    {

                        PdfDictionary se = pdfReader.AcroFields.GetSignatureDictionary(name);
                        //获取序列的位置,仅当该元素是画面位置时才返回序列的位置(如果域不存在或者该域不是签名域,返回null,如果是隐藏的位置为0)
                        IList<AcroFields.FieldPosition> AllPositions = pdfReader.AcroFields.GetFieldPositions(name);
                        if (se != null && AllPositions != null && AllPositions.Count > 0)
                        {
                            PdfString contactInfo = se.GetAsString(PdfName.CONTACTINFO);
                            if (contactInfo != null)
                            {
                                string contact = contactInfo.ToUnicodeString();
                                byte[] data = System.Convert.FromBase64String(contact);
                                contact = System.Text.Encoding.UTF8.GetString(data);
                                Signature newSignInfo = new Signature();
                                newSignInfo.LoadSignedByXML(contact);

                                bool bVfySignStatu = false;
                                // Server type 3 signatures are not checked through iText's PKCS#7
                                // parser. Instead the signed bytes are rebuilt from /ByteRange and
                                // passed with the Contents value to the external seal verifier,
                                // whose JSON Code 0 counts as valid and any other result as
                                // invalid.
                                if (newSignInfo.SignServerType != 3)
                                {
                                    //获取签署状态
                                    bVfySignStatu = pdfReader.AcroFields.VerifySignature(name).Verify();
                                }
                                else
                                {
                                    // /ByteRange lists offset and length pairs; the ranged source
                                    // joins those spans, which are exactly the bytes the signature
                                    // covers. Example: [0 100 12102 500] yields 600 bytes and
                                    // skips the 12002-character Contents gap between offsets 100
                                    // and 12102.
                                    long[] byteRange = se.GetAsArray(PdfName.BYTERANGE).AsLongArray();
                                    PdfDictionary dic = pdfReader.AcroFields.GetSignatureDictionary(name);
                                    if (dic != null)
                                    {
                                        // The raw Contents bytes are the signature value exactly
                                        // as stored, including any zero padding after it.
                                        byte[] signatureContent = dic.GetAsString(PdfName.CONTENTS).GetBytes();
                                        iTextSharp.text.io.IRandomAccessSource readerSource = pdfReader.SafeFile.CreateSourceView();
                                        Stream inputStream = new iTextSharp.text.io.RASInputStream(new iTextSharp.text.io.RandomAccessSourceFactory().CreateRanged(readerSource, byteRange));
                                        byte[] bytToSign = new byte[inputStream.Length];
                                        inputStream.Seek(0, SeekOrigin.Begin);
                                        inputStream.Read(bytToSign, 0, bytToSign.Length);
                                        JObject objVerifyResult = (JObject)JsonConvert.DeserializeObject(Zalriza.Ga3ESeal.ESealOper.ESealVerify(bytToSign, "", signatureContent));
                                        if (objVerifyResult != null && int.Parse(objVerifyResult["Code"].ToString()) == 0)
                                        {
                                            bVfySignStatu = true;
                                        }
                                        else if (objVerifyResult != null && int.Parse(objVerifyResult["Code"].ToString()) == 1)
                                        {
                                            bVfySignStatu = false;
                                        }
                                        else
                                        {
                                            bVfySignStatu = false;
                                        }
                                    }
                                }

                                // A mismatch in either direction marks the document as changed.
                                // Example: recorded true but failing now, or recorded false but
                                // passing now, both set result false and stop the loop.
                                if (newSignInfo.VerifyStatus)
                                {
                                    if (!bVfySignStatu)
                                    {
                                        result = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (bVfySignStatu)
                                    {
                                        result = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行VerifyPdfIsChange失败:" + e.Message);
                if (e.Message != "" && e.Message.Contains("Bad user password"))
                {
                    resultCode = -0x0003;
                }
                else
                {
                    resultCode = -0x0064;
                }
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            // A detected mismatch reports 1; otherwise the code stays 0 or the error code set
            // above.
            if (!result)
            {
                resultCode = 0x0001;
            }
            return resultCode;
        }

        /// <summary>
        /// 方法说明：获取印章信息.
        /// </summary>
        /// <param name="filePath">带检测PDF路径.</param>
        /// <returns>返回类型-string值.</returns>
        public string GetAllSignature(string filePath)
        {
            // Returns a <signatures> XML list with one <signInfo> per signature field, leaving out
            // names containing _QF_ or _QRCode. Unlike VerifyPdfIsChange, _DY_ fields are listed.
            // Errors are logged, and the text built so far is returned.
            if (string.IsNullOrEmpty(filePath))
            {
                return "";
            }
            PdfReader pdfReader = null;
            StringBuilder signStr = new StringBuilder();
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                if (m_streamOutput == null)
                {
                    m_streamOutput = CreateBufferedStream();
                }
                AcroFields fields = pdfReader.AcroFields;
                List<String> names = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                signStr.Append("<signatures>");
                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;
                    if (names.Contains(name)
                        && !name.Contains("_QF_")
                        && !name.Contains("_QRCode"))
                    {
                        AcroFields.Item item = fields.GetFieldItem(name);
                        PdfDictionary widget = item.GetWidget(0);
                        //获取序列的位置,仅当该元素是画面位置时才返回序列的位置(如果域不存在或者该域不是签名域,返回null,如果是隐藏的位置为0)
                        string signStrNew = this.GetSignInfo(fields, name, number, pdfReader);
                        // Signatures without seal XML make GetSignInfo return empty, so the plain
                        // PKCS#7 description from GetSignInfoOld is used instead.
                        if (string.IsNullOrEmpty(signStrNew))
                        {
                            signStrNew = this.GetSignInfoOld(fields, name, number);
                        }
                        signStr.Append(signStrNew);
                    }
                }
                signStr.Append("</signatures>");
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetAllSignature失败:" + e.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return signStr.ToString();
        }

        /// <summary>
        /// 方法说明：获取最后一个印章id.
        /// </summary>
        /// <param name="filePath">待检测PDF路径.</param>
        /// <returns>返回类型-long值.</returns>
        public long GetLastSignatureXrefId(string filePath)
        {
            // Returns the object number of the first field, in form order, whose resolved
            // signature name IsLastSignature accepts. -1 means no path and -9 an exception. When
            // nothing matches, the result is -3 if any field had no signature name and 0
            // otherwise.
            long xrefValue = 0;
            if (string.IsNullOrEmpty(filePath))
            {
                return -0x0001;
            }
            PdfReader pdfReader = null;
            StringBuilder signStr = new StringBuilder();
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    xrefValue = -0x0002;
                }
                AcroFields fields = pdfReader.AcroFields;
                List<String> names = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                signStr.Append("<signatures>");
                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;
                    // GetSignName cuts _QF_ and _DY_ suffixes, so a helper field resolves to the
                    // signature it belongs to.
                    string signName = this.GetSignName(pdfReader, number);
                    if (string.IsNullOrEmpty(signName))
                    {
                        xrefValue = -0x0003;
                    }
                    else
                    {
                        bool b = fields.IsLastSignature(signName);
                        if (b)
                        {
                            xrefValue = number;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetLastSignatureXrefId失败:" + e.Message);
                xrefValue = -0x0009;
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return xrefValue;
        }

        /// <summary>
        /// 方法说明：获取当前PDF的所有签名者信息.
        /// </summary>
        /// <param name="filePath">待检测PDF路径.</param>
        /// <returns>返回类型-string.</returns>
        public string GetAllSignId(string filePath)
        {
            // Collects the non-empty Reason strings of every field with a signature dictionary, in
            // form order, joined by commas. Example: reasons a and b give a,b, which is trimmed to
            // a,b. Errors are logged, and the ids gathered so far are returned.
            if (string.IsNullOrEmpty(filePath))
            {
                return "";
            }
            PdfReader pdfReader = null;
            StringBuilder signIdStr = new StringBuilder();
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                AcroFields fields = pdfReader.AcroFields;

                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;

                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;

                    PdfDictionary se = fields.GetSignatureDictionary(name);
                    if (se != null)
                    {
                        // Only the Reason entry is read, so signatures without one contribute
                        // nothing to the list.
                        PdfString reason = se.GetAsString(PdfName.REASON);
                        if (reason != null)
                        {
                            string id = reason.ToUnicodeString();
                            if (id != "")
                                signIdStr.Append(id + ",");
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetAllSignId, 失败:" + e.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                    pdfReader.Dispose();
                    ////pdf文件，多次上传后，删除后，还是新旧同名，so GC
                    GC.Collect();
                }
            }
            return signIdStr.ToString().TrimEnd(',');
        }
        /// <summary>
        /// 方法说明：一次获取效率高.
        /// </summary>
        /// <param name="filePath">待检测PDF路径.</param>
        /// <returns>返回类型-string.</returns>
        public string GetAllSignatureField(string filePath)
        {
            // Like GetAllSignature but with no name filter: every form field is passed to
            // GetSignInfo and, when that returns empty, to GetSignInfoOld. It also publishes
            // progress through the static counters. The total is the field count, the current
            // count advances after each field, and the total returns to 0 at the end so
            // GetSignatureProgress reports 100.
            if (string.IsNullOrEmpty(filePath))
            {
                return "";
            }
            PdfReader pdfReader = null;
            StringBuilder signStr = new StringBuilder();
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                AcroFields fields = pdfReader.AcroFields;
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                signStr.Append("<signatures>");

                // The counters are static, so a progress poll from any instance sees this call's
                // values.
                m_totalProgress = infos.Count;
                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;
                    string signInfo = GetSignInfo(fields, name, number, pdfReader);
                    if (string.IsNullOrEmpty(signInfo))
                    {
                        signInfo = GetSignInfoOld(fields, name, number);
                    }
                    signStr.Append(signInfo);
                    m_currentProgress = k + 1;
                }
                signStr.Append("</signatures>");
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetAllSignatureField失败:" + e.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                    pdfReader.Dispose();
                    ////pdf文件，多次上传后，删除后，还是新旧同名，so GC
                    GC.Collect();
                }
            }
            m_totalProgress = 0;
            return signStr.ToString();
        }

        /// <summary>
        /// Convenience overload with no page or type filter.
        /// </summary>
        private string GetSignInfoOld(AcroFields af, string name, int number)
        {
            return GetSignInfoOld(af, name, number, null, null);
        }

        /// <summary>
        /// Describes a signature without seal XML from the PDF data alone: signer CN and serial
        /// from the PKCS#7 certificate, Reason as signId, the raw ContactInfo text as sealType, and
        /// the first widget position. Returns empty when pages is given and the widget's page is
        /// not in it, or when type is neither empty nor 0 and differs from the ContactInfo text.
        /// </summary>
        private string GetSignInfoOld(AcroFields af, string name, int number, int[] pages, string type)
        {
            StringBuilder signStr = new StringBuilder();
            bool verifyStatus = false;
            string signType = null;
            string isCloud = "0";
            IList<AcroFields.FieldPosition> AllPositions = af.GetFieldPositions(name);
            // The page filter checks only the field's first widget.
            if (pages != null && !ArrayUtil.ContainsInt(pages, AllPositions[0].page))
            {
                return "";
            }
            PdfString tag = af.GetSignatureDictionary(name).GetAsString(PdfName.CONTACTINFO);
            if (tag != null)
            {
                signType = tag.ToUnicodeString();
                if (!string.IsNullOrEmpty(type)
                    && type.CompareTo("0") != 0
                    && type.CompareTo(signType) != 0)
                {
                    //不是想要检索的印章类型
                    return "";
                }
            }
            // Here verifyStatus marks failure: it is set when the signature does not cover the
            // whole document or its PKCS#7 check fails. The output below writes 0 in that case and
            // 1 otherwise.
            if (!af.SignatureCoversWholeDocument(name))
            {
                verifyStatus = true;
            }
            //获取数字签章属性对象,设置数字签章属性
            PdfPKCS7 pk = af.VerifySignature(name);
            if (!verifyStatus)
            {
                verifyStatus = !pk.Verify();
            }

            Signature sInfo = new Signature();
            Org.BouncyCastle.X509.X509Certificate certi = pk.SigningCertificate;

            //签署者
            string cn = sInfo.GetCertCN(certi);
            //证书序列号
            String certificateNum = certi.SerialNumber.ToString(16);
            //签署原因(地理网页调用)
            String signId = pk.Reason;
            // The date comes from the PKCS#7 signing time as DateTime.ToString, so its format
            // follows the current culture.
            string signDate = pk.SignDate.ToString();

            signStr.Append("<signInfo>");
            signStr.Append("<xrefId>").Append(number).Append("</xrefId>");
            signStr.Append("<name>").Append(name).Append("</name>");
            signStr.Append("<verify>").Append(verifyStatus ? "0" : "1").Append("</verify>");
            signStr.Append("<certcn>").Append(cn).Append("</certcn>");
            signStr.Append("<certsn>").Append(certificateNum).Append("</certsn>");
            signStr.Append("<pageno>").Append(AllPositions[0].page).Append("</pageno>");
            signStr.Append("<posx>").Append(AllPositions[0].position.Left).Append("</posx>");
            signStr.Append("<posy>").Append(AllPositions[0].position.Bottom).Append("</posy>");
            // Width and height come from the widget rectangle. Example: Left 100, Right 250,
            // Bottom 50 and Top 130 give posw 150 and posh 80.
            signStr.Append("<posw>").Append(AllPositions[0].position.Right - AllPositions[0].position.Left).Append("</posw>");
            signStr.Append("<posh>").Append(AllPositions[0].position.Top - AllPositions[0].position.Bottom).Append("</posh>");
            signStr.Append("<signDate>").Append(signDate).Append("</signDate>");
            signStr.Append("<signId>").Append(signId).Append("</signId>");
            signStr.Append("<sealType>").Append(signType).Append("</sealType>");
            //isCloud:0-本地签，1-云签
            signStr.Append("<isCloud>").Append(isCloud).Append("</isCloud>");
            signStr.Append("<sealName>").Append("").Append("</sealName>");
            signStr.Append("</signInfo>");
            return signStr.ToString();
        }

        /// <summary>
        /// Convenience overload with no page or type filter.
        /// </summary>
        private string GetSignInfo(AcroFields af, string name, int number, PdfReader pdfReader)
        {
            return GetSignInfo(af, name, number, null, null, pdfReader);
        }

        /// <summary>
        /// Builds the &lt;signInfo&gt; entry for a seal signature from the Base64 UTF-8 XML kept in
        /// ContactInfo. Seal name, type and picture come from the embedded seal, dates, ids and
        /// certificate from the XML, and the position from the first widget. Returns empty, so
        /// callers fall back to GetSignInfoOld, when the name is not a signature, is a QR field,
        /// has no dictionary or ContactInfo, fails a filter, or anything throws. Finger fields
        /// return their raw ContactInfo text instead.
        /// </summary>
        private string GetSignInfo(AcroFields af, string name, int number, int[] pages, string type, PdfReader pdfReader)
        {
            StringBuilder signStr = new StringBuilder();
            bool verifyStatus = false;
            try
            {
                List<string> sn = af.GetSignatureNames();
                int sub_index = 0;
                string qifengTag = "_QF_";
                if (name.Contains(qifengTag))
                {
                    int strLen = qifengTag.Length;
                    // A _QF_ name carries a page number after the tag. Example: Sig1_QF_3 gives
                    // sub_index 3 and name Sig1, and the reported page becomes 3 instead of the
                    // base field's page.
                    sub_index = int.Parse(name.Substring(name.IndexOf(qifengTag)).Substring(strLen));
                    name = name.Substring(0, name.IndexOf(qifengTag));
                }

                if (!sn.Contains(name) || name.Contains("_QRCode"))
                    return "";

                //获取序列的位置,仅当该元素是画面位置时才返回序列的位置(如果域不存在或者该域不是签名域,返回null,如果是隐藏的位置为0)
                IList<AcroFields.FieldPosition> AllPositions = af.GetFieldPositions(name);
                if (sub_index > 0)
                    AllPositions[0].page = sub_index;
                if (pages != null && !ArrayUtil.ContainsInt(pages, AllPositions[0].page))
                {
                    return "";
                }

                PdfDictionary se = af.GetSignatureDictionary(name);
                if (se == null)
                {
                    return "";
                }

                PdfString tag = se.GetAsString(PdfName.CONTACTINFO);
                if (tag == null)
                {
                    return "";
                }

                string ss = tag.ToUnicodeString();
                // Finger fields store Base64 text that is not seal XML, so it is returned before
                // the decoding below.
                if (name.Contains("_Finger"))
                {
                    return ss;
                }
                byte[] dt = System.Convert.FromBase64String(ss);
                ss = System.Text.Encoding.UTF8.GetString(dt);
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // Clearing XmlResolver stops the loader from fetching any external resources
                // referenced by the stored XML.
                doc.XmlResolver = null;
                doc.LoadXml(ss);
                // Only the inner XML of the seal element goes to the seal parser; the remaining
                // values are read from the full document below.
                string seals = XmlUtil.GetSingleNodeInnerXml(doc, "/Signature/seal");

                Zalriza.SESeal.asn1.SESSeal sess = new Zalriza.SESeal.asn1.SESSeal();
                sess.LoadByXML(seals, null);
                //印章类型TC101
                string sealType = sess.GetSealInfo().GetPropertyInfo().GetPropertyType().ToString();
                // Type filter: empty or 0 accepts every seal; any other value must equal the
                // seal's property type text exactly.
                if (!string.IsNullOrEmpty(type)
                    && type.CompareTo("0") != 0
                    && type.CompareTo(sealType) != 0)
                {
                    //不是想要检索的印章类型
                    return "";
                }
                //印章名称
                string cn = sess.GetSealInfo().GetPropertyInfo().GetName();

                string printerInfo_cn = cn;
                string signDate = XmlUtil.GetSingleNodeText(doc, "/Signature/signDate");
                string signServerDate = XmlUtil.GetSingleNodeText(doc, "/Signature/signServerDate");
                string signId = XmlUtil.GetSingleNodeText(doc, "/Signature/sid");
                string signServerType = XmlUtil.GetSingleNodeText(doc, "/Signature/signServerType");
                string signType = XmlUtil.GetSingleNodeText(doc, "/Signature/signType");
                string hash_2 = XmlUtil.GetSingleNodeText(doc, "/Signature/hash");
                string certB64 = XmlUtil.GetSingleNodeText(doc, "/Signature/certB64");
                string signatureAlgorithm = XmlUtil.GetSingleNodeText(doc, "/Signature/signatureAlgorithm");
                string newPosPage = XmlUtil.GetSingleNodeText(doc, "/Signature/posPage");
                string newPosType = XmlUtil.GetSingleNodeText(doc, "/Signature/posType");
                //实际验章校验
                if (!af.SignatureCoversWholeDocument(name))
                {
                    verifyStatus = true;
                }
                verifyStatus = false;
                // For every server type except 3, the signer shown is the CN of the PKCS#7 signing
                // certificate, which replaces the seal name. Type 3 keeps the seal name and
                // verifies through the external seal verifier using the /ByteRange bytes, the same
                // way VerifyPdfIsChange does.
                if (signServerType != "3")
                {
                    //获取数字签章属性对象,设置数字签章属性
                    PdfPKCS7 pk = af.VerifySignature(name);
                    verifyStatus = pk.Verify();

                    Signature sInfoV2 = new Signature();
                    Org.BouncyCastle.X509.X509Certificate certi = pk.SigningCertificate;
                    //签署者
                    printerInfo_cn = sInfoV2.GetCertCN(certi);
                }
                else
                {
                    long[] byteRange = se.GetAsArray(PdfName.BYTERANGE).AsLongArray();
                    PdfDictionary dic = af.GetSignatureDictionary(name);
                    if (dic == null)
                    {
                        MyLog.WritLog("执行GetSignInfo，GetSignatureDictionary方法,失败:" + name);
                        return "";
                    }
                    byte[] signatureContent = dic.GetAsString(PdfName.CONTENTS).GetBytes();
                    iTextSharp.text.io.IRandomAccessSource readerSource = pdfReader.SafeFile.CreateSourceView();
                    Stream inputStream = new iTextSharp.text.io.RASInputStream(new iTextSharp.text.io.RandomAccessSourceFactory().CreateRanged(readerSource, byteRange));
                    byte[] bytToSign = new byte[inputStream.Length];
                    inputStream.Seek(0, SeekOrigin.Begin);
                    inputStream.Read(bytToSign, 0, bytToSign.Length);
                    JObject objVerifyResult = (JObject)JsonConvert.DeserializeObject(Zalriza.Ga3ESeal.ESealOper.ESealVerify(bytToSign, "", signatureContent));
                    if (objVerifyResult != null && int.Parse(objVerifyResult["Code"].ToString()) == 0)
                    {
                        verifyStatus = true;
                    }
                    else
                    {
                        verifyStatus = false;
                    }
                }
                string certificateNum = XmlUtil.GetSingleNodeText(doc, "/Signature/certSN");
                string isCloud = XmlUtil.GetSingleNodeText(doc, "/Signature/isCloud");

                signStr.Append("<signInfo>");
                signStr.Append("<xrefId>").Append(number).Append("</xrefId>");
                signStr.Append("<name>").Append(name).Append("</name>");
                // Here verifyStatus is true on success, so this entry and GetSignInfoOld both
                // write 1 for a valid signature.
                signStr.Append("<verify>").Append(verifyStatus ? "1" : "0").Append("</verify>");
                signStr.Append("<certcn>").Append(printerInfo_cn).Append("</certcn>");
                signStr.Append("<certsn>").Append(certificateNum).Append("</certsn>");
                signStr.Append("<certB64>").Append(certB64).Append("</certB64>");
                signStr.Append("<posPage>").Append(newPosPage).Append("</posPage>");
                signStr.Append("<posType>").Append(newPosType).Append("</posType>");
                signStr.Append("<pageno>").Append(AllPositions[0].page).Append("</pageno>");
                signStr.Append("<posx>").Append(AllPositions[0].position.Left).Append("</posx>");
                signStr.Append("<posy>").Append(AllPositions[0].position.Bottom).Append("</posy>");
                signStr.Append("<posw>").Append(AllPositions[0].position.Right - AllPositions[0].position.Left).Append("</posw>");
                signStr.Append("<posh>").Append(AllPositions[0].position.Top - AllPositions[0].position.Bottom).Append("</posh>");
                //获取签名时间
                signStr.Append("<signDate>").Append(signDate).Append("</signDate>");
                signStr.Append("<signServerDate>").Append(signServerDate).Append("</signServerDate>");
                signStr.Append("<signId>").Append(signId).Append("</signId>");
                signStr.Append("<sealType>").Append(sealType).Append("</sealType>");
                //验证引擎类型
                signStr.Append("<signType>").Append(signType).Append("</signType>");
                signStr.Append("<signatureAlgorithm>").Append(signatureAlgorithm).Append("</signatureAlgorithm>");
                //isCloud:0-本地签，1-云签
                signStr.Append("<isCloud>").Append(isCloud).Append("</isCloud>");
                signStr.Append("<sealName>").Append(cn).Append("</sealName>");
                // The seal picture bytes are embedded as Base64, so each entry grows with the
                // image size.
                signStr.Append("<picData>").Append(Convert.ToBase64String(sess.GetSealInfo().GetPictureInfo().GetPicData())).Append("</picData>");
                signStr.Append("</signInfo>");
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetSignInfo,失败:" + e.Message);
                return "";
            }
            return signStr.ToString();
        }

        private string GetSignCertOld(AcroFields af, string name)
        {
            string signCert = "";
            try
            {
                // Returns the Base64 DER encoding of the PKCS#7 signing certificate, or empty when
                // the signature cannot be parsed.
                signCert = System.Convert.ToBase64String(af.VerifySignature(name).SigningCertificate.GetEncoded());
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetSignCertOld失败:" + e.Message);
                return signCert;
            }
            return signCert;
        }

        private string GetSignCert(AcroFields af, string name)
        {
            // Returns the certB64 text stored in the signature's seal XML, or empty when there is
            // no dictionary, no ContactInfo, or the XML cannot be decoded.
            string signCert = "";
            try
            {
                PdfDictionary se = af.GetSignatureDictionary(name);
                if (se == null)
                {
                    return "";
                }
                PdfString tag = se.GetAsString(PdfName.CONTACTINFO);
                if (tag == null)
                {
                    return "";
                }
                string ss = tag.ToUnicodeString();
                byte[] dt = System.Convert.FromBase64String(ss);
                ss = System.Text.Encoding.UTF8.GetString(dt);
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(ss);
                signCert = XmlUtil.GetSingleNodeText(doc, "/Signature/certB64");
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetSignCert失败:" + e.Message);
            }
            return signCert;
        }


        /// <summary>
        /// Looks up one signature by its field's object number, the value the list methods report
        /// as xrefId, and returns its &lt;signInfo&gt; entry, trying GetSignInfo and then
        /// GetSignInfoOld. Returns empty for unknown numbers, forms without fields, or errors.
        /// </summary>
        public string GetSignatureInfo(string filePath, int xrefId)
        {
            PdfReader pdfReader = null;
            string signStr = "";
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                AcroFields fields = pdfReader.AcroFields;
                string signName = this.GetSignName(pdfReader, xrefId);
                if (string.IsNullOrEmpty(signName))
                {
                    return "";
                }
                signStr = this.GetSignInfo(fields, signName, xrefId, pdfReader);
                if (string.IsNullOrEmpty(signStr))
                {
                    signStr = this.GetSignInfoOld(fields, signName, xrefId);
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行GetSignatureInfo失败:" + ex.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return signStr;
        }

        /// <summary>
        /// Returns the signing certificate as Base64, preferring the copy in the seal XML and
        /// falling back to the PKCS#7 certificate. Returns empty for unknown numbers or errors.
        /// </summary>
        public string GetSignCert(string filePath, int xrefId)
        {
            PdfReader pdfReader = null;
            string certStr = "";
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                AcroFields fields = pdfReader.AcroFields;
                string signName = this.GetSignName(pdfReader, xrefId);
                if (string.IsNullOrEmpty(signName))
                {
                    return "";
                }
                certStr = this.GetSignCert(fields, signName);
                if (!string.IsNullOrEmpty(certStr))
                {
                    // When the XML copy exists, a certificate dialog is also opened, so this call
                    // involves the user interface.
                    Zalriza.Utility.CertificateUtility.ShowCertificateDialog(new X509Certificate2(Convert.FromBase64String(certStr)));
                }
                // The PKCS#7 fallback runs only when the XML gave no certificate, and it opens no
                // dialog.
                if (string.IsNullOrEmpty(certStr))
                {
                    certStr = this.GetSignCertOld(fields, signName);
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行GetSignCert失败:" + ex.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return certStr;
        }

        /// <summary>
        /// 是否是印章
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="xrefId"></param>
        /// <returns></returns>
        public int IsSignature(string filePath, int xrefId)
        {
            // Classifies the field with object number xrefId: 0 for a seal signature, -3 for a QR
            // code, 5 for a finger signature, 2 when it resolves to no signature name, 1 when the
            // file has no form, and 4 on errors. Names with _QF_ or _DY_ resolve to their base
            // signature first, so they are classified like it.
            PdfReader pdfReader = null;
            int isSign = 0;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    isSign = 1;
                }
                else
                {
                    string signName = this.GetSignName(pdfReader, xrefId);
                    if (string.IsNullOrEmpty(signName))
                        isSign = 2;
                    else if (signName.Contains("_QRCode"))
                        isSign = -3;
                    else if (signName.Contains("_Finger"))
                        isSign = 5;
                    else
                        isSign = 0;
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行IsSignature失败:" + ex.Message);
                isSign = 4;
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return isSign;
        }

        /// <summary>
        /// 删除最后一个印章
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="xrefId"></param>
        /// <returns></returns>
        public int DeleteSignature(string filePath, int xrefId, string certB64)
        {
            // Removes the signature on field xrefId by writing the stream from ExtractLastRevision
            // over filePath. Only the last signature can be removed (5 otherwise), and the serial
            // of certB64 must equal the one in the signature's seal XML (4 otherwise). Other
            // codes: 1 for no form or no revision stream, 2 for an unknown field, 3 for no usable
            // certificate, 9 for an exception, 0 on success.
            PdfReader pdfReader = null;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return 1;
                }
                AcroFields fields = pdfReader.AcroFields;
                List<String> names = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;

                string signName = this.GetSignName(pdfReader, xrefId);
                if (string.IsNullOrEmpty(signName))
                {
                    return 2;
                }
                bool b = fields.IsLastSignature(signName);
                if (!b)
                {
                    return 5;
                }

                // A signature whose name lacks _SM2 and that arrives without certB64 must pass
                // VerifySignatureRSA, which shows that the current user holds its private key;
                // otherwise the result is 3.
                if (!signName.Contains("_SM2")
                    && string.IsNullOrEmpty(certB64)
                    && !VerifySignatureRSA(fields, signName))
                {
                    //签署的证书的都不是自己的证书
                    return 3;
                }

                //获取证书编号--用于校验传入证书的证书编号与PDF签署的证书编号是否一致
                string signCert = this.GetSignCert(fields, signName);
                // Both certificates are parsed from Base64 through Signature, and their serial
                // numbers are compared as hex text with case ignored. Example: 1A2B and 1a2b
                // match.
                string certificateNum = new Signature() { CertB64 = signCert }.GetSignCertX509().SerialNumber.ToString(16);
                Org.BouncyCastle.X509.X509Certificate x5092 = new Signature() { CertB64 = certB64 }.GetSignCertX509();
                if (x5092 == null)
                {
                    return 3;
                }
                //不一致，不能删除
                if (x5092.SerialNumber.ToString(16).ToUpper().CompareTo(certificateNum.ToUpper()) != 0)
                {
                    return 4;
                }

                Stream fos = fields.ExtractLastRevision(signName);
                if (fos == null)
                {
                    return 1;
                }
                byte[] outdata = new byte[fos.Length];
                fos.Seek(0, SeekOrigin.Begin);
                int n = fos.Read(outdata, 0, 2048);
                while (n < fos.Length)
                {
                    outdata[n++] = Convert.ToByte(fos.ReadByte());
                }
                // The reader is closed before filePath is recreated, since it was opened from that
                // same file.
                pdfReader.Close();
                //写入文件
                FileStream fo = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fo.Write(outdata, 0, outdata.Length);
                fo.Flush();
                fo.Close();
                // The merge entry with the same field name is removed, so a later GetMergeInfo
                // leaves out the deleted signature.
                if (m_mergeSignInfo.Count > 0)
                {
                    for (int i = 0; i < m_mergeSignInfo.Count; i++)
                    {
                        if (m_mergeSignInfo[i].FieldName == signName.ToString())
                        {
                            m_mergeSignInfo.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行DeleteSignature失败:" + ex.Message);
                return 9;
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return 0;
        }
        //验证使用RSA证书签署的印章的签署值
        private bool VerifySignatureRSA(AcroFields af, string name)
        {
            // Returns true when the PKCS#7 signing certificate of field name is found in the
            // current user's personal store and a CMS signature over a fixed test payload can be
            // made with it, which needs its private key. Returns false when the certificate is
            // absent, signing fails, or anything throws.
            try
            {
                Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
                X509Certificate2 certificate = null;
                Org.BouncyCastle.X509.X509Certificate bcCert = af.VerifySignature(name).SigningCertificate;
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 x509 in store.Certificates)
                {
                    // Certificates are compared as BouncyCastle objects, so each store entry is
                    // parsed from its raw DER first.
                    if (cp.ReadCertificate(x509.RawData).Equals(bcCert))
                    {
                        certificate = x509;
                        break;
                    }
                }
                store.Close();
                if (certificate == null)
                {
                    return false;
                }
                System.Security.Cryptography.Pkcs.ContentInfo contentInfo = new System.Security.Cryptography.Pkcs.ContentInfo(Encoding.Default.GetBytes("123456"));
                System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms(contentInfo, false);
                System.Security.Cryptography.Pkcs.CmsSigner signer = new System.Security.Cryptography.Pkcs.CmsSigner(certificate);
                signer.IncludeOption = X509IncludeOption.EndCertOnly;
                // ComputeSignature throws when the private key is not available, and the catch
                // turns that into false.
                signedCms.ComputeSignature(signer, false);
                byte[] buffer = signedCms.Encode();
                if (buffer == null)
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行VerifySignatureRSA失败:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 生成签名临时文件
        /// </summary>
        /// <returns></returns>
        private string getCreateSignatureTmpFile()
        {
            // Builds a temp path from the static counter and the tick count. Example: counter 3
            // and tick count 123456 give <temp>CreateSignature.tmp3123456. The counter is shared
            // by all instances, so successive calls differ even within one tick.
            m_tmp++;
            return Path.GetTempPath() + "CreateSignature.tmp" + m_tmp + System.Environment.TickCount;
        }

        /// <summary>
        /// 将创建签章对象采用临时文件流方式
        /// </summary>
        private Stream CreateBufferedStream()
        {
            // DeleteOnClose removes the file when the stream closes, so output in m_streamOutput
            // lives only until iTextRelease or its replacement; FileShare.None keeps other handles
            // off the file meanwhile.
            return new FileStream(getCreateSignatureTmpFile(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
        }

        /// <summary>
        /// 
        /// </summary>
        private void iTextRelease()
        {
            // Closes and clears the output stream, reader and stamper, in that order. Signature
            // info, password and merge list are left as they are.
            if (m_streamOutput != null)
            {
                m_streamOutput.Close();
                m_streamOutput.Dispose();
                m_streamOutput = null;
            }
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader.Dispose();
                m_reader = null;
            }
            if (m_stamp != null)
            {
                m_stamp.Close();
                m_stamp.Dispose();
                m_stamp = null;
            }
            // A forced collection lets file handles held by objects that are no longer reachable
            // be released at once.
            GC.Collect();
        }

        /// <summary>
        /// 函数说明：在PDF上盖二维码印章.
        /// </summary>
        /// <param name="filePath">路径.</param>
        /// <param name="text">要生成二维码的字符串信息.</param>
        /// <param name="page">印章位置页码.</param>
        /// <param name="x">印章位置x.</param>
        /// <param name="y">印章位置y.</param>
        /// <param name="xrefId">输入0.</param>
        /// <returns>string.</returns>
        public string AddQRCode(string filePath, String text, int page, float x, float y, int xrefId)
        {
            // Adds a visible QR code as a signature field centred on (x, y) of page and returns
            // the whole resulting PDF as Base64, or null on failure; filePath itself is not
            // changed. The field's Contents holds a fixed placeholder rather than a real signature
            // value. With xrefId > 0, the field is named after that signature plus _QRCode;
            // otherwise it is named after the appearance's default field name.
            PdfReader pdfReader = null;
            string name = null;
            string signData = null;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                List<String> names = pdfReader.AcroFields.GetSignatureNames();
                if (pdfReader == null)
                {
                    return "";
                }
                if (xrefId > 0)
                {
                    name = this.GetSignName(pdfReader, xrefId);
                }

                System.Drawing.Bitmap bm = CreateQRCodeImage(text);
                // The bitmap is square, so its width serves for both sides. Example: x 100, y 200
                // and a 90-pixel code give x 55, y 245, and the rectangle from (55, 155) to (145,
                // 245).
                x -= bm.Width / 2;
                y += (bm.Width / 2);
                Rectangle rect = new Rectangle(x, y - bm.Width, x + bm.Width, y);

                //待印章-图片
                MemoryStream signStream = new MemoryStream();
                // Append mode keeps earlier signatures covering their bytes while the QR field is
                // added as a new revision in memory.
                PdfStamper pdfStamper = PdfStamper.CreateSignature(pdfReader, signStream, '\0', getCreateSignatureTmpFile(), true);
                PdfSignatureAppearance signApper = pdfStamper.SignatureAppearance;
                string fieldName = null;
                if (!string.IsNullOrEmpty(name))
                {
                    fieldName = name + "_QRCode";
                }
                else
                {
                    fieldName = signApper.FieldName + "_QRCode";
                }
                int seqNum1 = 1;
                // Suffixes accumulate. Example: if S_QRCode and S_QRCode1 both exist, the name
                // becomes S_QRCode12.
                while (names.Contains(fieldName))
                {
                    fieldName += seqNum1;
                    ++seqNum1;
                }
                // Graphic-only rendering with Acro6 layers and empty layer-2 text shows the QR
                // image alone, with no signer text.
                signApper.SetVisibleSignature(rect, page, fieldName);
                signApper.SignatureGraphic = iTextSharp.text.Image.GetInstance(bm, System.Drawing.Imaging.ImageFormat.Jpeg);
                signApper.SignatureGraphic.SetAbsolutePosition(rect.Left, rect.Bottom);
                signApper.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                signApper.Acro6Layers = true;
                signApper.Layer2Text = "";
                PdfSignature signControl = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);

                signApper.CryptoDictionary = signControl;
                Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                // Same 12002-character Contents reservation as CreateSignStamper.
                exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
                signApper.PreClose(exc);
                PdfDictionary dic2 = new PdfDictionary();
                dic2.Put(PdfName.CONTENTS, new PdfString("123456").SetHexWriting(true));
                signApper.Close(dic2);

                // The output buffer is filled with the same block-then-byte reading used
                // elsewhere, up to the stream length.
                byte[] outdata = new byte[signStream.Length];
                signStream.Seek(0, SeekOrigin.Begin);
                int n = signStream.Read(outdata, 0, 2048);
                while (n < signStream.Length)
                {
                    outdata[n++] = Convert.ToByte(signStream.ReadByte());
                }
                signData = System.Convert.ToBase64String(outdata);
                signStream.Close();
                signStream.Dispose();
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行AddQRCode失败:" + ex.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                    pdfReader.Dispose();
                }
            }
            return signData;
        }

        private System.Drawing.Bitmap CreateQRCodeImage(string text)
        {
            // Encodes text in byte mode with error correction level M at three pixels per module,
            // so the bitmap's side grows with the data length.
            var qrEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder()
            {
                QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE,
                QRCodeScale = 3,
                QRCodeVersion = 0,
                QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M
            };
            System.Drawing.Bitmap bitmap = qrEncoder.Encode(text);
            return bitmap;
        }

        private string GetSignName(PdfReader pdfReader, int xrefId)
        {
            // Maps an object number to the signature name of its field. The first field whose
            // reference has that number is used, a _QF_ or _DY_ suffix is cut off, and the base
            // name is returned only if it is a signature name. Example: Sig2_DY_1 gives Sig2.
            // Returns empty when no field matches or the base is not a signature.
            string signName = "";
            AcroFields fields = pdfReader.AcroFields;
            if (fields == null)
            {
                return "";
            }
            List<String> names = fields.GetSignatureNames();
            List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
            for (int k = 0; k < infos.Count; k++)
            {
                PRAcroForm.FieldInformation info = infos[k];
                int number = ((PdfIndirectReference)info.Ref).Number;
                String name = info.Name;
                if (number == xrefId)
                {
                    if (name.Contains("_QF_"))
                    {
                        int po = name.IndexOf("_QF_");
                        name = name.Substring(0, po);
                    }
                    else if (name.Contains("_DY_"))
                    {
                        int po = name.IndexOf("_DY_");
                        name = name.Substring(0, po);
                    }
                    if (!names.Contains(name))
                        break;
                    signName = name;
                    break;
                }
            }
            return signName;
        }

        /// <summary>
		/// 函数说明：pdf控件将word文件转未pdf.
        /// </summary>
		/// <param name="srcFilePath">word文件路径.</param>
		/// <param name="dstFilePath">转行的pdf文件路径.</param>
		/// <returns>转换是否成功的标志.</returns>
		public int ConvertWordToPdf(string srcFilePath, string dstFilePath)
        {
            // Passes on the result of ConvertWordToPdfByPlugin (0 for success, 1 or 2 for its
            // failures) and returns 2 when that call itself throws, for instance when the Word
            // application object cannot be created.
            int ret = 0;
            try
            {
                ret = ConvertWordToPdfByPlugin(srcFilePath, dstFilePath);
            }
            catch (System.Exception ex)
            {
                ret = 2;
                MyLog.WritLog("执行ConvertWordToPdf失败:" + ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// word转换pdf通过Word组件实现
        /// </summary>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="destFilePath">The dest file path.</param>
        public int ConvertWordToPdfByPlugin(string sourceFilePath, string destFilePath)
        {
            //如果希望忽略一个可选参数（比如没有宏，或没宏密码，或对调用无影响），
            //用System.Reflection.Missing.Value表示它的值
            //还可以用Type.Missing或Missing.Value , 都是object类型
            int ret = 0;
            // ret is set to 1 just before the export and back to 0 after it, and the catch adds
            // one. Example: a failure while opening leaves 0 + 1 = 1, and a failure during export
            // gives 1 + 1 = 2.
            object m_objOpt = System.Type.Missing;
            Microsoft.Office.Interop.Word.Application m_objWord = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word.Document m_objDoc = null;
            try
            {
                object m_objFileName = sourceFilePath;
                m_objDoc = m_objWord.Documents.Open(ref m_objFileName,
                    ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt);
                if (m_objDoc != null)
                {
                    Microsoft.Office.Interop.Word.WdExportOptimizeFor oExportOp = Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint;  //设置文档导出的优化方式：打印质量优先
                    Microsoft.Office.Interop.Word.WdExportRange oExportRange = Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument;      //设置文档导出的范围：全文档
                    Microsoft.Office.Interop.Word.WdExportItem oExportContent = Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent;  //设置文档导出的内容清单
                    Microsoft.Office.Interop.Word.WdExportCreateBookmarks wdExportCreateBookmarks = Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;     //设置转换的PDF的书签：按Word书签创建书签
                    ret = 1;
                    // Exports the whole document as PDF, optimised for print, with document
                    // content only and bookmarks created from Word bookmarks.
                    m_objDoc.ExportAsFixedFormat(destFilePath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF, false, oExportOp, oExportRange, 0, 0, oExportContent, true,
                        true, wdExportCreateBookmarks, true, true, false, ref m_objOpt);
                    ret = 0;
                }
            }
            catch (System.Exception e)
            {
                ret++;
                MyLog.WritLog("执行ConvertWordToPdfByPlugin失败:" + e.Message);
            }
            finally
            {
                // The document and then the Word application are closed in finally, on success and
                // failure alike.
                if (m_objDoc != null)
                {
                    m_objDoc.Close(ref m_objOpt, ref m_objOpt, ref m_objOpt);
                    m_objDoc = null;
                }
                //关闭当前应用程序
                if (m_objWord != null)
                {
                    m_objWord.Quit(ref m_objOpt, ref m_objOpt, ref m_objOpt);
                    m_objWord = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="originalImage">原始图片</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="mode">缩放方式</param>
        /// <returns></returns>
        private System.Drawing.Image MakeThumbnail(System.Drawing.Image originalImage, int width, int height, string mode)
        {
            // Draws originalImage onto a new bitmap of the target size. HW stretches to width by
            // height; W keeps the aspect ratio from the width (800 x 600 to width 400 gives height
            // 600 * 400 / 800 = 300); H keeps it from the height; Cut crops the centre of the
            // source to the target aspect ratio. Any other mode behaves like HW.
            int targetWidth = width;   //初始化画布
            int targetHeight = height;
            int pos_X = 0;      //X,Y从哪里开始画图
            int pos_Y = 0;

            int x_bigImg = originalImage.Width;    //原始图片的宽度和高度
            int y_bigImg = originalImage.Height;

            switch (mode)
            {
                case "HW":  //指定高宽缩放（可能变形）
                    break;
                case "W":   //指定宽，高按比例   
                    targetHeight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H":   //指定高，宽按比例
                    targetWidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut": //指定高宽裁减（不变形）       
                    // Cut example: a 1000 x 500 source going to 200 x 200 is wider than the
                    // target, so a 500 x 500 region starting at x (1000 - 500) / 2 = 250 is drawn.
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)targetWidth / (double)targetHeight)
                    {
                        y_bigImg = originalImage.Height;
                        x_bigImg = originalImage.Height * targetWidth / targetHeight;
                        pos_Y = 0;
                        pos_X = (originalImage.Width - x_bigImg) / 2;
                    }
                    else
                    {
                        x_bigImg = originalImage.Width;
                        y_bigImg = originalImage.Width * height / targetWidth;
                        pos_X = 0;
                        pos_Y = (originalImage.Height - y_bigImg) / 2;
                    }
                    break;
                default:
                    break;
            }

            //新建一个bmp图片
            System.Drawing.Image bitmap = new System.Drawing.Bitmap(targetWidth, targetHeight);
            //新建一个画板
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            //设置高质量插值法
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            //设置高质量,低速度呈现平滑程度
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //清空画布并以透明背景色填充
            g.Clear(System.Drawing.Color.Transparent);
            //在指定位置并目大小绘制原图片的指定部分
            g.DrawImage(originalImage, new System.Drawing.Rectangle(0, 0, targetWidth, targetHeight),
                new System.Drawing.Rectangle(pos_X, pos_Y, x_bigImg, y_bigImg), System.Drawing.GraphicsUnit.Pixel);
            g.Dispose();
            return (System.Drawing.Image)bitmap;
        }

        /// <summary>
        /// tif转pdf
        /// </summary>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="destFilePath">The dest file path.</param>
        public int ConvertTifToPdf(string sourceFilePath, string destFilePath)
        {
            // Writes every frame of a possibly multi-page TIFF into one PDF. Returns 1 on failure
            // and 0 otherwise; after the loop or a caught exception, the document and writer are
            // closed when they exist.
            int ret = 0;
            Document pdfDoc = null;
            PdfWriter docWriter = null;
            try
            {
                //从图像文件创建图像对象
                System.Drawing.Image tiff = System.Drawing.Image.FromFile(sourceFilePath);
                //创建帧对象,包含几何的属性类
                System.Drawing.Imaging.FrameDimension fd = new System.Drawing.Imaging.FrameDimension((Guid)tiff.FrameDimensionsList.GetValue(0));
                //获取总帧数，反应Bitmap的总页数(Page)；有的TIFF可能有多页，当tiff文件有多页时，帧数大于1.
                int sum_frames = tiff.GetFrameCount(fd);
                for (int i = 0; i < sum_frames; i++)
                {
                    //提供特定维度和索引，选择当前活动帧
                    tiff.SelectActiveFrame(fd, i);
                    // Mode HW at the frame's own size copies the active frame into a separate
                    // bitmap that iText can read.
                    System.Drawing.Image bitmap = MakeThumbnail(tiff, tiff.Width, tiff.Height, "HW");
                    if (bitmap == null)
                    {
                        return 0x0001;
                    }
                    // The document is created at the first frame, so that frame fixes the page
                    // size for all of them. Example: a 600 x 800 frame with the 10-point margin on
                    // each side gives a 620 x 820 page.
                    if (pdfDoc == null)
                    {
                        float m = 10f;  //内容页白边空间
                        iTextSharp.text.Image imagePng = iTextSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                        pdfDoc = new Document(new Rectangle(imagePng.Width + 2 * m, imagePng.Height + 2 * m), m, m, m, m);
                        docWriter = PdfWriter.GetInstance(pdfDoc, new FileStream(destFilePath, FileMode.Create, FileAccess.Write));
                        pdfDoc.Open();
                    }
                    //将图像添加到docwriter管理的目标流
                    var image = iTextSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                    pdfDoc.Add(image);
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行ConvertTifToPdf失败:" + e.Message);
                ret = 0x0001;
            }

            if (pdfDoc != null && pdfDoc.IsOpen())
            {
                //关闭文档
                pdfDoc.Close();
            }

            //针对writer释放申请资源
            if (docWriter != null)
            {
                docWriter.Close();
            }
            return ret;
        }

        /// <summary>
        /// 图片转pdf.
        /// </summary>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="destFilePath">The dest file path.</param>
        public int ConvertPicToPdf(string sourceFilePath, string destFilePath)
        {
            // Places one image file on a single page sized to the image plus a 10-point margin on
            // each side. Returns 1 on failure and 0 otherwise, closing the document and writer in
            // finally.
            int ret = 0;
            Document pdfDoc = null;
            PdfWriter docWriter = null;
            try
            {
                float m = 10f;  //内容页白边空间
                var image = iTextSharp.text.Image.GetInstance(sourceFilePath);
                pdfDoc = new Document(new Rectangle(image.Width + 2 * m, image.Height + 2 * m), m, m, m, m);
                docWriter = PdfWriter.GetInstance(pdfDoc, new FileStream(destFilePath, FileMode.Create, FileAccess.Write));
                pdfDoc.Open();
                pdfDoc.NewPage();
                pdfDoc.Add(image);
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行ConvertPicToPdf失败:" + e.Message);
                ret = 0x0001;
                return ret;
            }
            finally
            {
                if (pdfDoc != null && pdfDoc.IsOpen())
                {
                    //关闭文档
                    pdfDoc.Close();
                }

                //针对writer释放申请资源
                if (docWriter != null)
                {
                    docWriter.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// wps通过插件转换的内存中wps插件转pdf
        /// </summary>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="destFilePath">The dest file path.</param>
        public int ConvertWPSToPdf(string sourceFilePath, string destFilePath)
        {
            // Drives the WPS automation object through reflection. It makes the application
            // visible, opens sourceFilePath with a 15-slot argument array whose unset slots stay
            // null, and calls ExportPdf with destFilePath. Returns 1 when any step throws and 0
            // otherwise.
            int ret = 0;
            try
            {
                //打开wps文件
                System.Type type = System.Type.GetType("Mono.Runtime") == null ? System.Type.GetTypeFromProgID("Wps.Application") : System.Type.GetType("Wps.Application, Wps");
                object obj = System.Activator.CreateInstance(type);
                object[] _params = new object[1];
                _params[0] = true;
                type.InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, obj, _params);

                object[] _params1 = new object[15];
                object documents = type.InvokeMember("Documents", System.Reflection.BindingFlags.GetProperty, null, obj, null);
                _params1[0] = sourceFilePath;
                _params1[11] = true;
                object document = type.InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, documents, _params1);

                //另存为pdf文档
                object[] _params2 = new object[3];
                _params2[0] = destFilePath;
                type.InvokeMember("ExportPdf", System.Reflection.BindingFlags.InvokeMethod, null, document, _params2);
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行ConvertWPSToPdf失败:" + e.Message);
                ret = 0x0001;

            }
            //释放创建的wps进程
            System.Diagnostics.Process[] Process = System.Diagnostics.Process.GetProcesses();
            // Afterwards every process named wps whose window title contains the source file's
            // name is killed. Example: C:\docs\a.wps gives the name a.wps.
            foreach (System.Diagnostics.Process ps in Process)
            {
                if ("wps" == ps.ProcessName)
                {
                    string title = ps.MainWindowTitle;
                    int po_start = sourceFilePath.LastIndexOf("\\");
                    string file = "";
                    if (po_start > 0)
                    {
                        file = sourceFilePath.Substring(po_start + 1, sourceFilePath.Length - po_start - 1);
                    }
                    if (title.Contains(file))
                    {
                        ps.Kill();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 函数说明：获取文档的B64数据摘要。
        /// </summary>
        /// <returns>String 文档摘要（B64编码）。</returns>
        public string GetFileContentHash()
        {
            //GetFileContentHash(添加数字签章之前)
            string base64 = ""; // 文档摘要（B64编码）
            // Returns the Base64 SHA-1 of the byte ranges, computed by m_signInfo rather than by
            // iText. It needs SetSignatureInfo and CreateSignStamper first, and returns empty
            // otherwise or on any error.
            try
            {
                //获得要签名的内容
                Stream sap = m_signatureAppearance.GetRangeStream();
                sap.Seek(0, SeekOrigin.Begin);
                base64 = Convert.ToBase64String(m_signInfo.ComputeHashSHA1(sap));
                sap.Close();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetFileContentHash失败:" + e.Message);
                return "";
            }
            return base64;
        }

        /// <summary>
        /// 方法说明：检索PDF包含指定接受者的印章信息.
        /// </summary>
        /// <param name="filePath">带检测PDF路径.</param>
        /// <param name="page">可输入0，只检索该页的印章；为 0 时无效</param>
        /// <param name="type"> 可输入0检索所有印章类型，其它印章类型请参考印章规范定义的TC类型检索指定类型</param>
        /// <returns>返回类型-string.</returns>
        public string GetSignatureByFilter(string filePath, string page, string type)
        {
            // Lists seal signatures like GetAllSignature, restricted by page and type. An empty
            // page counts as 0, meaning no page filter; any other value becomes a page-number
            // array through Signature.GetPageNums for the document's page count. type 0 or empty
            // accepts every seal type. Returns empty on errors.
            if (string.IsNullOrEmpty(filePath))
            {
                return "";
            }
            PdfReader pdfReader = null;
            StringBuilder signStr = new StringBuilder();
            int[] p = null;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                if (string.IsNullOrEmpty(page))
                {
                    page = "0";
                }
                if (page.CompareTo("0") != 0)
                {
                    p = new Signature() { PosPage = page }.GetPageNums(pdfReader.NumberOfPages);
                }

                AcroFields fields = pdfReader.AcroFields;
                List<String> names = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                signStr.Append("<signatures>");

                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;
                    if (names.Contains(name)
                        && !name.Contains("_QF_")
                        && !name.Contains("_QRCode"))
                    {
                        // The page and type filters go to both describers, so a signature is
                        // dropped whichever format it uses.
                        string signStrNew = this.GetSignInfo(fields, name, number, p, type, pdfReader);
                        if (string.IsNullOrEmpty(signStrNew))
                        {
                            signStrNew = this.GetSignInfoOld(fields, name, number, p, type);
                        }
                        signStr.Append(signStrNew);
                    }
                }
                signStr.Append("</signatures>");
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetSignatureByFilter失败:" + e.Message);
                return "";
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return signStr.ToString();
        }

        /// <summary>
        /// 函数说明：给PDF添加水印.
        /// </summary>
        /// <param name="fileName">路径.</param>
        /// <param name="outPath">加盖水印PDF的保存路径.</param>
        /// <param name="imgB64">水印图片.</param>
        /// <param name="x">水印位置x.</param>
        /// <param name="y">水印位置y.</param>
        /// <returns>返回类型-int.</returns>
        public int AddWaterMark(string fileName, string outPath, string imgB64, int x, int y)
        {
            // Stamps one translucent image, rotated 45 degrees, at (x, y) on every page of
            // fileName and writes the result to outPath. Returns 2 when no reader is made, 1 when
            // no image is made, 9 on exceptions, and 0 on success.
            iTextSharp.text.pdf.PdfReader reader = null;
            iTextSharp.text.pdf.PdfStamper stamp = null;
            FileStream fo = null;
            int nRes = 0;
            try
            {
                reader = new iTextSharp.text.pdf.PdfReader(fileName, m_pdfPassword);
                if (reader == null)
                {
                    return 2;
                }
                float width = reader.GetPageSize(1).Right;
                float height = reader.GetPageSize(1).Top;
                byte[] imgByte = Convert.FromBase64String(imgB64);
                MemoryStream memoryStream = new MemoryStream(imgByte, 0, imgByte.Length);
                System.Drawing.Image originalImage = System.Drawing.Image.FromStream(memoryStream);
                // The image is scaled to half the width and height of page 1. Example: a 595 x 842
                // page gives 297 x 421, whatever the sizes of later pages.
                System.Drawing.Image tempImage = MakeThumbnail(originalImage, (int)width / 2, (int)height / 2, "HW");
                //调整背景的透明度
                tempImage = new Zalriza.SESeal.asn1.SESESPictureInfo().opacityImg(tempImage, tempImage.Width, tempImage.Height, 0, 0);
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(tempImage, System.Drawing.Imaging.ImageFormat.Png);
                if (img == null)
                {
                    return 1;
                }
                img.RotationDegrees = 45;// 图片的旋转角度 
                img.SetAbsolutePosition(x, y);// 图片在PDF中的位置 x,y 从左下角开始算起
                fo = new FileStream(outPath, FileMode.Create);
                stamp = new iTextSharp.text.pdf.PdfStamper(reader, fo);
                // One image object is added to the over-content of each page, so it sits above the
                // existing content at the same position everywhere.
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    stamp.GetOverContent(i).AddImage(img);
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行AddWaterMark失败:" + e.Message);
                nRes = 9;
                return nRes;
            }
            finally
            {
                if (stamp != null)
                {
                    stamp.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (fo != null)
                {
                    fo.Close();
                }
            }
            return nRes;
        }

        /// <summary>
        /// 方法说明：获取批签合并信息.
        /// </summary>
        /// <returns>返回类型-string.</returns>
        public string GetMergeInfo()
        {
            // Builds <SignaturePdf> XML from the recorded signatures, having each compute its
            // merge signature result. An entry whose certificate text equals an earlier entry's
            // reuses that entry's MergeSignResult instead. Example: certificates A, B, A run
            // SignMergeInfo twice, and the third copies the first result. Returns empty when
            // nothing is recorded.
            if (m_mergeSignInfo != null && m_mergeSignInfo.Count > 0)
            {
                StringBuilder strInfo = new StringBuilder();
                strInfo.Append("<SignaturePdf>");
                for (int i = 0; i < m_mergeSignInfo.Count; i++)
                {
                    Signature info = m_mergeSignInfo[i];
                    if (i == 0)
                    {
                        info.SignMergeInfo();
                    }
                    else
                    {
                        bool sameCA = false;
                        for (int j = 0; j < i; j++)
                        {
                            Signature info2 = m_mergeSignInfo[j];
                            if (info.CertB64.CompareTo(info2.CertB64) == 0)//证书相同，使用第一次的结果
                            {
                                info.MergeSignResult = info2.MergeSignResult;
                                sameCA = true;
                                break;
                            }
                        }
                        if (!sameCA)
                        {
                            info.SignMergeInfo();
                        }
                    }
                    strInfo.Append(info.GetMergeXMLString());
                }
                strInfo.Append("</SignaturePdf>");
                return strInfo.ToString();
            }
            return "";
        }

        /// <summary>
        /// 函数说明：清除合并签章数据.
        /// </summary>
        /// <returns>返回类型-int.</returns>
        public int ClearMergeInfo()
        {
            // Only the merge list is cleared; the current session is left as it is.
            m_mergeSignInfo.Clear();
            return 0;
        }

        /// <summary>
        /// 作此函数请务必先执行GetMergeInfo()生成并缓存合并信息
        //通过GetMergeInfo合并已创建的数字签章, 作为签署流程的结尾步骤
        /// </summary>
        /// <param name="fileName">路径</param>
        /// <param name="password">口令</param>
        /// <param name="mergeInfo">批签数据</param>
        /// <param name="resultFilePath">生成的PDF文件的路径</param>
        /// <returns></returns>
        public int mergePdf(string fileName, string password, string mergeInfo, string resultFilePath)
        {
            // Rebuilds fileName with the signatures described by mergeInfo, one per <signature>
            // node, and writes the final document to resultFilePath. Each loaded node gets a new
            // append-mode signature stamper over the previous node's output. Its appearance is
            // pre-closed with the node's MergeRange, and its MergeSignResult is written through
            // AddSignData with merge bookkeeping off. Returns SetReader's code when the file
            // cannot be opened, a positive code from a failed step, 1035 on exceptions, and 0 on
            // success.
            int ret;
            if ((ret = this.SetReader(fileName, password)) != 0)
            {
                return ret;
            }
            FileStream fo = null;
            try
            {
                System.Xml.XmlDocument XmlDoc1 = new System.Xml.XmlDocument();
                XmlDoc1.LoadXml(mergeInfo);
                System.Xml.XmlNodeList nodeList = XmlDoc1.SelectNodes("/SignaturePdf/signature");
                string outputB64 = null;
                for (int i = 0; i < nodeList.Count; i++)
                {
                    m_signInfo = new Signature();
                    // A node that fails to load (positive code) is skipped, and the next node
                    // builds on the last successful output.
                    if (m_signInfo.LoadMergeByXML((System.Xml.XmlElement)(nodeList[i])) <= 0)
                    {
                        // The first node works on the reader opened by SetReader; each later node
                        // reloads the reader from the previous node's Base64 output.
                        if (i <= 0 || this.SetReaderByte(outputB64) == 0)
                        {
                            if (m_stamp != null)
                            {
                                m_stamp.Close();
                                m_stamp.Dispose();
                            }
                            if (m_streamOutput != null)
                            {
                                m_streamOutput.Close();
                            }
                            m_streamOutput = CreateBufferedStream();
                            m_stamp = PdfStamper.CreateSignature(m_reader, m_streamOutput, '\0', getCreateSignatureTmpFile(), true);
                            m_signatureAppearance = m_stamp.SignatureAppearance;
                            int errCode = 0;
                            if ((errCode = m_signInfo.CreateSignStamper(m_signatureAppearance, m_stamp)) > 0)
                            {
                                return errCode;
                            }
                            Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                            exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
                            // This PreClose overload receives the node's MergeRange along with the
                            // same 12002-character Contents reservation.
                            m_signatureAppearance.PreClose(exc, true, m_signInfo.MergeRange);
                            //增加签名
                            if ((errCode = this.AddSignData(m_signInfo.MergeSignResult, m_signInfo.MergeHashB64, true)) > 0)
                            {
                                return errCode;
                            }

                            // Each node's complete output is kept as Base64 and becomes the input
                            // of the next node.
                            outputB64 = this.GetOutputB64();
                        }
                    }
                }
                // Only the output of the last successful node is written to resultFilePath.
                fo = new FileStream(resultFilePath, FileMode.Create, FileAccess.Write);
                byte[] outdata = Convert.FromBase64String(outputB64);
                fo.Write(outdata, 0, outdata.Length);
                fo.Flush();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行mergePdf失败:" + e.Message);
                return 1035;
            }
            finally
            {
                if (fo != null)
                {
                    fo.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：合并PDF，只支持两份PDF合并。
        /// </summary>
        /// <param name="srcFile1">路径.</param>
        /// <param name="srcFile2">路径.</param>
        /// <param name="dstFile">合并后输出的PDF路径.</param>
        /// <returns>返回类型-int.</returns>
        public int MergePdfFile(string srcFile1, string srcFile2, string dstFile)
        {
            // Copies every page of srcFile1 and then srcFile2 into dstFile, skipping empty paths
            // and reading both with the stored password. dstFile is created before the sources are
            // opened. Returns 1036 when reading or copying fails and 0 otherwise.
            PdfReader reader = null;
            // step 1: creation of a document-object
            FileStream fo = new FileStream(dstFile, FileMode.Create, FileAccess.Write);
            Document document = new Document(PageSize.A4);
            PdfCopy copy = new PdfCopy(document, fo);
            // step 2: we open the document
            document.Open();
            try
            {
                List<string> f = new List<string>();
                f.Add(srcFile1);
                f.Add(srcFile2);
                foreach (String file in f)
                {
                    if (!string.IsNullOrEmpty(file))
                    {
                        reader = new PdfReader(file, m_pdfPassword);
                        for (int j = 1; j <= reader.NumberOfPages; j++)
                        {
                            PdfImportedPage page = copy.GetImportedPage(reader, j);
                            copy.CreatePageStamp(page).AlterContents();
                            copy.AddPage(page);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行MergePdfFile失败:" + e.Message);
                return 1036;
            }
            finally
            {
                if (document.IsOpen())
                {
                    document.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (fo != null)
                {
                    fo.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// 添加时间戳
        /// </summary>
        /// <param name="signRes">已签名的pkcs#7信息</param>
        /// <param name="tsURL">时间戳服务器地址</param>
        /// <returns></returns>
        public string AddTimestamp(string signRes, string tsURL)
        {
            // Adds an RFC 3161 timestamp to a Base64 CMS signature. The first signer's signature
            // value is hashed and sent to tsURL, and the returned token replaces that signer's
            // unsigned attributes. Returns the re-encoded CMS as Base64, or empty for empty input,
            // a failed request, or any error.
            string signDone = "";
            if (string.IsNullOrEmpty(signRes) || string.IsNullOrEmpty(tsURL))
            {
                return signDone;
            }
            try
            {
                //byte类型的SignerInformation
                Org.BouncyCastle.Cms.CmsSignedData signedData = new Org.BouncyCastle.Cms.CmsSignedData(Convert.FromBase64String(signRes));
                Org.BouncyCastle.Cms.SignerInformationStore signers = signedData.GetSignerInfos();
                Org.BouncyCastle.Cms.SignerInformation signer = null;
                // Only the first signer is taken; the rebuilt store below holds just that signer.
                foreach (Org.BouncyCastle.Cms.SignerInformation info in signers.GetSigners())
                {
                    signer = info;
                    break;
                }
                byte[] signature = signer.GetSignature();
                Org.BouncyCastle.Asn1.Asn1EncodableVector unsignedAttributes = GetTimestamp(signature, tsURL);
                if (unsignedAttributes == null)
                {
                    return "";
                }
                //attributes
                Org.BouncyCastle.Asn1.Cms.AttributeTable attributesTable = new Org.BouncyCastle.Asn1.Cms.AttributeTable(unsignedAttributes);
                //替换signer的无认证属性
                signer = Org.BouncyCastle.Cms.SignerInformation.ReplaceUnsignedAttributes(signer, attributesTable);
                // ReplaceUnsignedAttributes swaps in the new table as a whole, so any unsigned
                // attributes the signer had before are not kept.
                List<Org.BouncyCastle.Cms.SignerInformation> signerInformationCollection = new List<Org.BouncyCastle.Cms.SignerInformation>();
                //添加signer
                signerInformationCollection.Add(signer);
                //替换pkcs#7中的signer
                signedData = Org.BouncyCastle.Cms.CmsSignedData.ReplaceSigners(signedData, new Org.BouncyCastle.Cms.SignerInformationStore((ICollection)signerInformationCollection));
                signDone = Convert.ToBase64String(signedData.GetEncoded());
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行AddTimestamp失败:" + e.Message);
                return "";
            }
            return signDone;
        }

        /// <summary>
        /// 构建时间戳包经过RFC3161算法标记的认证属性
        /// Builds the timestamp authenticated attribute validated per RFC 3161
        /// </summary>
        /// <param name="signature">The signature.</param>
        /// <param name="timestampUrl">The timestamp URL.</param>
        /// <returns></returns>
        private Org.BouncyCastle.Asn1.Asn1EncodableVector GetTimestamp(byte[] signature, string timestampUrl)
        {
            // Returns a vector holding one CMS attribute: a sequence of the timestamp-token
            // attribute OID and a set containing the token, requested for the SHA-256 of
            // signature. Returns null when the request or decoding fails.
            try
            {
                System.Security.Cryptography.SHA256CryptoServiceProvider sha256 = new System.Security.Cryptography.SHA256CryptoServiceProvider();
                sha256.TransformBlock(signature, 0, signature.Length, signature, 0);
                // TransformFinalBlock with zero bytes completes the hash after the single
                // TransformBlock, so Hash below holds the digest of the whole signature.
                sha256.TransformFinalBlock(signature, 0, 0);

                byte[] imprint = sha256.Hash;  //摘要

                iTextSharp.text.pdf.security.TSAClientBouncyCastle client = new iTextSharp.text.pdf.security.TSAClientBouncyCastle(timestampUrl);//Create the Timestamp Request object with the message digest

                //id-aa-timeStampToken
                string timeidx = "1.2.840.113549.1.9.16.2.14";

                Org.BouncyCastle.Asn1.Asn1InputStream el = new Org.BouncyCastle.Asn1.Asn1InputStream(new MemoryStream(client.GetTimeStampToken(imprint)));
                Org.BouncyCastle.Asn1.Asn1EncodableVector v = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
                Org.BouncyCastle.Asn1.Asn1EncodableVector v2 = new Org.BouncyCastle.Asn1.Asn1EncodableVector();

                v2.Add(new Org.BouncyCastle.Asn1.DerObjectIdentifier(timeidx));

                Org.BouncyCastle.Asn1.Asn1Sequence obj = (Org.BouncyCastle.Asn1.Asn1Sequence)el.ReadObject();

                // The attribute value is a SET containing the token's decoded sequence, following
                // the CMS Attribute layout of type followed by values.
                v2.Add(new Org.BouncyCastle.Asn1.DerSet(obj));
                v.Add(new Org.BouncyCastle.Asn1.DerSequence(v2));
                return v;
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行GetTimestamp失败:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取摘要
        /// </summary>
        /// <returns></returns>
        public string GetMergeHash()
        {
            // Returns the merge hash of the current signature info, or empty when no signature
            // info is set.
            if (m_signInfo != null)
            {
                return m_signInfo.MergeHashB64;
            }
            return "";
        }

        /// <summary>
        /// 添加摘要签名
        /// </summary>
        /// <param name="signResult"></param>
        /// <returns></returns>
        public int AddMergeSignData(string signResult)
        {
            // Stores signResult as the merge result of the current signature info. Returns 0 even
            // when no signature info is set.
            if (m_signInfo != null)
            {
                m_signInfo.MergeSignResult = signResult;
            }
            return 0;
        }

        /// <summary>
        /// 获取PDF文档的页码数。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public int GetPageNum(string filePath)
        {
            // Returns 0 when the file cannot be opened.
            PdfReader pdfReader = null;
            int pageNum = 0;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                pageNum = pdfReader.NumberOfPages;
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetPageNum失败:" + e.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return pageNum;
        }

        //兼容之前老的协议返回
        public string GetAllSignatureOld(string filePath)
        {
            // Produces the older flat format: for each listed seal signature, the certcn and
            // certsn values of its <signInfo> entry are appended in form order as
            // CN=..,serialNum=..;. Example: two signatures give
            // CN=A,serialNum=1f;CN=B,serialNum=2a;. What was gathered is returned when an error
            // occurs.
            if (string.IsNullOrEmpty(filePath))
            {
                return "";
            }
            PdfReader pdfReader = null;
            string certNumStr = "";
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                AcroFields fields = pdfReader.AcroFields;
                List<String> names = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                for (int k = 0; k < infos.Count; k++)
                {
                    PRAcroForm.FieldInformation info = infos[k];
                    int number = ((PdfIndirectReference)info.Ref).Number;
                    String name = info.Name;
                    if (names.Contains(name)
                        && !name.Contains("_QF_")
                        && !name.Contains("_QRCode"))
                    {
                        string signStrNew = this.GetSignInfo(fields, name, number, pdfReader);
                        if (string.IsNullOrEmpty(signStrNew))
                        {
                            signStrNew = this.GetSignInfoOld(fields, name, number);
                        }
                        if (!string.IsNullOrEmpty(signStrNew))
                        {
                            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
                            XmlDoc.LoadXml(signStrNew);
                            string cn = XmlUtil.GetSingleNodeText(XmlDoc, "signInfo/certcn");
                            string certificateNum = XmlUtil.GetSingleNodeText(XmlDoc, "signInfo/certsn");
                            if (certNumStr == "")
                            {
                                certNumStr = "CN=" + cn + ",serialNum=" + certificateNum + ";";
                            }
                            else
                            {
                                certNumStr = certNumStr + "CN=" + cn + ",serialNum=" + certificateNum + ";";
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetAllSignatureOld失败:" + e.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return certNumStr;
        }

        /// <summary>
        /// 函数说明：获取签章总进度.
        /// </summary>
        /// <returns>返回类型-int.</returns>
        public int GetSignatureProgress()
        {
            // Percentage from the static counters set by GetAllSignatureField, using integer
            // division. Example: 3 of 8 fields gives 100 * 3 / 8 = 37. A total of 0 or 1 reports
            // 100.
            int progress = 100;
            if (m_totalProgress > 1)
            {
                progress = 100 * m_currentProgress / m_totalProgress;
            }
            return progress;
        }

        /// <summary>
        /// 函数说明：删除PDF所有印章.
        /// </summary>
        /// <param name="filePath">路径.</param>
        /// <param name="xrefIds">以；分割印章ids</param>
        /// <returns>返回类型-int.</returns>
        public int DeleteAllSignature(string filePath, string xrefIds)
        {
            // Removes signatures one id at a time from filePath, each id being an object number,
            // with ids separated by ';'. Unlike DeleteSignature there is no last-signature or
            // certificate check. The whole merge list is cleared afterwards. Returns 9 on any
            // exception, including an id that int.Parse rejects, such as the empty one after a
            // trailing ';'.
            PdfReader pdfReader = null;
            try
            {
                string[] ids = xrefIds.Split(';');
                int icnt = ids.Length;
                for (int i = 0; i < icnt; i++)
                {
                    // The file is reopened for every id because the previous step may have
                    // rewritten it.
                    pdfReader = new PdfReader(filePath, m_pdfPassword);
                    if (pdfReader == null)
                    {
                        return 1;
                    }
                    // A file without a form stops the loop; the remaining ids are not processed.
                    if (pdfReader.AcroForm == null)
                    {
                        break;
                    }
                    AcroFields fields = pdfReader.AcroFields;
                    List<String> names = fields.GetSignatureNames();
                    List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                    // An id whose name does not resolve is skipped, and the file stays as it is
                    // for that id.
                    string signName = this.GetSignName(pdfReader, int.Parse(ids[i]));
                    if (!string.IsNullOrEmpty(signName))
                    {
                        Stream fos = fields.ExtractLastRevision(signName);
                        if (fos != null)
                        {
                            byte[] outdata = new byte[fos.Length];
                            fos.Seek(0, SeekOrigin.Begin);
                            int n = fos.Read(outdata, 0, 2048);
                            while (n < fos.Length)
                            {
                                outdata[n++] = Convert.ToByte(fos.ReadByte());
                            }
                            // The reader is closed before filePath is recreated, since it was
                            // opened from that same file.
                            pdfReader.Close();
                            //写入文件
                            FileStream fo = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                            fo.Write(outdata, 0, outdata.Length);
                            fo.Flush();
                            fo.Close();
                        }
                    }
                }
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
                m_mergeSignInfo.Clear();
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行DeleteAllSignature失败:" + e.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 给文件添加印章，处理流程图手势电子签批用
        /// </summary>
        /// <param name="sourceFilePath">源文件地址</param>
        /// <param name="despeFilePath">目标文件地址（覆盖删除源地址文件）</param>
        /// <param name="infos">info</param>
        /// <returns>结果</returns>
        public int AddSignImage(string sourceFilePath, string despeFilePath, string infos)
        {
            // Stamps images onto pages of sourceFilePath and writes the result to despeFilePath.
            // infos holds entries separated by ';', each page,x,y,width,height,imagePath; entries
            // without exactly six parts are ignored. Returns 2 when no reader is made, 1 when an
            // image cannot be made, 9 on exceptions, and 0 on success.
            iTextSharp.text.pdf.PdfReader reader = null;
            iTextSharp.text.pdf.PdfStamper stamp = null;
            FileStream fo = null;
            int result = 0;
            try
            {
                reader = new iTextSharp.text.pdf.PdfReader(sourceFilePath, m_pdfPassword);
                if (reader == null)
                {
                    return 2;
                }
                fo = new FileStream(despeFilePath, FileMode.Create);
                stamp = new iTextSharp.text.pdf.PdfStamper(reader, fo);
                string[] fingerInfo = infos.Split(';');
                int nLen = fingerInfo.Length;
                for (int i = 0; i < nLen; i++)
                {
                    string[] fingerRect = fingerInfo[i].Split(',');
                    if (fingerRect.Length == 6)
                    {
                        int PageNo = int.Parse(fingerRect[0]);
                        float width = reader.GetPageSize(PageNo).Right;
                        float height = reader.GetPageSize(PageNo).Top;
                        // Each box is shrunk by 3 x 2 points and the image placed 1.5 right and
                        // 0.5 down. Example: 2,100,200,60,40,p.png goes to page 2 at (101.5,
                        // 199.5), fitted into 57 x 38.
                        float x = float.Parse(fingerRect[1]) + 1.5f;
                        float y = float.Parse(fingerRect[2]) - 0.5f;
                        float fitWidth = float.Parse(fingerRect[3]) - 3;
                        float fitHeigth = float.Parse(fingerRect[4]) - 2;
                        string filePath = fingerRect[5];

                        iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(filePath);
                        if (img == null)
                        {
                            return 1;
                        }
                        img.ScaleToFit(fitWidth, fitHeigth);
                        img.SetAbsolutePosition(x, y);// 图片在PDF中的位置 x,y 从左下角开始算起
                        stamp.GetOverContent(PageNo).AddImage(img);
                        // Each image file is deleted right after it is stamped, so a later failure
                        // cannot reuse it.
                        File.Delete(filePath);
                    }
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行AddSignImage失败:" + e.Message);
                result = 9;
                return result;
            }
            finally
            {
                if (stamp != null)
                {
                    stamp.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (fo != null)
                {
                    fo.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a visible image-only signature field named after the default field name plus
        /// _Finger, with accumulating numeric suffixes when taken, centred on (posX, posY) of
        /// pageNo, and writes the whole document to despeFilePath. Contents receives an empty value
        /// in the reserved area. Returns 1 on failure and 0 otherwise.
        /// </summary>
        public int SetFingerSign(string sourceFilePath, string despeFilePath, string picPath, string contact, int pageNo, int posX, int posY, int width, int height)
        {
            PdfReader pdfReader = null;
            try
            {
                pdfReader = new PdfReader(sourceFilePath, m_pdfPassword);
                List<String> names = pdfReader.AcroFields.GetSignatureNames();
                MemoryStream signStream = new MemoryStream();
                PdfStamper pdfStamper = PdfStamper.CreateSignature(pdfReader, signStream, '\0', getCreateSignatureTmpFile(), true);
                PdfSignatureAppearance signApper = pdfStamper.SignatureAppearance;
                string fieldName = signApper.FieldName + "_Finger";
                int seqNum1 = 1;
                while (names.Contains(fieldName))
                {
                    fieldName += seqNum1;
                    ++seqNum1;
                }
                pdfReader.GetPageSize(pageNo);
                // The halves use integer division. Example: posX 300 and width 101 give 101 / 2 =
                // 50, so the field spans x 250 to 350.
                Rectangle rect = new Rectangle(posX - width / 2, (posY - height / 2), (posX + width / 2), (posY + height / 2));
                signApper.SetVisibleSignature(rect, pageNo, fieldName);
                signApper.SignatureGraphic = iTextSharp.text.Image.GetInstance(picPath);
                signApper.SignatureGraphic.SetAbsolutePosition(rect.Left, rect.Bottom);
                signApper.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;

                // contact is stored as Base64 of its system-default-encoding bytes, which
                // GetSignInfo returns unchanged for _Finger fields.
                signApper.Contact = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(contact));
                signApper.Acro6Layers = true;
                signApper.Layer2Text = "";
                PdfSignature signControl = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);

                // The signature dictionary takes its date from the appearance and copies Reason,
                // Location and Contact when they are set, so the stored contact appears in the
                // field's ContactInfo.
                signControl.Date = new PdfDate(signApper.SignDate);
                string certCNName = "";
                signControl.Name = certCNName;
                if (signApper.Reason != null)
                {
                    signControl.Reason = signApper.Reason;
                }
                if (signApper.Location != null)
                {
                    signControl.Location = signApper.Location;
                }
                if (signApper.Contact != null)
                {
                    signControl.Contact = signApper.Contact;
                }
                signApper.CryptoDictionary = signControl;
                Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                // Same 12002-character Contents reservation as CreateSignStamper.
                exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
                signApper.PreClose(exc);
                PdfDictionary dic2 = new PdfDictionary();
                dic2.Put(PdfName.CONTENTS, new PdfString("").SetHexWriting(true));
                signApper.Close(dic2);

                byte[] outdata = new byte[signStream.Length];
                signStream.Seek(0, SeekOrigin.Begin);
                int n = signStream.Read(outdata, 0, 2048);
                while (n < signStream.Length)
                {
                    outdata[n++] = Convert.ToByte(signStream.ReadByte());
                }
                System.IO.File.WriteAllBytes(despeFilePath, outdata);
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行SetFingerSign失败:" + e.Message);
                return 1;
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：获取手指印章的模版
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <param name="xrefId">xref</param>
        /// <returns>xml</returns>
        public string GetFingerTemplate(string filePath, int xrefId)
        {
            // Returns GetSignInfo's output for field xrefId with no fallback; for a _Finger field
            // that is the stored ContactInfo text. Returns empty on errors or when the name does
            // not resolve.
            PdfReader pdfReader = null;
            string signStr = "";
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return "";
                }
                AcroFields fields = pdfReader.AcroFields;
                string signName = this.GetSignName(pdfReader, xrefId);
                if (string.IsNullOrEmpty(signName))
                {
                    return "";
                }
                signStr = this.GetSignInfo(fields, signName, xrefId, pdfReader);
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行GetFingerTemplate失败:" + ex.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return signStr;
        }

        /// <summary>
        /// 函数说明：删除PDF最后一个印章.
        /// </summary>
        /// <param name="filePath">路径.</param>
        /// <param name="xrefId">xref.</param>
        /// <returns>返回类型-int.</returns>
        public int DeleteFingerSign(string filePath, int xrefId)
        {
            // Same revision cut as DeleteSignature, with the last-signature check but no
            // certificate checks. Returns 1 for no form or no revision stream, 2 for an unknown
            // field, 5 when it is not the last signature, 9 on exceptions, and 0 on success.
            PdfReader pdfReader = null;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return 1;
                }
                AcroFields fields = pdfReader.AcroFields;
                List<String> names = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> infos = pdfReader.AcroForm.Fields;
                string signName = this.GetSignName(pdfReader, xrefId);
                if (string.IsNullOrEmpty(signName))
                {
                    return 2;
                }
                bool b = fields.IsLastSignature(signName);
                if (!b)
                {
                    return 5;
                }
                Stream fos = fields.ExtractLastRevision(signName);
                if (fos == null)
                {
                    return 1;
                }
                byte[] outdata = new byte[fos.Length];
                fos.Seek(0, SeekOrigin.Begin);
                int n = fos.Read(outdata, 0, 2048);
                while (n < fos.Length)
                {
                    outdata[n++] = Convert.ToByte(fos.ReadByte());
                }
                pdfReader.Close();
                //写入文件
                FileStream fo = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fo.Write(outdata, 0, outdata.Length);
                fo.Flush();
                fo.Close();
                if (m_mergeSignInfo.Count > 0)
                {
                    for (int i = 0; i < m_mergeSignInfo.Count; i++)
                    {
                        if (m_mergeSignInfo[i].FieldName == signName.ToString())
                        {
                            m_mergeSignInfo.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MyLog.WritLog("执行DeleteFingerSign失败:" + ex.Message);
                return 9;
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// 函数说明：获取印章数.
        /// </summary>
        /// <param name="filePath">路径.</param>
        /// <returns>返回类型-int.</returns>
        public int GetSignNum(string filePath)
        {
            // Counts every field in the form, not only signatures, so helper fields are included.
            // Returns 0 for an empty path, no form, or errors.
            int nSign = 0;
            if (string.IsNullOrEmpty(filePath))
            {
                return nSign;
            }
            PdfReader pdfReader = null;
            try
            {
                pdfReader = new PdfReader(filePath, m_pdfPassword);
                if (pdfReader == null || pdfReader.AcroForm == null)
                {
                    return nSign;
                }
                nSign = pdfReader.AcroForm.Fields.Count;
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行GetSignNum失败:" + e.Message);
            }
            finally
            {
                if (pdfReader != null)
                {
                    pdfReader.Close();
                    pdfReader.Dispose();
                    ////pdf文件，多次上传后，删除后，还是新旧同名，so GC
                    GC.Collect();
                }
            }
            return nSign;
        }

        /// <summary>
        /// 函数说明：设置PDF操作口令(加密口令)
        /// 由于PDF保密策略，只能设置一个PDF口令。
        /// </summary>
        /// <param name="password">口令</param>
        /// <returns>0成功， 非0 失败</returns>
        public int SetPdfPassword(string password)
        {
            int ret = 0;
            // Stored as UTF-8 bytes and used by this instance's later readers, including SetReader
            // when it receives no password.
            m_pdfPassword = Encoding.UTF8.GetBytes(password);
            return ret;
        }
        public int SetProjectFlag(int nFlag)
        {
            int ret = 0;
            // The flag is static, so it applies to every instance; SetSignatureInfo passes it to
            // each new Signature.
            m_ProjectFlag = nFlag;
            return ret;
        }
        public int GetProjectFlag() {
            return m_ProjectFlag;
        }

        /// <summary>
        /// 函数说明：验证签章证书有效性.
        /// </summary>
        /// <param name="cert">证书</param>
        /// <returns>结果</returns>
        public int VerifyCertificate(X509Certificate2 cert)
        {
            // Checks cert against one CRL read from a fixed file path, at the current time.
            // Returns 1 when the verifier reports nothing, -1 when its message mentions revoked,
            // -2 when it mentions expired, and -99 for any other message or when the CRL file
            // cannot be read.
            int verifyResult = -99;
            Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate bcCert = cp.ReadCertificate(cert.RawData);
            ICollection<Org.BouncyCastle.X509.X509Crl> crlList = new List<Org.BouncyCastle.X509.X509Crl>();
            Org.BouncyCastle.X509.X509CrlParser crlParser = new Org.BouncyCastle.X509.X509CrlParser();
            //从文件中添加CRL文件
            try
            {
                using (FileStream crlStream = new FileStream("F:\\MySvnData\\ca21crl27.crl", FileMode.Open, FileAccess.Read))
                {
                    crlList.Add(crlParser.ReadCrl(crlStream));
                }
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("执行VerifyCertificate失败:" + e.Message);
                return verifyResult;
            }
            string vd = CertificateVerification.VerifyCertificate(bcCert, crlList, DateTime.Now);
            if (vd == null) { verifyResult = 1; }
            else if (vd.Contains("revoked"))
            {
                verifyResult = -1;
                MyLog.WritLog("证书被吊销。\r\n");
            }
            else if (vd.Contains("expired"))
            {
                verifyResult = -2;
                MyLog.WritLog("证书超期。\r\n");
            }
            else { MyLog.WritLog(vd + "\r\n"); }
            return verifyResult;
        }

        /// <summary>
        /// 获取电子印章
        /// </summary>
        /// <returns></returns>
        public string GetSESealInfo()
        {
            // Returns JSON with Code and Reason, and xmlSESeal on success. Server type 3, set by
            // SetSystemConfig, needs network time before a fixed cutoff and reads the seal through
            // the external seal component. Other types use network time, or local time when that
            // fails, require exactly one key, load its licence and certificate into the Licence
            // and Certificate properties, check validity and CRL revocation, and return the key's
            // seal XML.
            DateTime? now;
            if (SYSTEM_SERVER_TYPE == 3)
            {
                now = Zalriza.Common.WebTimeOper.getWebTime();
                DateTime date = new DateTime(2021, 12, 8, 0, 0, 0);
                if (!now.HasValue)
                {
                    return "{\"Code\":-1, \"Reason\":\"网络连接失败，请确认当前网络连接正常.\"}";
                }
                // Past the fixed cutoff instant the call refuses with an upgrade message before
                // any seal is read.
                if (now.Value > date)
                {
                    return "{\"Code\":-1, \"Reason\":\"有新版本, 请升级软件.\"}";
                }
                String result = Zalriza.Ga3ESeal.ESealOper.GetUkeyESeal();
                JObject objResult = (JObject)JsonConvert.DeserializeObject(result);
                // A JSON Code other than 0 passes the component's own JSON through to the caller
                // unchanged.
                if (objResult != null && int.Parse(objResult["Code"].ToString()) == 0)
                {
                    string xmlSESeal = objResult["xmlSESeal"].ToString();
                    return "{\"Code\":0, \"Reason\":\"成功\", \"xmlSESeal\":\"" + xmlSESeal + "\"}";
                }
                else
                {
                    return result;
                }
            }
            else
            {
                String ret = "ERROR:";
                now = Zalriza.Common.WebTimeOper.getWebTime();
                if (!now.HasValue)
                {
                    // When network time is unavailable, local time is used for the validity check,
                    // and the switch is logged.
                    now = DateTime.Now;
                    MyLog.WritLog("GetSESealInfo,网络连接失败，使用本地时间进行电子印章验证.\r\n");
                }
                int ct = CardApi.ListHW(new StringBuilder(128));
                if (ct == 0)
                {
                    return "{\"Code\":-1, \"Reason\":\"未检测到UKEY\"}";
                }
                if (ct > 1)
                {
                    return "{\"Code\":-1, \"Reason\":\"检测到多个UKEY，请拔去多余的UKEY\"}";
                }

                try
                {
                    using (Ukey ukey = new Ukey(true))
                    {
                        //授权信息
                        byte[] uInfo = ukey.TryReadFile(15, "用户信息文件");
                        RegisterInformationFormat userInfoFormat = RegisterInformationFormat.New;
                        // Licence and Certificate stay set on the instance after this call, even
                        // when a later check fails.
                        Licence = new GxLicence(ukey.ReadSerialId(), ukey.ReadSecret(), uInfo, userInfoFormat, ValidateOptions.Offline);
                        Certificate = ukey.ReadCertificate();
                        //根据时间检查证书有效性
                        if (Zalriza.Common.SM2CertOper.VerifyCertValid(Certificate, now.Value))
                        {
                            // As SESealOper.CheckCertValid: only a certificate on its CA's CRL is refused.
                            DateTime? revokeDate = null;
                            int verifyResult = SESealOper.VerifyCertCRLIsRevoked(Certificate, SM2CertOper.GetCACrlFile(Certificate), ref revokeDate) == -1 ? -1 : 1;
                            if (verifyResult == -1)
                            {
                                ret = "{\"Code\":-1, \"Reason\":\"签章证书被吊销\"}";
                            }
                            else if (verifyResult == 1)
                            {
                                // The seal is returned only when it exists on the key and its id
                                // read from the XML is non-empty.
                                if (ukey.SESealIsExist())
                                {
                                    string xmlSESeal = ukey.GetSESealInfo();
                                    if (ukey.GetSESealID(xmlSESeal) != "")
                                    {
                                        ret = "{\"Code\":" + 0 + ", \"Reason\":\"成功\", \"xmlSESeal\":\"" + xmlSESeal + "\"}";
                                    }
                                    else
                                    {
                                        ret = "{\"Code\":" + (-1) + ", \"Reason\":\"电子印章数据丢失\"}";
                                    }
                                }
                                else
                                {
                                    ret = "{\"Code\":" + (-1) + ", \"Reason\":\"电子印章不存在\"}";
                                }
                            }
                            else
                            {
                                //维护签章证书的CRL实效列表后才能正常验证
                                ret = "{\"Code\":-1, \"Reason\":\"验证证书CRL列表失败,请查看日志文件\"}";
                            }
                        }
                        else
                        {
                            MyLog.WritLog("签章证书超过有效期。\r\n");
                            ret = "{\"Code\":-1, \"Reason\":\"签章证书超过有效期:\"}";
                        }
                    }
                }
                catch (Ukey.ReadError ex)
                {
                    MyLog.WritLog("GetSESealInfo方法异常:" + ex.ToString() + "\r\n");
                    return "{\"Code\":-1, \"Reason\":\"程序异常:" + ex.ToString() + "\"}";
                }
                catch (System.Exception e)
                {
                    MyLog.WritLog("GetSESealInfo方法异常:" + e.Message + "\r\n");
                    return "{\"Code\":-1, \"Reason\":\"程序异常:" + e.Message.Replace("\r\n", " ") + "\"}";
                }
                return ret;
            }
        }

        //获取时间戳服务地址
        private string GetWosignTsa()
        {
            // Returns a fixed RFC 3161 timestamp-service address; AddTimestamp uses the tsURL its
            // caller passes instead.
            return "http://timestamp.wosign.com/rfc3161";
        }

        //获取PDF签名P7的认证属性
        public bool GetAuthenicatedAttribute(byte[] rawData, byte[] hash, DateTime now, out byte[] authenticatedAttributeBytes)
        {
            // Builds the CMS signed-attribute bytes that an external signer must sign for a
            // document hash. The digest is SM3 when the certificate's signature algorithm OID
            // equals the one tested, otherwise SHA1. The same hash and now must later go to
            // PdfGenSig so that the attributes it encodes match the ones that were signed. Returns
            // true; errors are thrown to the caller.
            X509Certificate2 x5092 = new X509Certificate2(rawData);
            var bcCert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate(rawData));

            List<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>() { bcCert };

            //获取摘要使用算法
            string digestAlgo = "SHA1";
            if (bcCert.SigAlgOid == "1.2.156.10197.1.501")
            {
                digestAlgo = "SM3";
            }

            // Only the signer certificate is placed in the chain; no issuing certificates are
            // included.
            PdfPKCS7 sgnPKCS7 = new PdfPKCS7(null, chain, digestAlgo, false);
            //获取authenticatedAttributes
            byte[] extSignature = null;
            ICollection<byte[]> crlBytes = null;
            authenticatedAttributeBytes = sgnPKCS7.getAuthenticatedAttributeBytes(hash, now, extSignature, crlBytes, CryptoStandard.CMS);

            return true;
        }

        //生成PDF签名P7
        public bool PdfGenSig(byte[] rawData, byte[] digest, byte[] hash, DateTime now, out byte[] sig)
        {
            // Assembles the PKCS#7 signature for the PDF from the certificate in rawData, the
            // external signature value digest, and the document hash, using SM3 with SM2 or SHA1
            // with RSA by the same OID test as GetAuthenicatedAttribute. Returns false with a null
            // sig on any exception.
            try
            {
                X509Certificate2 x5092 = new X509Certificate2(rawData);
                var bcCert = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate(rawData));

                List<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>() { bcCert };

                //获取摘要使用算法
                string digestAlgo = "SHA1";
                string signAlgo = "RSA";

                if (bcCert.SigAlgOid == "1.2.156.10197.1.501")
                {
                    digestAlgo = "SM3";
                    signAlgo = "SM2";
                }

                PdfPKCS7 sgnPKCS7 = new PdfPKCS7(null, chain, digestAlgo, false);

                //获取authenticatedAttributes
                byte[] extSignature = null;
                ICollection<byte[]> crlBytes = null;
                byte[] authenticatedAttributeBytes = sgnPKCS7.getAuthenticatedAttributeBytes(hash, now, extSignature, crlBytes, CryptoStandard.CMS);

                //setExternalDigest
                sgnPKCS7.SetExternalDigest(digest, null, signAlgo);

                //getEncodedPKCS7
                sig = sgnPKCS7.GetEncodedPKCS7(hash, now, null, extSignature, crlBytes, CryptoStandard.CMS);

                return true;
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("PdfGenSig方法中,执行异常:" + e.Message);
            }
            sig = null;
            return false;
        }

        /// <summary>
        /// 获取二维码的base64编码
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string GetQRCodeBase64(string text)
        {
            // Returns the QR code for text as a Base64 BMP image, made with the same encoder
            // settings as AddQRCode.
            MemoryStream ms = new MemoryStream();
            System.Drawing.Bitmap image = CreateQRCodeImage(text);
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            image.Dispose();
            return System.Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 创建一个要签章的空白区域
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="newfilepath"></param>
        /// <param name="fieldName"></param>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public string CreateSignArea(string filepath, string newfilepath, string fieldName, int pageNo)
        {
            // Adds an empty signature field named fieldName on pageNo as a fixed 200 x 200 square
            // with its lower-left corner at (300, 400), drawn as a yellow box with a grey border
            // and a centred label, and writes the result to newfilepath. Returns an empty string
            // on success and failure alike; failures only reach the log.
            try
            {
                PdfReader reader = new PdfReader(filepath);
                Stream outs = new FileStream(newfilepath, FileMode.Create, FileAccess.ReadWrite);
                PdfStamper stamp = new PdfStamper(reader, outs);

                int nPosX = 300;
                int nPosY = 400;
                int nWidth = 200;
                int nHeigth = 200;

                Rectangle position = new Rectangle(nPosX, nPosY, nPosX + nWidth, nPosY + nHeigth);
                PdfFormField field = PdfFormField.CreateSignature(stamp.Writer);
                field.FieldName = fieldName;
                field.Page = pageNo;
                // The widget rectangle and the appearance share the 200 x 200 size, so the drawn
                // box fills the field exactly.
                field.SetWidget(position, PdfAnnotation.HIGHLIGHT_OUTLINE);

                PdfAppearance app = PdfAppearance.CreateAppearance(stamp.Writer, nWidth, nHeigth);
                app.SetColorStroke(BaseColor.LIGHT_GRAY);
                app.SetColorFill(BaseColor.YELLOW);
                app.Rectangle(0, 0, nWidth, nHeigth);
                app.FillStroke();
                app.SetColorFill(BaseColor.BLACK);
                BaseFont f = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
                ColumnText.ShowTextAligned(app, Element.ALIGN_CENTER, new Phrase("签名区域", new iTextSharp.text.Font(f)), nWidth / 2, nHeigth / 2, 0);
                field.SetAppearance(PdfAnnotation.APPEARANCE_NORMAL, app);
                stamp.AddAnnotation(field, pageNo);

                stamp.Close();
                outs.Close();
                reader.Close();
                return "";
            }
            catch (System.Exception e)
            {
                MyLog.WritLog("CreateSignStamper方法中,执行异常:" + e.Message);
                return "";
            }
        }

        /// <summary>
        /// 到计划签署区域中进行签名
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="outputFile"></param>
        /// <param name="fieldName"></param>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public string SignAreaSign(string filepath, string outputFile, string fieldName, int pageNo)
        {
            //打开签署的源地址文件
            PdfReader pdfReader = new PdfReader(filepath);
            // Builds an appearance for the existing field fieldName from its first widget's
            // rectangle and page, sets fixed Reason and Contact strings, marks the widget as used
            // with a page reference, and writes the document to outputFile. Exceptions are not
            // caught here.
            if (pdfReader == null || pdfReader.AcroForm == null)
            {
                return "";
            }
            FileStream fos = new FileStream(outputFile, FileMode.Create);
            PdfStamper pdfStamper = new PdfStamper(pdfReader, fos);
            PdfDictionary catalog = pdfReader.Catalog;
            PdfDictionary acro = (PdfDictionary)PdfReader.GetPdfObject(catalog.Get(PdfName.ACROFORM), catalog);
            if (acro != null)
            {
                // Removing NeedAppearances keeps viewers from regenerating the field's appearance.
                acro.Remove(PdfName.NEEDAPPEARANCES);
            }

            AcroFields fields = pdfReader.AcroFields;
            IList<AcroFields.FieldPosition> AllPositions = fields.GetFieldPositions(fieldName);
            Rectangle rafsRec = new Rectangle(AllPositions[0].position);
            PdfSignatureAppearance signApper = new PdfSignatureAppearance(pdfStamper.Stamper, rafsRec, AllPositions[0].page, DateTime.Now, fieldName);
            signApper.SetTempFile(getCreateSignatureTmpFile());
            signApper.Originalout = fos;
            if (signApper.SignatureGraphic != null)
            {
                signApper.SignatureGraphic.SetAbsolutePosition(rafsRec.Left, rafsRec.Bottom);
            }
            signApper.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
            signApper.Reason = "11111111";
            signApper.Contact = "22222222";
            signApper.Acro6Layers = true;
            signApper.Layer2Text = "";

            AcroFields.Item item = fields.GetFieldItem(fieldName);
            item.MarkUsed(fields, AcroFields.Item.WRITE_WIDGET);
            // Writing /P on the widget ties it to the page object of the field's first position.
            item.WriteToAll(PdfName.P, pdfStamper.Writer.GetPageReference(AllPositions[0].page), AcroFields.Item.WRITE_WIDGET);
            pdfStamper.Close();
            fos.Close();
            pdfReader.Close();
            return "";
        }
    }
}
