/*
 * Reads an element, its text or its inner markup from the first match of a tag name or XPath
 * query. Each helper returns null instead of throwing when nothing matches, so callers must check
 * for null before using the result.
 */
using System;
using System.Linq;
using System.Xml;

namespace JhPdfSignLib.util
{
    class XmlUtil
    {


        public static XmlElement GetElement(XmlElement root, string tagName)
        {
            // GetElementsByTagName searches all descendants at any depth, so "first" means first
            // in document order, not first direct child.
            XmlNodeList nodeList = root.GetElementsByTagName(tagName);
            if (nodeList == null || nodeList.Count <= 0)
            {
                return null;
            }
            return (XmlElement)nodeList.Item(0);
        }

        public static string GetElementText(XmlElement root, string tagName)
        {
            XmlNodeList nodeList = root.GetElementsByTagName(tagName);
            if (nodeList == null || nodeList.Count <= 0)
            {
                return null;
            }
            XmlNode node = nodeList.Item(0);
            // InnerText concatenates the text of all descendants, so nested child text is merged
            // into one string.
            return node.InnerText;
        }

        public static string GetSingleNodeText(XmlDocument xmlDoc, string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);
            if (node == null)
            {
                return null;
            }
            return node.InnerText;
        }

        public static string GetSingleNodeInnerXml(XmlDocument xmlDoc, string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);
            if (node == null)
            {
                return null;
            }
            // InnerXml returns the children's markup without the matched node's own tags.
            return node.InnerXml;
        }


    }
}
