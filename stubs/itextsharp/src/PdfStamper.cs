// Stand-in for iTextSharp 5 (PdfStamper), written from the project's callers. Stamping hands on to
// iTextSharp.LGPLv2.Core. A signing stamper writes into a buffer that the signature appearance hands to
// the caller's stream when it is closed.
extern alias lgpl;
using System;
using System.Collections.Generic;
using System.IO;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfStamper : IDisposable
    {
        internal L.PdfStamper S;
        private PdfReader reader;
        private PdfSignatureAppearance sap;
        private bool closed;

        private PdfStamper() { }

        public PdfStamper(PdfReader reader, Stream os)
        {
            this.reader = reader;
            S = new L.PdfStamper(reader.Rd, os);
        }

        /// <summary>
        /// A stamper that adds a signature. With append the signature goes in an incremental update, so
        /// the signatures already in the file stay valid. The document is buffered in memory (tempFile is only kept).
        /// </summary>
        public static PdfStamper CreateSignature(PdfReader reader, Stream os, char pdfVersion, string tempFile, bool append)
        {
            var buffer = new MemoryStream();
            var st = new PdfStamper { reader = reader };
            st.S = L.PdfStamper.CreateSignature(reader.Rd, buffer, pdfVersion, null, append);
            st.sap = new PdfSignatureAppearance(st, st.S.SignatureAppearance, buffer, os);
            st.sap.SetTempFile(tempFile);
            return st;
        }

        public virtual PdfReader Reader => reader;
        public virtual PdfSignatureAppearance SignatureAppearance => sap;
        /// <summary>
        /// The writer. On a signing stamper a reference taken from it (PdfIndirectReference) stands for the
        /// signature dictionary, for more widgets of the same signature; PreClose points it there.
        /// </summary>
        public virtual PdfWriter Writer => new PdfWriter(S.Writer, sap == null ? null : SignatureRefs);

        internal readonly List<L.PdfIndirectReference> SignatureRefs = new List<L.PdfIndirectReference>();
        public virtual PdfStamperImp Stamper => new PdfStamperImp((L.PdfStamperImp)S.Writer);
        public virtual AcroFields AcroFields => new AcroFields(S.AcroFields, reader);
        public virtual bool FormFlattening { set => S.FormFlattening = value; }

        public virtual PdfContentByte GetOverContent(int pageNum) => new PdfContentByte(S.GetOverContent(pageNum));
        /// <summary>
        /// Adds an annotation to a page. On a signing stamper a widget whose value is a reference taken from
        /// the writer waits until PreClose, where that reference gets the signature dictionary's number.
        /// </summary>
        public virtual void AddAnnotation(PdfAnnotation annot, int page)
        {
            if (sap != null && annot.Annot.Get(L.PdfName.V) is L.PdfIndirectReference v && SignatureRefs.Contains(v))
                PendingWidgets.Add(new KeyValuePair<L.PdfAnnotation, int>(annot.Annot, page));
            else
                S.AddAnnotation(annot.Annot, page);
        }

        internal readonly List<KeyValuePair<L.PdfAnnotation, int>> PendingWidgets = new List<KeyValuePair<L.PdfAnnotation, int>>();

        public virtual void SetEncryption(byte[] userPassword, byte[] ownerPassword, int permissions, bool strength128Bits)
            => S.SetEncryption(userPassword, ownerPassword, permissions, strength128Bits);

        public virtual void SetEncryption(byte[] userPassword, byte[] ownerPassword, int permissions, int encryptionType)
            => S.SetEncryption(userPassword, ownerPassword, permissions, encryptionType);

        /// <summary>Writes the document. A signing stamper is finished by its appearance's Close instead.</summary>
        public virtual void Close()
        {
            if (closed)
                return;
            closed = true;
            if (sap == null)
                S.Close();
        }

        public virtual void Dispose() => Close();
    }
}
