/*
 * Holds the seal information block: a header, a seal ID, property and picture parts and extension
 * data, convertible to a five-element DER sequence and to XML. The extension data is kept twice,
 * as raw octets in extDatas and parsed into sesesData. Every constructor that receives octets
 * decodes them as UTF-8 XML through putSESesData, and LoadByXML rebuilds the octets from sesesData
 * after reading XML. XML loading finds an esealInfo or SESSealInfo element and lets each part read
 * from it in turn, returning 0 on success or the code of the first failing step.
 */
using System;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    //印章信息
    [Serializable]
    public class SESSealInfo : Asn1Encodable
    {
        public SESHeader header;
        /// <summary>
        /// Stays null after the parameterless constructor until a constructor argument, EsID,
        /// SetESID or XML loading sets it.
        /// </summary>
        DerIA5String esID;//印章编号
        public SESESPropertyInfo property;
        public SESESPictureInfo picture;
        /// <summary>
        /// Raw extension bytes as encoded in the ASN.1 sequence; after the parameterless
        /// constructor they stay null until LoadByXML or the ExtDatas setter fills them.
        /// </summary>
        DerOctetString extDatas;//扩展项数据
        /// <summary>
        /// Parsed form of the extension data, used for XML output; when the extension data cannot
        /// be parsed, putSESesData replaces it with an empty SESESData instead of leaving it null.
        /// </summary>
        public SESESData sesesData;//扩展数据解析存储位置

        public string EsID
        {
            // A missing ID reads as an empty string, so the XML output writes an empty esID
            // element instead of failing.
            get { return esID == null ? "" : esID.GetString(); }
            set { esID = new DerIA5String(value); }
        }
        public string ExtDatas
        {
            // Reads back as base64 of the raw octets, or an empty string when unset; the setter
            // expects base64 and throws FormatException for other text.
            get { return extDatas == null ? "" : Convert.ToBase64String(extDatas.GetOctets()); }
            // Setting the octets here does not reparse them into sesesData, so the two can differ
            // until LoadByXML rebuilds extDatas from sesesData.
            set { extDatas = new DerOctetString(Convert.FromBase64String(value)); }
        }
        /// <summary>
        /// 印章头信息
        /// </summary>
        public SESHeader GetHeader()
        {
            return header;
        }

        public void SetHeader(SESHeader header)
        {
            this.header = header;
        }

        /// <summary>
        /// 印章属性信息域
        /// </summary>
        public SESESPropertyInfo GetPropertyInfo()
        {
            return property;
        }

        /// <summary>
        /// 印章图像信息域
        /// </summary>
        public SESESPictureInfo GetPictureInfo()
        {
            return picture;
        }

        public void SetPropertyInfo(SESESPropertyInfo property)
        {
            this.property = property;
        }

        public void SetPictureInfo(SESESPictureInfo picture)
        {
            this.picture = picture;
        }

        /// <summary>
        /// 扩展数据
        /// </summary>
        public SESESData GetESData()
        {
            return sesesData;
        }

        public void SetESData(SESESData data)
        {
            sesesData = data;
        }

        //印章编号
        public  String GetESID()
        {
            // Unlike EsID, this dereferences esID directly, so it throws NullReferenceException
            // when no ID has been set, for example on an object from the parameterless
            // constructor.
            return esID.GetString();
        }

        public void SetESID(String esID)
        {
            this.esID =new DerIA5String(esID);
        }

        //编码
        public override Asn1Object ToAsn1Object()
        {
            // The order header, ID, property, picture, extension octets must match the sequence
            // constructor, which reads positions 0 to 4.
            return new DerSequence(header, esID,property , picture,extDatas);
        }


        //实例
        public static new SESSealInfo GetInstance(Asn1TaggedObject obj, bool explicitly)
        {
            // Unwraps the tagged object into a sequence, as the explicit flag says, and reuses the
            // object overload.
            return GetInstance(Asn1Sequence.GetInstance(obj, explicitly));
        }

        //实例
        public new static SESSealInfo GetInstance(object obj)
        {
            // An existing instance is returned as it is, null maps to null, and anything else must
            // convert to an Asn1Sequence of five elements.
            if (obj is SESSealInfo)
            {
                return (SESSealInfo)obj;
            }
            if (obj == null)
            {
                return null;
            }

            return new SESSealInfo(Asn1Sequence.GetInstance(obj));
        }

        /// <summary>
        /// Accepts extension XML either as base64 of UTF-8 XML or as plain XML text. The text is
        /// wrapped in a root so that several sibling elements parse. If no extDatas element is
        /// found, the text is wrapped again inside extDatas, so that SESESData is given an extDatas
        /// element. A load failure or any exception leaves sesesData as a fresh empty SESESData.
        /// </summary>
        private void putSESesData(String xmlData)
        {
            try
            {
                // If the text passes Base64Oper's check, it is decoded from base64 to UTF-8 first;
                // otherwise it is parsed directly as XML.
                if (Base64Oper.IsBase64Formatted(xmlData))//进行本工具从base64后的xml数据转换为xml格式
                {
                    byte[] dataBuff = Convert.FromBase64String(xmlData);
                    xmlData = Encoding.UTF8.GetString(dataBuff);
                }
                //查找extDatas节点
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml("<root>" + xmlData + "</root>");
                System.Xml.XmlElement extDatasEle = XmlUtil.GetElement(xmlDoc.DocumentElement, "extDatas");
                if (extDatasEle == null)
                {
                    // For example, "<PhysicalSealInfo>…</PhysicalSealInfo>" alone becomes
                    // <root><extDatas><PhysicalSealInfo>…</PhysicalSealInfo></extDatas></root>.
                    xmlDoc.LoadXml("<root><extDatas>" + xmlData + "</extDatas></root>");
                }
                extDatasEle = XmlUtil.GetElement(xmlDoc.DocumentElement, "extDatas");

                if (sesesData == null)
                    sesesData = new SESESData();
                // A nonzero result counts as failure, and the partly filled object is replaced by
                // an empty one.
                if (sesesData.LoadByXML(extDatasEle) != 0)
                    sesesData = new SESESData();
            }
            catch (Exception e)
            {
                MyLog.WritLog("SESSealInfo类中,函数putSESesData异常:" + e.Message);
                sesesData = new SESESData();
            }
            

        }

        /// <summary>
        /// Creates the parts that LoadByXML writes into; esID and extDatas stay null here.
        /// </summary>
        public SESSealInfo()
        {
            header=new SESHeader();
            property=new SESESPropertyInfo();
            picture=new SESESPictureInfo();
            sesesData = new SESESData();
        }
        private SESSealInfo(Asn1Sequence seq)
        {
            // Exactly five elements are accepted; any other count throws before any field is set.
            if (seq.Count != 5)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }
            header = SESHeader.GetInstance(seq[0]);
            esID=DerIA5String.GetInstance(seq[1])                                                                                                         ;
            property = SESESPropertyInfo.GetInstance(seq[2]);
            picture = SESESPictureInfo.GetInstance(seq[3]);
            // The element must decode to a DerOctetString instance; the cast throws
            // InvalidCastException for any other octet string type.
            extDatas =(DerOctetString) Asn1OctetString.GetInstance(seq[4]);

            //解析扩展数据xml
            string xmlData = Encoding.UTF8.GetString(extDatas.GetOctets());
            // The octets are read as UTF-8 text and parsed into sesesData; a parse failure does
            // not fail construction, it only leaves sesesData empty.
            putSESesData(xmlData);
        }

        /// <summary>
        /// Uses the same extension decoding as the sequence constructor; a null extDatas throws
        /// NullReferenceException at GetOctets.
        /// </summary>
        public SESSealInfo(SESHeader header,DerIA5String esID,SESESPropertyInfo property ,SESESPictureInfo picture,DerOctetString extDatas)
        {
            this.header = header;
            this.esID=esID;
            this.property = property;
            this.picture = picture;
            this.extDatas = extDatas;

            //解析扩展数据xml
            string xmlData = Encoding.UTF8.GetString(this.extDatas.GetOctets());
            putSESesData(xmlData);
        }

        /// <summary>
        /// Wraps the raw ID and bytes in their DER types, then runs the same extension parsing.
        /// </summary>
        public SESSealInfo(SESHeader header, String esID, SESESPropertyInfo property, SESESPictureInfo picture, byte[] extDatas)
        {
            this.header = header;
            this.esID=new DerIA5String(esID);
            this.property = property;
            this.picture = picture;
            this.extDatas = new DerOctetString(extDatas);

            //解析扩展数据xml
            string xmlData = Encoding.UTF8.GetString(this.extDatas.GetOctets());
            putSESesData(xmlData);
        }
        /// <returns>
        /// 0 成功
        /// 1 异常
        /// 2 没有印章节点
        /// 3 属性域解析失败
        /// 5 扩展数据解析失败
        /// </returns>
        public int LoadByXML(System.Xml.XmlElement root, System.Xml.XmlElement wmEle,int isBlock)
        {
            try
            {
                // The seal element is looked for first as esealInfo, then as SESSealInfo, starting
                // from the given root.
                System.Xml.XmlElement seSealEle = XmlUtil.GetElement(root, "esealInfo");
                if (seSealEle == null)
                {
                    seSealEle = XmlUtil.GetElement(root, "SESSealInfo");
                    if (seSealEle == null)
                        return 2;
                }
                //头
                header.LoadByXML(seSealEle);
                //印章标识
                String bufstr = XmlUtil.GetElementText(seSealEle, "esID");
                // An empty or missing esID keeps the ID already held instead of clearing it.
                if (!string.IsNullOrEmpty(bufstr))
                    esID = new DerIA5String(bufstr);

                //属性域
                if (property.LoadByXML(seSealEle) > 0)
                {
                    // 3 comes only from the property part.
                    return 3;
                }

                //图像域
                picture.LoadByXML(seSealEle,wmEle,isBlock);

                //是物理印章
                if (XmlUtil.GetElement(root, "PhysicalSealInfo") != null)
                {
                    // When XmlUtil.GetElement finds PhysicalSealInfo from the root, the extension
                    // data is read from the seal element itself; otherwise it is read from the
                    // text of the seal element's extDatas child.
                    if (
                        sesesData.LoadByXML(seSealEle) > 0)
                    {
                        return 5;//扩展数据
                    }
                }
                else
                {
                    //扩展数据
                    string extDatStr = XmlUtil.GetElementText(seSealEle, "extDatas");
                    // The extDatas text is handed over as a string, and SESESData.LoadByXMLString
                    // decides how to handle it, including when it is empty.
                    if (sesesData.LoadByXMLString(extDatStr) > 0)
                    {
                        return 5;//扩展数据
                    }

                }

                //生成扩展数据字段
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // Rebuilt from sesesData instead of copied from the input, so ToAsn1Object encodes
                // the extension data in SESESData's own XML form, as UTF-8 bytes.
                this.extDatas = new DerOctetString(Encoding.UTF8.GetBytes(sesesData.ToXMLString(xmlDoc)));
            }
            catch (Exception e)
            {
                
                MyLog.WritLog("SESSealInfo类中,函数LoadByXML异常:" + e.Message);
                // Any exception gives 1; fields and parts set before the failure keep their new
                // values.
                return 1;
            }
            
            return 0;
        }

        public int LoadByXMLString(System.String xmlData)
        {
            //五个节点的,临时做个封装,再补上根节点
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                // The wrapping root lets a fragment of several sibling elements parse, for example
                // "<esealInfo>…</esealInfo><other/>", and LoadByXML then searches from that root.
                xmlDoc.LoadXml("<root>" + xmlData + "</root>");
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESSealInfo类中,函数LoadByXMLString异常:" + ex.Message);
                return 1;
            }
            System.Xml.XmlElement root = xmlDoc.DocumentElement;
            // Passes no watermark element and block mode 0 to the picture load.
            return LoadByXML(root, null, 0);
        }
         

        public System.String ToXMLString(System.Xml.XmlDocument xmlDoc)
        {
             
            //临时做个封装,再补上根节点
            System.Xml.XmlElement root = xmlDoc.CreateElement("esealInfo");
            root.AppendChild(header.ToXML(xmlDoc));
            System.Xml.XmlElement esIDEle = xmlDoc.CreateElement("esID");
            esIDEle.InnerText = EsID;
            root.AppendChild(esIDEle);
            root.AppendChild(property.ToXML(xmlDoc));
            root.AppendChild(picture.ToXML(xmlDoc));
            root.AppendChild(sesesData.ToXML(xmlDoc));
            
            return "<esealInfo>" + root.InnerXml + "</esealInfo>";
        }

        public System.Xml.XmlElement ToXML(System.Xml.XmlDocument xmlDoc)
        {
            // The children follow the sequence order: header, esID, property, picture, then
            // extension data.
            System.Xml.XmlElement root = xmlDoc.CreateElement("esealInfo");
            root.AppendChild(header.ToXML(xmlDoc));

            System.Xml.XmlElement esIDEle = xmlDoc.CreateElement("esID");
            esIDEle.InnerText = EsID;
            root.AppendChild(esIDEle);
            root.AppendChild(property.ToXML(xmlDoc));
            root.AppendChild(picture.ToXML(xmlDoc));
            root.AppendChild(sesesData.ToXML(xmlDoc));
           
            return root;
        }
    }
}
