/*
 * Holds the property block of an electronic seal (type, name, certificate list and three
 * timestamps) as BouncyCastle ASN.1 objects, and converts it between DER, plain .NET values and
 * XML. Data comes in through the DER-parsing GetInstance path, one of the public constructors, the
 * property setters or LoadByXML. It goes out through ToAsn1Object, the getters, the Get methods or
 * ToXML/ToXMLString. Every one of these paths reads and writes the same six private fields, so a
 * value set by one path is seen by all the others. Certificates are stored as raw bytes inside
 * octet strings and are exposed as Base64 text, byte arrays or X509Certificate2 objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Zalriza.SESeal.Util;
using Zalriza.Common;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;

namespace Zalriza.SESeal.asn1
{
    /**
    * <pre>
    * SESESPropertyInfo ::= SEQUENCE {
    *    type    INTEGER，
    *    name    UTF8String, -- 印章名称,空表示无名章
    *    certList SEQUENCE OF OCTET STRING,-- 若是一证多印,有多个证书，中间用“||”分割
    *    createDate    UTCTime,
    *    validStart     UTCTime,
    *    validEnd     UTCTime
    * }
    * </pre>
    */
    [Serializable]
    public class SESESPropertyInfo : Asn1Encodable
    {
        /// <summary>
        /// The six fields map in order onto the SEQUENCE elements, and ToAsn1Object and the private
        /// sequence constructor both rely on that order, so they must change together. After the
        /// default constructor every field is null until something sets it.
        /// </summary>
        private DerInteger type;//印章类型
        private DerUtf8String name;//印章名称
        /// <summary>
        /// Each element is expected to be a DerOctetString holding one certificate's bytes; the
        /// readers below cast to that type and throw InvalidCastException on any other element.
        /// </summary>
        private Asn1Sequence certList;//印章证书
        private DerUtcTime createDate;//印章创建时间
        private DerUtcTime validStart;//印章有效期开始时间
        private DerUtcTime validEnd;//印章有效期结束时间

        /// <summary>
        /// Reads as 0 when no type was ever stored, so here an unset type cannot be told apart from
        /// an explicit 0.
        /// </summary>
        public int Type
        {
            get
            {
                if (type != null)
                    return (type.Value).IntValue;
                else
                    return 0;
            }
            set
            { type = new DerInteger(value); }
        }
        /// <summary>
        /// Reads as an empty string when unset; the setter always replaces the field with a new
        /// UTF8String.
        /// </summary>
        public string Name
        {
            get
            {
                if (name != null)
                    return name.GetString();
                else
                    return "";
            }
            set
            { name = new DerUtf8String(value); }
        }
        public List<string> CertList
        {
            get
            {
                // A missing sequence and an empty one both read as null rather than as an empty
                // list, so callers must null-check.
                if (certList == null || certList.Count <= 0)
                    return null;
                List<string> certList1 = new List<string>();
                for (int i = 0; i < certList.Count; i++)
                {
                    DerOctetString derOCS = (DerOctetString)certList.GetObjectAt(i);
                    // Each entry's bytes come back as Base64 text, the same form the setter
                    // accepts and the XML cert elements carry.
                    certList1.Add(Convert.ToBase64String(derOCS.GetOctets()));
                }
                return certList1;
            }
            set
            {
                // A null list clears the certificates, while an empty list stores an empty
                // sequence that the getter then reports as null.
                if (value != null)
                {
                    Asn1EncodableVector build = new Asn1EncodableVector();
                    for (int i = 0; i != value.Count; i++)
                    {
                        String s = value[i];
                        // Convert.FromBase64String throws FormatException on malformed text;
                        // certList is only replaced after the loop, so a bad entry leaves the old
                        // list in place.
                        build.Add(new DerOctetString(Convert.FromBase64String(s)));
                    }
                    this.certList = new DerSequence(build);
                }
                else
                {
                    this.certList = null;
                }
                
                }  
        }
        /// <summary>
        /// The three date properties share one pattern: when unset they read as the fixed year-1900
        /// fallback below, and on set they store a new UTCTime.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                // ToAdjustedDateTime expands the two-digit UTCTime year into a full year before
                // returning it.
                if (createDate != null)
                    return createDate.ToAdjustedDateTime();
                else
                    return new DateTime(1900,1,1);
            }
            set
            { createDate = new DerUtcTime(value); }
        }
        public DateTime ValidStart
        {
            get
            {
                if (validStart != null)
                    return validStart.ToAdjustedDateTime();
                else
                    return new DateTime(1900, 1, 1);
            }
            set
            { validStart = new DerUtcTime(value); }
        }
        public DateTime ValidEnd
        {
            get
            {
                if (validEnd != null)
                    return validEnd.ToAdjustedDateTime();
                else
                    return new DateTime(1900, 1, 1);
            }
            set
            { validEnd = new DerUtcTime(value); }
        }
        /// <summary>
        /// Fields go out in declaration order, and the private sequence constructor reads them back
        /// by the same indices 0 through 5.
        /// </summary>
        public override Asn1Object ToAsn1Object()
        {
            return new DerSequence(type, name, certList, createDate, validStart, validEnd);
        }
        /// <summary>
        /// Unwraps a tagged sequence, explicitly or implicitly tagged according to the flag, and
        /// hands it to the object overload.
        /// </summary>
        public static SESESPropertyInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }
        /// <summary>
        /// An existing instance is returned unchanged and null gives null; anything else must
        /// convert to a sequence through Asn1Sequence.GetInstance.
        /// </summary>
        public static SESESPropertyInfo GetInstance(object obj)
        {
            if (obj is SESESPropertyInfo) return (SESESPropertyInfo)obj;
            if (obj == null) return null;

            return new SESESPropertyInfo(Asn1Sequence.GetInstance(obj));
        }
        public SESESPropertyInfo()
        {
        }
        private SESESPropertyInfo(
        Asn1Sequence seq)
        {
            // Exactly six elements are required; a sequence of five or seven is rejected before
            // any field is assigned.
            if (seq.Count != 6)
            {
                throw new ArgumentException("Bad sequence size: "
                    + seq.Count);
            }

            // Each GetInstance checks the element's ASN.1 type, so a reordered or wrongly typed
            // element throws instead of loading.
            this.type = DerInteger.GetInstance(seq.GetObjectAt(0));
            this.name = DerUtf8String.GetInstance(seq.GetObjectAt(1));
            this.certList = Asn1Sequence.GetInstance(seq.GetObjectAt(2));
            this.createDate = DerUtcTime.GetInstance(seq.GetObjectAt(3));
            this.validStart = DerUtcTime.GetInstance(seq.GetObjectAt(4));
            this.validEnd = DerUtcTime.GetInstance(seq.GetObjectAt(5));

        }
        public SESESPropertyInfo(
            DerInteger type,
            DerUtf8String name,
            Asn1Sequence certList,
            DerUtcTime createDate,
            DerUtcTime validStart,
            DerUtcTime validEnd)
        {
            this.type = type;
            this.name = name;
            this.certList = certList;
            this.createDate = createDate;
            this.validStart = validStart;
            this.validEnd = validEnd;
        }
        /// <summary>
        /// certList must not be null; each byte array becomes one octet string without any check
        /// that it holds a valid certificate.
        /// </summary>
        public SESESPropertyInfo(
            int type,
            string name,
            byte[][] certList,
            DateTime createDate,
            DateTime validStart,
            DateTime validEnd)
        {
            Asn1EncodableVector build =new Asn1EncodableVector();
            for (int i = 0; i != certList.Length; i++)
            {
                build.Add(new DerOctetString(certList[i]));
            }
            this.type = new DerInteger(type);
            this.name = new DerUtf8String(name);
            this.certList = new DerSequence(build);
            this.createDate = new DerUtcTime(createDate);
            this.validStart = new DerUtcTime(validStart);
            this.validEnd = new DerUtcTime(validEnd);
        }
        /// <summary>
        /// Parses every stored entry into an X509Certificate2. If any entry fails to parse, or the
        /// list is missing, the exception is caught and the whole result is null rather than a
        /// partial list.
        /// </summary>
        public List<X509Certificate2> GetCertList()
        {
            try
            {
                if (certList.Count <= 0)
                    return null;
                List<X509Certificate2> certList1 = new List<X509Certificate2>();
                for (int i = 0; i < certList.Count; i++)
                {
                    DerOctetString derOCS = (DerOctetString)certList.GetObjectAt(i);
                    certList1.Add(new X509Certificate2(derOCS.GetOctets()));
                }
                return certList1;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the raw octets in stored order, or null for a missing or empty list, matching
        /// how the CertList getter treats emptiness.
        /// </summary>
        public byte[][] GetCertByteList()
        {
            if (certList == null || certList.Count <= 0)
                return null;
            byte[][] certList1 = new byte[certList.Count][];
            for (int i = 0; i < certList.Count; i++)
            {
                DerOctetString derOCS = (DerOctetString)certList.GetObjectAt(i);
                certList1[i] = derOCS.GetOctets();
            }
            return certList1;
        }

        /// <summary>
        /// Unlike the properties above, these Get methods use their fields directly with no
        /// fallback, so the field must be set before they are called.
        /// </summary>
        public Int64 GetPropertyType()
        {
            return type.Value.LongValue;
        }
        public string GetName()
        {
            return name.GetString();
        }
        public DateTime GetCreateDate()
        {
            return createDate.ToAdjustedDateTime();
        }
        public DateTime GetValidStart()
        {
            return validStart.ToAdjustedDateTime();
        }
        public DateTime GetValidEnd()
        {
            return validEnd.ToAdjustedDateTime();
        }

        /// <summary>
        /// 加载XML
        /// </summary>
        /// <param name="sealInfo"></param>
        /// <returns></returns>
        public int LoadByXML(XmlElement sealInfo)
        {
            // Returns 0 on success and 2 on any failure, including a caught exception. Fields
            // assigned before a failure keep their new values, so a failed load can leave the
            // object partly updated.
            try
            {
                // The standard element name is tried first, then an alternate tag; loading fails
                // only when both are absent.
                XmlElement element = XmlUtil.GetElement(sealInfo, "property");
                if (element == null)
                {
                    //兼容其他厂商的xml标签
                    element = XmlUtil.GetElement(sealInfo, "SESESPropertyInfo");
                    if (element == null)
                        return 2;
                }

                string type_str = XmlUtil.GetElementText(element, "type");
                if (string.IsNullOrEmpty(type_str))
                {
                    //兼容其他厂商的xml标签
                    type_str = XmlUtil.GetElementText(element, "sealType");
                    if (string.IsNullOrEmpty(type_str))
                        return 2;
                }

                // Int32.Parse throws on non-numeric or out-of-range text, and the outer catch logs
                // it and returns 2.
                this.type = new DerInteger(Int32.Parse(type_str));

                // Name is required just like type; the same string variable is reused for each
                // text value read below.
                type_str = XmlUtil.GetElementText(element, "name");
                if (string.IsNullOrEmpty(type_str))
                {
                    //兼容其他厂商的xml标签
                    type_str = XmlUtil.GetElementText(element, "sealName");
                    if (string.IsNullOrEmpty(type_str))
                        return 2;
                }
                this.name = new DerUtf8String(type_str);

                // The certificate list is optional: without a certList element the current
                // certList field is kept as it is.
                XmlElement list = XmlUtil.GetElement(element, "certList");
                if (list != null)
                {
                    ArrayList innerList = new ArrayList();
                    foreach (XmlNode childNode in list.ChildNodes)
                    {
                        // Children with empty text are skipped before any decoding.
                        if (!string.IsNullOrEmpty(childNode.InnerText))
                        {
                            innerList.Add(childNode.InnerText);
                        }
                    }
                    Asn1EncodableVector v = new Asn1EncodableVector();
                    for (int i = 0; i != innerList.Count; i++)
                    {
                        string s = (string)innerList[i];
                        try
                        {
                            // Each entry must be the Base64 form of a parseable certificate, and
                            // RawData takes its encoded bytes back out. A bad entry is logged and
                            // dropped, so three entries with one bad one give a two-element
                            // sequence and loading still succeeds.
                            X509Certificate2 publicKeyCert = new X509Certificate2(Convert.FromBase64String(s));
                            v.Add(new DerOctetString(publicKeyCert.RawData));
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("SESESPropertyInfo类中,函数LoadByXML异常:" + ex.Message);
                        }
                    }
                    this.certList = new DerSequence(v);
                }
                
                // Dates are optional and stay unchanged when absent. When present they must parse,
                // first with DateTime.TryParse under the current culture and then as an
                // eight-digit yyyyMMdd string, or the method returns 2.
                type_str = XmlUtil.GetElementText(element, "createDate");
                if (!string.IsNullOrEmpty(type_str))
                {
                    //兼容其他系统的代码
                    DateTime tmp;
                    bool bval = DateTime.TryParse(type_str, out tmp) || DateTime.TryParseExact(type_str, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out tmp);
                    if (!bval)
                        return 2;
                    this.createDate = new DerUtcTime(tmp);
                }

                type_str = XmlUtil.GetElementText(element, "validStart");
                if (!string.IsNullOrEmpty(type_str))
                {
                    //兼容其他系统的代码
                    DateTime tmp;
                    bool bval = DateTime.TryParse(type_str, out tmp) || DateTime.TryParseExact(type_str, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out tmp);
                    if (!bval)
                        return 2;
                    this.validStart = new DerUtcTime(tmp);
                }

                type_str = XmlUtil.GetElementText(element, "validEnd");
                if (!string.IsNullOrEmpty(type_str))
                {
                    //兼容其他系统的代码
                    DateTime tmp;
                    bool bval = DateTime.TryParse(type_str, out tmp) || DateTime.TryParseExact(type_str, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out tmp);
                    if (!bval)
                        return 2;
                    this.validEnd = new DerUtcTime(tmp);
                }
            }
            catch (Exception ex2)
            {
                MyLog.WritLog("SESESPropertyInfo类中,函数LoadByXML异常:" + ex2.Message);
                return 2;
            }
            return 0;
        }
        /// <summary>
        /// Builds the same tree as ToXML but returns it as text; the wrapper tags are added by
        /// hand, so root itself is never attached to xmlDoc.
        /// </summary>
        public string ToXMLString(XmlDocument xmlDoc)
        {
            XmlElement root = xmlDoc.CreateElement("property");

            XmlElement e1 = xmlDoc.CreateElement("type");
            // type and name must be set, because unlike the dates they have no null guard here.
            e1.InnerText = (type.Value).ToString();
            root.AppendChild(e1);

            XmlElement e2 = xmlDoc.CreateElement("name");
            e2.InnerText = name.GetString();
            root.AppendChild(e2);

            XmlElement e3 = xmlDoc.CreateElement("certList");
            // A null certList still produces an empty certList element rather than leaving it out.
            for (int i = 0; certList != null && i < certList.Count; i++)
            {
                XmlElement e21 = xmlDoc.CreateElement("cert");
                DerOctetString derOCS = (DerOctetString)certList.GetObjectAt(i);
                e21.InnerText = Convert.ToBase64String(derOCS.GetOctets());
                e3.AppendChild(e21);
            }
            root.AppendChild(e3);

            XmlElement e4 = xmlDoc.CreateElement("createDate");
            // An unset date is written as empty text, which LoadByXML treats as absent when the
            // XML is read back.
            e4.InnerText = createDate == null ? "" : createDate.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e4);

            XmlElement e5 = xmlDoc.CreateElement("validStart");
            e5.InnerText = validStart == null ? "" : validStart.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e5);

            XmlElement e6 = xmlDoc.CreateElement("validEnd");
            e6.InnerText = validEnd == null ? "" : validEnd.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e6);

            return "<property>" + root.InnerXml + "</property>";
        }
        /// <summary>
        /// The returned element is not attached to xmlDoc; the caller must append it to a parent to
        /// place it in the document.
        /// </summary>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement root = xmlDoc.CreateElement("property");

            XmlElement e1 = xmlDoc.CreateElement("type");
            e1.InnerText = (type.Value).ToString();
            root.AppendChild(e1);

            XmlElement e2 = xmlDoc.CreateElement("name");
            e2.InnerText = name.GetString();
            root.AppendChild(e2);

            XmlElement e3 = xmlDoc.CreateElement("certList");
            for (int i = 0; certList != null && i < certList.Count; i++)
            {
                XmlElement e21 = xmlDoc.CreateElement("cert");
                DerOctetString derOCS = (DerOctetString)certList.GetObjectAt(i);
                e21.InnerText = Convert.ToBase64String(derOCS.GetOctets());
                e3.AppendChild(e21);
            }
            root.AppendChild(e3);

            XmlElement e4 = xmlDoc.CreateElement("createDate");
            e4.InnerText = createDate == null ? "" : createDate.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e4);

            XmlElement e5 = xmlDoc.CreateElement("validStart");
            e5.InnerText = validStart == null ? "" : validStart.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e5);

            XmlElement e6 = xmlDoc.CreateElement("validEnd");
            e6.InnerText = validEnd == null ? "" : validEnd.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            root.AppendChild(e6);

            return root;
        }
    }
}
