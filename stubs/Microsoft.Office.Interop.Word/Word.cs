// Stand-in for Microsoft Word through its interop assembly. Word is a host program and is not
// rebuilt: Documents.Open reads the text of a .docx (its paragraphs) or of a plain text file, and
// ExportAsFixedFormat writes that text, one line a paragraph, on a single plain PDF page
// (Latin-1 only; other characters become '?'). Only the members PDFSignImpl calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks = 2 }

    public class Application
    {
        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// Does nothing in this stub; Word's Quit closes the application and handles unsaved
        /// changes as SaveChanges asks.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public class Documents
    {
        /// <summary>
        /// Only FileName is read here; Word also honors the other arguments, such as ReadOnly,
        /// PasswordDocument and Visible.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            List<string> lines = new List<string>();
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    XmlDocument xml = new XmlDocument();
                    using (Stream s = zip.GetEntry("word/document.xml").Open()) xml.Load(s);
                    foreach (XmlElement p in xml.GetElementsByTagName("w:p"))
                        lines.Add(p.InnerText);
                }
            }
            catch (InvalidDataException)
            {
                lines.AddRange(File.ReadAllLines(path));
            }
            return new Document(lines);
        }
    }

    public class Document
    {
        private readonly List<string> lines;

        internal Document(List<string> lines) { this.lines = lines; }

        /// <summary>
        /// Only OutputFileName is read here; Word also honors ExportFormat, Range with From and To,
        /// OpenAfterExport and the other options, and keeps the document's layout.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks,
            bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            StringBuilder text = new StringBuilder("BT /F1 12 Tf 14 TL 72 770 Td\n");
            foreach (string line in lines)
            {
                StringBuilder esc = new StringBuilder();
                foreach (char c in line) esc.Append(c > 255 ? '?' : c == '(' || c == ')' || c == '\\' ? "\\" + c : c.ToString());
                text.Append("(").Append(esc).Append(") Tj T*\n");
            }
            text.Append("ET");
            string[] objs = {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + latin1.GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream" };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            StringBuilder xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objs.Length; i++)
            {
                xref.Append(latin1.GetByteCount(pdf.ToString()).ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int start = latin1.GetByteCount(pdf.ToString());
            pdf.Append(xref).Append("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n").Append(start).Append("\n%%EOF\n");
            File.WriteAllBytes(OutputFileName, latin1.GetBytes(pdf.ToString()));
        }

        /// <summary>
        /// Does nothing in this stub; Word closes the document.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }
}
