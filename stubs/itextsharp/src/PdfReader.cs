// Stand-in for iTextSharp 5 (PdfReader and its file access), written from the project's callers.
// Parsing hands on to iTextSharp.LGPLv2.Core; the reader keeps the file's bytes for byte ranges,
// revisions and the text search.
extern alias lgpl;
using System;
using System.IO;
using System.Reflection;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal L.PdfReader Rd;
        /// <summary>The whole file as it was opened.</summary>
        internal byte[] Bytes;
        /// <summary>The password it was opened with (null for none).</summary>
        internal byte[] Password;

        public PdfReader(string filename) : this(File.ReadAllBytes(filename), null) { }
        public PdfReader(string filename, byte[] ownerPassword) : this(File.ReadAllBytes(filename), ownerPassword) { }
        public PdfReader(byte[] pdfIn) : this(pdfIn, null) { }
        public PdfReader(Stream isp) : this(ReadAll(isp), null) { }

        public PdfReader(byte[] pdfIn, byte[] ownerPassword)
        {
            Bytes = pdfIn;
            Password = ownerPassword;
            Rd = new L.PdfReader(pdfIn, ownerPassword);
        }

        private static byte[] ReadAll(Stream s)
        {
            var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        public bool IsOpenedWithFullPermissions => Rd.IsOpenedWithFullPermissions;
        public virtual bool IsEncrypted() => Rd.IsEncrypted();

        /// <summary>
        /// Marks the opened document as not encrypted, so that a PdfStamper writes it out in plain
        /// (used to take the password off a file). LGPLv2.Core keeps this flag in a private field.
        /// </summary>
        public virtual void SetEncrypted(bool encrypted)
        {
            var f = typeof(L.PdfReader).GetField("Encrypted", BindingFlags.Instance | BindingFlags.NonPublic)
                    ?? throw new InvalidOperationException("iTextSharp.LGPLv2.Core has no encryption flag to clear");
            f.SetValue(Rd, encrypted);
        }

        public virtual int NumberOfPages => Rd.NumberOfPages;
        public virtual long FileLength => Bytes.Length;
        public virtual Rectangle GetPageSize(int index) => new Rectangle(Rd.GetPageSize(index));
        public virtual Rectangle GetCropBox(int index) => new Rectangle(Rd.GetCropBox(index));
        public virtual int GetPageRotation(int index) => Rd.GetPageRotation(index);
        public virtual PdfDictionary Catalog => new PdfDictionary(Rd.Catalog);
        public virtual AcroFields AcroFields => new AcroFields(Rd.AcroFields, this);
        public virtual PRAcroForm AcroForm => Rd.AcroForm == null ? null : new PRAcroForm(Rd.AcroForm);
        public virtual RandomAccessFileOrArray SafeFile => new RandomAccessFileOrArray(Bytes);

        public static PdfObject GetPdfObject(PdfObject obj, PdfObject parent) => PdfObject.Wrap(L.PdfReader.GetPdfObject(obj?.O, parent?.O));

        public virtual void Close() => Rd.Close();
        public virtual void Dispose() => Rd.Dispose();
    }

    public class RandomAccessFileOrArray
    {
        private readonly byte[] bytes;
        internal RandomAccessFileOrArray(byte[] b) { bytes = b; }

        public virtual io.IRandomAccessSource CreateSourceView() => new io.ArraySource(bytes);
    }
}

namespace iTextSharp.text.io
{
    /// <summary>Bytes that can be read from any position.</summary>
    public interface IRandomAccessSource
    {
    }

    internal class ArraySource : IRandomAccessSource
    {
        internal readonly byte[] Bytes;
        internal ArraySource(byte[] b) { Bytes = b; }
    }

    public class RandomAccessSourceFactory
    {
        /// <summary>Joins the (offset, length) pairs of ranges into one source, as a signature's byte range is read.</summary>
        public IRandomAccessSource CreateRanged(IRandomAccessSource source, System.Collections.Generic.IList<long> ranges)
        {
            var all = ((ArraySource)source).Bytes;
            var ms = new MemoryStream();
            for (int i = 0; i + 1 < ranges.Count; i += 2)
                ms.Write(all, (int)ranges[i], (int)ranges[i + 1]);
            return new ArraySource(ms.ToArray());
        }
    }

    public class RASInputStream : MemoryStream
    {
        public RASInputStream(IRandomAccessSource source) : base(((ArraySource)source).Bytes, false) { }

        /// <summary>Reads at most what remains, as iTextSharp's stream does, whatever the count asked for.</summary>
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, (int)Math.Min(count, Length - Position));
    }
}
