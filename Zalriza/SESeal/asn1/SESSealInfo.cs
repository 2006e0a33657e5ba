/*
 * Carries seal data between ASN.1 DER encoding (via BouncyCastle) and an XML form, and draws
 * watermarks. SESSealInfo keeps a header, an ID, property and picture parts, and an extension
 * octet string; the UTF-8 text of that octet string is parsed as XML into a SESESData object.
 * SESSignInfo holds a certificate, an algorithm object identifier and signature bits. SESSignature
 * wraps a TBSSign and a base64 signature, and TBSSign wraps a SESSeal; their loaders pass an
 * optional watermark element and an isBlock flag down the chain. Loaders return integer codes, 0
 * for success and positive values for failures, and logged exceptions become codes instead of
 * being rethrown.
 */
using System;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Utilities;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Zalriza.Common;
using Zalriza.SESeal.crypto;
namespace Zalriza.SESeal.asn1
{
    //印章信息
    [Serializable]
    public class SESSealInfo : Asn1Encodable
    {
        public SESHeader header;
        /// <summary>
        /// Stored as an IA5String so it can go straight into the ASN.1 sequence. It stays null
        /// until set, and the EsID getter turns null into "".
        /// </summary>
        DerIA5String esID;
        public SESESPropertyInfo property;    // not null
        public SESESPictureInfo picture;
        /// <summary>
        /// Raw extension bytes. The constructors parse their UTF-8 text into sesesData, and
        /// LoadByXML rebuilds them from sesesData so that the two stay in step.
        /// </summary>
        DerOctetString extDatas;
        public SESESData sesesData;

        /// <summary>
        /// Reading gives "" when no ID has been set.
        /// </summary>
        public string EsID
        {
            get
            {
                if (esID != null)
                    return esID.GetString();
                else
                    return "";
            }
            set
            {
                esID = new DerIA5String(value);
            }
        }
        /// <summary>
        /// The value is exchanged as base64. Assigning it stores new bytes but does not reparse
        /// sesesData, so the two can differ until LoadByXML rebuilds extDatas. A string that is not
        /// valid base64 makes Convert.FromBase64String throw.
        /// </summary>
        public string ExtDatas
        {
            get
            {
                if (extDatas != null)
                    return Convert.ToBase64String(extDatas.GetOctets());
                else
                    return "";
            }
            set
            {
                extDatas = new DerOctetString(Convert.FromBase64String(value));
            }
        }
        public SESHeader GetHeader() { return header; }
        public void SetHeader(SESHeader header) { this.header = header; }
        public SESESPropertyInfo GetPropertyInfo() { return property; }
        public SESESPictureInfo GetPictureInfo() { return picture; }
        public void SetPropertyInfo(SESESPropertyInfo property)
        {
            this.property = property;
        }
        public void SetPictureInfo(SESESPictureInfo picture)
        {
            this.picture = picture;
        }

        public SESESData GetESData() { return sesesData; }
        public void SetESData(SESESData data) { sesesData = data; }

        /// <summary>
        /// Unlike the EsID getter, this reads esID without a null check, so esID must already be
        /// set. The default constructor leaves it null.
        /// </summary>
        public string GetESID() { return esID.GetString(); }
        public void SetESID(string esID)
        {
            this.esID = new DerIA5String(esID);
        }

        /// <summary>
        /// Element order (header, esID, property, picture, extDatas) must match the indexes the
        /// private constructor reads. sesesData is not encoded on its own; it travels only inside
        /// extDatas.
        /// </summary>
        public override Asn1Object ToAsn1Object()
        {
            return new DerSequence(
                header, esID,property, picture, extDatas);
        }
        public static SESSealInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        /// <summary>
        /// An existing instance is returned unchanged and null gives null. Anything else is
        /// converted with Asn1Sequence.GetInstance and then parsed by the private constructor.
        /// </summary>
        public static SESSealInfo GetInstance(
            object obj)
        {
            if (obj is SESSealInfo)
                return (SESSealInfo)obj;

            if (obj == null)
                return null;

