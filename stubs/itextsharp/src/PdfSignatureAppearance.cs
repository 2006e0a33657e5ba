// Stand-in for iTextSharp 5 (PdfSignatureAppearance, with the members of the modified build the project
// was written for), written from the project's callers. Signing (PreClose, range stream, Close) hands on to
// iTextSharp.LGPLv2.Core; the graphic-only appearance, the redraw of an existing signature's appearance and
// the merge range are the stand-in's own.
extern alias lgpl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfSignatureAppearance
    {
        public enum RenderingMode
        {
            /// <summary>Only the signature graphic is shown.</summary>
            GRAPHIC = 3
        }

        // Signing appearance of a stamper made by PdfStamper.CreateSignature (null for a redraw appearance)
        private readonly L.PdfSignatureAppearance sap;
        private readonly PdfStamper stamper;
        private readonly MemoryStream buffer;
        // Writer of a redraw appearance made with the public constructor
        private readonly L.PdfWriter writer;

        private Rectangle pageRect;
        private DateTime signDate;
        private string fieldName, reason, location, contact, layer2Text, tempFile;
        private bool acro6Layers, graphicDrawn, merge;
        private PdfDictionary cryptoDictionary;
        private byte[] rangeBytes;

        internal PdfSignatureAppearance(PdfStamper stamper, L.PdfSignatureAppearance sap, MemoryStream buffer, Stream os)
        {
            this.stamper = stamper;
            this.sap = sap;
            this.buffer = buffer;
            Originalout = os;
        }

        /// <summary>An appearance that redraws the signature field fieldName on the given page of a stamper's document.</summary>
        public PdfSignatureAppearance(PdfStamperImp writer, Rectangle pageRect, int page, DateTime signDate, string fieldName)
        {
            this.writer = writer.W;
            this.pageRect = pageRect;
            this.signDate = signDate;
            this.fieldName = fieldName;
        }

        public virtual Org.BouncyCastle.X509.X509Certificate Certificate { get; set; }
        public virtual Image SignatureGraphic { get; set; }
        public virtual RenderingMode SignatureRenderingMode { get; set; }
        public virtual Stream Originalout { get; set; }
        /// <summary>Length of the start of the file that a merged signature covers.</summary>
        public virtual long MergeRangeInfo { get; set; }

        /// <summary>Kept for the callers: the stand-in buffers the document being signed in memory, not in this file.</summary>
        public virtual void SetTempFile(string tempFile) => this.tempFile = tempFile;
        public virtual void SetPageRect(Rectangle pageRect) => this.pageRect = pageRect;

        public virtual string FieldName => sap == null ? fieldName : sap.FieldName == sap.GetNewSigName() ? NewSigName() : sap.FieldName;

        /// <summary>The first "SignatureN" that no field has, alone or as the start of a name such as "Signature1_SM2".</summary>
        private string NewSigName()
        {
            var names = stamper.S.AcroFields.Fields.Keys;
            for (int i = 1; ; i++)
            {
                string name = "Signature" + i;
                if (!names.Any(n => n == name || n.StartsWith(name + "_")))
                    return name;
            }
        }

        public virtual DateTime SignDate
        {
            get => sap == null ? signDate : sap.SignDate;
            set { signDate = value; if (sap != null) sap.SignDate = value; }
        }

        public virtual string Reason
        {
            get => sap == null ? reason : sap.Reason;
            set { reason = value; if (sap != null) sap.Reason = value; }
        }

        public virtual string Location
        {
            get => sap == null ? location : sap.Location;
            set { location = value; if (sap != null) sap.Location = value; }
        }

        public virtual string Contact
        {
            get => sap == null ? contact : sap.Contact;
            set { contact = value; if (sap != null) sap.Contact = value; }
        }

        public virtual bool Acro6Layers
        {
            get => sap == null ? acro6Layers : sap.Acro6Layers;
            set { acro6Layers = value; if (sap != null) sap.Acro6Layers = value; }
        }

        public virtual string Layer2Text
        {
            get => sap == null ? layer2Text : sap.Layer2Text;
            set { layer2Text = value; if (sap != null) sap.Layer2Text = value; }
        }

        public virtual PdfDictionary CryptoDictionary
        {
            get => cryptoDictionary;
            set { cryptoDictionary = value; if (sap != null) sap.CryptoDictionary = value?.D; }
        }

        public virtual void SetVisibleSignature(Rectangle pageRect, int page, string fieldName)
        {
            this.pageRect = pageRect;
            if (fieldName != null)
                this.fieldName = fieldName;
            Signing().SetVisibleSignature(pageRect.R, page, fieldName);
        }

        public virtual bool IsInvisible()
            => sap != null ? sap.IsInvisible() : pageRect == null || pageRect.Width == 0 || pageRect.Height == 0;

        public virtual void AddDeveloperExtension(PdfDeveloperExtension de) => Signing().AddDeveloperExtension(de.E);

        /// <summary>The field's appearance: for a signing stamper the one it signs with, else a redrawn one.</summary>
        public virtual PdfTemplate GetAppearance()
        {
            if (sap == null)
                return GetReAppearance();
            DrawGraphicLayer();
            return new PdfTemplate(sap.GetAppearance());
        }

        /// <summary>
        /// A new appearance of the current page rectangle's size with the current signature graphic, written
        /// into the document (so that its reference can stand in a field's /AP).
        /// </summary>
        public virtual PdfTemplate GetReAppearance()
        {
            L.PdfWriter w = writer ?? stamper.S.Writer;
            float width = Math.Abs(pageRect.Right - pageRect.Left), height = Math.Abs(pageRect.Top - pageRect.Bottom);
            var tpl = L.PdfTemplate.CreateTemplate(w, width, height);
            if (SignatureRenderingMode == RenderingMode.GRAPHIC && SignatureGraphic != null)
                DrawGraphic(tpl, width, height);
            typeof(L.PdfWriter).GetMethod("AddDirectTemplateSimple", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(w, new object[] { tpl, null });
            return new PdfTemplate(tpl);
        }

        public virtual void PreClose(Dictionary<PdfName, int> exclusionSizes)
        {
            DrawGraphicLayer();
            var exc = new lgpl::System.util.NullValueDictionary<L.PdfName, int>();
            foreach (var kv in exclusionSizes)
                exc[kv.Key.Nm] = kv.Value;
            PointReferencesAtSignature();
            Signing().PreClose(exc);
        }

        // LGPLv2.Core writes the signature dictionary at the first reference it takes in PreClose: the next
        // number of the writer's body. References handed out for it before are given that number, and the
        // widgets that hold them are added once that reference is taken (when it hands out the dictionary).
        private void PointReferencesAtSignature()
        {
            if (stamper.SignatureRefs.Count == 0)
                return;
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            object body = typeof(L.PdfWriter).GetField("Body", any).GetValue(stamper.S.Writer);
            int next = (int)body.GetType().GetField("_refnum", any).GetValue(body);
            var number = typeof(L.PdfIndirectReference).GetField("number", any);
            var bytes = typeof(L.PdfObject).GetField("Bytes", any);
            foreach (var r in stamper.SignatureRefs)
            {
                number.SetValue(r, next);
                bytes.SetValue(r, Encoding.ASCII.GetBytes(next + " 0 R"));
            }
            sap.SignatureEvent = new AddWidgetsEvent(stamper);
        }

        private class AddWidgetsEvent : L.PdfSignatureAppearance.ISignatureEvent
        {
            private readonly PdfStamper stamper;
            internal AddWidgetsEvent(PdfStamper stamper) { this.stamper = stamper; }

            public void GetSignatureDictionary(L.PdfDictionary sig)
            {
                foreach (var w in stamper.PendingWidgets)
                    stamper.S.AddAnnotation(w.Key, w.Value);
                stamper.PendingWidgets.Clear();
            }
        }

        /// <summary>
        /// With merge the signature added later by Close covers only the first mergeRange bytes of the file:
        /// the part that was signed, with GetMergeRangeStream, when the same document was signed alone.
        /// </summary>
        public virtual void PreClose(Dictionary<PdfName, int> exclusionSizes, bool merge, long mergeRange)
        {
            this.merge = merge;
            if (merge)
                MergeRangeInfo = mergeRange;
            PreClose(exclusionSizes);
        }

        /// <summary>The bytes a signature covers (the document less the reserved contents).</summary>
        /// <summary>Read once, since the range stream underneath can be read only once; each call gets a fresh stream.</summary>
        public virtual Stream GetRangeStream()
        {
            if (rangeBytes == null)
            {
                // read by hand: the range stream underneath reports no length, which CopyTo relies on
                Stream source = Signing().RangeStream;
                var range = new MemoryStream();
                var chunk = new byte[8192];
                int n;
                while ((n = source.Read(chunk, 0, chunk.Length)) > 0)
                    range.Write(chunk, 0, n);
                rangeBytes = range.ToArray();
            }
            return new MemoryStream(rangeBytes, false);
        }

        /// <summary>The first MergeRangeInfo bytes of the document being signed.</summary>
        public virtual Stream GetMergeRangeStream() => new MemoryStream(stamper.Reader.Bytes, 0, (int)MergeRangeInfo, false);

        /// <summary>Puts the update (the signature contents) in place and hands the signed document to the caller's stream.</summary>
        public virtual void Close(PdfDictionary update)
        {
            Signing().Close(update.D);
            byte[] signedPdf = buffer.ToArray();
            if (merge)
                SetMergeByteRange(signedPdf, MergeRangeInfo);
            Originalout.Write(signedPdf, 0, signedPdf.Length);
            Originalout.Flush();
        }

        private L.PdfSignatureAppearance Signing()
            => sap ?? throw new InvalidOperationException("This appearance only redraws a signature field; it does not sign.");

        // The graphic fills layer 2 of the signing appearance, so that LGPLv2.Core draws no text there.
        private void DrawGraphicLayer()
        {
            if (graphicDrawn || SignatureRenderingMode != RenderingMode.GRAPHIC || SignatureGraphic == null || sap.IsInvisible())
                return;
            var rect = sap.Rect;
            DrawGraphic(sap.GetLayer(2), rect.Width, rect.Height);
            graphicDrawn = true;
        }

        // The graphic scaled to fit the box, keeping its proportions, centred.
        private void DrawGraphic(L.PdfTemplate tpl, float width, float height)
        {
            var img = SignatureGraphic.I;
            float scale = Math.Min(width / img.Width, height / img.Height);
            float w = img.Width * scale, h = img.Height * scale;
            tpl.AddImage(img, w, 0, 0, h, (width - w) / 2, (height - h) / 2);
        }

        // Rewrites the last /ByteRange of the file, in the room it has, to [0 range 0 0].
        private static void SetMergeByteRange(byte[] pdf, long range)
        {
            byte[] key = Encoding.ASCII.GetBytes("/ByteRange");
            for (int i = pdf.Length - key.Length; i >= 0; i--)
            {
                int k = 0;
                while (k < key.Length && pdf[i + k] == key[k]) k++;
                if (k < key.Length)
                    continue;
                int open = Array.IndexOf(pdf, (byte)'[', i), close = Array.IndexOf(pdf, (byte)']', open);
                byte[] text = Encoding.ASCII.GetBytes("0 " + range + " 0 0");
                for (int p = open + 1; p < close; p++)
                    pdf[p] = p - open - 1 < text.Length ? text[p - open - 1] : (byte)' ';
                return;
            }
        }
    }
}
