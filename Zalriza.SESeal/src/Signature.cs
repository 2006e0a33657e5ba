/*
 * Builds visible seal signatures on PDF documents with iTextSharp, and carries the parameters of
 * one signing (signature ID, signer certificate, seal, pages and position) between XML text and a
 * PdfSignatureAppearance. A Signature is first filled by one of the XML loaders. CreateSignStamper
 * then places the seal in one of three ways: on one page, on every selected page, or cut into
 * slices spread over the pages as a cross-page seal. It also sets a CAdES-detached signature
 * dictionary whose Contact embeds ToXMLString as Base64. ModifySignStamper later rewrites those
 * widgets with gray images and refreshes that contact info. For SGD_SHA1_RSA, GetHashFromMergeInfo
 * hashes the merge range with SHA-1, SignMergeInfo signs it as CMS with the matching certificate
 * from the current user's store, and GetMergeXMLString and LoadMergeByXML carry that state as XML.
 */
using Zalriza.SESeal.asn1;
using Zalriza.Common;
using Zalriza.Utility;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using iTextSharp.xmp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using System.Security.Cryptography;

namespace Zalriza.SESeal {
/// <summary>
/// One instance holds the whole state of one seal signing, and its methods depend on call order. A
/// loader fills the fields. CreateSignStamper or ModifySignStamper then reads them while setting
/// fieldName, signDate, curPageHeight and the cross-page seal counts. The merge methods add
/// mergeRange, mergeHashB64 and mergeSignResult. Because these values stay in the fields, reusing
/// an instance for another document carries them over.
/// </summary>
public class Signature
{
        /// <summary>
        /// Starts as true and is written by every XML serializer here. Only the setter and the
        /// loaders other than LoadMergeByXML change it.
        /// </summary>
        private bool verifyStatus = true;
        private int signServerType;
        /// <summary>
        /// Selects the layout in CreateSignStamper and ModifySignStamper. 1 is a single seal, 2
        /// repeats the seal on every selected page with fields named _DY_, and 3 slices it across
        /// pages with fields named _QF_. Any other value gets no layout at all.
        /// </summary>
        private int signType;
        /// <summary>
        /// Only serialized. The loaders never set it: they switch signatureAlgorithm from the
        /// algType element instead.
        /// </summary>
        private int algType;
        private String sid;
        private String certB64;
        /// <summary>
        /// Page selection text parsed by GetPageNums. "0" means every page; otherwise it is
        /// comma-separated pages or ranges such as "1,3-5". signType 1 needs a single integer here
        /// instead.
        /// </summary>
        private String posPage;
        /// <summary>
        /// Seal anchor in PDF units, interpreted by GetSealArea according to posType. For signType
        /// 3, posX only chooses the left edge (0) or the right edge, and posY is the vertical
        /// center.
        /// </summary>
        private float posX;
        private float posY;

        /// <summary>
        /// Keeps the sealData text exactly as read, Base64 or not, so ToXMLString and
        /// ToSignXMLString can echo it. Only the full constructor and LoadByXML(XmlElement) assign
        /// it.
        /// </summary>
        private String sealData;
        private SESSeal seal;
        private String sealId;
        private String certId;
        private String hashB64;
        private String signDate;
        private String signServerDate;
        private String signedAttrB64;
        private String signResult;
        /// <summary>
        /// Either "SGD_SM3_SM2" or "SGD_SHA1_RSA". It decides whether CreateSignStamper loads the
        /// certificate, whether the field name gets the _SM2 suffix, and whether the merge-hash
        /// method does anything.
        /// </summary>
        private String signatureAlgorithm;
        /// <summary>
        /// Name of the signature field actually used. It is set by CreateSignStamper (with _SM2 for
        /// SM2), ModifySignStamper or LoadMergeByXML, and written out by GetMergeXMLString.
        /// </summary>
        private String fieldName;
        /// <summary>
        /// Byte offset handed to sap.MergeRangeInfo. When no positive value is passed in, it
        /// becomes the reader's file length minus 9.
        /// </summary>
        private long mergeRange;
        /// <summary>
        /// Filled only by the obsolete SetMergeInfo_ and read only by the obsolete HashMergeInfo_.
        /// </summary>
        private String mergeContent;
        private String mergeHashB64;
        private String mergeSignResult;
        /// <summary>
        /// Number of seal copies, and pages per copy, for signType 3. GetQFSealNum computes both
        /// from the count of selected pages, so it must run before the QF methods.
        /// </summary>
        private int qfSealCount;
        private int qfPerSealNum;

        /// <summary>
        /// 1 (the default) centers the seal on posX/posY. 2 makes posX the left edge and posY the
        /// top edge. 3 centers the seal and flips posY against curPageHeight when that is positive.
        /// </summary>
        private int posType;
        /// <summary>
        /// Height of the target page, set by CreateSignStamper for signType 1 and 2 just before
        /// GetSealArea. Other paths leave its earlier value, 0 on a fresh instance.
        /// </summary>
        private float curPageHeight;

        /// <summary>
        /// The XML loaders force this to 0 unless it is exactly 0 or 1. LoadMergeByXML stores the
        /// value without that check.
        /// </summary>
        private int isCloud;

        public bool VerifyStatus {
            get { return verifyStatus; }
            set { this.verifyStatus = value; }
        }
        public int SignServerType {
            get { return signServerType; }
            set { this.signServerType = value; }
        }

        public int SignType {
            set { this.signType = value; }
        }
        public int AlgType {
            get { return algType; }
            set { this.algType = value; }
        }

        public String Sid {
            get { return sid; }
            set { this.sid = value; }
        }
        public String CertB64 {
            get { return certB64; }
            set { this.certB64 = value; }
        }

        public String PosPage {
            set { this.posPage = value; }
        }
        public float PosX {
            set { this.posX = value; }
        }
        public float PosY {
            set { this.posY = value; }
        }

        public SESSeal SESSeal {
            get { return seal; }
        }

        public String SealId {
            get { return sealId; }
        }
        public String CertId {
            get { return certId; }
        }
        public String HashB64 {
            get { return hashB64; }
            set { this.hashB64 = value; }
        }

        public String SignDate {
            get { return signDate; }
            set { this.signDate = value; }
        }
        public String SignServerDate {
            get { return signServerDate; }
            set { this.signServerDate = value; }
        }
        public string SignedAttrB64 {
            get { return this.signedAttrB64; }
            set { this.signedAttrB64 = value; }
        }
        public string SignResult {
            get { return this.signResult; }
            set { this.signResult = value; }
        }
        public string FieldName {
            get { return this.fieldName; }
        }
        public long MergeRange {
            get { return mergeRange; }
        }
        public string MergeHashB64 {
            get { return this.mergeHashB64; }
        }
        public string MergeSignResult {
            get { return this.mergeSignResult; }
            set { this.mergeSignResult = value; }
        }

