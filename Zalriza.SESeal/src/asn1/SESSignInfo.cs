/*
 * Holds the signer certificate bytes, signature algorithm OID and signature value as BouncyCastle
 * DER objects, and converts them between ASN.1, base64 strings and XML. ToAsn1Object writes a
 * three-element sequence in the order cert, algorithm, signature. The private sequence constructor
 * reads the same three positions, so the two must stay in step. The string properties, LoadByXML
 * and ToXML all pass the byte fields through base64, and the XML methods share the element names
 * signInfo, cert, signatureAlgorithm and signData. VerifyCertVaild parses the stored certificate
 * and hands the time check to SM2CertOper.
 */
using System;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    //电子印章签名信息
    [Serializable]
    public class SESSignInfo : Asn1Encodable
    {
        /// <summary>
        /// DER bytes of the signer certificate; VerifyCertVaild parses them as an X.509
        /// certificate.
        /// </summary>
        private DerOctetString cert;
        private DerObjectIdentifier signatureAlgorithm;
        private DerBitString signData;

        public string Cert
        {
            get
            {
                // A null field reads as an empty string instead of throwing.
                return cert == null ? "" :
                        Convert.ToBase64String(cert.GetOctets());
            }
            set
            {
                // Text that is not valid base64 throws FormatException, and the old value is kept.
                cert = new DerOctetString(
                    Convert.FromBase64String(value));
            }
        }

        public string SignatureAlgorithm
        {
            get { return signatureAlgorithm == null ? "" : signatureAlgorithm.Id; }
            // DerObjectIdentifier checks the dotted string and throws on a malformed OID.
            set { signatureAlgorithm = new DerObjectIdentifier(value); }
        }


        public string SignData
        {
            get
            {
                return signData == null ? "" :
                        Convert.ToBase64String(signData.GetOctets());
            }
            set
            {
                signData = new DerBitString(Convert.FromBase64String(value));
            }
        }

        //编码
        public override Asn1Object ToAsn1Object()
        {
            // This element order is what the private Asn1Sequence constructor expects at indexes
            // 0, 1 and 2.
            return new DerSequence(cert, signatureAlgorithm, signData);
        }

        //实例
        public new static SESSignInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        //实例
        public new static SESSignInfo GetInstance(object obj)
        {
            if (obj is SESSignInfo)
            {
                return (SESSignInfo)obj;
            }
            if (obj == null)
            {
                return null;
            }

            // Any other input must be readable as an ASN.1 sequence, and the constructor then
            // requires exactly three elements.
            return new SESSignInfo(Asn1Sequence.GetInstance(obj));
        }
        public SESSignInfo()
        {
        }
        private SESSignInfo(Asn1Sequence seq)
        {
            // A sequence of any other length is rejected before any field is assigned.
            if (seq.Count != 3)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }

            cert = (DerOctetString)Asn1OctetString.GetInstance(seq[0]);
            signatureAlgorithm = DerObjectIdentifier.GetInstance(seq[1]);
            signData = DerBitString.GetInstance(seq[2]);
        }

        public SESSignInfo(DerOctetString cert,
        DerObjectIdentifier signatureAlgorithm, DerBitString signData)
        {
            this.cert = cert;
            this.signatureAlgorithm = signatureAlgorithm;
            this.signData = signData;
        }

        public SESSignInfo(byte[] cert, String signatureAlgorithm,
             byte[] signData)
        {
            this.cert = new DerOctetString(cert);
            this.signatureAlgorithm = new DerObjectIdentifier(signatureAlgorithm);
            // Raw signature bytes become a bit string with no unused bits.
            this.signData = new DerBitString(signData);
        }


        /// <summary>
        /// Returns 0 on success, and also when root has no signInfo child, in which case no field
        /// changes. Returns 1 if any conversion throws; fields read before the failure keep their
        /// new values.
        /// </summary>
        public int LoadByXML(System.Xml.XmlElement root)
        {
            try
            {

                System.Xml.XmlElement esealEle = XmlUtil.GetElement(root, "signInfo");
                if(esealEle==null)
                {
                    return 0;
                }
                
                //签名所需公钥
                string elementText = XmlUtil.GetElementText(esealEle, "cert");
                cert = new DerOctetString(Convert.FromBase64String(elementText));
                //签名算法OID
                elementText = XmlUtil.GetElementText(esealEle, "signatureAlgorithm");
                    signatureAlgorithm = new DerObjectIdentifier(elementText);

                //签名值
                elementText = XmlUtil.GetElementText(esealEle, "signData");
                signData = new DerBitString(Convert.FromBase64String(elementText));
                
            }
            catch (Exception )
            {
                return 1;
            }
       
            return 0;
        }

        public System.Xml.XmlElement ToXML(System.Xml.XmlDocument xmlDoc)
        {

            // The element is created by xmlDoc but not attached to it; the caller must insert it.
            System.Xml.XmlElement root = xmlDoc.CreateElement("signInfo");
            System.Xml.XmlElement elementText = xmlDoc.CreateElement("cert");
            // Null fields become empty elements, so the output always has all three children.
            if (cert != null && cert.GetOctets() != null)
            {
                elementText.InnerText = Convert.ToBase64String(cert.GetOctets());
            }
            else
            {
                elementText.InnerText = "";
            }
            root.AppendChild(elementText);

            System.Xml.XmlElement oidEle = xmlDoc.CreateElement("signatureAlgorithm");
            if (signatureAlgorithm != null)
            {
                oidEle.InnerText = signatureAlgorithm.Id;
            }
            else
            {
                oidEle.InnerText = "";
            }
            root.AppendChild(oidEle);

            System.Xml.XmlElement signElementText = xmlDoc.CreateElement("signData");
            if (signData != null && signData.GetOctets() != null)
            {
                signElementText.InnerText = Convert.ToBase64String(signData.GetOctets());
            }
            else
            {
                signElementText.InnerText = "";
            }
            root.AppendChild(signElementText);

            return root;
        }
        /// <summary>
        /// 签名信息转换成字符串
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public string ToXMLString(System.Xml.XmlDocument xmlDoc)
        {
            // Unlike ToXML this has no null checks, so all three fields must be set or a
            // NullReferenceException is thrown.
            System.Xml.XmlElement root = xmlDoc.CreateElement("signInfo");
            System.Xml.XmlElement elementText = xmlDoc.CreateElement("cert");
            elementText.InnerText = Convert.ToBase64String(cert.GetOctets());
            root.AppendChild(elementText);

            System.Xml.XmlElement oidEle = xmlDoc.CreateElement("signatureAlgorithm");            
            oidEle.InnerText = signatureAlgorithm.Id;
            root.AppendChild(oidEle);

            System.Xml.XmlElement elementSignData = xmlDoc.CreateElement("signData");
            elementSignData.InnerText = Convert.ToBase64String(signData.GetOctets());
            root.AppendChild(elementSignData);
            
            // Only the markup string is returned; root stays detached from xmlDoc.
            return root.OuterXml;
        }

        /// <summary>
        /// 验证签名证书在指定时间是否有效
        /// </summary>
        /// <param name="tm">验证时间</param>
        /// <returns></returns>
        public bool VerifyCertVaild(DateTime tm)
        {
            try
            {
                // The stored bytes must be a certificate encoding that X509Certificate2 accepts;
                // parse errors go to the catch below.
                using (System.Security.Cryptography.X509Certificates.X509Certificate2 x509 =
                    new System.Security.Cryptography.X509Certificates.X509Certificate2(cert.GetOctets()))
                {
                    return SM2CertOper.VerifyCertValid(x509, tm);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing or unparsable certificate, is logged and
                // reported as an invalid certificate.
                MyLog.WritLog(e.Message + "\r\n");
                return false;
            }
        }

    }
}
