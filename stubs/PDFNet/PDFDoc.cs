// Stand-in for the outside library PDFNet (pdftron), written from the project's caller
// (PdfTronOper): open a PDF from a stream, count its pages, close it. Reading hands on to the
// PdfPig package.
using System.IO;
using Pig = UglyToad.PdfPig;

namespace pdftron.PDF
{
    public class PDFDoc
    {
        private Pig.PdfDocument document;

        /// <summary>Reads the whole stream, so it may be closed straight after.</summary>
        public PDFDoc(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            document = Pig.PdfDocument.Open(ms.ToArray());
        }

        public int GetPageCount() => document.NumberOfPages;

        public void Close()
        {
            document?.Dispose();
            document = null;
        }
    }
}
