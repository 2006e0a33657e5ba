/*
 * Runs the document operations of JhPdfSignImpl on files made by Env: finding a keyword, signing
 * with the USB key, listing, testing and deleting a signature by its xref, adding a QR code,
 * converting a text file to PDF, and filling a .pta template from JSON. Success is judged by the
 * returned codes and by searching the output PDFs for known words.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using TeldeZo;
using Xunit;

namespace Security.Tests.TeldeZo
{
    /// <summary>Queries on a signed file, deleting the signature, QR codes, keyword search, Word conversion, templates.</summary>
    public class DocumentTests
    {
        public DocumentTests() { Env.Init(); }

        [Fact]
        public void SignedFile_QueryDeleteAndQRCode()
        {
            string file = Env.Pdf(Env.Dir());
            JhPdfSignImpl impl = new JhPdfSignImpl();
            // A hit returns text that starts with "1,", and a missing word returns an empty
            // string.
            Assert.StartsWith("1,", impl.SearchKeyword(file, "SIGNHERE"));
            Assert.Equal("", impl.SearchKeyword(file, "ABSENT"));
            string sid = JObject.Parse(impl.UsbKeySign(Env.Param(file, 1)))["Data"].ToString();

            // The id list is comma-separated; with one signature, trimming the commas leaves
            // exactly the id returned by signing.
            Assert.Equal(sid, impl.GetAllSignId(file, "").Trim(','));
            int xref = (int)impl.GetLastSignatureXrefId(file, "");
            Assert.True(xref > 0);
            // Returns 0 for the signature's own xref and 2 for an xref that holds no signature.
            Assert.Equal(0, impl.IsSignature(file, "", xref));
            Assert.Equal(2, impl.IsSignature(file, "", xref + 1000));

            Assert.Equal(0, impl.DeleteSignature(file, "", xref));
            Assert.Equal("", impl.GetAllSignId(file, "").Trim(','));
            // A second delete of the same xref gives 11 because the signature is already gone.
            Assert.Equal(11, impl.DeleteSignature(file, "", xref));

            // AddQRCode returns JSON with Code 0 and adds a form field whose name contains
            // _QRCode.
            Assert.Contains("\"Code\":0", impl.AddQRCode(file, "", "https://example.com/doc/1", 1, 300, 300, 0));
            Assert.Contains("_QRCode", string.Join(",", new iTextSharp.text.pdf.PdfReader(file).AcroFields.Fields.Keys));
        }

        [Fact]
        public void ConvertWordToPdf_WritesTextOfDocument()
        {
            string dir = Env.Dir(), src = Path.Combine(dir, "a.txt"), dst = Path.Combine(dir, "a.pdf");
            File.WriteAllText(src, "Letter WORDTEXT");
            JhPdfSignImpl impl = new JhPdfSignImpl();
            // An empty destination path gives 5100.
            Assert.Equal(5100, impl.ConvertWordToPdf(src, ""));
            Assert.Equal(0, impl.ConvertWordToPdf(src, dst));
            // The converted PDF must contain the source's text.
            Assert.StartsWith("1,", impl.SearchKeyword(dst, "WORDTEXT"));
        }

        [Fact]
        public void Convert2PDFJson_FillsTemplateFromJson()
        {
            string dir = Env.Dir(), pta = Path.Combine(dir, "t.pta"), pdf = Path.Combine(dir, "t.pdf");
            File.WriteAllText(pta, "<template><table widths=\"1,2\" column=\"2\" font_size=\"10\" bgcolor=\"16777215\">"
                + "<tr><td><type>0</type><text>Name</text></td><td><type>1</type><param>person,name</param></td></tr>"
                + "<tr type=\"1\" param=\"items\"><td><type>2</type><text>No. (tg_mk)</text><param>no</param></td><td colspan=\"1\"><type>1</type><param>what</param></td></tr>"
                + "</table><image><name>logo.png</name><scale width=\"40\" height=\"40\"/><position posX=\"500\" posY=\"780\" posPage=\"0\"/></image></template>");
            string json = "{\"person\":{\"name\":\"ALICEWONG\"},\"items\":[{\"no\":\"1\",\"what\":\"FIRSTITEM\"},{\"no\":\"2\",\"what\":\"SECONDITEM\"}]}";
            JhPdfSignImpl impl = new JhPdfSignImpl();
            // A missing template gives 1001, and unparsable JSON gives 5101.
            Assert.Equal(1001, impl.Convert2PDFJson(Path.Combine(dir, "none.pta"), json, pdf));
            Assert.Equal(5101, impl.Convert2PDFJson(pta, "{not json", pdf));
            Assert.Equal(0, impl.Convert2PDFJson(pta, json, pdf));
            // Checks the name filled through the person,name path, the second row of the repeated
            // items block, and the (tg_mk) text replaced by that row's number.
            foreach (string word in new[] { "ALICEWONG", "SECONDITEM", "No. 2" })
                Assert.StartsWith("1,", impl.SearchKeyword(pdf, word));
        }
    }
}
