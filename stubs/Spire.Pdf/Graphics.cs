// Stand-in for the outside library Spire.PDF (images and the page canvas), written from the
// project's callers (SpirePdfOper). Images are kept as PNG; drawing is recorded on the canvas and
// written when the document is saved.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Spire.Pdf.Graphics
{
    public class PdfImage
    {
        internal byte[] Png;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public static PdfImage FromFile(string path)
        {
            using (var image = Image.FromFile(path))
                return FromImage(image);
        }

        public static PdfImage FromImage(Image image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return new PdfImage { Png = ms.ToArray(), Width = image.Width, Height = image.Height };
            }
        }
    }

    public class PdfCanvas
    {
        internal readonly List<(PdfImage Image, RectangleF Bounds)> Drawings = new List<(PdfImage, RectangleF)>();

        internal PdfCanvas(SizeF size) { ClientSize = size; }

        public SizeF ClientSize { get; }

        /// <summary>Draws the image with its top left corner at (x, y), measured in points from the page's top left.</summary>
        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            Drawings.Add((image, new RectangleF(x, y, width, height)));
        }
    }
}
