// Stand-in for the outside library Spire.PDF, written from the project's callers (SpirePdfOper).
// Reading a PDF (page count, page size, document information, version) and drawing an image on a
// page hand on to the PdfPig package: on saving, the pages are copied and the images drawn over
// them. What no served package does here -- conversions to or from Word, HTML and XPS, rendering a
// page to an image, and signing -- throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Spire.Pdf.Graphics;
using Spire.Pdf.Security;
using Pig = UglyToad.PdfPig;

namespace Spire.Pdf
{
    public enum FileFormat { XPS = 0, DOC = 1, HTML = 2 }

    public enum PdfVersion { Version1_0, Version1_1, Version1_2, Version1_3, Version1_4, Version1_5, Version1_6, Version1_7, Version2_0 }

    public class PdfDocumentInformation
    {
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Keywords { get; set; }
        public string Producer { get; set; }
        public string Subject { get; set; }
        public string Title { get; set; }
    }

    public class PdfFileInfo
    {
        public PdfVersion Version { get; set; }
    }

    public class PdfPageSettings
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class PdfPageBase
    {
        internal PdfPageBase(SizeF size) { Canvas = new PdfCanvas(size); Size = size; }

        public PdfCanvas Canvas { get; }

        public SizeF Size { get; }
    }

    public class PdfPageCollection
    {
        internal readonly List<PdfPageBase> List = new List<PdfPageBase>();

        public PdfPageBase this[int index] => List[index];

        public int Count => List.Count;
    }

    public class PdfDocument
    {
        private Pig.PdfDocument source;
        internal readonly List<PdfSignature> Signatures = new List<PdfSignature>();

        /// <summary>
        /// Spire's empty constructor starts a new document that can be built on and saved; in this
        /// stub nothing is loaded, so SaveToFile throws InvalidOperationException until
        /// LoadFromFile or the stream constructor has read a PDF.
        /// </summary>
        public PdfDocument() { }

        /// <summary>Reads the whole stream, so it may be closed straight after.</summary>
        public PdfDocument(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            Load(ms.ToArray());
        }

        public PdfDocumentInformation DocumentInformation { get; } = new PdfDocumentInformation();
        public PdfFileInfo FileInfo { get; } = new PdfFileInfo();
        public PdfPageCollection Pages { get; } = new PdfPageCollection();
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public void LoadFromFile(string filename) => Load(File.ReadAllBytes(filename));

        private void Load(byte[] data)
        {
            source = Pig.PdfDocument.Open(data);
            var info = source.Information;
            DocumentInformation.Author = info.Author;
            DocumentInformation.Creator = info.Creator;
            DocumentInformation.Keywords = info.Keywords;
            DocumentInformation.Producer = info.Producer;
            DocumentInformation.Subject = info.Subject;
            DocumentInformation.Title = info.Title;
            FileInfo.Version = (PdfVersion)Enum.Parse(typeof(PdfVersion), "Version" + source.Version.ToString("0.0", CultureInfo.InvariantCulture).Replace('.', '_'));
            Pages.List.Clear();
            for (int i = 1; i <= source.NumberOfPages; i++)
            {
                var page = source.GetPage(i);
                Pages.List.Add(new PdfPageBase(new SizeF((float)page.Width, (float)page.Height)));
            }
            if (Pages.Count > 0)
            {
                PageSettings.Width = Pages[0].Canvas.ClientSize.Width;
                PageSettings.Height = Pages[0].Canvas.ClientSize.Height;
            }
        }

        /// <summary>Writes the pages with the images drawn on them and the document information.</summary>
        public void SaveToFile(string filename)
        {
            if (Signatures.Count > 0)
                throw new NotSupportedException("Signing a PDF is not provided by this stand-in.");
            if (source == null)
                throw new InvalidOperationException("No document is loaded.");
            using (var builder = new Pig.Writer.PdfDocumentBuilder())
            {
                var info = builder.DocumentInformation;
                info.Author = DocumentInformation.Author;
                info.Creator = DocumentInformation.Creator;
                info.Keywords = DocumentInformation.Keywords;
                info.Producer = DocumentInformation.Producer;
                info.Subject = DocumentInformation.Subject;
                info.Title = DocumentInformation.Title;
                for (int i = 0; i < Pages.Count; i++)
                {
                    var page = builder.AddPage(source, i + 1);
                    float height = Pages[i].Canvas.ClientSize.Height;
                    // Positions are from the page's top left corner, PDF's from its bottom left.
                    foreach (var d in Pages[i].Canvas.Drawings)
                        page.AddPng(d.Image.Png, new Pig.Core.PdfRectangle(d.Bounds.Left, height - d.Bounds.Bottom, d.Bounds.Right, height - d.Bounds.Top));
                }
                File.WriteAllBytes(filename, builder.Build());
            }
        }

        public void SaveToFile(string filename, FileFormat fileFormat)
        {
            throw new NotSupportedException("Converting a PDF to " + fileFormat + " is not provided by this stand-in.");
        }

        public Image SaveAsImage(int pageIndex)
        {
            throw new NotSupportedException("Rendering a PDF page is not provided by this stand-in.");
        }

        public void LoadFromHTML(string Url, bool enableJavaScript, bool enableHyperlinks, bool autoDetectPageBreak)
        {
            throw new NotSupportedException("Converting HTML to PDF is not provided by this stand-in.");
        }

        public void LoadFromXPS(string fileName)
        {
            throw new NotSupportedException("Converting XPS to PDF is not provided by this stand-in.");
        }

        public void Close()
        {
            source?.Dispose();
            source = null;
        }
    }
}
