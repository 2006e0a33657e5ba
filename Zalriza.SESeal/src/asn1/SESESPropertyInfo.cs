/*
 * Models a seal's property record as a six-element DER sequence built with BouncyCastle types: an
 * integer type, a UTF-8 name, a sequence of octet strings holding certificates, and three UTCTime
 * dates. An object can be built from typed ASN.1 parts, from plain .NET values, from an existing
 * sequence through GetInstance, or from a property or SESESPropertyInfo XML element through
 * LoadByXML. ToAsn1Object, ToXML and ToXMLString write it back out. All of these share the six
 * private fields, so a setter, a constructor or LoadByXML changes what every later getter and
 * encoder sees. The properties substitute defaults for unset fields, but the Get* methods and XML
 * writers read type and name directly and need them set first.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    /// <summary>
    /// 印章属性信息
    /// </summary>
    [Serializable]
    public class SESESPropertyInfo : Asn1Encodable
    {
        /// <summary>
        /// 印章类型
        /// </summary>
        private DerInteger type;
        /// <summary>
        /// 印章名称
        /// </summary>
        private DerUtf8String name;
        /// <summary>
        /// 印章的证书列表（签章证书）
        /// </summary>
        private Asn1Sequence certList;
        /// <summary>
        /// 印章创建日期
        /// </summary>
        private DerUtcTime createDate;
        /// <summary>
        /// 印章有效起始日期
        /// </summary>
        private DerUtcTime validStart;
        /// <summary>
        /// 印章有效截至日期
        /// </summary>
        private DerUtcTime validEnd;

        /// <summary>
        /// 印章类型
        /// </summary>
        public int Type
        {
            get
            {
                // An unset type reads as 0; a set one is narrowed to int through IntValue.
                return type == null ? 0 : type.Value.IntValue;
            }
            set
            {
                // Each set replaces the DER object instead of changing the existing one.
                type = new DerInteger(value);
            }
        }

        /// <summary>
        /// 印章名称
        /// </summary>
        public string Name
        {
            get
            {
                // An unset name reads as an empty string, not null.
                return name == null ? "" : name.GetString();
            }
            set
            {
                name = new DerUtf8String(value);
            }
        }

        /// <summary>
        /// 印章的证书列表（签章证书）
        /// </summary>
        public List<string> CertList
        {
            get
            {
                // An unset field and an empty sequence both give null rather than an empty list,
                // so callers must check for null.
                if (certList == null || certList.Count <= 0)
                {
                    return null;
                }
                List<string> certsList = new List<string>();
                for (int i = 0; i < certList.Count; i++)
                {
                    // Each element must be an octet string; any other element type makes the cast
                    // throw InvalidCastException.
                    DerOctetString octets = (DerOctetString)certList[i];
                    // Each certificate comes back as the Base64 text of its raw octets, the same
                    // text that ToXML writes inside each cert element.
                    certsList.Add(Convert.ToBase64String(octets.GetOctets()));
                }
                return certsList;
            }
            set
            {
                if (value != null)
                {
                    var vector = new Asn1EncodableVector();
                    // Every string must be valid Base64; otherwise FormatException is thrown
                    // before certList is assigned, so the old list is kept.
                    for (int i = 0; i != value.Count; i++)
                    {
                        string strCert = value[i];
                        vector.Add(
                            new DerOctetString(Convert.FromBase64String(strCert)));
                    }
                    // An empty input list is stored as an empty sequence, which the getter then
                    // reads back as null.
                    certList = new DerSequence(vector);
                }
                else
                {
                    certList = null;
                }
            }
        }

        /// <summary>
        /// 印章创建日期
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                // An unset date reads as 1900-01-01; a set one is expanded from UTCTime's
                // two-digit year to a full year.
                return createDate == null ? new DateTime(1900, 1, 1) : createDate.ToAdjustedDateTime();
            }
            set
            {
                // UTCTime holds only a two-digit year, so only dates from 1950 through 2049
                // round-trip through the encoding.
                createDate = new DerUtcTime(value);
            }
        }

        /// <summary>
        /// 印章有效起始日期
        /// </summary>
        public DateTime ValidStart
        {
            get
            {
                return validStart == null ? new DateTime(1900, 1, 1) : validStart.ToAdjustedDateTime();
            }
            set
            {
                validStart = new DerUtcTime(value);
            }
        }

        /// <summary>
        /// 印章有效截至日期
        /// </summary>
        public DateTime ValidEnd
        {
            get
            {
                return validEnd == null ? new DateTime(1900, 1, 1) : validEnd.ToAdjustedDateTime();
            }
            set
            {
                validEnd = new DerUtcTime(value);
            }
        }

        public override Asn1Object ToAsn1Object()
        {
            // This field order is the wire order and must match the indexes read in the private
            // sequence constructor.
            return new DerSequence(type, name, certList, createDate, validStart, validEnd);
        }

        public new static SESESPropertyInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            // Unwraps the tagged object as a sequence, using explicit or implicit tagging as the
            // flag says, and then decodes it like any other sequence.
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        public static new SESESPropertyInfo GetInstance(object obj)
        {
            // An existing instance is returned as is and null passes through; anything else must
            // convert to a sequence, or Asn1Sequence.GetInstance throws.
            if (obj is SESESPropertyInfo)
            {
                return (SESESPropertyInfo)obj;
            }
            if (obj == null)
            {
                return null;
            }
            return new SESESPropertyInfo(Asn1Sequence.GetInstance(obj));
        }


        /// <summary>
        /// Leaves all six fields null, so the properties return their defaults until values are set
        /// or loaded.
        /// </summary>
        public SESESPropertyInfo()
        {

        }

        private SESESPropertyInfo(Asn1Sequence seq)
        {
            // Exactly six elements are required; any other count is rejected before any field is
            // assigned.
            if (seq.Count != 6)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }
            // Meaning comes only from position, and each GetInstance call throws if the element at
            // that index has the wrong type.
            type = DerInteger.GetInstance(seq[0]);
            name = DerUtf8String.GetInstance(seq[1]);
            certList = Asn1Sequence.GetInstance(seq[2]);
            createDate = DerUtcTime.GetInstance(seq[3]);
            validStart = DerUtcTime.GetInstance(seq[4]);
            validEnd = DerUtcTime.GetInstance(seq[5]);
        }

        public SESESPropertyInfo
            (
                DerInteger type,
                DerUtf8String name,
                Asn1Sequence certList,
                DerUtcTime createDate,
                DerUtcTime validStart,
                DerUtcTime validEnd)
        {
            // The objects are stored as given, nulls included, with no checks.
            this.type = type;
            this.name = name;
            this.certList = certList;
            this.createDate = createDate;
            this.validStart = validStart;
            this.validEnd = validEnd;
        }

        /// <summary>
        /// SESESPropertyInfo构造函数
        /// </summary>
        /// <param name="type">印章类型</param>
        /// <param name="name">印章名称</param>
        /// <param name="certList">印章的证书列表</param>
        /// <param name="createDate">印章创建日期</param>
        /// <param name="validStart">印章有效起始日期</param>
        /// <param name="validEnd">印章有效截至日期</param>
        public SESESPropertyInfo(int type, string name, byte[][] certList,
            DateTime createDate, DateTime validStart, DateTime validEnd)
        {
            // certList must not be null, or Length throws; each byte array is wrapped as given,
            // with no certificate parsing, unlike LoadByXML.
            var vector = new Asn1EncodableVector();
            for (int i = 0; i != certList.Length; i++)
            {
                vector.Add(
                    new DerOctetString(certList[i]));
            }
            this.type = new DerInteger(type);
            this.name = new DerUtf8String(name);
            this.certList = new DerSequence(vector);
            this.createDate = new DerUtcTime(createDate);
            this.validStart = new DerUtcTime(validStart);
            this.validEnd = new DerUtcTime(validEnd);
        }

        #region 取属性值

        /// <summary>
        /// 获取印章的证书
        /// </summary>
        /// <returns>印章的证书</returns>
        public List<X509Certificate2> GetCertList()
        {
            // Any failure, such as a null field, a non-octet element or bytes that are not a
            // certificate, is caught, and the method returns null, so one bad entry discards the
            // whole list.
            List<X509Certificate2> list = null;
            try
            {
                // An empty sequence also gives null.
                if (certList.Count <= 0)
                {
                    return null;
                }
                List<X509Certificate2> certsList = new List<X509Certificate2>();
                for (int i = 0; i < certList.Count; i++)
                {
                    DerOctetString octets = (DerOctetString)certList[i];
                    certsList.Add(new X509Certificate2(octets.GetOctets()));
                }
                list = certsList;
            }
            catch (Exception ex)
            {
                list = null;
            }
            return list;
        }

        /// <summary>
        /// 获取印章的证书
        /// </summary>
        /// <returns>印章的证书</returns>
        public byte[][] GetCertByteList()
        {
            // Returns the raw octets in sequence order, with the same null result for an unset or
            // empty list.
            if (certList == null || certList.Count <= 0)
            {
                return null;
            }
            byte[][] certByteList = new byte[certList.Count][];

            for (int i = 0; i < certList.Count; i++)
            {
                DerOctetString octets = (DerOctetString)certList[i];
                certByteList[i] = octets.GetOctets();
            }
            return certByteList;
        }

        /// <summary>
        /// 获取印章类型
        /// </summary>
        /// <returns>印章类型</returns>
        public long GetPropertyType()
        {
            // Unlike the Type property, there is no default here, so an unset type throws.
            return type.Value.LongValue;
        }

        /// <summary>
        /// 获取印章名称
        /// </summary>
        /// <returns>印章名称</returns>
        public string GetName()
        {
            // Throws when name is unset, where the Name property would return an empty string.
            return name.GetString();
        }

        /// <summary>
        /// 获取印章创建日期
        /// </summary>
        /// <returns>印章创建日期</returns>
        public DateTime GetCreateDate()
        {
            // No 1900-01-01 fallback here, unlike CreateDate; the same holds for the two validity
            // getters below.
            return createDate.ToAdjustedDateTime();
        }

        /// <summary>
        /// 获取印章有效起始日期
        /// </summary>
        /// <returns>印章有效起始日期</returns>
        public DateTime GetValidStart()
        {
            return validStart.ToAdjustedDateTime();
        }

        /// <summary>
        /// 获取印章有效截至日期
        /// </summary>
        /// <returns>印章有效截至日期</returns>
        public DateTime GetValidEnd()
        {
            return validEnd.ToAdjustedDateTime();
        }
        #endregion

        /// <summary>
        /// 从签章XML中使用一个&lt;property&gt;或&lt;SESESPropertyInfo&gt;
        /// 元素值加载出一个完整的印章属性信息.
        /// </summary>
        /// <param name="sealInfo">签章XML</param>
        /// <returns>2: 缺少必要元素或元素值无效(发生异常时也返回2) 0: 成功</returns>
        public int LoadByXML(XmlElement sealInfo)
        {
            // Every exception is caught and turned into 2, but fields assigned before the failure
            // keep their new values, so a failed load can leave the object partly updated.
            try
            {
                // A property child element is tried first, and SESESPropertyInfo is used only when
                // it is absent.
                XmlElement esESPropertyInfo = XmlUtil.GetElement(sealInfo, "property");
                if (esESPropertyInfo == null)
                {
                    esESPropertyInfo = XmlUtil.GetElement(sealInfo, "SESESPropertyInfo");
                    if (esESPropertyInfo == null)
                    {
                        return 2;
                    }
                }
                // 加载印章类型.
                string value = XmlUtil.GetElementText(esESPropertyInfo, "type");
                // The type and sealType element names are accepted, in that order; if neither has
                // text the load stops before any field changes.
                if (string.IsNullOrEmpty(value))
                {
                    value = XmlUtil.GetElementText(esESPropertyInfo, "sealType");
                    if (string.IsNullOrEmpty(value))
                    {
                        return 2;
                    }
                }
                // int.Parse throws on text that is not a number or does not fit in an int, and the
                // outer catch turns that into 2.
                this.type = new DerInteger(int.Parse(value));
                // 加载印章名称.
                value = XmlUtil.GetElementText(esESPropertyInfo, "name");
                if (string.IsNullOrEmpty(value))
                {
                    // The name is required, with the same fallback from name to sealName.
                    value = XmlUtil.GetElementText(esESPropertyInfo, "sealName");
                    if (string.IsNullOrEmpty(value))
                    {
                        return 2;
                    }
                }
                this.name = new DerUtf8String(value);

                // 加载印章的证书列表（签章证书）
                XmlElement certs = XmlUtil.GetElement(esESPropertyInfo, "certList");
                // The certificate list is optional; without a certList element the existing
                // certList stays unchanged.
                if (certs != null)
                {
                    System.Collections.ArrayList certArray = new System.Collections.ArrayList();

                    // Every child node with non-empty text is taken as a certificate, whatever its
                    // element name.
                    foreach (XmlNode certNote in certs.ChildNodes)
                    {
                        if (!string.IsNullOrEmpty(certNote.InnerText))
                        {
                            certArray.Add(certNote.InnerText);
                        }
                    }
                    Asn1EncodableVector v = new Asn1EncodableVector();

                    for (int i = 0; i != certArray.Count; i++)
                    {
                        string cert = (string)certArray[i];
                        try
                        {
                            // Each entry must be Base64 that parses as a certificate, and what is
                            // stored is that certificate's RawData rather than the decoded text.
                            X509Certificate2 oCert = new X509Certificate2(Convert.FromBase64String(cert));
                            v.Add(new DerOctetString(oCert.RawData));
                        }
                        catch (Exception ex)
                        {
                            MyLog.WritLog("SESESPropertyInfo类中,函数LoadByXML, 解析证书异常:" + ex.Message);
                            // One bad certificate ends the load with 2 before certList is
                            // assigned, but type and name have already been replaced.
                            return 2;
                        }
                    }
                    // A certList element with no usable children gives an empty sequence.
                    this.certList = new DerSequence(v);
                }

                // 加载印章创建日期.
                value = XmlUtil.GetElementText(esESPropertyInfo, "createDate");
                // The dates are optional; a missing or empty element leaves that field as it was.
                if (string.IsNullOrEmpty(value) == false)
                {
                    DateTime dtTemp;
                    // A general DateTime.TryParse is tried first, then an exact eight-digit
                    // yyyyMMdd form; text that fits neither returns 2.
                    if (!DateTime.TryParse(value, out dtTemp) && !DateTime.TryParseExact(value, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dtTemp))
                    {
                        return 2;
                    }
                    this.createDate = new DerUtcTime(dtTemp);
                }

                // 加载印章有效起始日期.
                value = XmlUtil.GetElementText(esESPropertyInfo, "validStart");
                if (string.IsNullOrEmpty(value) == false)
                {
                    DateTime dtTemp;
                    // The same two parse attempts are used for the start of validity.
                    if (!DateTime.TryParse(value, out dtTemp) && !DateTime.TryParseExact(value, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dtTemp))
                    {
                        return 2;
                    }
                    this.validStart = new DerUtcTime(dtTemp);
                }

                // 加载印章有效截至日期.
                value = XmlUtil.GetElementText(esESPropertyInfo, "validEnd");
                if (string.IsNullOrEmpty(value) == false)
                {
                    DateTime dtTemp;
                    // The same two parse attempts are used for the end of validity.
                    if (!DateTime.TryParse(value, out dtTemp) && !DateTime.TryParseExact(value, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dtTemp))
                    {
                        return 2;
                    }
                    this.validEnd = new DerUtcTime(dtTemp);
                }
                
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESPropertyInfo类中,函数LoadByXML异常:" + ex.Message);
                return 2;
            }
            // 0 is returned only after type and name have both been loaded and every certificate
            // and date that is present has parsed.
            return 0;
        }

        /// <summary>
        /// 打包成一个&lt;property&gt;元素的XML字符串.
        /// </summary>
        /// <param name="xmlDoc">XML文档类对象</param>
        /// <returns>&lt;property&gt;元素的XML字符串</returns>
        public string ToXMLString(XmlDocument xmlDoc)
        {
            // 构建document根节点
            XmlElement element = xmlDoc.CreateElement("property");

            // 增加印章<type>印章类型</type>
            XmlElement subElement = xmlDoc.CreateElement("type");
            // type and name are used without null checks, so both must be set before this is
            // called.
            subElement.InnerText = (type.Value).ToString();
            element.AppendChild(subElement);

            // 增加印章<name>印章名称</name>
            subElement = xmlDoc.CreateElement("name");
            subElement.InnerText = name.GetString(); ;
            element.AppendChild(subElement);

            // 增加印章的证书列表（签章证书）
            subElement = xmlDoc.CreateElement("certList");
            // A null certList gives an empty certList element rather than leaving it out.
            for (int i = 0; certList != null && i < certList.Count; i++)
            {
                XmlElement cert = xmlDoc.CreateElement("cert");
                DerOctetString octets = (DerOctetString)certList[i];
                cert.InnerText = Convert.ToBase64String(octets.GetOctets());
                subElement.AppendChild(cert);
            }
            element.AppendChild(subElement);

            // 增加印章创建日期<createDate>印章创建日期</createDate>
            subElement = xmlDoc.CreateElement("createDate");
            // An unset date is written as an empty element; a set one is written as yyyy-MM-dd
            // HH:mm:ss with no zone information.
            subElement.InnerText = createDate == null ? "" : createDate.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            element.AppendChild(subElement);

            // 增加印章有效起始日期<validStart>印章有效起始日期</validStart>
            subElement = xmlDoc.CreateElement("validStart");
            subElement.InnerText = validStart == null ? "" : validStart.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            element.AppendChild(subElement);

            // 增加印章有效截至日期<validEnd>印章有效截至日期</validEnd>
            subElement = xmlDoc.CreateElement("validEnd");
            subElement.InnerText = validEnd == null ? "" : validEnd.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            element.AppendChild(subElement);

            // The string is built by wrapping InnerXml in literal property tags; the element is
            // created by xmlDoc but never attached to it.
            return "<property>" + element.InnerXml + "</property>";
        }

        /// <summary>
        /// 打包成一个&lt;property&gt;XML元素节点.
        /// </summary>
        /// <param name="xmlDoc">XML文档类对象</param>
        /// <returns>&lt;property&gt;XML元素节点</returns>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            // 构建document根节点
            XmlElement element = xmlDoc.CreateElement("property");

            // 增加印章<type>印章类型</type>
            XmlElement subElement = xmlDoc.CreateElement("type");
            // Writes the same content as ToXMLString, with the same need for type and name to be
            // set.
            subElement.InnerText = (type.Value).ToString();
            element.AppendChild(subElement);

            // 增加印章<name>印章名称</name>
            subElement = xmlDoc.CreateElement("name");
            subElement.InnerText = name.GetString(); ;
            element.AppendChild(subElement);

            // 增加印章的证书列表（签章证书）
            subElement = xmlDoc.CreateElement("certList");
            // A null certList again gives an empty certList element.
            for (int i = 0; certList != null && i < certList.Count; i++)
            {
                XmlElement cert = xmlDoc.CreateElement("cert");
                DerOctetString octets = (DerOctetString)certList[i];
                cert.InnerText = Convert.ToBase64String(octets.GetOctets());
                subElement.AppendChild(cert);
            }
            element.AppendChild(subElement);

            // 增加印章创建日期<createDate>印章创建日期</createDate>
            subElement = xmlDoc.CreateElement("createDate");
            subElement.InnerText = createDate == null ? "" : createDate.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            element.AppendChild(subElement);

            // 增加印章有效起始日期<validStart>印章有效起始日期</validStart>
            subElement = xmlDoc.CreateElement("validStart");
            subElement.InnerText = validStart == null ? "" : validStart.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            element.AppendChild(subElement);

            // 增加印章有效截至日期<validEnd>印章有效截至日期</validEnd>
            subElement = xmlDoc.CreateElement("validEnd");
            subElement.InnerText = validEnd == null ? "" : validEnd.ToAdjustedDateTime().ToString("yyyy-MM-dd HH:mm:ss");
            element.AppendChild(subElement);

            // The element belongs to xmlDoc but is not attached, so the caller must insert it.
            return element;
        }
    }
}
