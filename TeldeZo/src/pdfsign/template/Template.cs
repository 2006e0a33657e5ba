/*
 * Builds a PDF from a template of tables and images plus JSON data. LoadByXML must run first: it
 * reads each table and image element into lists, and later calls append to those lists, so loading
 * twice keeps both sets. CreatePDFJSON turns the JSON into nested Hashtable, ArrayList and string
 * values and lets each table write itself into an in-memory A4 document. It then reopens those
 * bytes with a stamper, so each image is placed with the final page count known, and writes the
 * result to outPath. Results are integer codes rather than exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeldeZo.pdfsign.template
{
    /// <summary>
    /// PDF 模板（.pta）: 表格（table）和图片（image），用 JSON 数据生成 PDF 文件
    /// </summary>
    public class Template
    {
        private List<TemplateTable> tables = new List<TemplateTable>();
        private List<TemplateImage> images = new List<TemplateImage>();

        /// <summary>
        /// 从模板文件中加载表格和图片
        /// </summary>
        /// <returns>0 成功，1001 文件不存在，5101 模板格式错误</returns>
        public int LoadByXML(string templatePath)
        {
            if (string.IsNullOrEmpty(templatePath) || !File.Exists(templatePath))
            {
                return 1001;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                // No resolver, so external DTDs and entities named in the template are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(templatePath);
                // Matches table elements at any depth; if one fails, the tables read before it
                // stay in the list even though 5101 is returned.
                foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("table"))
                {
                    TemplateTable table = new TemplateTable();
                    if (table.LoadByXML(element) > 0)
                    {
                        return 5101;
                    }
                    tables.Add(table);
                }
                foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("image"))
                {
                    TemplateImage image = new TemplateImage();
                    if (image.LoadByXML(element) > 0)
                    {
                        return 5101;
                    }
                    images.Add(image);
                }
            }
            catch (Exception)
            {
                return 5101;
            }
            return 0;
        }

        /// <summary>
        /// 用 JSON 数据填充表格，加上图片，写到 outPath
        /// </summary>
        /// <returns>0 成功，5100 参数为空，5101 数据格式错误，3001 写文件失败</returns>
        public int CreatePDFJSON(string outPath, string data)
        {
            if (string.IsNullOrEmpty(outPath) || string.IsNullOrEmpty(data))
            {
                // Both must be non-empty; an empty data string never reaches the parser.
                return 5100;
            }
            object jsonObject;
            try
            {
                // DateParseHandling.None keeps date-like values as their original text instead of
                // turning them into DateTime.
                jsonObject = ToHashtable(JToken.ReadFrom(new JsonTextReader(new StringReader(data)) { DateParseHandling = DateParseHandling.None }));
            }
            catch (Exception)
            {
                return 5101;
            }
            try
            {
                // First pass: tables only, into memory, because images are stamped afterwards onto
                // the finished pages.
                MemoryStream output = new MemoryStream();
                Document document = new Document(PageSize.A4);
                PdfWriter.GetInstance(document, output);
                document.Open();
                Font font = new TemplateFont().GetFont();
                foreach (TemplateTable table in tables)
                {
                    table.AddTableJSON(document, font, jsonObject);
                }
                document.Close();

                PdfReader reader = new PdfReader(output.ToArray());
                using (FileStream fs = new FileStream(outPath, FileMode.Create))
                {
                    // The stamper reads the rendered bytes and writes the stamped PDF straight
                    // into the new file; FileMode.Create overwrites an existing file.
                    PdfStamper stamper = new PdfStamper(reader, fs);
                    foreach (TemplateImage image in images)
                    {
                        image.AddImage(stamper, reader.NumberOfPages);
                    }
                    stamper.Close();
                }
                reader.Close();
            }
            catch (Exception)
            {
                return 3001;
            }
            return 0;
        }

        //JSON 转成模板各部分读取的 Hashtable / ArrayList / string
        private static object ToHashtable(JToken token)
        {
            // Objects become a Hashtable keyed by property name, arrays an ArrayList in order, and
            // JSON null becomes null. Any other value becomes its text, e.g. the string "abc"
            // stays abc without quotes.
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable table = new Hashtable();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        table[property.Name] = ToHashtable(property.Value);
                    }
                    return table;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToHashtable(item));
                    }
                    return list;
                case JTokenType.Null:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