            return new SESSealInfo(Asn1Sequence.GetInstance(obj));
        }
        /// <summary>
        /// Wrapping the text in a root element lets a bare fragment parse, e.g.
        /// "&lt;extDatas&gt;..&lt;/extDatas&gt;" becomes
        /// "&lt;root&gt;&lt;extDatas&gt;..&lt;/extDatas&gt;&lt;/root&gt;". Clearing XmlResolver
        /// stops external entities from being resolved.
        /// </summary>
        private void putSESesData(string xmlData)
        {
            try
            {
                XmlDocument docu = new XmlDocument();
                docu.XmlResolver = null;
                docu.LoadXml("<root>" + xmlData + "</root>");
                XmlElement signEle = docu.DocumentElement;
                XmlElement extDatasEle = XmlUtil.GetElement(signEle, "extDatas");
                // A loader result other than 0 and any exception both replace sesesData with a
                // fresh empty object. After this method sesesData is therefore non-null, whatever
                // the input.
                if (sesesData == null)
                    sesesData = new SESESData();
                if (sesesData.LoadByXML(extDatasEle)!=0)
                    sesesData = new SESESData();       // 解析出错
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSealInfo类中,函数putSESesData异常:"
                    + ex.Message);
                sesesData = new SESESData();
            }
        }

        /// <summary>
        /// Creates the sub-objects that LoadByXML calls into. esID and extDatas stay null until set
        /// or loaded.
        /// </summary>
        public SESSealInfo()
        {
            header = new SESHeader();
            property = new SESESPropertyInfo();
            picture = new SESESPictureInfo();
            sesesData = new SESESData();
        }
        /// <summary>
        /// Accepts only a sequence of exactly five elements, read by position in the same order
        /// ToAsn1Object writes them. After that the extension bytes are decoded as UTF-8 and parsed
        /// into sesesData.
        /// </summary>
        private SESSealInfo(Asn1Sequence seq)
            : base()
        {
            if (seq.Count != 5)
            {
                throw new ArgumentException("Bad sequence size: "
                   + seq.Count);
            }
            header = SESHeader.GetInstance(seq.GetObjectAt(0));
            esID = DerIA5String.GetInstance(seq.GetObjectAt(1));
            property = SESESPropertyInfo.GetInstance(seq.GetObjectAt(2));
            picture = SESESPictureInfo.GetInstance(seq.GetObjectAt(3));
            extDatas = (DerOctetString)DerOctetString.GetInstance(seq.GetObjectAt(4));
            // 解析出扩展中的结构
            string xmlData = Encoding.UTF8.GetString(extDatas.GetOctets());
            putSESesData(xmlData);          
        }

