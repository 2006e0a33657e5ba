// Stand-in for iTextSharp 5 (writers, content, fonts and tables of iTextSharp.text.pdf), written from the
// project's callers. Each wraps the matching class of iTextSharp.LGPLv2.Core.
extern alias lgpl;
using System.Collections.Generic;
using System.IO;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfContentByte
    {
        internal readonly L.PdfContentByte C;
        internal PdfContentByte(L.PdfContentByte c) { C = c; }

        public virtual void AddImage(Image image) => C.AddImage(image.I);
        public virtual void Rectangle(float x, float y, float w, float h) => C.Rectangle(x, y, w, h);
        public virtual void FillStroke() => C.FillStroke();
        public virtual void SetColorFill(BaseColor value) => C.SetColorFill(value.C);
        public virtual void SetColorStroke(BaseColor value) => C.SetColorStroke(value.C);
    }

    public class PdfTemplate : PdfContentByte
    {
        internal L.PdfTemplate Tpl => (L.PdfTemplate)C;
        internal PdfTemplate(L.PdfTemplate t) : base(t) { }

        public virtual PdfIndirectReference IndirectReference => new PdfIndirectReference(Tpl.IndirectReference);
    }

    public class PdfAppearance : PdfTemplate
    {
        internal PdfAppearance(L.PdfAppearance a) : base(a) { }

        public static PdfAppearance CreateAppearance(PdfWriter writer, float width, float height)
            => new PdfAppearance(L.PdfAppearance.CreateAppearance(writer.W, width, height));
    }

    public class PdfImportedPage : PdfTemplate
    {
        internal L.PdfImportedPage Page => (L.PdfImportedPage)C;
        internal PdfImportedPage(L.PdfImportedPage p) : base(p) { }
    }

    public class PdfWriter
    {
        public const int ALLOW_MODIFY_CONTENTS = 8;
        public const int ALLOW_COPY = 16;
        public const int ENCRYPTION_AES_128 = 2;

        internal readonly L.PdfWriter W;
        // References taken from a signing stamper's writer: they stand for its signature dictionary
        private readonly List<L.PdfIndirectReference> signatureRefs;
        internal PdfWriter(L.PdfWriter w, List<L.PdfIndirectReference> signatureRefs = null) { W = w; this.signatureRefs = signatureRefs; }

        public static PdfWriter GetInstance(Document document, Stream os)
        {
            document.Output = os;
            return new PdfWriter(L.PdfWriter.GetInstance(document.D, os));
        }

        /// <summary>
        /// Unlike iTextSharp, which only reserves a new object number, this getter also records the
        /// reference in the signing stamper's list. AddAnnotation can then hold widgets that point
        /// at it until PreClose.
        /// </summary>
        public virtual PdfIndirectReference PdfIndirectReference
        {
            get
            {
                var r = W.PdfIndirectReference;
                signatureRefs?.Add(r);
                return new PdfIndirectReference(r);
            }
        }
        public virtual PdfIndirectReference GetPageReference(int page) => new PdfIndirectReference(W.GetPageReference(page));
        public virtual void Close() => W.Close();
    }

    public class PdfStamperImp : PdfWriter
    {
        internal PdfStamperImp(L.PdfStamperImp w) : base(w) { }
    }

    public class PdfCopy : PdfWriter
    {
        internal L.PdfCopy Copy => (L.PdfCopy)W;

        public PdfCopy(Document document, Stream os) : base(new L.PdfCopy(document.D, os)) { }

        public virtual PdfImportedPage GetImportedPage(PdfReader reader, int pageNumber) => new PdfImportedPage(Copy.GetImportedPage(reader.Rd, pageNumber));
        public virtual void AddPage(PdfImportedPage iPage) => Copy.AddPage(iPage.Page);
        public virtual PageStamp CreatePageStamp(PdfImportedPage iPage) => new PageStamp(Copy.CreatePageStamp(iPage.Page));

        /// <summary>
        /// The public PageStamp also offers GetOverContent, GetUnderContent and AddAnnotation. This
        /// one offers AlterContents only.
        /// </summary>
        public class PageStamp
        {
            private readonly L.PdfCopy.PageStamp stamp;
            internal PageStamp(L.PdfCopy.PageStamp s) { stamp = s; }

            public virtual void AlterContents() => stamp.AlterContents();
        }
    }

    public class BaseFont
    {
        public const string HELVETICA = "Helvetica";
        public const string CP1252 = "Cp1252";

        internal readonly L.BaseFont B;
        private BaseFont(L.BaseFont b) { B = b; }

        public static BaseFont CreateFont(string name, string encoding, bool embedded) => new BaseFont(L.BaseFont.CreateFont(name, encoding, embedded));
    }

    public class ColumnText
    {
        public static void ShowTextAligned(PdfContentByte canvas, int alignment, Phrase phrase, float x, float y, float rotation)
            => L.ColumnText.ShowTextAligned(canvas.C, alignment, phrase.P, x, y, rotation);
    }

    public class PdfPTable : IElement
    {
        internal readonly L.PdfPTable T;

        public PdfPTable(int numColumns) { T = new L.PdfPTable(numColumns); }

        public virtual float WidthPercentage { get => T.WidthPercentage; set => T.WidthPercentage = value; }
        public virtual float SpacingBefore { get => T.SpacingBefore; set => T.SpacingBefore = value; }
        public virtual float SpacingAfter { get => T.SpacingAfter; set => T.SpacingAfter = value; }
        public virtual void SetWidths(float[] relativeWidths) => T.SetWidths(relativeWidths);
        public virtual PdfPCell AddCell(PdfPCell cell) { T.AddCell(cell.Cell); return cell; }
    }

    public class PdfPCell : Rectangle
    {
        internal L.PdfPCell Cell => (L.PdfPCell)R;

        public PdfPCell(Phrase phrase) : base(new L.PdfPCell(phrase.P)) { }

        public virtual int HorizontalAlignment { get => Cell.HorizontalAlignment; set => Cell.HorizontalAlignment = value; }
        public virtual int VerticalAlignment { get => Cell.VerticalAlignment; set => Cell.VerticalAlignment = value; }
        public virtual int Colspan { get => Cell.Colspan; set => Cell.Colspan = value; }
        public virtual int Rowspan { get => Cell.Rowspan; set => Cell.Rowspan = value; }
        public virtual float MinimumHeight { get => Cell.MinimumHeight; set => Cell.MinimumHeight = value; }
    }
}