        /// <summary>
        /// Defaults are a single seal on page "1", centered at (100,100), using SM2, with an empty
        /// SESSeal for the loaders to fill.
        /// </summary>
        public Signature() {
            signType = 1;
            posPage = "1";
            posX = 100;
            posY = 100;
            this.signatureAlgorithm = "SGD_SM3_SM2";
            seal = new SESSeal();
            posType = 1;  //默认坐标类型
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the algorithm, posType and seal keep
        /// their defaults and only the type and position are replaced.
        /// </summary>
        public Signature(int signType, String posPage, float posX, float posY) : this() {
            this.signType = signType;
            this.posPage = posPage;
            this.posX = posX;
            this.posY = posY;
        }

        /// <summary>
        /// Does not chain to this(), so seal and signatureAlgorithm are left null by this
        /// constructor. sealData is only stored here, not parsed into a seal.
        /// </summary>
        public Signature(int signType, int algType, String posPage, int posType, float posX, float posY,
                String cert64, String certid, String sealData, String sid) {
            this.signType = signType;
            this.algType = algType;
            this.posPage = posPage;
            this.posType = posType;
            this.posX = posX;
            this.posY = posY;
            this.certB64 = cert64;
            this.sealData = sealData;
            this.sid = sid;
            this.certId = certid;
        }
        #region 接口用

        /// <summary>
        /// Passes the flag straight to the seal's picture info, so seal must already exist, as it
        /// does after the first two constructors.
        /// </summary>
        public void SetProjectFlag(int nFlag) {
            seal.GetSealInfo().GetPictureInfo().SetProjectFlag(nFlag);
        }
        /// <summary>
        /// 后台隐式签章，从XML加载参数
        /// </summary>
        /// <param name="xmlInfo"></param>
        /// <returns>void</returns>
        public int LoadSignedByXML(String xmlInfo) {
            // Returns 0 on success, and 1 when sid or certB64 is missing. It returns 2 when the
            // <seal> element is absent or the seal rejects it, and 9 when any parse or conversion
            // throws (the message is logged). Fields assigned before an early return keep their
            // new values.
            try {
                XmlDocument sxmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the input are not fetched
                // while it loads.
                sxmlDoc.XmlResolver = null;
                sxmlDoc.LoadXml(xmlInfo);
                XmlElement rootElement = sxmlDoc.DocumentElement;

                // Every optional element follows one pattern. An empty or missing element keeps
                // the current value; non-numeric text throws and ends the load with 9.
                String nodeValue = XmlUtil.GetElementText(rootElement, "signType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signType = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "signServerType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signServerType = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "verifyStatus");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.verifyStatus = Convert.ToBoolean(nodeValue);

                // 算法类型
                nodeValue = XmlUtil.GetElementText(rootElement, "algType");
                // Only the value 2 changes anything here, setting SM3/SM2; any other value leaves
                // signatureAlgorithm as it was. LoadByXML(string) differs, switching to SHA1/RSA
                // instead.
                if (!String.IsNullOrEmpty(nodeValue))
                    if (Convert.ToInt32(nodeValue) == 2)
                        signatureAlgorithm = "SGD_SM3_SM2";

                // 签署时间，尽量使用的是电子签章服务器时间。
                nodeValue = XmlUtil.GetElementText(rootElement, "signDate");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signDate = nodeValue;

                nodeValue = XmlUtil.GetElementText(rootElement, "signServerDate");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signServerDate = nodeValue;

                // 签章ID
                nodeValue = XmlUtil.GetElementText(rootElement, "sid");
                // sid and certB64 are mandatory. If either is empty the method returns 1 before
                // the position or the seal is read.
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                this.sid = nodeValue;

                // 签章人证书
                nodeValue = XmlUtil.GetElementText(rootElement, "certB64");
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                this.certB64 = nodeValue;

                // 签章页码位置信息
                nodeValue = XmlUtil.GetElementText(rootElement, "posPage");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posPage = nodeValue;

                nodeValue = XmlUtil.GetElementText(rootElement, "posType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posType = Convert.ToInt16(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "posX");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posX = Convert.ToSingle(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "posY");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posY = Convert.ToSingle(nodeValue);
                nodeValue = XmlUtil.GetElementText(rootElement, "posType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posType = Convert.ToInt32(nodeValue);
                int isBlock = 0;
                // isBlock is only forwarded to the seal loader together with the waterMark
                // element; this class does not keep it.
                nodeValue = XmlUtil.GetElementText (rootElement, "isBlock");//加骑缝章标志位
                if(!String.IsNullOrEmpty(nodeValue))
                    isBlock = Convert.ToInt32(nodeValue);

                // Here the seal is a child <seal> element whose inner XML is passed on unchanged.
                // The LoadByXML overloads take a <sealData> text instead.
                XmlElement sealElement = XmlUtil.GetElement(rootElement, "seal");
                if (sealElement == null)
                    return 2;
                XmlElement wmElement = XmlUtil.GetElement(rootElement, "waterMark");
                // Any positive result from the seal loader becomes return code 2, and isCloud is
                // read only after the seal has loaded.
                if (this.seal.LoadByXML(sealElement.InnerXml, wmElement, isBlock) > 0)
                    return 2;
                
                nodeValue = XmlUtil.GetElementText(rootElement, "isCloud");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.isCloud = Convert.ToInt32(nodeValue);
                // For example, an isCloud of 5 becomes 0. A missing element leaves the previous
                // value, which is checked the same way.
                if (isCloud != 1 && isCloud != 0)
                    isCloud = 0;
                
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 从字符串中加载签章参数信息<c>GMGSignInfo.xsd</c>
        /// </summary>
        /// <param name="xmlInfo"></param>
        /// <returns>void</returns>
        public int LoadByXML(String xmlInfo) {
            // Uses the same return codes as LoadSignedByXML, with 1 also covering a missing
            // sealData. The seal comes from sealData rather than from a <seal> element.
            try {
                XmlDocument sxmlDoc = new XmlDocument();
                sxmlDoc.XmlResolver = null;
                sxmlDoc.LoadXml(xmlInfo);
                XmlElement rootElement = sxmlDoc.DocumentElement;

                String nodeValue = XmlUtil.GetElementText(rootElement, "signType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signType = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "signServerType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signServerType = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "verifyStatus");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.verifyStatus = Convert.ToBoolean(nodeValue);

                // 算法类型
                nodeValue = XmlUtil.GetElementText(rootElement, "algType");
                // Any algType other than 2 selects SGD_SHA1_RSA here, so "1" makes
                // CreateSignStamper require a parsable certificate. A missing element keeps the
                // current algorithm.
                if (!String.IsNullOrEmpty(nodeValue))
                    if (Convert.ToInt32(nodeValue) == 2)
                        signatureAlgorithm = "SGD_SM3_SM2";
                    else signatureAlgorithm = "SGD_SHA1_RSA";

                // 签署时间，尽量使用的是电子签章服务器时间。
                nodeValue = XmlUtil.GetElementText(rootElement, "signDate");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signDate = nodeValue;

                nodeValue = XmlUtil.GetElementText(rootElement, "signServerDate");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signServerDate = nodeValue;

                // 签章ID
                nodeValue = XmlUtil.GetElementText(rootElement, "sid");
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                this.sid = nodeValue;
                
                // 签章人证书
                nodeValue = XmlUtil.GetElementText(rootElement, "certB64");
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                this.certB64 = nodeValue;

                // 签章页码位置信息
                nodeValue = XmlUtil.GetElementText(rootElement, "posPage");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posPage = nodeValue;

                nodeValue = XmlUtil.GetElementText(rootElement, "posType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posType = Convert.ToInt16(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "posX");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posX = Convert.ToSingle(nodeValue);

                nodeValue = XmlUtil.GetElementText(rootElement, "posY");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posY = Convert.ToSingle(nodeValue);
                nodeValue = XmlUtil.GetElementText(rootElement, "posType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posType = Convert.ToInt32(nodeValue);
                int isBlock = 0;
                nodeValue = XmlUtil.GetElementText(rootElement, "isBlock");//加骑缝章标志位
                if(!String.IsNullOrEmpty(nodeValue))
                    isBlock = Convert.ToInt32(nodeValue);

                // Base64解码印章数据
                nodeValue = XmlUtil.GetElementText(rootElement, "sealData");
                // Without sealData the load stops with 1, after the sid, certificate and position
                // have already been stored.
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                string sealXML = nodeValue;
                // The text is decoded from Base64 to UTF-8 XML when possible. If it is not valid
                // Base64, the error is only logged and the raw text goes to the seal loader, so
                // plain seal XML is accepted too.
                try {
                    byte[] unzipSealVal = Convert.FromBase64String(nodeValue);
                    sealXML = System.Text.Encoding.UTF8.GetString(unzipSealVal);
                } catch (Exception ex) {
                    MyLog.WritLog(ex.Message);
                }

                XmlElement wmElement = XmlUtil.GetElement(rootElement, "waterMark");
                if (this.seal.LoadByXML(sealXML, wmElement, isBlock) > 0)
                    return 2;

                nodeValue = XmlUtil.GetElementText(rootElement, "isCloud");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.isCloud = Convert.ToInt32(nodeValue);
                if (isCloud != 1 && isCloud != 0)
                    isCloud = 0;
                
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
                return 9;
            }
            return 0;
        }
        #endregion
        /// <summary>
        /// Follows the same rules as LoadByXML(string) for an element that is already parsed, with
        /// three differences. algType can only switch to SM2, never to SHA1/RSA. sid and certB64
        /// are checked before the dates. The raw sealData text is kept in the sealData field.
        /// </summary>
        public int LoadByXML(XmlElement documentElement)
        {
            try
            {

                String nodeValue = XmlUtil.GetElementText(documentElement, "signType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signType = Convert.ToInt32(nodeValue);
                
                nodeValue = XmlUtil.GetElementText(documentElement, "verifyStatus");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.verifyStatus = Convert.ToBoolean(nodeValue);

                nodeValue = XmlUtil.GetElementText(documentElement, "signServerType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signServerType = Convert.ToInt32(nodeValue);

                // 算法类型
                nodeValue = XmlUtil.GetElementText(documentElement, "algType");
                if (!String.IsNullOrEmpty(nodeValue))
                    if (Convert.ToInt32(nodeValue) == 2)
                        signatureAlgorithm = "SGD_SM3_SM2";


                // 签章ID
                nodeValue = XmlUtil.GetElementText(documentElement, "sid");
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                this.sid = nodeValue;
                
                // 签章人证书
                nodeValue = XmlUtil.GetElementText(documentElement, "certB64");
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                this.certB64 = nodeValue;

                // 签署时间，尽量使用的是电子签章服务器时间。
                nodeValue = XmlUtil.GetElementText(documentElement, "signDate");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signDate = nodeValue;

                nodeValue = XmlUtil.GetElementText(documentElement, "signServerDate");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signServerDate = nodeValue;

                // 签章页码位置信息
                nodeValue = XmlUtil.GetElementText(documentElement, "posPage");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posPage = nodeValue;

                nodeValue = XmlUtil.GetElementText(documentElement, "posType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posType = Convert.ToInt16(nodeValue);

                nodeValue = XmlUtil.GetElementText(documentElement, "posX");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posX = Convert.ToSingle(nodeValue);

                nodeValue = XmlUtil.GetElementText(documentElement, "posY");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posY = Convert.ToSingle(nodeValue);
                nodeValue = XmlUtil.GetElementText(documentElement, "posType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posType = Convert.ToInt32(nodeValue);
                int isBlock = 0;
                nodeValue = XmlUtil.GetElementText(documentElement, "isBlock");//加骑缝章标志位
                if(!String.IsNullOrEmpty(nodeValue))
                    isBlock = Convert.ToInt32(nodeValue);

                // Base64解码印章数据
                nodeValue = XmlUtil.GetElementText(documentElement, "sealData");
                if (String.IsNullOrEmpty(nodeValue))
                    return 1;
                string sealXML = nodeValue;
                this.sealData = nodeValue;
                try {
                    byte[] unzipSealVal = Convert.FromBase64String(nodeValue);
                    sealXML = System.Text.Encoding.UTF8.GetString(unzipSealVal);
                } catch (Exception ex) {
                    MyLog.WritLog(ex.Message);
                }

                XmlElement wmElement = XmlUtil.GetElement(documentElement, "waterMark");
                if (this.seal.LoadByXML(sealXML, wmElement, isBlock) > 0)
                    return 2;
                
                nodeValue = XmlUtil.GetElementText(documentElement, "isCloud");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.isCloud = Convert.ToInt32(nodeValue);
                if (isCloud != 1 && isCloud != 0)
                    isCloud = 0;
                
            } catch (Exception ex)
            {
                MyLog.WritLog(ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// 解析X509证书
        /// </summary>
        /// <returns>X509Certificate</returns>
        public Org.BouncyCastle.X509.X509Certificate GetSignCertX509()
        {
            // A null or empty certB64 gives null without logging; CreateSignStamper turns that
            // null into code 1021.
            if (this.certB64 == null || this.certB64.Equals(""))
                return null;

            try {
                // 组装数字证书
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert;
                // .NET parses the Base64 certificate first, and Bouncy Castle re-reads its RawData
                // to produce the returned object. Any decoding or parsing error is logged and
                // yields null.
                byte[] certBytes = Convert.FromBase64String(certB64);
                cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certBytes);
                if (cert == null)
                    return null;
                Org.BouncyCastle.X509.X509CertificateParser p = new Org.BouncyCastle.X509.X509CertificateParser();
                return p.ReadCertificate(cert.RawData);
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 求签章区域，根据XY坐标点求出印章图片的上下左右，从图片底部开始计算到上坐标，从左边计算到右边
        /// ITextSharp的坐标点从左下角开始
        /// </summary>
        /// <returns>Rectangle</returns>
        private Rectangle GetSealArea()
        {
            // Width and height come from the seal picture; llx and lly below just hold that width
            // and height.
            SESESPictureInfo mpic = seal.GetSealInfo().GetPictureInfo();

            float width = mpic.GetWidth();
            float height = mpic.GetHeight();

            float llx = width;
            float lly = height;

            Rectangle signArea;
            // With width 100 and height 80: posType 2, posX 50 and posY 300 give left 50, bottom
            // 220, right 150, top 300. posType 3 with page height 842 and posY 100 gives a
            // vertical span from 782 to 702, centered at 742. The default case with posX 200 and
            // posY 400 gives 150..250 by 360..440.
            if (this.posType == 2) {
                //印章坐标点的Y从图片底部开始计算的坐标
                 
                signArea = new Rectangle(posX, posY - lly, posX + llx, posY);
            } else if (this.posType == 3) {
                //印章坐标是中心点
                    if(curPageHeight > 0)//点选的坐标系是从上往下计算的
                    signArea = new Rectangle(posX - llx / 2, curPageHeight - posY + lly / 2, posX + llx / 2, curPageHeight - posY - lly / 2);
                else//点选的坐标系是从下往上计算的
                    signArea = new Rectangle(posX - llx / 2, posY - lly / 2, posX + llx / 2, posY + lly / 2);
            } else {
                //点选的坐标系是从下往上计算的
                signArea = new Rectangle(posX - llx / 2, posY - lly / 2, posX + llx / 2, posY + lly / 2);
            }
            return signArea;
        }

        /// <summary>
        /// 骑缝章求签章区域，根据XY坐标点求出印章图片的上下左右，从图片底部开始计算到上坐标，从左边计算到右边
        /// ITextSharp的坐标点从左下角开始
        /// </summary>
        /// <param name="reader">PdfReader</param>
        /// <param name="pageNum">页码</param>
        /// <param name="sealNum">打印章数</param>
        /// <returns>Rectangle</returns>
        private Rectangle GetSealArea(PdfReader reader, int pageNum, int sealNum)
        {
            // Each page receives one sealNum-th of the rounded-up picture width. For example,
            // width 119.2 and sealNum 4 give 120/4 = 30, and the height is also rounded up.
            SESESPictureInfo mpic = seal.GetSealInfo().GetPictureInfo();

            float width = mpic.GetWidth();
            float height = mpic.GetHeight();
            float pic_width = (int)Math.Ceiling(width) / (float)sealNum;
            float pic_height = (int)Math.Ceiling(height);

            Rectangle signArea;
            // Placement uses the page's crop box. On a page rotated by 90 the slice sits against
            // the top edge, centered horizontally on posY. Otherwise posX 0 puts it against the
            // left edge and any other posX against the right edge, centered vertically on posY.
            Rectangle cps = reader.GetCropBox(pageNum);
            if ((reader.GetPageRotation(pageNum) - 90) % 360 == 0)
                signArea = new Rectangle(posY - pic_height / 2, cps.Top - pic_width, posY + pic_height / 2, cps.Top);
            else if (posX == 0)
                signArea = new Rectangle(cps.Left, posY - pic_height / 2, cps.Left + pic_width, posY + pic_height / 2);
            else
                signArea = new Rectangle(cps.Right - pic_width, posY - pic_height / 2, cps.Right, posY + pic_height / 2);
            return signArea;
        }

        /// <summary>
        /// Returns 0 both for "0" and for text that is not a single integer, such as "1,3". The
        /// conversion error is logged, not thrown.
        /// </summary>
        private int GetPosPage()
        {
            int iPage = 0;
            try {
                iPage = Convert.ToInt32(this.posPage);
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
            }

            return iPage;
        }

        /// <summary>
        /// Takes the text after the first "CN=" up to the next comma, so "CN=Test,O=Org" gives
        /// "Test". After the first cut, IndexOf("CN=") is 0, which is why the length is the comma
        /// index minus 3. A subject without "CN=" makes Substring throw.
        /// </summary>
        public String GetCertCN(Org.BouncyCastle.X509.X509Certificate cert)
        {
            String DN = cert.SubjectDN.ToString();
            DN = DN.Substring(DN.IndexOf("CN="));
            String cn;
            if (DN.IndexOf(",") > 0)
                cn = DN.Substring(DN.IndexOf("CN=") + 3, DN.IndexOf(",") - 3);
            else
                cn = DN.Substring(DN.IndexOf("CN=") + 3);

            return cn;
        }

        /// <summary>
        /// certB64 must hold a parsable certificate, because the hex serial number and the common
        /// name are read from it. posX and posY are appended in the current culture's format, the
        /// same culture the loaders' Convert calls parse with.
        /// </summary>
        public String ToXMLString()
        {
            Org.BouncyCastle.X509.X509Certificate cert = this.GetSignCertX509();
            StringBuilder output = new StringBuilder();

            output.Append("<Signature>");

            output.Append("<verifyStatus>").Append(verifyStatus).Append("</verifyStatus>");
            output.Append("<signType>").Append(signType).Append("</signType>");
            output.Append("<signServerType>").Append(signServerType).Append("</signServerType>");
            output.Append("<algType>").Append(algType).Append("</algType>");

            output.Append("<isCloud>").Append(isCloud).Append("</isCloud>");
            output.Append("<sid>").Append(sid).Append("</sid>");

            // Both the seal's XML and the raw sealData are written. This lets a reader rebuild the
            // seal either from <seal>, as LoadSignedByXML does, or from <sealData>, as the
            // LoadByXML overloads do.
            output.Append("<seal>").Append(seal.ToXMLString()).Append("</seal>");//印章存放到xml里，兼容各个版本

            output.Append("<sealData>").Append(sealData).Append("</sealData>");

            output.Append("<signDate>").Append(signDate).Append("</signDate>");
            output.Append("<signServerDate>").Append(signServerDate).Append("</signServerDate>");
            output.Append("<posPage>").Append(posPage).Append("</posPage>");
            output.Append("<posType>").Append(posType).Append("</posType>");
            output.Append("<posX>").Append(posX).Append("</posX>");
            output.Append("<posY>").Append(posY).Append("</posY>");
            output.Append("<hash>").Append(hashB64).Append("</hash>");
            output.Append("<certSN>").Append(cert.SerialNumber.ToString(16)).Append("</certSN>");
            output.Append("<certCN>").Append(GetCertCN(cert)).Append("</certCN>");
            output.Append("<certB64>").Append(certB64).Append("</certB64>");
            output.Append("<signatureAlgorithm>").Append(signatureAlgorithm).Append("</signatureAlgorithm>");
            output.Append("<signResult>").Append(signResult).Append("</signResult>");
            output.Append("</Signature>");
            return output.ToString();
        }
        /**
         * 返回签名计算hash需要明文，这里不含有signResult，seal信息
         */
        public String ToSignXMLString()
        {
            // Differs from ToXMLString by leaving out isCloud, the seal XML, the certificate
            // serial and CN, signatureAlgorithm and signResult, and by putting the dates before
            // sid. Changing the element order or set changes the text that callers hash.
            StringBuilder output = new StringBuilder();

            output.Append("<Signature>");
            output.Append("<verifyStatus>").Append(verifyStatus).Append("</verifyStatus>");
            output.Append("<signType>").Append(signType).Append("</signType>");
            output.Append("<signServerType>").Append(signServerType).Append("</signServerType>");
            output.Append("<algType>").Append(algType).Append("</algType>");
            output.Append("<signDate>").Append(signDate).Append("</signDate>");
            output.Append("<signServerDate>").Append(signServerDate).Append("</signServerDate>");
            output.Append("<sid>").Append(sid).Append("</sid>");
            output.Append("<posPage>").Append(posPage).Append("</posPage>");
            output.Append("<posType>").Append(posType).Append("</posType>");
            output.Append("<posX>").Append(posX).Append("</posX>");
            output.Append("<posY>").Append(posY).Append("</posY>");
            output.Append("<hash>").Append(hashB64).Append("</hash>");
            output.Append("<certB64>").Append(certB64).Append("</certB64>");
            output.Append("<sealData>").Append(sealData).Append("</sealData>");//印章存放到xml里，兼容各个版本


            output.Append("</Signature>");
            return output.ToString();
        }
        /// <summary>
        /// 得到要加盖印章的页码
        /// </summary>
        /// <param name="totolePageNum">文件的总页码</param>
        /// <returns>从1开始</returns>

        public int[] GetPageNums(int totolePageNum)
        {
            // "0", even with surrounding spaces, selects pages 1..totolePageNum; a total of 0
            // gives an empty array.
            if (posPage.Trim().CompareTo("0") == 0) //全页盖章
            {
                int[] pageNums = new int[totolePageNum];
                for (int i = 0; i < totolePageNum; i++)
                    pageNums[i] = i + 1;
                return pageNums;
            }

            // Each comma item is a page or an "a-b" range; only the first and last parts of a '-'
            // split count. Duplicates and pages past the total are dropped and the result is
            // sorted, so "5,1-3,2" with 4 pages gives [1,2,3]. A reversed range like "4-2" adds
            // nothing, and non-numeric text makes Int32.Parse throw.
            List<int> pageList = new List<int>();
            String[] pageArray = posPage.Split(',');
            foreach (String pageNumStr in pageArray) {
                String[] valArray = pageNumStr.Split(new char[] { '-' });
                int pageStart = Int32.Parse(valArray[0]);
                int pageEnd = Int32.Parse(valArray[valArray.Length - 1]);
                for (int page = pageStart; page <= pageEnd; page++)
                    if (!pageList.Contains(page) && page <= totolePageNum)
                        pageList.Add(page);
            }
            pageList.Sort();
            return pageList.ToArray();
        }

        private void SetSignAppearance(PdfSignatureAppearance sap, int pageStart, Org.BouncyCastle.X509.X509Certificate cert, Rectangle area, Image sealImage)
        {
            // The image is anchored at the area's lower-left corner and rendered as a graphic
            // only, so no description text is drawn.
            sap.SignatureGraphic = sealImage;
            sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;//只显示印章图片
            sap.Certificate = cert;
            // The signature ID goes into Reason, and CreateSignStamper later copies Reason into
            // the signature dictionary.
            sap.Reason = this.sid;//签章编码保存到Reason属性

            // signDate is filled from sap.SignDate as yyyy-MM-dd HH:mm:ss only when it is not
            // already set. This must come before the Contact line below, because Contact embeds
            // Base64 of the UTF-8 ToXMLString, which includes signDate. ModifySignStamper later
            // replaces that Contact.
            if (String.IsNullOrEmpty(signDate))
                this.signDate = sap.SignDate.ToString("yyyy-MM-dd HH:mm:ss");

            //将属性信息记录到联系人的属性中
            sap.Contact = Convert.ToBase64String(Encoding.UTF8.GetBytes(ToXMLString()));

            //使用6层模式，透明层和文本不关联
            sap.Acro6Layers = true;
            sap.Layer2Text = "";
        }
        /// <summary>
        /// 多页签章，需要每个页面添加Field
        /// </summary>
        /// <param name="writer">PdfWriter</param>
        /// <param name="refsig">PdfIndirectReference</param>
        /// <param name="sap">PdfSignatureAppearance</param>
        /// <param name="area">Rectangle</param>
        /// <param name="currentPageNum">int </param>
        /// <returns>PdfFormField</returns>
        private PdfFormField SetSignatureField(PdfWriter writer, PdfIndirectReference refSig,
            PdfSignatureAppearance sap, Rectangle area, int currentPageNum)
        {
            // Creates the extra widget for one page of a repeated or sliced seal, flagged as
            // printed and locked.
            PdfFormField signField = PdfFormField.CreateSignature(writer);
            signField.Flags = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_LOCKED;
            String orignSigName = sap.FieldName;
            // Names are the main field name plus _QF_ or _DY_ and the page number, so "Sig1" on
            // page 3 becomes "Sig1_DY_3". The Modify methods find these widgets again by those
            // infixes. For signType 1 no name is set.
            if (signType == 3) {
                signField.FieldName = orignSigName + "_QF_" + currentPageNum;//签章域的名称
            } else if (signType == 2) {
                signField.FieldName = orignSigName + "_DY_" + currentPageNum;//签章域的名称
            }
            
            // V points every extra field at the same signature reference, so all pages share one
            // signature value.
            signField.Put(PdfName.V, refSig);
            signField.Page = currentPageNum;//印章所在的页码
            // An invisible signature gets a zero-size widget; otherwise the widget covers the
            // given area.
            if (!sap.IsInvisible())//显示章的标识
                signField.SetWidget(area, null);
            else
                signField.SetWidget(new Rectangle(0, 0), null);

            // The normal appearance is taken from sap at this moment, so callers must set sap's
            // image and position for this page before calling.
            signField.SetAppearance(PdfAnnotation.APPEARANCE_NORMAL, sap.GetReAppearance());
            return signField;
        }
        /// <summary>
        /// 多页签章，需要每个页面添加签章域
        /// </summary>
        /// <param name="sap">PdfSignatureAppearance</param>
        /// <param name="stp">PdfStamper</param>
        /// <param name="pageNums">int[]</param>
        /// <param name="area">Rectangle</param>
        /// <returns></returns>
        private void SetSignAppearanceMuti(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, Rectangle area)
        {
            PdfWriter writer = stp.Writer;
            // One indirect reference is obtained once here and passed to every extra field.
            PdfIndirectReference refSig = writer.PdfIndirectReference;

            // Starts at index 1 because pageNums[0] carries the main field set by
            // SetVisibleSignature in CreateSignStamper. Every other selected page gets its own
            // field with the same area.
            for (int pageAsOffset = 1; pageAsOffset < pageNums.Length; pageAsOffset++) {
                int currentPageNum = pageNums[pageAsOffset];
                PdfFormField signField = SetSignatureField(writer, refSig, sap, area, currentPageNum);
                stp.AddAnnotation(signField, currentPageNum);
            }
        }

        private void ModifySignAppearanceMuti(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, Rectangle area)
        {
            PdfReader reader = stp.Reader;
            PdfWriter writer = stp.Writer;

            //获得签章域的名称
            String fn = sap.FieldName;
         

            // Walks every form field in the document, including those of other signatures. Only
            // names that contain the current field name plus _DY_ are rewritten.
            AcroFields af = stp.AcroFields;

            //得到所有的field
            List<PRAcroForm.FieldInformation> field_list = stp.Reader.AcroForm.Fields;
            // This gray image replaces the color image that was used when the fields were created.
            Image seal = this.seal.GetSealInfo().GetPictureInfo().GetGrayImage();//灰度印章图
            for (int i = 0; i < field_list.Count; i++) {
                PRAcroForm.FieldInformation obj = field_list[i];
                int ref_num = ((PdfIndirectReference)obj.Ref).Number;//得到这个annotation的Number
                String name = obj.Name;

          
                //得到当前field的位置信息
                IList<AcroFields.FieldPosition> list_fp = af.GetFieldPositions(name);
                if (name.Contains(fn + "_DY_")) {
                    for (int pageAsOffset = 1; pageAsOffset < pageNums.Length; pageAsOffset++) {
                        // A field is rewritten only if its first widget's page is one of pageNums
                        // beyond the first. The first page belongs to the main widget, which
                        // ModifySignStamper handles itself. Each matching field must have at least
                        // one widget position.
                        if (pageNums[pageAsOffset] == list_fp[0].page) {

                            Rectangle cropBoxRect = new Rectangle(list_fp[0].position);
                            // sap is moved to the widget's own rectangle before its appearance is
                            // regenerated, so the gray image lands exactly where the color one
                            // was.
                            sap.SetPageRect(cropBoxRect);

                            sap.SignatureGraphic = seal;
                            sap.SignatureGraphic.SetAbsolutePosition(cropBoxRect.Left, cropBoxRect.Bottom);
                            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;//只显示印章图片
                            //找到field,这块主要是修改原来的PdfFormField的属性资源
                            AcroFields.Item item = af.GetFieldItem(name);
                            // MarkUsed flags the widget as changed for the stamper. P is then
                            // pointed at the widget's page, and AP/N at the regenerated
                            // appearance.
                            item.MarkUsed(af, AcroFields.Item.WRITE_WIDGET);

                            //修改了的页面
                            item.WriteToAll(PdfName.P, stp.Writer.GetPageReference(list_fp[0].page), AcroFields.Item.WRITE_WIDGET);
                            PdfDictionary n3dic = new PdfDictionary();
                            n3dic.Put(PdfName.N, sap.GetReAppearance().IndirectReference);
                            item.WriteToAll(PdfName.AP, n3dic, AcroFields.Item.WRITE_WIDGET);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the selected pages into seal copies of at most W = 20 pages, then evens them out
        /// using integer division throughout. For 45 pages, 45/20 = 2 remainder 5, so 3 copies; the
        /// 15 missing pages give 15/3 = 5 fewer pages each, so 15 per copy. For 21 pages, 2 copies
        /// of 11 pages result, and the last copy covers the remaining 10.
        /// </summary>
        private void GetQFSealNum(int pageCount) {
            //骑缝章每枚最多覆盖的页面数
            int W = 20;
            int pageSealCount = 1;//骑缝章最少为1枚
            
            int allPage = pageCount;
            // Fewer than 20 pages give one copy covering all of them, so 7 pages give 1 and 7.
            // Zero pages give 1 and 0, which the callers reject with 1024. An exact multiple of 20
            // gives copies of 20 pages.
            double allPageAS = pageCount / W;
              if (allPageAS < 1){
                  pageSealCount = 1;
                  allPage = pageCount;
              } else {
                  int restForWPage = pageCount % W;
                  pageSealCount = (int)(allPageAS);//骑缝章张数
                  if (restForWPage > 0) {
                      ++pageSealCount;
                      int restPage = W - restForWPage;
                      int pagesShortPerSeal = restPage / pageSealCount;
                      double addWeight = restPage / pageSealCount - pagesShortPerSeal;
                      if (addWeight >= 0.5)
                          ++pagesShortPerSeal;
                      allPage = W - pagesShortPerSeal;
                  } else {
                      allPage = W;
                  }
              }
            // Results go into fields rather than a return value. The QF methods read those fields,
            // so this must run with the same page list right before them.
            qfSealCount = pageSealCount;
            qfPerSealNum = allPage;
        }

        /// <summary>
        /// Places a slice on every selected page except pageNums[0], which gets slice 0 through the
        /// main field. Each copy covers qfPerSealNum consecutive pages; the last copy covers the
        /// remaining pages with a fresh cut. For 21 pages, copy 1 puts slices 1..10 on pages 2..11,
        /// and copy 2 cuts a new image into 10 slices for pages 12..21.
        /// </summary>
        private int SetSignAppearanceQF(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, List<Image> sealImages)
        {
            PdfReader reader = stp.Reader;
            PdfWriter writer = stp.Writer;
            PdfIndirectReference refSig = writer.PdfIndirectReference;
            int pageAsOffset = 1;
            int totalPageCouont = pageNums.Length;
            for (int jj = 1; jj <= qfSealCount; jj++) {
                int cc = 0;
                int qfPageNum = qfPerSealNum;
                // Only the first copy starts at slice 1, since its slice 0 is already on the main
                // field's page.
                if (jj == 1)
                    cc = 1;
                // The last copy is cut again into as many slices as pages remain, so its slices
                // can differ in width from the earlier copies. With a single copy this replaces
                // the images passed in.
                if (jj == qfSealCount) {
                    int qfLastPageNum = totalPageCouont - qfPerSealNum * (jj - 1);
                    //最后一枚印章按剩余页数重新切割
           
                    sealImages = seal.GetSealInfo().GetPictureInfo().GetImage(qfLastPageNum);
                    qfPageNum = qfLastPageNum;
                }
                while (cc < qfPageNum) {
                    int currentPageNum = pageNums[pageAsOffset++];
                    // The area is recomputed for each page using the current copy's slice count,
                    // so each page's crop box and rotation are followed.
                    Rectangle sealArea = GetSealArea(reader, currentPageNum, qfPageNum);


                    // sap is moved to this page and given this slice before SetSignatureField
                    // reads its appearance. It ends up on the last page, which is why
                    // CreateSignStamper resets it afterwards.
                    sap.SetVisibleSignature(sealArea, currentPageNum, null);
                    sap.SignatureGraphic = sealImages[cc];
                    sap.SignatureGraphic.SetAbsolutePosition(sealArea.Left, sealArea.Bottom);
                    PdfFormField signField = SetSignatureField(writer, refSig, sap, sealArea, currentPageNum);
                    stp.AddAnnotation(signField, currentPageNum);

                    cc ++;

                }
            }
            return 0;
        }
        /// <summary>
        /// Repeats the page and slice walk of SetSignAppearanceQF for each field named with _QF_.
        /// When the walk reaches that field's page, the widget is regenerated with the matching
        /// gray slice. The walk restarts for every matching field, so slice index cc lines up with
        /// the one used at creation.
        /// </summary>
        private int ModifySignAppearanceQF(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, List<Image> sealImages)
        {
            PdfReader reader = stp.Reader;
            PdfWriter writer = stp.Writer;

            //获得签章域的名称
            String fn = sap.FieldName;


            AcroFields af = stp.AcroFields;

            //得到所有的field
            List<PRAcroForm.FieldInformation> field_list = stp.Reader.AcroForm.Fields;
            for (int i = 0; i < field_list.Count; i++) {
                PRAcroForm.FieldInformation obj = field_list[i];
                int ref_num = ((PdfIndirectReference)obj.Ref).Number;//得到这个annotation的Number
                String name = obj.Name;
                //得到当前field的位置信息
                IList<AcroFields.FieldPosition> list_fp = af.GetFieldPositions(name);
                if (name.Contains(fn + "_QF_")) {
                    int pageAsOffset = 1;
                    int totalPageCouont = pageNums.Length;
                    // qfSealCount and qfPerSealNum must still hold GetQFSealNum's results for the
                    // same page list; ModifySignStamper calls it just before.
                    for (int jj = 1; jj <= qfSealCount; jj++) {
                        int cc = 0;
                        int qfPageNum = qfPerSealNum;
                        if (jj == 1)
                            cc = 1;
                        // For the last copy, the gray image is cut again into the remaining page
                        // count, matching the color cut made at creation.
                        if (jj == qfSealCount) {
                            int qfLastPageNum = totalPageCouont - qfPerSealNum * (jj - 1);
                            //最后一枚印章按剩余页数重新切割
                       
                            sealImages = seal.GetSealInfo().GetPictureInfo().GetGrayImage(qfLastPageNum);
                            qfPageNum = qfLastPageNum;
                        }
                        while (cc < qfPageNum) {
                            int currentPageNum = pageNums[pageAsOffset++];
                            // Only the widget's first position is compared. Pages that do not
                            // match still advance cc, so slice numbering stays aligned.
                            if (currentPageNum == list_fp[0].page) {
                                Rectangle cropBoxRect = new Rectangle(list_fp[0].position);
                                sap.SetPageRect(cropBoxRect);
                                sap.SignatureGraphic = sealImages[cc];
                                sap.SignatureGraphic.SetAbsolutePosition(cropBoxRect.Left, cropBoxRect.Bottom);
                                sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;//只显示印章图片
                                //找到field,这块主要是修改原来的PdfFormField的属性资源
                                AcroFields.Item item = af.GetFieldItem(name);
                                item.MarkUsed(af, AcroFields.Item.WRITE_WIDGET);
                                //修改了的页面
                                item.WriteToAll(PdfName.P, stp.Writer.GetPageReference(list_fp[0].page), AcroFields.Item.WRITE_WIDGET);
                                PdfDictionary n3dic = new PdfDictionary();
                                n3dic.Put(PdfName.N, sap.GetReAppearance().IndirectReference);
                                item.WriteToAll(PdfName.AP, n3dic, AcroFields.Item.WRITE_WIDGET);
                            }
                            cc++;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 外部签名调用修改图章
        /// （1）修改field参数
        /// （2）重新设置appearance
        /// </summary>
        /// <param name="sap">PdfSignatureAppearance</param>
        /// <param name="stp">PdfStamper</param>
        /// <returns></returns>
        public int ModifySignStamper(PdfSignatureAppearance sap, PdfStamper stp)
        {
            // Rewrites an already created signature field. The main widget, plus the per-page
            // widgets for signType 2 and 3, get gray images; then AP/N and CONTACTINFO are
            // replaced. Returns 1023 when a gray image is missing, 1024 when the page counts are
            // unusable, and 0 otherwise. The field named by sap.FieldName must exist with at least
            // one widget position.
            fieldName = sap.FieldName;
            AcroFields af = stp.AcroFields;
            IList<AcroFields.FieldPosition> list_fp = af.GetFieldPositions(fieldName);
            AcroFields.Item item = af.GetFieldItem(fieldName);

            // The main widget is marked changed and linked to the page of its first position
            // before any appearance is rebuilt.
            item.MarkUsed(af, AcroFields.Item.WRITE_WIDGET);
            item.WriteToAll(PdfName.P, stp.Writer.GetPageReference(list_fp[0].page), AcroFields.Item.WRITE_WIDGET);
            PdfDictionary n3dic;
            switch (signType) {
                // Single seal: sap is placed on the widget's existing rectangle with the gray
                // image, and Contact is regenerated from the current state.
                case 1:
                    Image z;
                    if ((z = seal.GetSealInfo().GetPictureInfo().GetGrayImage()) == null)
                        return 1023;
                    Rectangle pageArea3 = new Rectangle(list_fp[0].position);
                    sap.SetPageRect(pageArea3);
                    sap.Contact = Convert.ToBase64String(Encoding.UTF8.GetBytes(ToXMLString()));
                    sap.SignatureGraphic = z;
                    sap.SignatureGraphic.SetAbsolutePosition(pageArea3.Left, pageArea3.Bottom);
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                    //使用6层模式，透明层和文本不关联
                    sap.Acro6Layers = true;
                    sap.Layer2Text = "";
                    break;
                // Same steps for the main widget, then the _DY_ widgets on the other selected
                // pages get the same gray image. posPage must match the one used at creation for
                // the pages to line up.
                case 2:
                    Image grayImage;
                    if ((grayImage = seal.GetSealInfo().GetPictureInfo().GetGrayImage()) == null)
                        return 1023;
                    int[] pageNums;
                    if ((pageNums = GetPageNums(stp.Reader.NumberOfPages)) == null)
                        return 1024;
                    int orignPage2 = pageNums[0];
                    Rectangle area = new Rectangle(list_fp[0].position);
                    sap.SetPageRect(area);
                    sap.Contact = Convert.ToBase64String(Encoding.UTF8.GetBytes(ToXMLString()));
                    sap.SignatureGraphic = grayImage;
                    sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;//只显示印章图片
                    //使用6层模式，透明层和文本不关联
                    sap.Acro6Layers = true;
                    sap.Layer2Text = "";                    
                    ModifySignAppearanceMuti(sap, stp, pageNums, area);
                    break;
                // Recomputes the copy counts from the selected pages, cuts the gray image into
                // qfPerSealNum slices, and gives the main widget slice 0.
                case 3:
                    //1.获得所有的盖章页面
                    int[] pageNums2;
                    if ((pageNums2 = GetPageNums(stp.Reader.NumberOfPages)) == null)
                        return 1024;

                    GetQFSealNum(pageNums2.Length);
                    if (qfSealCount <= 0 || qfPerSealNum <= 0)
                        return 1024;

                    //2.生成灰度切割的骑缝章图片
                    List<Image> sealImages1;
                    if ((sealImages1 = seal.GetSealInfo().GetPictureInfo().GetGrayImage(qfPerSealNum)) == null)
                        return 1023;

                    int orignPage = pageNums2[0];

                    Rectangle area1 = new Rectangle(list_fp[0].position);
                    sap.SetPageRect(area1);
                    sap.Contact = Convert.ToBase64String(Encoding.UTF8.GetBytes(ToXMLString()));
                    sap.SignatureGraphic = sealImages1[0];
                    sap.SignatureGraphic.SetAbsolutePosition(area1.Left, area1.Bottom);
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                    //使用6层模式，透明层和文本不关联
                    sap.Acro6Layers = true;
                    sap.Layer2Text = "";

                    ModifySignAppearanceQF(sap, stp, pageNums2, sealImages1);

                    // ModifySignAppearanceQF leaves sap on the last rewritten widget and slice.
                    // The main rectangle and slice 0 are therefore restored before its appearance
                    // is written below.
                    sap.SetPageRect(area1);
                    sap.SignatureGraphic = sealImages1[0];
                    sap.SignatureGraphic.SetAbsolutePosition(area1.Left, area1.Bottom);
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                    //使用6层模式，透明层和文本不关联
                    sap.Acro6Layers = true;
                    sap.Layer2Text = "";
                    break;
            }


            // The main widget's normal appearance comes from GetAppearance, while the per-page
            // widgets use GetReAppearance. For a signType outside 1..3, sap is used as it was
            // received.
            n3dic = new PdfDictionary();
            n3dic.Put(PdfName.N, sap.GetAppearance().IndirectReference);
            item.WriteToAll(PdfName.AP, n3dic, AcroFields.Item.WRITE_WIDGET);

            // Only CONTACTINFO is replaced in the existing signature dictionary, with Base64 of
            // the updated ToXMLString stored as a Unicode PDF string.
            PdfDictionary sigcods = af.GetSignatureDictionary(fieldName);
            sigcods.Remove(PdfName.CONTACTINFO);//删除原来的PdfName.CONTACTINFO，再存进去新的

            PdfString contactInfo = new PdfString(Convert.ToBase64String(Encoding.UTF8.GetBytes(ToXMLString())), PdfObject.TEXT_UNICODE);
            sigcods.Put(PdfName.CONTACTINFO, contactInfo);

            return 0;
        }
        /// <summary>
        /// Prepares sap for a new signature: it chooses the field name, lays out the seal by
        /// signType and sets the crypto dictionary; no signature bytes are made here. Returns 1021
        /// when SHA1/RSA has no parsable certificate, 1022 for no area, 1023 for a missing seal
        /// image, and 1024 for a bad page or zero counts. Returns 0 otherwise.
        /// </summary>
        public int CreateSignStamper(PdfSignatureAppearance sap, PdfStamper stp)
        {
            Org.BouncyCastle.X509.X509Certificate cert = null;
            // Only SHA1/RSA loads the certificate. For SM2, cert stays null and SetSignAppearance
            // assigns that null to sap.Certificate.
            if (signatureAlgorithm.CompareTo("SGD_SHA1_RSA") == 0) {
                cert = GetSignCertX509();
                if (cert == null)
                    return 1021;
            }

            this.fieldName = sap.FieldName;
            // SM2 fields get an "_SM2" suffix, so "Sig1" becomes "Sig1_SM2". For signType 2, the
            // _DY_ names are built from sap.FieldName after SetVisibleSignature has applied this
            // name.
            if (signatureAlgorithm.CompareTo("SGD_SM3_SM2") == 0) {
                this.fieldName = this.fieldName + "_SM2";
            }
            Rectangle area = null;
            switch (signType) {
                // posPage must be one positive integer here. Text such as "1,3" makes
                // Convert.ToInt32 throw out of this method instead of returning a code.
                case 1:
                    Image z;
                    if ((z = seal.GetSealInfo().GetPictureInfo().GetImage()) == null)
                        return 1023;
                    int orignPage1;
                    if ((orignPage1 = Convert.ToInt32(this.posPage)) <= 0)
                        return 1024;
                    //查找签章域的坐标起始点
                    curPageHeight = stp.Reader.GetPageSize(orignPage1).Height;
                    // curPageHeight, read just above from the target page, is the value posType 3
                    // flips Y against inside GetSealArea, so that assignment must stay before this
                    // call.
                    if ((area = GetSealArea()) == null)
                        return 1022;

                    sap.SetVisibleSignature(area, orignPage1, this.fieldName);
                    SetSignAppearance(sap, orignPage1, cert, area, z);
                    break;
                // The first selected page gets the main field with the seal image.
                // SetSignAppearanceMuti then adds a _DY_ field at the same area on each other
                // selected page.
                case 2:
                    Image grayImage;
                    if ((grayImage = seal.GetSealInfo().GetPictureInfo().GetImage()) == null)
                        return 1023;
                    int[] pageNums;
                    if ((pageNums = GetPageNums(stp.Reader.NumberOfPages)) == null)
                        return 1024;
                    int orignPage2 = pageNums[0];
                    
                    curPageHeight = stp.Reader.GetPageSize(orignPage2).Height;
                    if ((area = GetSealArea()) == null)
                        return 1022;

                    sap.SetVisibleSignature(area, orignPage2, this.fieldName);
                    SetSignAppearance(sap, orignPage2, cert, area, grayImage);
                    SetSignAppearanceMuti(sap, stp, pageNums, area);
                    break;
                // Cross-page seal: GetQFSealNum sizes the copies, the image is cut into
                // qfPerSealNum slices, and the first slice goes on the first selected page at its
                // page edge.
                case 3:
                    int[] pageNums2;
                    if ((pageNums2 = GetPageNums(stp.Reader.NumberOfPages)) == null)
                        return 1024;
                    GetQFSealNum(pageNums2.Length);
                    if (qfSealCount <= 0 || qfPerSealNum <= 0)
                        return 1024;
                    List<Image> sealImages;
                    if ((sealImages = seal.GetSealInfo().GetPictureInfo().GetImage(qfPerSealNum)) == null)
                        return 1023;
                    int orignPage = pageNums2[0];
                    if ((area = GetSealArea(stp.Reader, orignPage, qfPerSealNum)) == null)
                        return 1022;
                    // 设置印章图片作用区域(注意:这里的坐标为左下角为原点.)
                    SetSignAppearance(sap, orignPage, cert, area, sealImages[0]);
                    // SetSignAppearance runs first so Contact and signDate exist.
                    // SetSignAppearanceQF then adds the other pages and leaves sap on the last
                    // one. The SetVisibleSignature call and graphic reset afterwards return the
                    // main field to the first page with slice 0.
                    SetSignAppearanceQF(sap, stp, pageNums2, sealImages);
                    sap.SetVisibleSignature(area, orignPage, this.fieldName);
                    sap.SignatureGraphic = sealImages[0];
                    sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
                    break;
            }


            // sigtype is fixed to CADES, so the ESIC extension is always added and the SubFilter
            // is ETSI.CAdES.detached.
            CryptoStandard sigtype = CryptoStandard.CADES;
            if (sigtype == CryptoStandard.CADES) {
                sap.AddDeveloperExtension(PdfDeveloperExtension.ESIC_1_7_EXTENSIONLEVEL2);
            }
            // 设置字典信息
            PdfSignature dic = new PdfSignature(PdfName.ADOBE_PPKLITE,
                sigtype == CryptoStandard.CADES ? PdfName.ETSI_CADES_DETACHED : PdfName.ADBE_PKCS7_DETACHED);

            // The dictionary date comes from sap.SignDate, not from the signDate string. Name is
            // the seal's property name. Reason, Location and Contact are copied only when they are
            // set.
            dic.Date = new PdfDate(sap.SignDate); // 签名时间
            //印章名称
            String gmguid = seal.GetSealInfo().GetPropertyInfo().GetName();
            dic.Name = gmguid;
            if (sap.Reason != null) dic.Reason = sap.Reason;
            if (sap.Location != null) dic.Location = sap.Location;
            if (sap.Contact != null) dic.Contact = sap.Contact;

            sap.CryptoDictionary = dic;

            return 0;
        }

        /// <summary>
        /// 得到计算hash的SHA1
        /// </summary>
        /// <param name="stream"></param>
        /// <returns>byte[]</returns>
        public byte[] ComputeHashSHA1(Stream stream)
        {
            // Hashes the stream from its current position in 4096-byte reads, so the stream must
            // support Length and Position. For 10000 bytes, two full reads go through
            // TransformBlock, and the 1808-byte read reaches the end and finalizes the hash.
            SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();
            byte[] buffer = new byte[4096];
            int length;
            do {
                length = stream.Read(buffer, 0, 4096);
                // A full 4096-byte read is hashed in place. If the data ends on a 4096 boundary,
                // the next read returns 0 at the end, and the empty final block closes the hash.
                if (length == 4096) {
                    sha1Provider.TransformBlock(buffer, 0, length, buffer, 0);
                } else if (stream.Length == stream.Position) {
                    sha1Provider.TransformFinalBlock(buffer, 0, length);
                    break;
                } else {
                    // A short read before the end is copied into a buffer of its own length and
                    // hashed, and reading continues.
                    if (length > 0)
                    {
                        byte[] buftmp = new byte[length];
                        System.Buffer.BlockCopy(buffer, 0, buftmp, 0, length);
                        sha1Provider.TransformBlock(buftmp, 0, length, buftmp, 0);
                    }
                }
            } while (length > 0);
            return sha1Provider.Hash;
        }

        /// <summary>
        /// Marked obsolete with error, so any call fails to compile. It stored the raw merge range
        /// as Base64 instead of hashing it.
        /// </summary>
        [Obsolete("该函数已经废弃，请使用 GetHashFromMergeInfo", true)]
        public void SetMergeInfo_(PdfSignatureAppearance sap, PdfStamper stp, long preMergeRange)
        {
            if (this.signatureAlgorithm.CompareTo("SGD_SHA1_RSA") != 0)
                return;
            if (preMergeRange > 0)
                mergeRange = preMergeRange;
            else
                mergeRange = stp.Reader.FileLength - 9;

            sap.MergeRangeInfo = mergeRange;

            try {
                Stream stream = sap.GetMergeRangeStream();
                stream.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[stream.Length];

                // The first Read asks for up to 2048 bytes; the rest of the array is filled one
                // ReadByte at a time.
                int count = stream.Read(bytes, 0, 2048);
                while (count < stream.Length) {
                    bytes[count++] = Convert.ToByte(stream.ReadByte());
                }

                mergeContent = Convert.ToBase64String(bytes);
                stream.Close();
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
            }
        }

        /// <summary>
        /// 获得需要签名的hash值
        /// </summary>
        /// <param name="sap">PdfSignatureAppearance</param>
        /// <param name="stp">PdfStamper</param>
        /// <param name="preMergeRange"></param>
        /// <returns>base64string</returns>
        public string GetHashFromMergeInfo(PdfSignatureAppearance sap, PdfStamper stp, long preMergeRange)
        {
            // Returns "" for SM2 or on any error. Otherwise it fixes mergeRange (the given value
            // if positive, else file length minus 9) and hands it to sap. The merge-range stream
            // is then hashed into mergeHashB64, which is also the return value.
            if (this.signatureAlgorithm.CompareTo("SGD_SHA1_RSA") != 0)
                return "";
            if (preMergeRange > 0)
                mergeRange = preMergeRange;
            else
                mergeRange = stp.Reader.FileLength - 9;

            sap.MergeRangeInfo = mergeRange;

            try {
                Stream stream = sap.GetMergeRangeStream();
                // Rewinding first makes the hash cover the merge-range stream from offset 0.
                stream.Seek(0, SeekOrigin.Begin);
                byte[] byteHash = ComputeHashSHA1(stream);
                this.mergeHashB64 = Convert.ToBase64String(byteHash);
                stream.Close();
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
                return "";
            }

            return this.mergeHashB64;
        }

        /// <summary>
        /// Obsolete with error. It hashed mergeContent, as stored by SetMergeInfo_, with SHA-1.
        /// </summary>
        [Obsolete("该函数已经废弃，请使用 GetHashFromMergeInfo", true)]
        public Boolean HashMergeInfo_()
        {
            if (String.IsNullOrEmpty(this.mergeContent))
                return false;
            try {
                byte[] bytesContent = Convert.FromBase64String(mergeContent);
                HashAlgorithm hashAlgo = new SHA1CryptoServiceProvider();
                hashAlgo.TransformBlock(bytesContent, 0, bytesContent.Length, bytesContent, 0);
                hashAlgo.TransformFinalBlock(bytesContent, 0, 0);
                mergeHashB64 = Convert.ToBase64String(hashAlgo.Hash);
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 对合并信息进行签名，结果通过xmlstring返回
        /// </summary>
        /// <returns>void</returns>
        public void SignMergeInfo()
        {
            // Does nothing if mergeSignResult is already set, for example by LoadMergeByXML, so a
            // repeated call never signs again. Failures are only logged and leave mergeSignResult
            // empty.
            if (!String.IsNullOrEmpty(mergeSignResult))
                return;
            try {
                byte[] hashBytes = Convert.FromBase64String(mergeHashB64);
                System.Security.Cryptography.X509Certificates.X509Certificate2 der = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(this.certB64));
                // The hash bytes are the CMS content and are embedded in the result, because
                // detached is false.
                System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(hashBytes), false);
                System.Security.Cryptography.Pkcs.CmsSigner cmsSigner = null;
                // The signing certificate is looked up in the current user's personal store by the
                // same serial number as certB64. With no match, cmsSigner stays null, the next
                // line throws, and the error is only logged.
                System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
                while (enumerator.MoveNext()) {
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = enumerator.Current;

                    if (cert.SerialNumber == der.SerialNumber) {
                        cmsSigner = new System.Security.Cryptography.Pkcs.CmsSigner(cert);
                        break;
                    }
                }
                store.Close();
                // Only the end certificate is included. silent is false, so Windows may show a
                // prompt for access to the private key.
                cmsSigner.IncludeOption = System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly;
                signedCms.ComputeSignature(cmsSigner, false);
                byte[] cmsSignedData = signedCms.Encode();
                this.mergeSignResult = Convert.ToBase64String(cmsSignedData);
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
            }

        }

        /// <summary>
        /// 返回合并信息
        /// </summary>
        /// <returns>XML STRING</returns>
        public String GetMergeXMLString()
        {
            StringBuilder output = new StringBuilder();

            // Root and element names differ from ToXMLString (signature, signCert, rect, pageNo,
            // signId, signContent). LoadMergeByXML reads these names back, apart from verifyStatus
            // and signServerType.
            output.Append("<signature>");
            output.Append("<verifyStatus>").Append(verifyStatus).Append("</verifyStatus>");
            output.Append("<signType>").Append(signType).Append("</signType>");
            output.Append("<signServerType>").Append(signServerType).Append("</signServerType>");

            output.Append("<signCert>").Append(this.certB64).Append("</signCert>");
            output.Append("<rect>");
            output.Append("<x>").Append(this.posX).Append("</x>");
            output.Append("<y>").Append(this.posY).Append("</y>");
            output.Append("<width>").Append(this.seal.GetSealInfo().GetPictureInfo().Width).Append("</width>");
            output.Append("<height>").Append(this.seal.GetSealInfo().GetPictureInfo().Height).Append("</height>");
            output.Append("</rect>");
            output.Append("<pageNo>").Append(this.posPage).Append("</pageNo>");
            output.Append("<fieldName>").Append(this.fieldName).Append("</fieldName>");
            output.Append("<dateTime>").Append(this.signDate).Append("</dateTime>");
            output.Append("<signId>").Append(this.sid).Append("</signId>");
            output.Append("<mergeRange>").Append(mergeRange).Append("</mergeRange>");
            // The seal picture bytes are embedded as Base64 and restored by LoadMergeByXML through
            // SetPicData.
            output.Append("<imageContent>").Append(Convert.ToBase64String(this.seal.GetSealInfo().GetPictureInfo().GetPicData())).Append("</imageContent>");
            output.Append("<signContent>").Append(this.mergeSignResult).Append("</signContent>");
            output.Append("<isCloud>").Append(isCloud).Append("</isCloud>");
            output.Append("<seal>").Append(seal.ToXMLString()).Append("</seal>");
            output.Append("</signature>");


            return output.ToString();
        }

        /// <summary>
        /// 从XML加载合并信息
        /// </summary>
        /// <param name="merge">XmlElement</param>
        /// <returns>errcode</returns>
        public int LoadMergeByXML(XmlElement merge)
        {
            // Restores the merge state written by GetMergeXMLString and forces SHA1/RSA. If any
            // conversion throws, it logs the message and returns 9, keeping the values set so far.
            Signature signature = new Signature();
            try {
                String nodeValue = XmlUtil.GetElementText(merge, "signCert");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.certB64 = nodeValue;
                XmlElement sealElement = XmlUtil.GetElement(merge, "seal");
                // The seal is reloaded without a watermark element.
                if (sealElement != null)
                    this.seal.LoadByXML(sealElement.InnerXml, null);
                XmlElement areaElement = XmlUtil.GetElement(merge, "rect");

                nodeValue = XmlUtil.GetElementText(areaElement, "x");
                // x and y are parsed as integers, so a fractional value such as "100.5" throws and
                // ends the load with 9.
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posX = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(areaElement, "y");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posY = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(areaElement, "width");
                // Width and height are parsed as Int16, so fractions or values outside
                // -32768..32767 throw.
                if (!String.IsNullOrEmpty(nodeValue))
                    this.seal.GetSealInfo().GetPictureInfo().SetWidth(Convert.ToInt16(nodeValue));
               

                nodeValue = XmlUtil.GetElementText(areaElement, "height");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.seal.GetSealInfo().GetPictureInfo().SetHeight(Convert.ToInt16(nodeValue));

                nodeValue = XmlUtil.GetElementText(merge, "pageNo");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.posPage = nodeValue;

                nodeValue = XmlUtil.GetElementText(merge, "fieldName");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.fieldName = nodeValue;

                nodeValue = XmlUtil.GetElementText(merge, "dateTime");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signDate = nodeValue;

                nodeValue = XmlUtil.GetElementText(merge, "signId");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.sid = nodeValue;

                nodeValue = XmlUtil.GetElementText(merge, "mergeRange");
                // Parsed as Int32, so a range above 2147483647 throws here even though the field
                // is a long.
                if (!String.IsNullOrEmpty(nodeValue))
                    this.mergeRange = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(merge, "imageContent");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.seal.GetSealInfo().GetPictureInfo().SetPicData(Convert.FromBase64String(nodeValue));

                nodeValue = XmlUtil.GetElementText(merge, "signContent");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.mergeSignResult = nodeValue;

                nodeValue = XmlUtil.GetElementText(merge, "signType");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.signType = Convert.ToInt32(nodeValue);

                nodeValue = XmlUtil.GetElementText(merge, "isCloud");
                if (!String.IsNullOrEmpty(nodeValue))
                    this.isCloud = Convert.ToInt32(nodeValue);
                
                // Set unconditionally, so a loaded merge state always takes the SHA1/RSA path in
                // GetHashFromMergeInfo and CreateSignStamper.
                this.signatureAlgorithm = "SGD_SHA1_RSA";
            } catch (Exception ex) {
                MyLog.WritLog(ex.Message);
                return 9;
            }
            
            return 0;
        }

    }
}