        /// <summary>
        /// extDatas must be non-null, because its octets are read at once to build sesesData.
        /// </summary>
        public SESSealInfo(SESHeader header, DerIA5String esID,
            SESESPropertyInfo property, SESESPictureInfo picture, DerOctetString extDatas)
        {
            this.header = header;
            this.esID = esID;
            this.property = property;
            this.picture = picture;
            this.extDatas = extDatas;
            // 解析出扩展中的结构
            string xmlData = Encoding.UTF8.GetString(extDatas.GetOctets());
            putSESesData(xmlData);

        }
        /// <summary>
        /// The raw bytes are wrapped for encoding and also decoded directly as UTF-8 text to fill
        /// sesesData.
        /// </summary>
        public SESSealInfo(SESHeader header, string esID,
            SESESPropertyInfo property, SESESPictureInfo picture, byte[] extDatas)
        {
            this.header = header;
            this.esID = new DerIA5String(esID);
            this.property = property;
            this.picture = picture;
            this.extDatas = new DerOctetString(extDatas);
            // 解析出扩展中的结构
            string xmlData = Encoding.UTF8.GetString(extDatas);
            putSESesData(xmlData);
        }
        // 从XML结构中解析出数据
        public int LoadByXML(XmlElement root, XmlElement wmEle, int isBlock)
        {
            try
            {
                // The element name "esealInfo" is tried first, and "SESSealInfo" only as a
                // fallback.
                XmlElement sealInfoEle = XmlUtil.GetElement(root, "esealInfo");
                if (sealInfoEle == null)
                {
                    sealInfoEle = XmlUtil.GetElement(root, "SESSealInfo");
                    if (sealInfoEle == null)
                        return 2;
                }
                header.LoadByXML(sealInfoEle);
                string tmpStr = XmlUtil.GetElementText(sealInfoEle, "esID");
                // An empty or missing esID leaves the earlier value in place rather than clearing
                // it.
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    esID = new DerIA5String(tmpStr);
                }

                // Only a positive result counts as failure, for this loader and for the others
                // below.
                if (property.LoadByXML(sealInfoEle) > 0)
                    return 3;
                // The picture result is deliberately ignored, so a seal without a picture still
                // loads.
                if (picture.LoadByXML(sealInfoEle, wmEle, isBlock) > 0)
                { }      //  允许没有印章图片

                // This is looked up under root, not under the seal info element. It chooses
                // whether sesesData is read as child elements of the seal info, or from the text
                // of its extDatas element.
                XmlElement esealEle = XmlUtil.GetElement(root, "PhysicalSealInfo");
                if (esealEle != null)  //  只存在包含物理印章时，才解析内容
                {
                    if (sesesData.LoadByXML(sealInfoEle) > 0)
                        return 5;
                }
                else   //  有可能是外部扩展信息
                {
                    //此处将S模式外部扩展数据放入extdata中
                    string esealExtData = XmlUtil.GetElementText(sealInfoEle, "extDatas");
                    if (sesesData.LoadByXMLString(esealExtData) > 0)
                        return 5;
                }
                // The document only serves as a node factory for ToXMLString. Regenerating
                // extDatas here makes a later DER encoding carry the data that was just loaded.
                XmlDocument doc = new XmlDocument();
                extDatas = new DerOctetString(
                    Encoding.UTF8.GetBytes(sesesData.ToXMLString(doc)));
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSealInfo类中,函数LoadByXML异常:"
                    + ex.Message);
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Wraps the fragment in a root element so several top-level elements can parse. A parse
        /// failure returns 1, the same code LoadByXML uses for exceptions, so callers cannot tell
        /// the two apart.
        /// </summary>
        public int LoadByXMLString(string xmlData)
        {
            XmlDocument docu = new XmlDocument();
            docu.XmlResolver = null;
            try
            {
                docu.LoadXml("<root>" + xmlData + "</root>");
            }
            catch (Exception ex)
            { 
                MyLog.WritLog("SESSealInfo类中,函数LoadByXMLString异常:"
                    + ex.Message);
                return 1;
            };
            XmlElement signEle = docu.DocumentElement;
            // Called with no watermark element and isBlock 0.
            return LoadByXML(signEle, null, 0);
        }
        /// <summary>
        /// Builds the same child sequence as ToXML: header, esID, property, picture and then the
        /// extension data. extDatas itself is not written; sesesData's XML stands in for it. The
        /// string is rebuilt from InnerXml with literal tags, which matches OuterXml because the
        /// element has no attributes.
        /// </summary>
        public string ToXMLString(XmlDocument xmlDoc)
        {
            XmlElement sealInfoEle = xmlDoc.CreateElement("esealInfo");
            sealInfoEle.AppendChild(header.ToXML(xmlDoc));
            XmlElement esIDEle = xmlDoc.CreateElement("esID");
            esIDEle.InnerText = EsID;
            sealInfoEle.AppendChild(esIDEle);
            sealInfoEle.AppendChild(property.ToXML(xmlDoc));
            sealInfoEle.AppendChild(picture.ToXML(xmlDoc));
            sealInfoEle.AppendChild(sesesData.ToXML(xmlDoc));
            return "<esealInfo>" + sealInfoEle.InnerXml + "</esealInfo>";
        }
        /// <summary>
        /// The element is created by xmlDoc but not appended to it, so the caller must attach it.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement sealInfoEle = xmlDoc.CreateElement("esealInfo");
            sealInfoEle.AppendChild(header.ToXML(xmlDoc));
            XmlElement esIDEle = xmlDoc.CreateElement("esID");
            esIDEle.InnerText = EsID;
            sealInfoEle.AppendChild(esIDEle);
            sealInfoEle.AppendChild(property.ToXML(xmlDoc));
            sealInfoEle.AppendChild(picture.ToXML(xmlDoc));
            sealInfoEle.AppendChild(sesesData.ToXML(xmlDoc));
            return sealInfoEle;
        }
    }
    // 签名
    [Serializable]
    public class SESSignature
    {
        public TBSSign toSign;
        /// <summary>
        /// Kept as text. The loaders store whatever the signature element holds, including an empty
        /// value.
        /// </summary>
        public string signature;    // base64编码
        
        public SESSignature()
        {
            this.toSign = new TBSSign(); 
        }
        /// <summary>
        /// Same as the three-argument overload with isBlock 0.
        /// </summary>
        public int LoadByXML(string signData, XmlElement wmEle)
        {
            return LoadByXML(signData, wmEle, 0);
        }
        // 从XML结构中解析出数据
        public int LoadByXMLStringBase64(string signDataBase64, XmlElement wmEle, int isBlock)
        {
            try
            {
                byte[] signData = Convert.FromBase64String(signDataBase64);
                XmlDocument docu = new XmlDocument();
                docu.XmlResolver = null;
                docu.LoadXml(Encoding.UTF8.GetString(signData));
                XmlElement signEle = docu.DocumentElement;
                if (toSign.LoadByXML(signEle, wmEle, isBlock) > 0)
                    return 3;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSignature类中,函数LoadByXML异常:"
                    + ex.Message);
                return 9;
            }
            return 0;
        }
        /// <summary>
        /// Parses a complete XML document, without a wrapping root, and then goes through the same
        /// steps as the element overload.
        /// </summary>
        public int LoadByXML(string signData, XmlElement wmEle, int isBlock)
        {
            try
            {
                XmlDocument docu = new XmlDocument();
                docu.XmlResolver = null;
                docu.LoadXml(signData);
                XmlElement signEle = docu.DocumentElement;
                if (toSign.LoadByXML(signEle, wmEle, isBlock) > 0)
                    return 3;
                string tmpStr = XmlUtil.GetElementText(signEle, "signature");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.signature = tmpStr;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSignature类中,函数LoadByXML异常:"
                    + ex.Message);
                return 9;
            }
            return 0;
        }
        // 从XML结构中解析出数据
        public int LoadByXML(XmlElement documentElement, XmlElement wmEle, int isBlock)
        {
            try
            {
                if (toSign.LoadByXML(documentElement, wmEle, isBlock) > 0)
                    return 3;
                string tmpStr = XmlUtil.GetElementText(documentElement, "signature");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.signature = tmpStr;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSignature类中,函数LoadByXML异常:"
                    + ex.Message);
                return 9;
            }
            return 0;
        }
        /// <summary>
        /// 创建XmlElement对象
        /// </summary>
        /// <returns></returns>
        public XmlElement ToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement sealInfoEle = xmlDoc.CreateElement("SESSignature");
            sealInfoEle.AppendChild(toSign.ToXML(xmlDoc));
            sealInfoEle.AppendChild(xmlDoc.CreateElement("signature")).InnerText = signature;
            return sealInfoEle;
        }
        /// <summary>
        /// 创建XmlElement对象
        /// </summary>
        /// <returns></returns>
        public string ToXMLString()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement sealInfoEle = xmlDoc.CreateElement("SESeal");
            sealInfoEle.AppendChild(toSign.ToXML(xmlDoc));
            sealInfoEle.AppendChild(xmlDoc.CreateElement("signature")).InnerText = signature;
            return sealInfoEle.OuterXml;
        }
    }
    // 证书及签名信息
    [Serializable]
    public class SESSignInfo : Asn1Encodable
    {
        /// <summary>
        /// All three fields stay null after the no-argument constructor. The properties then return
        /// "" and ToXML writes empty elements.
        /// </summary>
        DerOctetString cert;
        DerObjectIdentifier signatureAlgorithm;
        DerBitString signData;

        public string Cert
        {
            get
            {
                if (cert != null)
                    return Convert.ToBase64String(cert.GetOctets());
                else
                    return "";
            }
            set
            {
                cert = new DerOctetString(Convert.FromBase64String(value));
            }
        }
        /// <summary>
        /// Exchanged as the dotted-number text of the object identifier.
        /// </summary>
        public string SignatureAlgorithm
        {
            get
            {
                if (signatureAlgorithm != null)
                    return signatureAlgorithm.Id;
                else
                    return "";
            }
            set
            {
                signatureAlgorithm = new DerObjectIdentifier(value);
            }
        }
        /// <summary>
        /// The setter wraps the bytes as a bit string with no padding bits, and the getter returns
        /// its octets in base64.
        /// </summary>
        public string SignData
        {
            get
            {
                if (signData != null)
                    return Convert.ToBase64String(signData.GetOctets());
                else
                    return "";
            }
            set
            {
                signData = new DerBitString(Convert.FromBase64String(value));
            }
        }
        public override Asn1Object ToAsn1Object()
        {
            // Element order (cert, signatureAlgorithm, signData) must match the indexes the
            // private constructor reads.
            return new DerSequence(cert, signatureAlgorithm, signData);
        }
        public static SESSignInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        public static SESSignInfo GetInstance(
            object obj)
        {
            if (obj is SESSignInfo)
                return (SESSignInfo)obj;

            if (obj == null)
                return null;

            return new SESSignInfo(Asn1Sequence.GetInstance(obj));
        }
        public SESSignInfo()
        {

        }
        /// <summary>
        /// Accepts only a sequence of exactly three elements.
        /// </summary>
        private SESSignInfo(Asn1Sequence seq)
            : base()
        {
            if (seq.Count != 3)
            {
                throw new ArgumentException("Bad sequence size: "
                   + seq.Count);
            }
            cert = (DerOctetString)DerOctetString.GetInstance(seq.GetObjectAt(0));
            signatureAlgorithm = DerObjectIdentifier.GetInstance(seq.GetObjectAt(1));
            signData = DerBitString.GetInstance(seq.GetObjectAt(2));
        }

        public SESSignInfo(DerOctetString cert, DerObjectIdentifier signatureAlgorithm, DerBitString signData)
        {
            this.cert = cert;
            this.signatureAlgorithm = signatureAlgorithm;
            this.signData = signData;
        }
        public SESSignInfo(byte[] cert, string signatureAlgorithm, byte[] signData)
        {
            this.cert = new DerOctetString(cert);
            this.signatureAlgorithm = new DerObjectIdentifier(signatureAlgorithm);
            this.signData = new DerBitString(signData);
        }
        // 从XML结构中解析出数据
        public int LoadByXML(XmlElement root)
        {
            try
            {
                XmlElement signInfoEle = XmlUtil.GetElement(root, "signInfo");
                if (signInfoEle == null)
                {
                    return 0;
                }
                string tmpStr = XmlUtil.GetElementText(signInfoEle, "cert");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.cert = new DerOctetString(Convert.FromBase64String(tmpStr));
                tmpStr = XmlUtil.GetElementText(signInfoEle, "signatureAlgorithm");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.signatureAlgorithm = new DerObjectIdentifier(tmpStr);
                tmpStr = XmlUtil.GetElementText(signInfoEle, "signData");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.signData = new DerBitString(Convert.FromBase64String(tmpStr));
            }
            catch (Exception ex)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Tolerates null fields by writing empty text, so it also works on a default-constructed
        /// instance.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement sealInfoEle = xmlDoc.CreateElement("signInfo");
            XmlElement certEle = xmlDoc.CreateElement("cert");
            if (this.cert != null && this.cert.GetOctets() != null)
                certEle.InnerText = Convert.ToBase64String(cert.GetOctets());
            else
                certEle.InnerText = "";
            sealInfoEle.AppendChild(certEle);
            XmlElement signatureAlgorithmEle = xmlDoc.CreateElement("signatureAlgorithm");
            if (this.signatureAlgorithm != null)
                signatureAlgorithmEle.InnerText = signatureAlgorithm.Id;
            else
                signatureAlgorithmEle.InnerText = "";
            sealInfoEle.AppendChild(signatureAlgorithmEle);
            XmlElement signDataEle = xmlDoc.CreateElement("signData");
            if (this.signData != null && signData.GetOctets() != null)
                signDataEle.InnerText = Convert.ToBase64String(signData.GetOctets());
            else
                signDataEle.InnerText = "";
            sealInfoEle.AppendChild(signDataEle);
            return sealInfoEle;
        }
        /// <summary>
        /// Has no null checks, so all three fields must be set first. Unlike ToXML, it returns
        /// serialized text.
        /// </summary>
        public string ToXMLString(XmlDocument xmlDoc)
        {
            XmlElement sealInfoEle = xmlDoc.CreateElement("signInfo");
            XmlElement certEle = xmlDoc.CreateElement("cert");
            certEle.InnerText = Convert.ToBase64String(cert.GetOctets());
            sealInfoEle.AppendChild(certEle);
            XmlElement signatureAlgorithmEle = xmlDoc.CreateElement("signatureAlgorithm");
            signatureAlgorithmEle.InnerText = signatureAlgorithm.Id;
            sealInfoEle.AppendChild(signatureAlgorithmEle);
            XmlElement signDataEle = xmlDoc.CreateElement("signData");
            signDataEle.InnerText = Convert.ToBase64String(signData.GetOctets());
            sealInfoEle.AppendChild(signDataEle);
            return sealInfoEle.OuterXml;
        }
    }
    [Serializable]
    public class  SESWaterMark
    {
        /// <summary>
        /// Read-only view of the public type field. Value 1 draws content as text and 2 draws the
        /// image at imgPath; other values draw nothing.
        /// </summary>
        public int Type
        {
            get
            {
                return type;
            }
        }
        public int type = 1;
        public string content;
        public string imgPath;
        /// <summary>
        /// red, green and blue become the RGB parts of the text brush, drawn with alpha 50.
        /// Color.FromArgb accepts only 0 to 255 for each part.
        /// </summary>
        public int red;
        public int green;
        public int blue;
        /// <summary>
        /// Returns 2 when wmEle is null or the content needed for the chosen type is missing, 1 on
        /// any exception such as non-numeric text (not logged), and 0 otherwise. A field is
        /// overwritten only when its element has non-empty text, so earlier values otherwise
        /// remain.
        /// </summary>
        public int LoadByXML(XmlElement wmEle)
        {
            try
            {
                string tmpStr = "";
                if (wmEle == null)
                    return 2;
                tmpStr = XmlUtil.GetElementText(wmEle, "type");
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    type = Convert.ToInt32(tmpStr);
                }
                tmpStr = XmlUtil.GetElementText(wmEle, "content");
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    content = tmpStr;
                }
                // This check comes before imgPath and the colours are read, so when it returns 2
                // those fields are left untouched.
                if (type == 1 && string.IsNullOrEmpty(content))
                    return 2;
                tmpStr = XmlUtil.GetElementText(wmEle, "imgPath");
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    imgPath = tmpStr;
                }
                if (type == 2 && string.IsNullOrEmpty(imgPath))
                    return 2;
                tmpStr = XmlUtil.GetElementText(wmEle, "red");
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    this.red = Convert.ToInt32(tmpStr);
                }
                tmpStr = XmlUtil.GetElementText(wmEle, "green");
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    this.green = Convert.ToInt32(tmpStr);
                }
                tmpStr = XmlUtil.GetElementText(wmEle, "blue");
                if (!string.IsNullOrEmpty(tmpStr))
                {
                    this.blue = Convert.ToInt32(tmpStr);
                }
            }
            catch (Exception ex)
            {
                return 1;
            }
            return 0;
        }
        public void DrawWaterMark(System.Drawing.Graphics grap, int width, int height,
            System.Drawing.Imaging.ImageAttributes imageAtt)
        {
            if (type == 1)
            {
                DrawWMString(grap, width, height);
            }
            if (type == 2)
            {
                DrawWMImage(grap, width, height, imageAtt);
            }
        }
        /// <summary>
        /// Tries font sizes from largest to smallest and keeps the first whose measured width fits
        /// inside width. If none fits, the loop ends with size 4 even though the text is still too
        /// wide.
        /// </summary>
        public void DrawWMString(System.Drawing.Graphics grap, int width, int height)
        {
            int[] sizes = new int[] { 90, 80, 70, 60, 50, 48, 46, 44, 42, 40, 38,
                                    36, 34, 32, 30, 28, 26, 24, 22, 20, 18,
                                    16, 14, 12, 10, 8, 6, 4 };
            System.Drawing.Font crFont = null;
            System.Drawing.SizeF crSize = new System.Drawing.SizeF();
            for (int i = 0; i < sizes.Length; i++)
            {
                // Each rejected font is disposed before the next one is created, so only the
                // chosen font is left for drawing and is disposed at the end.
                if (crFont != null)
                    crFont.Dispose();
                crFont = new System.Drawing.Font("Arial Black", sizes[i],
                    System.Drawing.FontStyle.Bold);
                crSize = grap.MeasureString(content, crFont);
                // Both widths are truncated to ushort before comparing, which drops the fraction.
                // For example 299.9 against 300 becomes 299 < 300, so that size is accepted.
                if ((ushort)crSize.Width < (ushort)width)
                    break;
            }
            System.Drawing.Brush semiTransBrush2 = new System.Drawing.SolidBrush(
                System.Drawing.Color.FromArgb(50, red, green, blue));
            grap.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            // Centres the text. With width 400, height 200 and a measured size of 300 by 50,
            // drawing starts at (50, 75).
            grap.DrawString(content, crFont, semiTransBrush2,
                (width - crSize.Width) / 2,
                height / 2 - crSize.Height / 2, System.Drawing.StringFormat.GenericDefault);
            crFont.Dispose();
            semiTransBrush2.Dispose();
        }
        /// <summary>
        /// If the file is missing, nothing is drawn. The image is scaled into the top-left quarter
        /// of a transparent ARGB bitmap, white pixels are made transparent, and that quarter is
        /// drawn centred with the caller's ImageAttributes. With width 200 and height 100, the
        /// image becomes 100 by 50 and is placed at (50, 25).
        /// </summary>
        public void DrawWMImage(System.Drawing.Graphics grap, int width, int height,
            System.Drawing.Imaging.ImageAttributes imageAtt)
        {
            if (System.IO.File.Exists(imgPath))
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(imgPath))
                {
                    System.Drawing.Bitmap btp = new System.Drawing.Bitmap(width, height,
                        System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Graphics gp = System.Drawing.Graphics.FromImage(btp);
                    gp.DrawImage(image, new System.Drawing.Rectangle(0, 0, width / 2, height / 2),
                        new System.Drawing.Rectangle(0, 0, image.Width, image.Height),
                        System.Drawing.GraphicsUnit.Pixel);
                    gp.Dispose();
                    btp.MakeTransparent(System.Drawing.Color.White);
                    grap.DrawImage(btp, new System.Drawing.Rectangle(width / 4,
                        height / 4, width / 2, height / 2),
                        0, 0, width / 2, height / 2, System.Drawing.GraphicsUnit.Pixel,
                        imageAtt);
                    btp.Dispose();
                    image.Dispose();
                }
            }
        }
    }
    [Serializable]
    public class TBSSign
    {
        public int version;
        /// <summary>
        /// The constructor creates it, and every loader calls into it without a null check.
        /// </summary>
        public SESSeal eseal;       // 不能为空
        public DateTime timeInfo;
        public string dataHash;     // base64编码
        public string propertyInfo;     // XML结构
        public string cert;         // base64编码
        public string signatureAlgorithm;
        /// <summary>
        /// Decodes the base64 cert text into a new certificate object on every read. Empty or
        /// invalid data is logged and gives null instead of an exception.
        /// </summary>
        public X509Certificate2 X509Cert
        {
            get
            {
                try { return new X509Certificate2(Convert.FromBase64String(this.cert)); }
                catch (Exception ex)
                {
                    MyLog.WritLog("TBSSign类中,函数LoadByXML异常:"
                       + ex.Message);
                    return null;
                }
            }
        }
        public TBSSign()
        {
            this.eseal = new SESSeal();
        }
        /// <summary>
        /// Same as the three-argument string overload with isBlock 0.
        /// </summary>
        public int LoadByXML(string signData, XmlElement wmEle)
        {
            return LoadByXML(signData, wmEle, 0);
        }
        // 从XML结构中解析出数据
        public int LoadByXMLStringBase64(string signDataBase64, XmlElement wmEle, int isBlock)
        {
            try
            {
                byte[] signData = Convert.FromBase64String(signDataBase64);
                XmlDocument docu = new XmlDocument();
                docu.XmlResolver = null;
                docu.LoadXml(Encoding.UTF8.GetString(signData));
                XmlElement signEle = docu.DocumentElement;
                if (eseal.LoadByXML(signEle, wmEle, isBlock) > 0)
                    return 3;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("TBSSign类中,函数LoadByXML异常:"
                    + ex.Message);
                return 9;
            }
            return 0;
        }
        /// <summary>
        /// Like the base64 overload, this loads only eseal from the parsed document element. The
        /// other fields keep their values.
        /// </summary>
        public int LoadByXML(string signData, XmlElement wmEle, int isBlock)
        {
            try
            {
                XmlDocument docu = new XmlDocument();
                docu.XmlResolver = null;
                docu.LoadXml(signData);
                XmlElement signEle = docu.DocumentElement;
                if (eseal.LoadByXML(signEle, wmEle, isBlock) > 0)
                    return 3;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("TBSSign类中,函数LoadByXML异常:"
                    + ex.Message);
                return 9;
            }
            return 0;
        }
        // 从XML结构中解析出数据
        public int LoadByXML(XmlElement documentElement, XmlElement wmEle, int isBlock)
        {
            try
            {
                XmlElement tbsSignEle = XmlUtil.GetElement(documentElement, "toSign");
                if (tbsSignEle == null)
                    return 2;
                string tmpStr = XmlUtil.GetElementText(tbsSignEle, "version");
                if (string.IsNullOrEmpty(tmpStr))
                    return 2;
                this.version = Convert.ToInt32(tmpStr);
                if (eseal.LoadByXML(tbsSignEle, wmEle, isBlock) > 0)
                    return 3;
                tmpStr = XmlUtil.GetElementText(tbsSignEle, "timeInfo");
                if (string.IsNullOrEmpty(tmpStr))
                    return 2;
                // Convert.ToDateTime parses using the current culture. ToXML writes "yyyy-MM-dd
                // HH:mm:ss", which loses fractions of a second on a round trip.
                this.timeInfo = Convert.ToDateTime(tmpStr);
                // A missing cert node gives an empty string rather than a failure, and the same
                // holds for signatureAlgorithm below.
                XmlElement node = XmlUtil.GetElement(tbsSignEle, tbsSignEle, "cert");//查询关联节点是否存在
                if (node != null)
                    tmpStr = node.InnerText;
                else
                    tmpStr = "";
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.cert = tmpStr;
                // dataHash and propertyInfo are stored as returned, with no emptiness check.
                tmpStr = XmlUtil.GetElementText(tbsSignEle, "dataHash");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.dataHash = tmpStr;
                tmpStr = XmlUtil.GetElementText(tbsSignEle, "propertyInfo");
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.propertyInfo = tmpStr;
                node = XmlUtil.GetElement(tbsSignEle, tbsSignEle, "signatureAlgorithm");//查询关联节点是否存在
                if (node != null)
                    tmpStr = node.InnerText;
                else
                    tmpStr = "";
                if (string.IsNullOrEmpty(tmpStr))
                { };
                this.signatureAlgorithm = tmpStr;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("TBSSign类中,函数LoadByXML异常:"
                    + ex.Message);
                return 9;
            }
            return 0;
        }
        /// <summary>
        /// 创建XmlElement对象
        /// </summary>
        /// <returns></returns>
        public XmlElement ToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement sealInfoEle = xmlDoc.CreateElement("TBSSign");
            sealInfoEle.AppendChild(eseal.ToXML(xmlDoc));
            return sealInfoEle;
        }
        /// <summary>
        /// Writes every field under a "toSign" element, which is the name the element loader
        /// searches for. The element is not appended to xmlDoc.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement sealInfoEle = xmlDoc.CreateElement("toSign");
            sealInfoEle.AppendChild(xmlDoc.CreateElement("version")).InnerText = version.ToString();
            sealInfoEle.AppendChild(eseal.ToXML(xmlDoc));
            sealInfoEle.AppendChild(xmlDoc.CreateElement("timeInfo")).InnerText = timeInfo.ToString("yyyy-MM-dd HH:mm:ss");
            sealInfoEle.AppendChild(xmlDoc.CreateElement("dataHash")).InnerText = dataHash;
            sealInfoEle.AppendChild(xmlDoc.CreateElement("propertyInfo")).InnerText = propertyInfo;
            sealInfoEle.AppendChild(xmlDoc.CreateElement("cert")).InnerText = cert;
            sealInfoEle.AppendChild(xmlDoc.CreateElement("signatureAlgorithm")).InnerText = signatureAlgorithm;
            return sealInfoEle;
        }
        /// <summary>
        /// 创建XmlElement对象
        /// </summary>
        /// <returns></returns>
        public string ToXMLString()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement sealInfoEle = xmlDoc.CreateElement("TBSSign");
            sealInfoEle.AppendChild(eseal.ToXML(xmlDoc));
            return sealInfoEle.OuterXml;
        }
    }
}
