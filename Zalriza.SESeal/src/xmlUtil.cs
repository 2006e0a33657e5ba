/*
 * Static helpers that read XmlDocument content by tag name or XPath and turn a document into
 * indented text. The tag-name lookups search every descendant of root, not only its direct
 * children, and take the first match in document order. Most of them report absence as null;
 * GetSingleNodeText uses an empty string instead.
 */
using System;
using System.Text;
using System.Xml;

namespace Zalriza.SESeal
{
	public class XmlUtil
	{
		public static XmlElement GetElement(XmlElement root, string tagName)
		{
			XmlNodeList xnl = root.GetElementsByTagName(tagName);
			if(xnl == null || xnl.Count <= 0)
				return null;
			return (XmlElement)xnl.Item(0);
		}

		/// <summary>
		/// With one match, that element is returned whatever its parent. With several, the first
		/// whose direct parent is parent is returned, falling back to the first match.
		/// </summary>
		public static XmlElement GetElement(XmlElement root, XmlElement parent, string tagName)
		{
			XmlNodeList xnl = root.GetElementsByTagName(tagName);
			if(xnl == null || xnl.Count <= 0)
				return null;
			if(xnl.Count > 1)
			{
				for(int i=0; i<xnl.Count; i++)
				{
					if(xnl.Item(i).ParentNode == parent)
						return (XmlElement)xnl.Item(i);
				}
			}
			return (XmlElement)xnl.Item(0);
		}

		public static string GetElementText(XmlElement root, string tagName)
		{
			XmlNodeList xnl = root.GetElementsByTagName(tagName);
			if(xnl == null || xnl.Count <= 0)
				return null;
			return xnl.Item(0).InnerText;
		}


        /// <summary>
        /// 获取xml单节点text
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static string GetSingleNodeText(XmlDocument xmlDoc, string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);

            // Missing nodes and empty nodes both give "", so callers cannot tell them apart;
            // GetSingleNodeInnerXml returns null for a missing node instead.
            if (node == null || node.InnerText == "")
            {
                return "";
            }
            else
            {
                return node.InnerText;
            }
        }

        /// <summary>
        /// 获取xml单节点xml
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static string GetSingleNodeInnerXml(XmlDocument xmlDoc, string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);

            if (node == null)
            {
                return null;
            }
            else
            {
                return node.InnerXml;
            }
        }

        /// <summary>
        /// xml文档转string
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static string ConvertXmlToString(XmlDocument xmlDoc)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // A null encoding makes XmlTextWriter write UTF-8, which matches the UTF-8 reader
            // below.
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(stream, null);
            writer.Formatting = System.Xml.Formatting.Indented;
            xmlDoc.Save(writer);
            System.IO.StreamReader sr = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8);
            // Saving leaves the stream at its end, so the position is rewound before the written
            // bytes are read back.
            stream.Position = 0;
            string strRet = sr.ReadToEnd();
            sr.Close();
            stream.Close ();
            return strRet;
        }
	}
}
