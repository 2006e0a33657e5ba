/*
 * Static helpers that move data between XML and ADO.NET types: an XmlDocument to an indented
 * string, the text of a named element, a DataTable to serialized XML, and XML text back into a
 * DataSet, its first DataTable or a Hashtable keyed by column name. The XML readers return null
 * instead of parsing when the input is null or empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Data;
using System.Xml.Serialization;

namespace Zalriza.Common.XML
{
    /// <summary>
    /// XmlOper 的摘要说明
    /// </summary>
    public static class XmlOper
    {
        /// <summary>
        /// 将XML对象转换为字符串
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static string ConvertXmlToString(XmlDocument xmlDoc)
        {
            // The document is saved through an indented writer into memory, and the stream is
            // rewound to the start before it is read back; a null encoding makes the writer emit
            // UTF-8, which matches the reader.
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, null);
            writer.Formatting = Formatting.Indented;
            xmlDoc.Save(writer);
            StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
            stream.Position = 0;
            string xmlString = sr.ReadToEnd();
            sr.Close();
            stream.Close();
            return xmlString;
        }

        /// <summary>
        /// 读取标签
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string ReadText(XmlElement node, string name)
        {
            // Only the first element with that tag is read, found at any depth below the node.
            IEnumerator enumerator = node.GetElementsByTagName(name).GetEnumerator();
            if (enumerator != null)
            {
                enumerator.MoveNext();
                XmlElement element = (XmlElement) enumerator.Current;
                if (element != null)
                {
                    return element.InnerText;
                }
            }
            throw new Exception(string.Format("读取'{0}'失败", name));
        }
        /// <summary>
        /// 将XML数据转换Hashtable
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static System.Collections.Hashtable XMLToHashtable(string xmlData)
        {
            // A null from XMLToDataTable is passed on as is.
            return DataTableToHashtable(XMLToDataTable(xmlData));
        }
        /// <summary>
        /// 将DataTable转为Hashtable，集合键均为大写
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static System.Collections.Hashtable DataTableToHashtable(System.Data.DataTable dt)
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            // Every row writes the same keys, so with several rows the last row's values win.
            // Columns whose names differ only in case share one upper-cased key, and a table with
            // no rows gives an empty Hashtable.
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    string columnName = dt.Columns[i].ColumnName;
                    ht[columnName.ToUpper()] = dr[columnName];
                }
            }
            return ht;
        }
        /// <summary>
        /// 将DataTable转成Xml
        /// </summary>
        /// <param name="dt">要转换的DataTable</param>
        /// <returns></returns>
        public static string DataTableToXML(System.Data.DataTable dt)
        {
            if (dt != null)
            {
                StringBuilder sb = new StringBuilder();
                // The table is written through XmlSerializer, and the writer is closed before the
                // builder is read so its buffered output reaches the string. A null table gives an
                // empty string.
                if (string.IsNullOrEmpty(dt.TableName))
                {
                    dt = dt.Copy();
                    dt.TableName = "Table";
                }
                System.Xml.XmlWriter writer = XmlWriter.Create(sb);
                System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(typeof(DataTable));
                xmlSer.Serialize(writer, dt);
                writer.Close();
                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 将xml转成DataTable
        /// </summary>
        /// <param name="xmlData">要转换的xml数据</param>
        /// <returns></returns>
        public static DataTable XMLToDataTable(string xmlData)
        {
            if (!string.IsNullOrEmpty(xmlData))
            {
                DataSet ds = new DataSet();
                // ReadXml infers tables from the shape of the document, and only the first of them
                // is returned; XML that yields no table gives null.
                ds.ReadXml(new StringReader(xmlData));
                if (ds.Tables.Count > 0)
                    return ds.Tables[0];
            }
            return null;
        }
        /// <summary>
        /// 将xml转成DataSet
        /// </summary>
        /// <param name="xmlData">要转换的xml数据</param>
        /// <returns></returns>
        public static DataSet XMLToDataSet(string xmlData)
        {
            if (!string.IsNullOrEmpty(xmlData))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(new StringReader(xmlData));
                return ds;
            }
            return null;
        }
    }
}
