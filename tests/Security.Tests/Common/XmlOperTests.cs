/*
 * Checks XmlOper's conversions between XML text, Hashtable and DataTable, its element lookup and
 * its document-to-string output.
 */
using System;
using System.Xml;
using Xunit;
using Zalriza.Common.XML;

namespace Security.Tests.Common
{
    public class XmlOperTests
    {
        [Fact]
        public void XmlHelpers_XmlToHashtableDataTableAndReadText()
        {
            var ht = XmlOper.XMLToHashtable("<r><row><Name>a</Name><id>1</id></row><row><Name>b</Name><id>2</id></row></r>");
            // Keys come back upper-cased, and the second row overwrites the first, so the table
            // holds b and 2.
            Assert.Equal("b", ht["NAME"]);
            Assert.Equal("2", ht["ID"]);
            // Empty input gives null rather than an empty table.
            Assert.Null(XmlOper.XMLToDataTable(""));

            var table = XmlOper.XMLToDataTable("<r><row><Name>a</Name></row></r>");
            table.TableName = "row";
            Assert.Equal("a", XmlOper.XMLToDataTable(XmlOper.DataTableToXML(table)).Rows[0]["Name"]);

            var doc = new XmlDocument();
            doc.LoadXml("<Info><User><UserName>张三</UserName></User></Info>");
            Assert.Equal("张三", XmlOper.ReadText(doc.DocumentElement, "UserName"));
            // A missing element throws exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => XmlOper.ReadText(doc.DocumentElement, "Company"));
            Assert.Contains("<UserName>张三</UserName>", XmlOper.ConvertXmlToString(doc));
        }
    }
}
