/*
 * Holds a seal header as a three-element DER sequence: an IA5String ID, an integer version and an
 * IA5String maker ID. It can be built from typed parts, from plain values, from an existing
 * sequence through GetInstance, or from a header child element through LoadByXML. ToAsn1Object,
 * ToXML and ToXMLString write the same three fields back out. An unset version reads as 1, while
 * the two string fields read as empty.
 */
using System;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    /// <summary>
    /// 印章头信息
    /// </summary>
    [Serializable]
    public class SESHeader:Asn1Encodable
    {
        /// <summary>
        /// 印章ID
        /// </summary>
        private DerIA5String sesID;
        /// <summary>
        /// 印章版本号
        /// </summary>
        private DerInteger version;
        /// <summary>
        /// 印章制作系统ID
        /// </summary>
        private DerIA5String makerid;

        /// <summary>
        /// 印章ID
        /// </summary>
        public string SesID
        {
            get
            {
                return sesID==null?"":sesID.GetString();
            }
            set
            {
                sesID = new DerIA5String(value);
            }
        }

        /// <summary>
        /// 印章版本号
        /// </summary>
        public int Version
        {
            get
            {
                // An unset version defaults to 1, not 0.
                return version == null ? 1 : version.Value.IntValue;
            }
            set
            {
                version = new DerInteger(value); 
            }
        }

        /// <summary>
        /// 印章制作系统ID
        /// </summary>
        public string Makerid
        {
            get
            {
                return makerid == null ? "" : makerid.GetString();
            }
            set
            {
                makerid = new DerIA5String(value);
            }
        }

        public SESHeader()
        {
            
        }

        public override Asn1Object ToAsn1Object()
        {
            // The element order is the wire order and must match the indexes read in the private
            // sequence constructor.
            return new DerSequence(sesID, version, makerid);
        }

        public new static SESHeader GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        /// <summary>
        /// An existing instance is returned as is and null passes through; anything else must
        /// convert to a sequence, or Asn1Sequence.GetInstance throws.
        /// </summary>
        public static new SESHeader GetInstance(object obj)
        {
            if (obj is SESHeader)
            {
                return (SESHeader)obj;
            }
            if (obj == null)
            {
                return null;
            }
            return new SESHeader(Asn1Sequence.GetInstance(obj));
        }

        private SESHeader(Asn1Sequence seq)
        {
            // Exactly three elements are required, and each must match its type by position.
            if (seq.Count != 3)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }
            sesID = DerIA5String.GetInstance(seq[0]);
            version = DerInteger.GetInstance(seq[1]); 
            makerid = DerIA5String.GetInstance(seq[2]);
        }

        public SESHeader
            (
                DerIA5String sesID,
                DerInteger version,
                DerIA5String makerid)
        {
            // The objects are stored as given, nulls included.
            this.sesID = sesID;
            this.version = version;
            this.makerid = makerid;
        }

        public SESHeader(string sesID, int version, string makerid)
        {
            this.sesID = new DerIA5String(sesID);
            this.version = new DerInteger(version);
            this.makerid = new DerIA5String(makerid);
        }

        /// <summary>
        /// 从签章XML中使用一个&lt;header&gt;
        /// 元素值加载出一个完整的印章头信息.
        /// </summary>
        /// <param name="root">签章XML根节点</param>
        /// <returns>0: 成功 1: 异常 2: 缺少必要元素</returns>
        public int LoadByXML(XmlElement root)
        {
            try
            {
                // Without a header child element the load returns 2 and no field changes.
                XmlElement header = XmlUtil.GetElement(root, "header");
                if (header == null)
                {
                    return 2;
                }

                // 加载印章ID.
                string value = XmlUtil.GetElementText(header, "sesID");
                if (string.IsNullOrEmpty(value))
                {
                    return 2;
                }
                this.sesID = new DerIA5String(value);

                // 加载印章版本号.
                value = XmlUtil.GetElementText(header, "version");
                if (string.IsNullOrEmpty(value))
                {
                    return 2;
                }
                // Convert.ToInt16 limits the version to the 16-bit range, so text such as 40000
                // throws OverflowException and non-numeric text throws FormatException; both end
                // in 1.
                this.version = new DerInteger(Convert.ToInt16(value));

                // 加载印章制作系统ID.
                value = XmlUtil.GetElementText(header, "makerid");
                if (string.IsNullOrEmpty(value))
                {
                    return 2;
                }
                this.makerid = new DerIA5String(value);

            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESHeader类中,函数LoadByXML异常:" + ex.Message);
                // An exception gives 1, unlike the property record's loader, which returns 2; a
                // field assigned before the failure keeps its new value.
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 打包成一个&lt;header&gt;元素的XML字符串.
        /// </summary>
        /// <param name="xmlDoc">XML文档类对象</param>
        /// <returns>&lt;header&gt;元素的XML字符串</returns>
        public string ToXMLString(XmlDocument xmlDoc)
        {
            // <header>
            XmlElement element = xmlDoc.CreateElement("header");

            // <sesID>1234567890abcdef</sesID>
            XmlElement subElement = xmlDoc.CreateElement("sesID");
            // sesID and makerid are read directly and must be set, while version goes through the
            // Version property, so an unset version is written as 1.
            subElement.InnerText = sesID.GetString();
            element.AppendChild(subElement);

            // <version>1</version>
            subElement = xmlDoc.CreateElement("version");
            subElement.InnerText = Version.ToString();
            element.AppendChild(subElement);

            // <makerid>印章制作系统ID</makerid>
            subElement = xmlDoc.CreateElement("makerid");
            subElement.InnerText = makerid.GetString();
            element.AppendChild(subElement);

            // The string is built by wrapping InnerXml in literal header tags, and the element is
            // never attached to xmlDoc.
            return "<header>" + element.InnerXml + "</header>";
        }

        /// <summary>
        /// 打包成一个&lt;header&gt;XML元素节点.
        /// </summary>
        /// <param name="xmlDoc">XML文档类对象</param>
        /// <returns>&lt;header&gt;XML元素节点</returns>
        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            // <header>
            XmlElement element = xmlDoc.CreateElement("header");

            // <sesID>1234567890abcdef</sesID>
            XmlElement subElement = xmlDoc.CreateElement("sesID");
            subElement.InnerText = sesID.GetString();
            element.AppendChild(subElement);

            // <version>1</version>
            subElement = xmlDoc.CreateElement("version");
            subElement.InnerText = Version.ToString();
            element.AppendChild(subElement);

            // <makerid>印章制作系统ID</makerid>
            subElement = xmlDoc.CreateElement("makerid");
            subElement.InnerText = makerid.GetString();
            element.AppendChild(subElement);

            // The element belongs to xmlDoc but is not attached, so the caller must insert it.
            return element;
        }
    }
}
