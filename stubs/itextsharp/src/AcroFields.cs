// Stand-in for iTextSharp 5 (AcroFields), written from the project's callers. Form fields hand on to
// iTextSharp.LGPLv2.Core; signatures are read from the file's bytes and checked by the stand-in PdfPKCS7.
extern alias lgpl;
using System.Collections.Generic;
using System.IO;
using System.Text;
using iTextSharp.text.pdf.security;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class AcroFields
    {
        internal readonly L.AcroFields A;
        private readonly PdfReader reader;

        internal AcroFields(L.AcroFields a, PdfReader r) { A = a; reader = r; }

        public virtual IDictionary<string, Item> Fields
        {
            get
            {
                var d = new Dictionary<string, Item>();
                foreach (var k in A.Fields.Keys)
                    d[k] = new Item(A.Fields[k]);
                return d;
            }
        }

        public virtual bool SetField(string name, string value) => A.SetField(name, value);
        public virtual Item GetFieldItem(string name) { var i = A.GetFieldItem(name); return i == null ? null : new Item(i); }
        public virtual List<string> GetSignatureNames() => new List<string>(A.GetSignatureNames());
        public virtual PdfDictionary GetSignatureDictionary(string name) { var d = A.GetSignatureDictionary(name); return d == null ? null : new PdfDictionary(d); }
        public virtual bool SignatureCoversWholeDocument(string name) => A.SignatureCoversWholeDocument(name);

        /// <summary>The widgets of a field: page and rectangle of each (LGPLv2.Core gives them as five floats a widget).</summary>
        public virtual IList<FieldPosition> GetFieldPositions(string name)
        {
            var f = A.GetFieldPositions(name);
            if (f == null)
                return null;
            var list = new List<FieldPosition>();
            for (int i = 0; i + 4 < f.Length; i += 5)
                list.Add(new FieldPosition { page = (int)f[i], position = new Rectangle(f[i + 1], f[i + 2], f[i + 3], f[i + 4]) });
            return list;
        }

        /// <summary>Reads the signature's PKCS#7 and hashes its byte ranges; Verify() then checks it.</summary>
        public virtual PdfPKCS7 VerifySignature(string name)
        {
            var dic = A.GetSignatureDictionary(name);
            if (dic == null)
                return null;
            byte[] contents = dic.GetAsString(L.PdfName.Contents).GetOriginalBytesOrBytes();
            long[] range = ByteRange(dic);
            var pk = PdfPKCS7.ForVerify(contents, RangeBytes(range));
            var reason = dic.GetAsString(L.PdfName.Reason);
            if (reason != null)
                pk.Reason = reason.ToUnicodeString();
            var m = dic.GetAsString(L.PdfName.M);
            if (!pk.HasSigningTime && m != null)
            {
                try { pk.SignDate = L.PdfDate.Decode(m.ToString()); }
                catch (System.Exception) { }
            }
            return pk;
        }

        /// <summary>True when no other signature of the document was added after this one.</summary>
        public virtual bool IsLastSignature(string name)
        {
            long end = RevisionEnd(name);
            if (end < 0)
                return false;
            foreach (var other in A.GetSignatureNames())
                if (RevisionEnd(other) > end)
                    return false;
            return true;
        }

        /// <summary>
        /// The document as it was before the revision that added this signature: the bytes up to the end of
        /// the revision before it (its %%EOF line). Null when the signature is in the first revision.
        /// </summary>
        public virtual Stream ExtractLastRevision(string name)
        {
            var dic = A.GetSignatureDictionary(name);
            if (dic == null)
                return null;
            long[] range = ByteRange(dic);
            int contentsAt = (int)range[1];
            byte[] b = reader.Bytes;
            int cut = -1;
            byte[] eof = Encoding.ASCII.GetBytes("%%EOF");
            for (int i = 0; i + eof.Length <= contentsAt; i++)
            {
                int k = 0;
                while (k < eof.Length && b[i + k] == eof[k]) k++;
                if (k < eof.Length)
                    continue;
                int e = i + eof.Length;
                if (e < b.Length && b[e] == '\r') e++;
                if (e < b.Length && b[e] == '\n') e++;
                if (e <= contentsAt)
                    cut = e;
            }
            if (cut <= 0)
                return null;
            // The revision is cut at its end of file; what follows in it is the signature's own object
            byte[] revision = new byte[cut];
            System.Array.Copy(b, revision, cut);
            return new io.RASInputStream(new io.ArraySource(revision));
        }

        private long RevisionEnd(string name)
        {
            var dic = A.GetSignatureDictionary(name);
            if (dic == null || dic.GetAsArray(L.PdfName.Byterange) == null)
                return -1;
            long[] r = ByteRange(dic);
            return r[r.Length - 2] + r[r.Length - 1];
        }

        private static long[] ByteRange(L.PdfDictionary dic) => new PdfArray(dic.GetAsArray(L.PdfName.Byterange)).AsLongArray();

        private byte[] RangeBytes(long[] range)
        {
            var ms = new MemoryStream();
            for (int i = 0; i + 1 < range.Length; i += 2)
                ms.Write(reader.Bytes, (int)range[i], (int)range[i + 1]);
            return ms.ToArray();
        }

        public class FieldPosition
        {
            public int page;
            public Rectangle position;
        }

        public class Item
        {
            public const int WRITE_WIDGET = 2;

            internal readonly L.AcroFields.Item I;
            internal Item(L.AcroFields.Item i) { I = i; }

            public virtual PdfDictionary GetWidget(int idx) => new PdfDictionary(I.GetWidget(idx));
            public virtual void MarkUsed(AcroFields parentFields, int writeFlags) => I.MarkUsed(parentFields.A, writeFlags);
            public virtual void WriteToAll(PdfName key, PdfObject value, int writeFlags) => I.WriteToAll(key.Nm, value?.O, writeFlags);
        }
    }

    internal static class PdfStringExtensions
    {
        /// <summary>The raw bytes of a (hex) string as they stand in the file.</summary>
        internal static byte[] GetOriginalBytesOrBytes(this L.PdfString s) => s.GetOriginalBytes() ?? s.GetBytes();
    }
}
