/*
 * Holds one physical-seal-info object and converts it to and from XML. The loaders pick the
 * element to read and pass it to that object's LoadByXML, turning a nonzero result into their own
 * code. The writers wrap that object's output in an extDatas element.
 */
using System;
using System.Text;
using System.Xml;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    [Serializable]
    public class SESESData
    {
        public SESESData_PhysicalSealInfo physicalSealInfo;

        public SESESData_PhysicalSealInfo PhysicalSealInfo
        {
            get { return physicalSealInfo; }
        }

        public SESESData()
        {
            physicalSealInfo = new SESESData_PhysicalSealInfo();
        }

        /// <summary>
        /// Looks for extDatas, then data, then PhysicalSealInfo. Passing root as parent prefers a
        /// direct child when a tag repeats. Returns 2 if none of the three exists, 3 if the inner
        /// load fails, and 1 after a logged exception.
        /// </summary>
        public int LoadByXML(XmlElement root)
        {
            try
            {
                XmlElement p = XmlUtil.GetElement(root, root, "extDatas");
                if (p == null)
                {
                    p = XmlUtil.GetElement(root, root, "data");
                    if (p == null)
                    {
                        p = XmlUtil.GetElement(root, root, "PhysicalSealInfo");
                        if (p == null) return 2;
                    }
                }

                if ((physicalSealInfo.LoadByXML(p)) > 0) return 3;
            }
            catch (Exception ex)
            {
                MyLog.WritLog("SESESData加载xml失败:" + ex.Message);
                return 1;
            }
            return 0;
        }

        public int LoadByXMLString(string data)
        {
            string str = data;
            XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            // There is no try block here, so malformed XML throws out of this method instead of
            // returning a code.
            xmlDoc.LoadXml(str);
            XmlElement pinfoRoot = xmlDoc.DocumentElement;

            if ((physicalSealInfo.LoadByXML(pinfoRoot)) > 0) return 2;

            return 0;
        }

        public int LoadByXMLBase64String(string data)
        {
            // The bytes are decoded as UTF-8, and bad Base64 throws a FormatException to the
            // caller.
            string temp = Encoding.UTF8.GetString(Convert.FromBase64String(data));

            XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(temp);
            XmlElement pinfoRoot = xmlDoc.DocumentElement;

            if ((physicalSealInfo.LoadByXML(pinfoRoot)) > 0) return 2;

            return 0;
        }

        public string ToXMLString(XmlDocument xmlDoc)
        {
            XmlElement l = xmlDoc.CreateElement("extDatas");
            l.AppendChild(physicalSealInfo.ToXML(xmlDoc));
            // InnerXml drops the extDatas wrapper, so the string holds only the PhysicalSealInfo
            // markup.
            return l.InnerXml;
        }

        public XmlElement ToXML(XmlDocument xmlDoc)
        {
            XmlElement l = xmlDoc.CreateElement("extDatas");
            // The element is created by xmlDoc but not attached to it, so the caller must append
            // it.
            l.AppendChild(physicalSealInfo.ToXML(xmlDoc));
            return l;
        }
    }
}
