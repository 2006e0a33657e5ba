/*
 * Pairs a seal's info part with its signature part and converts the pair between a two-element DER
 * sequence and XML. Loading passes a raw or Base64 XML string, or an already parsed element, to
 * the two sub-objects' own LoadByXML methods, seal info first and signature second, with a
 * separate return code for each failure. The default constructor creates both sub-objects so the
 * loaders have something to call into; the two-argument constructor uses whatever the caller
 * passes. seSealData keeps the loaded source text, while GetSESealData and ToXMLString rebuild XML
 * from the current sub-objects.
 */
using System;
using System.Xml;
using Zalriza.Common;
using Org.BouncyCastle.Asn1;

namespace Zalriza.SESeal.asn1
{
    /**
     * <pre>
     * SESSeal ::= SEQUENCE{
     *    eseaInfo   SESealInfo，
     *    signInfo   SignInfo
     * }
     * </pre>
     */
    [Serializable]
    public class SESSeal
       : Asn1Encodable
    {
        /// <summary>
        /// These public fields are the same objects the Get/Set accessors below return and replace.
        /// </summary>
        public SESSealInfo esealInfo;
        public SESSignInfo signInfo;
        public string seSealData;

        public SESSealInfo GetSealInfo()
        {
            return esealInfo;
        }
        public void SetSealInfo(SESSealInfo sealInfo)
        {
            esealInfo = sealInfo;
        }
        public SESSignInfo GetSignInfo()
        {
            return signInfo;
        }
        public void SetSignInfo(SESSignInfo signInfo)
        {
            this.signInfo = signInfo;
        }
        /// <summary>
        /// Rebuilds the XML on each call from the current sub-objects, so after any change it can
        /// differ from seSealData.
        /// </summary>
        public string GetSESealData()
        {
            return ToXMLString();
        }

        /// <summary>
        /// The order matches the private sequence constructor: seal info at index 0, signature at
        /// index 1.
        /// </summary>
        public override Asn1Object ToAsn1Object()
        {
            return new DerSequence(esealInfo, signInfo);
        }
        public static SESSeal GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }
        public SESSeal()
        {
            esealInfo = new SESSealInfo();
            signInfo = new SESSignInfo();
        }
        public static SESSeal GetInstance(object obj)
        {
            if (obj is SESSeal) return (SESSeal)obj;
            if (obj == null) return null;

            return new SESSeal(Asn1Sequence.GetInstance(obj));
        }

        private SESSeal(
        Asn1Sequence seq)
        {
            // Exactly two elements are required; each one is parsed by its own type's GetInstance.
            if (seq.Count != 2)
            {
                throw new ArgumentException("Bad sequence size: "
                    + seq.Count);
            }

            this.esealInfo = SESSealInfo.GetInstance(seq.GetObjectAt(0));
            this.signInfo = SESSignInfo.GetInstance(seq.GetObjectAt(1));
        }

        public SESSeal(
            SESSealInfo esealInfo,
            SESSignInfo signInfo)
        {
            this.esealInfo = esealInfo;
            this.signInfo = signInfo;
        }
        /// <summary>
        /// Calls the three-argument string loader with isBlock set to 0.
        /// </summary>
        public int LoadByXML(string sealData, XmlElement wmEle)
        {
            return LoadByXML(sealData, wmEle, 0);
        }

        /// <summary>
        /// Base64 加载Xml  
        /// </summary>
        /// <param name="sealDataBase64"></param>
        /// <param name="wmEle"></param>
        /// <param name="isBlock"></param>
        /// <returns></returns>
        public int LoadByBase64XML(string sealDataBase64, XmlElement wmEle, int isBlock)
        {
            // Return codes are 0 for success, 3 when seal info fails, 4 when signature info fails,
            // and 9 for any exception, such as bad Base64 or malformed XML. seSealData is stored
            // only on success and keeps the Base64 form, not the decoded text.
            try
            {
                byte[] base64bytes = Convert.FromBase64String(sealDataBase64);
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities named
                // in the input.
                xmlDoc.XmlResolver = null;
                // The decoded bytes are read as UTF-8 before parsing.
                xmlDoc.LoadXml(System.Text.Encoding.UTF8.GetString(base64bytes));
                XmlElement documentElement = xmlDoc.DocumentElement;
                // Seal info is loaded before signature info, so a document that fails both returns
                // 3 and the signature step never runs.
                if (this.esealInfo.LoadByXML(documentElement, wmEle, isBlock) > 0)
                {
                    return 3;
                }
                else if (this.signInfo.LoadByXML(documentElement) > 0)
                {
                    return 4;
                }
                this.seSealData = sealDataBase64;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }


        public int LoadByXML(string sealData, XmlElement wmEle, int isBlock)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(sealData);
                XmlElement documentElement = xmlDoc.DocumentElement;
                if (this.esealInfo.LoadByXML(documentElement, wmEle, isBlock) > 0)
                {
                    return 3;
                }
                else if (this.signInfo.LoadByXML(documentElement) > 0 && !string.IsNullOrEmpty(XmlUtil.GetElementText(documentElement, "signData")))
                {
                    return 4;
                }
                // Stores the raw XML text, not Base64.
                this.seSealData = sealData;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }

        /// <summary>
        /// Works on an already parsed tree. It looks for an eseal child, the tag that
        /// ToXML(XmlDocument) writes, and returns 2 if it is absent. This path does not update
        /// seSealData.
        /// </summary>
        public int LoadByXML(XmlElement documentElement, XmlElement wmEle, int isBlock)
        {
            try
            {
                XmlElement sealEle = XmlUtil.GetElement(documentElement, "eseal");
                if (sealEle == null)
                    return 2;

                if (this.esealInfo.LoadByXML(sealEle, wmEle, isBlock) > 0)
                {
                    return 3;
                }
                else if (this.signInfo.LoadByXML(sealEle) > 0)
                {
                    return 4;
                }
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }


        public int LoadByOldSESealXML(string xmlData)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlData);
                if (esealInfo == null) esealInfo = new SESSealInfo();
                if (signInfo == null) signInfo = new SESSignInfo();
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSeal类中,函数LoadByXML异常:" + ex.Message);
                return 9;
            }
            return 0;
        }

        public string ToOldSESealXMLString()
        {
            return "";
        }
        /// <summary>
        /// The element belongs to a private document, so it must be imported before it is added to
        /// another document.
        /// </summary>
        public XmlElement ToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement("SESeal");
            root.AppendChild(esealInfo.ToXML(xmlDoc));
            root.AppendChild(signInfo.ToXML(xmlDoc));
            return root;
        }

        /// <summary>
        /// Writes the tag eseal, which LoadByXML(XmlElement, ...) looks for, whereas the
        /// parameterless ToXML and ToXMLString write SESeal.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement root = xmlDoc.CreateElement("eseal");
            root.AppendChild(esealInfo.ToXML(xmlDoc));
            root.AppendChild(signInfo.ToXML(xmlDoc));
            return root;
        }

        public string ToXMLString()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root = xmlDoc.CreateElement("SESeal");
            root.AppendChild(esealInfo.ToXML(xmlDoc));
            root.AppendChild(signInfo.ToXML(xmlDoc));
            xmlDoc.AppendChild(root);
            // root is attached to xmlDoc, but the returned text wraps root's InnerXml in
            // hand-written SESeal tags.
            string ret = "<SESeal>" + root.InnerXml + "</SESeal>";
            return ret;
        }
    }
}
