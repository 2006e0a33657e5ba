/*
 * Models the to-be-signed block of a seal signature as a DER SEQUENCE of exactly seven fields:
 * version, seal, signing time, data hash, property text, signer certificate and signature
 * algorithm OID. Instances are built from BouncyCastle primitives, from plain .NET values, from a
 * parsed sequence through GetInstance, or from XML through LoadByXML. They go out as DER through
 * ToAsn1Object or as XML through ToXML, and all seal content is delegated to the SESSeal held in
 * eseal.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    /// <summary>
    /// The field order here, in ToAsn1Object, and in the private constructor's indices 0 to 6 must
    /// stay identical. Otherwise encoded data no longer parses back into the same fields.
    /// </summary>
    [Serializable]//序列化标记
    public class TBSSign : Asn1Encodable
    {
        //版本号
        private DerInteger version;
        //电子印章属性
        public SESSeal eseal;
        //签章时间
        private DerBitString  timeInfo;
        //原始数据的摘要值
        private DerBitString  dataHash;
        //印章属性说明
        private DerIA5String propertyInfo;
        //签章人证书
        private DerOctetString cert;
        //签名算法标识符
        private DerObjectIdentifier signatureAlgorithm;



        //版本号
        public int Version
        {
            get
            {
                if(version!=null) return version.Value.IntValue;
                return 1;
            }
            set{ version = new DerInteger(value);}
        }
        public string PropertyInfo
        {
            get
            {
                if (propertyInfo != null) return propertyInfo.GetString();
                return "";
            }
            set { propertyInfo = new DerIA5String(value); }
        }
        public string Cert
        {
            get
            {
                if (cert != null) return Convert.ToBase64String(cert.GetOctets());
                return "";
            }
            // The setter expects Base64. Malformed text throws FormatException, which LoadByXML
            // turns into code 9, while an empty string yields an empty octet string.
            set { cert = new DerOctetString(Convert.FromBase64String(value)); }
        }
        public string SignatureAlgorithm
        {
            get
            {
                if (signatureAlgorithm != null) return signatureAlgorithm.Id;
                return "";
            }
            set { signatureAlgorithm = new DerObjectIdentifier(value); }
        }



        public string DataHash
        {
            get
            {
                if (dataHash != null) return Convert.ToBase64String(dataHash.GetOctets());
                return "";
            }
            set { dataHash = new DerBitString(Convert.FromBase64String(value)); }
        }
        public string TimeInfo
        {
            get
            {
                // The getter returns the stored UTF-8 time text Base64-encoded, whereas ToXML
                // writes the text itself, so the two forms of the same time differ.
                if (timeInfo != null) return Convert.ToBase64String(timeInfo.GetOctets());
                return "";
            }
            set { timeInfo = new DerBitString(Convert.FromBase64String(value)); }
        }
        public X509Certificate2 X509Cert
        {
            get {
                // The certificate is rebuilt from Cert on every read. An unset or unparsable
                // certificate is logged and yields null rather than an exception.
                try{ return new X509Certificate2(Convert.FromBase64String(this.Cert));	 }
                catch (Exception e)
                {
                    MyLog.WritLog("TBSSign类中,函数LoadByXML异常:" + e.Message);
                    return null; 
                }
            }
            
        }
        public override Asn1Object ToAsn1Object()
        {
            // Encodes whatever the fields hold at call time. On a default-constructed instance
            // only eseal is non-null, so the other fields must be set first.
            return new DerSequence(version, eseal, timeInfo, dataHash, propertyInfo, cert, signatureAlgorithm);
        }
        //把传进来的Asn1Object构造为TBSSign类
        public static TBSSign GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }
        //通过Asn1Sequence 为底层数据结构初始化 TBSSign
        public static TBSSign GetInstance(object obj)
        {
            // An existing TBSSign comes back as the same instance and null gives null. Anything
            // else must convert to an Asn1Sequence before it is parsed.
            if (obj is TBSSign)
            {
                return (TBSSign)obj;
            }
            if (obj == null)
            {
                return null;
            }
            return new TBSSign(Asn1Sequence.GetInstance(obj));
        }
        //构造方法，从Asn1Sequence中获取各个变量.
        private TBSSign(Asn1Sequence seq)
        {
            // All seven fields are mandatory, so a sequence that omits any field is rejected
            // rather than partly read.
            if (seq.Count != 7) throw new ArgumentException("Bad sequence size: " + seq.Count);  

            version = DerInteger.GetInstance(seq[0]);
            eseal = SESSeal.GetInstance(seq[1]);
            timeInfo =  DerBitString.GetInstance(seq[2]);
            dataHash =  DerBitString.GetInstance(seq[3]);
            propertyInfo =  DerIA5String.GetInstance(seq[4]);
            cert = (DerOctetString) Org.BouncyCastle.Asn1.DerOctetString.GetInstance(seq[5]);
            signatureAlgorithm =  DerObjectIdentifier.GetInstance(seq[6]);
        }
        //构造方法，根据版本号，电子印章，签章时间，数据摘要值，属性说明，签章人证书，签名算法作为参数，并设他们的值
        public TBSSign(DerInteger version, SESSeal seseal, DerBitString timeInfo, DerBitString dataHash,
                    DerIA5String propertyInfo, DerOctetString cert,
                    DerObjectIdentifier  signatureAlgorithm  
                  )
        {
            this.version = version;
            this.eseal = seseal;
            this.timeInfo = timeInfo;
            this.dataHash = dataHash;
            this.propertyInfo = propertyInfo;
            this.cert = cert;
            this.signatureAlgorithm = signatureAlgorithm;
        }
        /// <summary>
        /// The time is stored as UTF-8 text in the pattern yyyy-MM-dd HH:mm:ss inside a bit string.
        /// Fractions of a second are dropped, and the DateTime is used without time zone
        /// conversion.
        /// </summary>
        public TBSSign(int version, SESSeal seseal, DateTime timeInfo,byte[] dataHash,
                      string propertyInfo, byte[] cert, string signatureAlgorithm   
                      )
        {
            this.version = new DerInteger(version);
            this.eseal = seseal;
            this.timeInfo = new DerBitString(Encoding.UTF8.GetBytes(timeInfo.ToString("yyyy-MM-dd HH:mm:ss")));
            this.dataHash = new DerBitString(dataHash);
            this.propertyInfo = new DerIA5String(propertyInfo);
            this.cert = new DerOctetString(cert);
            this.signatureAlgorithm = new DerObjectIdentifier(signatureAlgorithm);
        }
         
        public TBSSign()
        {
            this.eseal = new SESSeal();
        }
        public int LoadByXML(string signData,XmlElement  wmEle)
        {
            return LoadByXML(signData, wmEle,0);
        }
        //从base64编码的XML数据签名数据中获取数据签名域
        public int LoadByXMLStringBase64(string signDataBase64, XmlElement wmEle,int isBlock)
        {
            try
            {
                // The input is Base64 of UTF-8 XML. With XmlResolver set to null, the parser does
                // not fetch external resources the document refers to.
                byte[] bytes = Convert.FromBase64String(signDataBase64);
                XmlDocument xmlDocXml = new XmlDocument();
                xmlDocXml.XmlResolver = null;
                xmlDocXml.LoadXml(Encoding.UTF8.GetString(bytes));
                XmlElement documentElement = xmlDocXml.DocumentElement;

                // Only the seal is loaded here, from the document root, and this object's own
                // version, time, hash and other fields stay untouched. A positive seal result maps
                // to 3, any exception to 9, and everything else to 0.
                if (eseal.LoadByXML(documentElement, wmEle,isBlock) > 0) return 3;
            }
            catch (Exception e)
            {
                MyLog.WritLog("TBSSign类中,函数LoadByXML异常:" + e.Message);
                return 9;
            }
            return 0;
        }
        //从XML数据签名数据中获取数据签名域
        public int LoadByXML(string signData, XmlElement wmEle,int isBlock)
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(signData);
                XmlElement documentElement = xml.DocumentElement;
                // Works like the Base64 overload but on raw XML text: the root goes to the seal, a
                // positive seal result gives 3 and a parse failure gives 9.
                if (eseal.LoadByXML(documentElement, wmEle,isBlock) > 0) return 3;
            }
            catch (Exception e)
            {
                MyLog.WritLog("TBSSign类中,函数LoadByXML异常:" + e.Message);
                return 9;
            }
            return 0;
        }
        public int LoadByXML(XmlElement documentElement, XmlElement wmEle,int isBlock)
        {
            try
            {
                // Expects a toSign child with a non-empty version, and either one missing returns
                // 2. A non-numeric version throws inside Convert.ToInt32 and returns 9.
                XmlElement xmlEleTosign = XmlUtil.GetElement(documentElement,"toSign");
                if (xmlEleTosign == null) return 2;
                string str = XmlUtil.GetElementText(xmlEleTosign,"version");
                if (string.IsNullOrEmpty(str)) return 2;
                Version = Convert.ToInt32(str);
                

                // Fields set before a failure stay set, so a later return of 2, 3 or 9 leaves the
                // object partly loaded.
                if (eseal.LoadByXML(xmlEleTosign, wmEle,isBlock) > 0) return 3;

                // The time text is parsed by Convert.ToDateTime under the current culture and then
                // reformatted, so any accepted form is stored in the fixed yyyy-MM-dd HH:mm:ss
                // pattern.
                str = XmlUtil.GetElementText(xmlEleTosign, "timeInfo");
                if (string.IsNullOrEmpty(str)) return 2;
                //数据签名时间	
                timeInfo = new DerBitString(Encoding.UTF8.GetBytes(Convert.ToDateTime(str).ToString("yyyy-MM-dd HH:mm:ss")));
                //数据签名证书	
                XmlElement xmlEleCert = XmlUtil.GetElement(xmlEleTosign, xmlEleTosign, "cert");
                if (xmlEleCert != null) str = xmlEleCert.InnerText;
                else str = "";
                Cert = str;
                //数据摘要值	
                str = XmlUtil.GetElementText(xmlEleTosign, "dataHash");
                DataHash = str;
                //数据签名属性	
                str = XmlUtil.GetElementText(xmlEleTosign, "propertyInfo");
                PropertyInfo = str;
                //数据签名算法	
                XmlElement signatureAlgorithm = XmlUtil.GetElement(xmlEleTosign, xmlEleTosign, "signatureAlgorithm");
                if (signatureAlgorithm != null) str = signatureAlgorithm.InnerText;
                else str = "";
                SignatureAlgorithm = str;
            }
            catch (Exception e)
            {
                MyLog.WritLog("TBSSign类中,函数LoadByXML异常:" + e.Message);
                return 9;
            }
            return 0;
        }
        public XmlElement ToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Produces only a TBSSign element holding the seal, not the toSign layout that
            // LoadByXML reads. The element is never attached to its document.
            XmlElement xmlEle = xmlDoc.CreateElement("TBSSign");
            xmlEle.AppendChild(eseal.ToXML(xmlDoc));
            return xmlEle;
        }
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            // Writes the toSign layout that LoadByXML(XmlElement, ...) reads back, with the time
            // as plain text rather than Base64. The element is created in the caller's document
            // but left for the caller to append.
            XmlElement xmlEle = xmlDoc.CreateElement("toSign");
            xmlEle.AppendChild(xmlDoc.CreateElement("version")).InnerText = Version.ToString();
            xmlEle.AppendChild(eseal.ToXML(xmlDoc));
            xmlEle.AppendChild(xmlDoc.CreateElement("timeInfo")).InnerText = timeInfo == null ? "" : Encoding.UTF8.GetString(timeInfo.GetOctets());
            xmlEle.AppendChild(xmlDoc.CreateElement("dataHash")).InnerText = DataHash;
            xmlEle.AppendChild(xmlDoc.CreateElement("propertyInfo")).InnerText = PropertyInfo;
            xmlEle.AppendChild(xmlDoc.CreateElement("cert")).InnerText = Cert;
            xmlEle.AppendChild(xmlDoc.CreateElement("signatureAlgorithm")).InnerText = SignatureAlgorithm;
            return xmlEle;
        }
        public string ToXMLString()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlEle = xmlDoc.CreateElement("TBSSign");
            xmlEle.AppendChild(eseal.ToXML(xmlDoc));
            return xmlEle.OuterXml;
        }
    }
}
