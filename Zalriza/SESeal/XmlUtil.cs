/*
 * Static helpers that look up elements and text in a DOM tree and serialize a whole document to a
 * string. Lookups by tag search every descendant of root, not only its children, and return null
 * when nothing matches. The XPath helpers query an entire XmlDocument.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace Zalriza.SESeal
{
    public class XmlUtil
    {
        public static XmlElement GetElement(XmlElement root, String tagName)
        {
            XmlNodeList nodes = root.GetElementsByTagName(tagName);
            if (nodes == null || nodes.Count <= 0)
                return null;
            return (XmlElement)nodes.Item(0);
        }

        /// <summary>
        /// With several matches, returns the first whose direct parent is parent. With one match,
        /// or with none under parent, it falls back to the first match at any depth.
        /// </summary>
        public static XmlElement GetElement(XmlElement root, XmlElement parent, String tagName)
        {
            XmlNodeList nodes = root.GetElementsByTagName(tagName);
            if (nodes == null || nodes.Count <= 0)
                return null;
            if (nodes.Count > 1) {
                for (int i = 0; i < nodes.Count; i++) {
                    if (nodes.Item(i).ParentNode == parent)
                        return (XmlElement)nodes.Item(i);
                }
            }
            return (XmlElement)nodes.Item(0);
        }

        public static String GetElementText(XmlElement root, String tagName)
        {
            XmlNodeList nodes = root.GetElementsByTagName(tagName);
            if (nodes == null || nodes.Count <= 0)
                return null;
            return nodes.Item(0).InnerText;
        }
        
        public static String GetSingleNodeText(XmlDocument xmlDoc,string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);
            // An absent node and an empty one both yield "", so callers cannot tell them apart.
            // GetSingleNodeInnerXml, by contrast, returns null when the node is absent.
            if (node != null && node.InnerText != "") return node.InnerText;
            return "";
        }

        //获得内容
        public static String GetSingleNodeInnerXml(XmlDocument xmlDoc, string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);
            if (node != null) return node.InnerXml;
            return null;
        }

        public static String ConvertXmlToString(XmlDocument xmlDoc)
        {
            MemoryStream stream = new MemoryStream();
            // A null encoding makes XmlTextWriter write UTF-8, which matches the reader below.
            XmlTextWriter writer = new XmlTextWriter(stream, null);
            writer.Formatting = Formatting.Indented;
            xmlDoc.Save(writer);
            StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
            // Save leaves the stream positioned at its end. Without rewinding, ReadToEnd would
            // return an empty string.
            stream.Position = 0;
            string xmlString = sr.ReadToEnd();
            sr.Close();
            stream.Close();
            return xmlString;
        }
    }
}
