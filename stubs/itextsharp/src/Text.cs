// Stand-in for iTextSharp 5 (namespace iTextSharp.text), written from the project's callers.
// Page elements, colours, fonts and images hand on to iTextSharp.LGPLv2.Core.
extern alias lgpl;
using System;
using System.IO;
using LT = lgpl::iTextSharp.text;

namespace iTextSharp.text
{
    /// <summary>Something a Document can take (an image, a table).</summary>
    public interface IElement
    {
    }

    public class DocumentException : Exception
    {
        public DocumentException(string message) : base(message) { }
    }

    public class Element
    {
        public const int ALIGN_CENTER = 1;
        public const int ALIGN_BOTTOM = 6;
    }

    public class BaseColor
    {
        internal readonly LT.BaseColor C;
        internal BaseColor(LT.BaseColor c) { C = c; }
        /// <summary>For TeldeZo's TemplateBgColor.LoadBgInt.</summary>
        public BaseColor(int red, int green, int blue) : this(new LT.BaseColor(red, green, blue)) { }

        public static readonly BaseColor BLACK = new BaseColor(LT.BaseColor.Black);
        public static readonly BaseColor WHITE = new BaseColor(LT.BaseColor.White);
        public static readonly BaseColor LIGHT_GRAY = new BaseColor(LT.BaseColor.LightGray);
        public static readonly BaseColor YELLOW = new BaseColor(LT.BaseColor.Yellow);
    }

    public class Rectangle : Element, IElement
    {
        internal readonly LT.Rectangle R;
        internal Rectangle(LT.Rectangle r) { R = r; }

        public Rectangle(float llx, float lly, float urx, float ury) : this(new LT.Rectangle(llx, lly, urx, ury)) { }
        public Rectangle(float urx, float ury) : this(new LT.Rectangle(urx, ury)) { }
        public Rectangle(Rectangle rect) : this(new LT.Rectangle(rect.R)) { }

        public virtual float Left { get => R.Left; set => R.Left = value; }
        public virtual float Bottom { get => R.Bottom; set => R.Bottom = value; }
        public virtual float Right { get => R.Right; set => R.Right = value; }
        public virtual float Top { get => R.Top; set => R.Top = value; }
        public virtual float Width { get => R.Width; set => R.Right = R.Left + value; }
        public virtual float Height => R.Height;
        public virtual float BorderWidth { get => R.BorderWidth; set => R.BorderWidth = value; }
        public virtual float BorderWidthLeft { get => R.BorderWidthLeft; set => R.BorderWidthLeft = value; }
        public virtual float BorderWidthRight { get => R.BorderWidthRight; set => R.BorderWidthRight = value; }
        public virtual float BorderWidthTop { get => R.BorderWidthTop; set => R.BorderWidthTop = value; }
        public virtual float BorderWidthBottom { get => R.BorderWidthBottom; set => R.BorderWidthBottom = value; }
        public virtual BaseColor BackgroundColor
        {
            get => R.BackgroundColor == null ? null : new BaseColor(R.BackgroundColor);
            set => R.BackgroundColor = value?.C;
        }
    }

    public class PageSize
    {
        public static readonly Rectangle A4 = new Rectangle(LT.PageSize.A4);
    }

    public class Image : Rectangle
    {
        internal LT.Image I => (LT.Image)R;
        internal Image(LT.Image i) : base(i) { }

        /// <summary>Takes a System.Drawing bitmap: it is encoded in the given format and read back by LGPLv2.Core.</summary>
        public static Image GetInstance(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, format ?? System.Drawing.Imaging.ImageFormat.Png);
                return new Image(LT.Image.GetInstance(ms.ToArray()));
            }
        }

        public static Image GetInstance(string filename) => new Image(LT.Image.GetInstance(File.ReadAllBytes(filename)));

        public virtual float RotationDegrees { set => I.RotationDegrees = value; }
        public virtual int Alignment { get => I.Alignment; set => I.Alignment = value; }
        public virtual void ScaleAbsolute(float newWidth, float newHeight) => I.ScaleAbsolute(newWidth, newHeight);
        public virtual void ScaleToFit(float fitWidth, float fitHeight) => I.ScaleToFit(fitWidth, fitHeight);
        public virtual void SetAbsolutePosition(float absoluteX, float absoluteY) => I.SetAbsolutePosition(absoluteX, absoluteY);
    }

    public class Font
    {
        internal readonly LT.Font F;
        public Font(pdf.BaseFont bf) { F = new LT.Font(bf.B); }
        /// <summary>For TeldeZo's TemplateFont.GetFont.</summary>
        public Font(pdf.BaseFont bf, float size, int style) { F = new LT.Font(bf.B, size, style); }
    }

    public class Phrase : IElement
    {
        internal readonly LT.Phrase P;
        internal Phrase(LT.Phrase p) { P = p; }
        public Phrase(string str, Font font) : this(new LT.Phrase(str, font.F)) { }
    }

    public class Paragraph : Phrase
    {
        public Paragraph(string str, Font font) : base(new LT.Paragraph(str, font.F)) { }
    }

    public class Document : IDisposable
    {
        internal readonly LT.Document D;
        // The stream a PdfWriter writes this document to: closed with the document, as iTextSharp 5 does
        internal Stream Output;

        public Document() { D = new LT.Document(); }
        public Document(Rectangle pageSize) { D = new LT.Document(pageSize.R); }
        public Document(Rectangle pageSize, float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            D = new LT.Document(pageSize.R, marginLeft, marginRight, marginTop, marginBottom);
        }

        public virtual void Open() => D.Open();
        public virtual bool IsOpen() => D.IsOpen();
        public virtual bool NewPage() => D.NewPage();
        public virtual void Close()
        {
            D.Close();
            Output?.Close();
        }
        public void Dispose() { if (D.IsOpen()) Close(); }

        public virtual bool Add(IElement element)
        {
            switch (element)
            {
                case Image img: return D.Add(img.I);
                case pdf.PdfPTable table: return D.Add(table.T);
                case Phrase phrase: return D.Add(phrase.P);
                // An element that is not an image, table or phrase throws DocumentException in
                // this stub, and so does null. iTextSharp 5's Document also takes other element
                // types, such as Chunk or List.
                default: throw new DocumentException("The stand-in Document does not take " + element?.GetType().Name);
            }
        }
    }
}

namespace iTextSharp.text.xml.xmp
{
    /// <summary>The namespace is named by a using directive of the project's code; nothing in it is called.</summary>
    internal static class NamespaceMarker { }
}

namespace iTextSharp.xmp
{
    /// <summary>The namespace is named by a using directive of the project's code; nothing in it is called.</summary>
    internal static class NamespaceMarker { }
}
