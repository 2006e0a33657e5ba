// Stand-in for WPS Office, which PDFSignImpl.ConvertWPSToPdf creates late-bound as "Wps.Application". WPS is a
// host program and is not rebuilt: opening a document and exporting it as PDF hand on to the Word stand-in.
// Only the members the method calls; it invokes them all through this type, so Documents and Open return the
// application itself.
using Word = Microsoft.Office.Interop.Word;

namespace Wps
{
    public class Application
    {
        private Word.Document document;

        public bool Visible { get; set; }

        public Application Documents => this;

        public Application Open(object FileName, object ConfirmConversions, object ReadOnly, object AddToRecentFiles, object PasswordDocument,
            object PasswordTemplate, object Revert, object WritePasswordDocument, object WritePasswordTemplate, object Format, object Encoding,
            object Visible, object OpenAndRepair, object DocumentDirection, object NoEncodingDialog)
        {
            object none = null;
            document = new Word.Application().Documents.Open(ref FileName, ref none, ref none, ref none, ref none, ref none, ref none, ref none,
                ref none, ref none, ref none, ref none, ref none, ref none, ref none, ref none);
            return this;
        }

        /// <summary>Writes the document as PDF to PdfPath; the other two arguments are not used.</summary>
        public void ExportPdf(object PdfPath, object Option1, object Option2)
        {
            object none = null;
            document.ExportAsFixedFormat((string)PdfPath, Word.WdExportFormat.wdExportFormatPDF, false, Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                Word.WdExportRange.wdExportAllDocument, 0, 0, Word.WdExportItem.wdExportDocumentContent, true, true,
                Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks, true, true, false, ref none);
        }
    }
}
