// Stand-in for iTextSharp 5 (namespace iTextSharp.text.pdf.parser, with the keyword search of the modified
// build the project was written for), written from the project's callers. The page's text and its
// positions come from PdfPig: each text-showing operation of the page is handed to the listener.
extern alias pig;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PigDocument = pig::UglyToad.PdfPig.PdfDocument;
using PigLetter = pig::UglyToad.PdfPig.Content.Letter;
using PigOptions = pig::UglyToad.PdfPig.ParsingOptions;

namespace iTextSharp.text.pdf.parser
{
    public interface IRenderListener
    {
        void BeginTextBlock();
        void RenderText(TextRenderInfo renderInfo);
        void EndTextBlock();
        void RenderImage(ImageRenderInfo renderInfo);
    }

    /// <summary>A run of text shown by one operation, in page space (origin at the bottom left).</summary>
    public class TextRenderInfo
    {
        internal readonly IReadOnlyList<PigLetter> Letters;
        internal TextRenderInfo(IReadOnlyList<PigLetter> letters) { Letters = letters; }

        public virtual string GetText() => string.Concat(Letters.Select(l => l.Value));

        /// <summary>The line under the run, at its lowest point (the descent).</summary>
        public virtual LineSegment GetDescentLine()
        {
            double y = Letters.Min(l => Math.Min(l.GlyphRectangle.Bottom, l.StartBaseLine.Y));
            return new LineSegment((float)Letters[0].StartBaseLine.X, (float)y, (float)Letters[Letters.Count - 1].EndBaseLine.X, (float)y);
        }
    }

    public class ImageRenderInfo
    {
        internal ImageRenderInfo() { }
    }

    public class LineSegment
    {
        private readonly float x1, y1, x2, y2;
        internal LineSegment(float x1, float y1, float x2, float y2) { this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2; }

        public virtual global::System.util.RectangleJ GetBoundingRectange()
            => new global::System.util.RectangleJ(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
    }

    public class PdfReaderContentParser
    {
        private readonly PdfReader reader;

        public PdfReaderContentParser(PdfReader reader) { this.reader = reader; }

        /// <summary>Hands the page's text runs (and images) to the listener, in the order the page draws them.</summary>
        public virtual E ProcessContent<E>(int pageNumber, E renderListener) where E : IRenderListener
        {
            var options = new PigOptions();
            if (reader.Password != null)
                options.Password = Encoding.UTF8.GetString(reader.Password);
            using (var doc = PigDocument.Open(reader.Bytes, options))
            {
                var page = doc.GetPage(pageNumber);
                renderListener.BeginTextBlock();
                foreach (var run in page.Letters.GroupBy(l => l.TextSequence))
                    renderListener.RenderText(new TextRenderInfo(run.ToList()));
                renderListener.EndTextBlock();
                foreach (var image in page.GetImages())
                    renderListener.RenderImage(new ImageRenderInfo());
            }
            return renderListener;
        }
    }

    /// <summary>Collects a page's text with the position of each character, to find keywords in it.</summary>
    public class LocationTextExtractionStrategy : IRenderListener
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<PigLetter> letterOfChar = new List<PigLetter>();

        public LocationTextExtractionStrategy() { }

        public virtual void BeginTextBlock() { }
        public virtual void EndTextBlock() { }
        public virtual void RenderImage(ImageRenderInfo renderInfo) { }

        public virtual void RenderText(TextRenderInfo renderInfo)
        {
            foreach (var l in renderInfo.Letters)
            {
                text.Append(l.Value);
                for (int i = 0; i < l.Value.Length; i++)
                    letterOfChar.Add(l);
            }
        }

        /// <summary>
        /// Finds keyword (a regular expression; several keywords are joined by '|') in the page's text and
        /// gives the centre of each match as "page,x,y", the matches joined by '|'.
        /// </summary>
        public virtual string GetKeywordLocation(int pageNum, string keyword)
        {
            var found = new List<string>();
            foreach (Match m in Regex.Matches(text.ToString(), keyword))
            {
                if (m.Length == 0)
                    continue;
                var letters = letterOfChar.Skip(m.Index).Take(m.Length).ToList();
                double left = letters.Min(l => l.GlyphRectangle.Left), right = letters.Max(l => l.GlyphRectangle.Right);
                double bottom = letters.Min(l => l.GlyphRectangle.Bottom), top = letters.Max(l => l.GlyphRectangle.Top);
                found.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1:0.##},{2:0.##}", pageNum, (left + right) / 2, (bottom + top) / 2));
            }
            return string.Join("|", found);
        }
    }
}

namespace System.util
{
    public class RectangleJ
    {
        internal RectangleJ(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }

        public virtual float X { get; set; }
        public virtual float Y { get; set; }
        public virtual float Width { get; set; }
        public virtual float Height { get; set; }
    }
}
