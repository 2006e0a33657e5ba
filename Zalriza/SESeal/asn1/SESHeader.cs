/*
 * Holds the seal header (an IA5String identifier, an integer version and an IA5String maker
 * identifier) and converts it between DER, plain properties and a header XML element. The private
 * sequence constructor and ToAsn1Object use the same three-element order, and LoadByXML and the
 * XML writers use the same child tag names, so each pair reads back what the other writes.
 */
using System;
using System.Xml;
using Zalriza.Common;
using Org.BouncyCastle.Asn1;

namespace Zalriza.SESeal.asn1
{
    /**
     * <pre>
     * SESHeader ::= SEQUENCE {
     *    sesID    IA5String
     *    version  INTEGER,
     *    makerid  IA5String
     * }
     * </pre>
     */
    [Serializable]
    public class SESHeader
       : Asn1Encodable
    {
        /// <summary>
        /// All three fields are null until set by a constructor, a property setter or LoadByXML.
        /// </summary>
        private DerIA5String sesID;
        private DerInteger version;
        private DerIA5String makerid;
        public string SesID
        {
            get
            {
                if (sesID != null)
                    return sesID.GetString();
                else
                    return "";
            }
            set
            { sesID = new DerIA5String(value); }
        }
        /// <summary>
        /// Reads as 1 when no version is stored. The XML writers go through this property, so a
        /// header with no version is written out as version 1.
        /// </summary>
        public int Version
        {
            get
            {
                if (version != null)
                    return (version.Value).IntValue;
                else
                    return 1;
            }
            set
            { version = new DerInteger(value); }
        }
        public string Makerid
        {
            get
            {
                if (makerid != null)
                    return makerid.GetString();
                else
                    return "";
            }
            set
            { makerid = new DerIA5String(value); }
        }
        public SESHeader()
        {
        }
        public override Asn1Object ToAsn1Object()
        {
            return new DerSequence(sesID, version, makerid);
        }
        /// <summary>
        /// Unwraps a tagged sequence and passes it to the object overload, which returns an
        /// existing instance unchanged and returns null for null.
        /// </summary>
        public static SESHeader GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }
        public static SESHeader GetInstance(object obj)
        {
            if (obj is SESHeader) return (SESHeader)obj;
            if (obj == null) return null;

            return new SESHeader(Asn1Sequence.GetInstance(obj));
        }
        private SESHeader(
        Asn1Sequence seq)
        {
            // Exactly three elements are required; each GetInstance below then checks that
            // element's type.
            if (seq.Count != 3)
            {
                throw new ArgumentException("Bad sequence size: "
                    + seq.Count);
            }

            this.sesID = DerIA5String.GetInstance(seq.GetObjectAt(0));
            this.version = DerInteger.GetInstance(seq.GetObjectAt(1));
            this.makerid = DerIA5String.GetInstance(seq.GetObjectAt(2));

        }
        public SESHeader(
            DerIA5String sesID,
            DerInteger version,
            DerIA5String makerid)
        {
            this.sesID = sesID;
            this.version = version;
            this.makerid = makerid;
        }
        public SESHeader(
            string sesID,
            int version,
            string makerid)
        {
            this.sesID = new DerIA5String(sesID);
            this.version = new DerInteger(version);
            this.makerid = new DerIA5String(makerid);
        }
        /// <summary>
        /// 加载XML
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public int LoadByXML(XmlElement root)
        {
            // Returns 0 on success and 2 when the header element or any of its three children is
            // missing or empty. Returns 1 when an exception is caught. Fields set before a failure
            // stay set.
            try
            {
                XmlElement sesHeadeEle = XmlUtil.GetElement(root, "header");
                if (sesHeadeEle == null)
                    return 2;

                string sesIDStr = XmlUtil.GetElementText(sesHeadeEle, "sesID");
                if (string.IsNullOrEmpty(sesIDStr))
                    return 2;
                this.sesID = new DerIA5String(sesIDStr);

                sesIDStr = XmlUtil.GetElementText(sesHeadeEle, "version");
                if (string.IsNullOrEmpty(sesIDStr))
                    return 2;
                // The text is parsed as a 16-bit integer, so non-numeric text or a value outside
                // −32768 to 32767 throws and the method returns 1; for example "3" stores version
                // 3.
                this.version = new DerInteger((Int32)(Convert.ToInt16(sesIDStr)));

                sesIDStr = XmlUtil.GetElementText(sesHeadeEle, "makerid");
                if (string.IsNullOrEmpty(sesIDStr))
                    return 2;
                this.makerid = new DerIA5String(sesIDStr);
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESHeader类中,函数LoadByXML异常:" + ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Produces the same content as ToXML, as text. sesID and makerid are used without a null
        /// check and must be set, while version falls back to 1 through the property.
        /// </summary>
        public string ToXMLString(XmlDocument xmlDoc)
        {
            XmlElement head = xmlDoc.CreateElement("header");

            XmlElement shead1 = xmlDoc.CreateElement("sesID");
            shead1.InnerText = sesID.GetString();
            head.AppendChild(shead1);

            XmlElement shead2 = xmlDoc.CreateElement("version");
            shead2.InnerText = Version.ToString();
            head.AppendChild(shead2);

            XmlElement shead3 = xmlDoc.CreateElement("makerid");
            shead3.InnerText = makerid.GetString();
            head.AppendChild(shead3);

            return "<header>" + head.InnerXml + "</header>";
        }
        /// <summary>
        /// The returned element is not attached to xmlDoc; the caller appends it.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement head = xmlDoc.CreateElement("header");

            XmlElement shead1 = xmlDoc.CreateElement("sesID");
            shead1.InnerText = sesID.GetString();
            head.AppendChild(shead1);

            XmlElement shead2 = xmlDoc.CreateElement("version");
            shead2.InnerText = Version.ToString();
            head.AppendChild(shead2);

            XmlElement shead3 = xmlDoc.CreateElement("makerid");
            shead3.InnerText = makerid.GetString();
            head.AppendChild(shead3);

            return head;
        }
    }
}
