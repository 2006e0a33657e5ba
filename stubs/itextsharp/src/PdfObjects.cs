// Stand-in for iTextSharp 5 (PDF objects of iTextSharp.text.pdf), written from the project's callers.
// Each object wraps the matching object of iTextSharp.LGPLv2.Core, so changes reach the document.
extern alias lgpl;
using System.Collections.Generic;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// Each type holds an iTextSharp.LGPLv2.Core object in O and passes every call on to it, while
    /// reads that return objects go through Wrap, which builds a fresh wrapper whose type is picked
    /// from the type of the underlying object.
    /// </summary>
    public class PdfObject
    {
        public const string TEXT_UNICODE = "UnicodeBig";

        internal readonly L.PdfObject O;
        internal PdfObject(L.PdfObject o) { O = o; }

        /// <summary>Wraps an object of LGPLv2.Core in the stand-in type the callers cast to.</summary>
        internal static PdfObject Wrap(L.PdfObject o)
        {
            // Unlike iTextSharp, where a dictionary returns the very object it holds, each read
            // here creates a new wrapper, so two reads of one key are never the same instance.
            // Numbers and booleans come back as a bare PdfObject, annotations as a PdfDictionary
            // and dates as a PdfString, not as their own types.
            switch (o)
            {
                case null: return null;
                case L.PrAcroForm f: return new PRAcroForm(f);
                case L.PdfDictionary d: return new PdfDictionary(d);
                case L.PdfArray a: return new PdfArray(a);
                case L.PdfString s: return new PdfString(s);
                case L.PdfName n: return new PdfName(n);
                case L.PrIndirectReference r: return new PRIndirectReference(r);
                case L.PdfIndirectReference r: return new PdfIndirectReference(r);
                default: return new PdfObject(o);
            }
        }
    }

    public class PdfName : PdfObject
    {
        internal L.PdfName Nm => (L.PdfName)O;
        internal PdfName(L.PdfName n) : base(n) { }

        public static readonly PdfName ACROFORM = new PdfName(L.PdfName.Acroform);
        public static readonly PdfName ADBE_PKCS7_DETACHED = new PdfName(L.PdfName.AdbePkcs7Detached);
        public static readonly PdfName ADBE_PKCS7_SHA1 = new PdfName(L.PdfName.AdbePkcs7Sha1);
        public static readonly PdfName ADOBE_PPKLITE = new PdfName(L.PdfName.AdobePpklite);
        public static readonly PdfName ADOBE_PPKMS = new PdfName(L.PdfName.AdobePpkms);
        public static readonly PdfName AP = new PdfName(L.PdfName.Ap);
        public static readonly PdfName BYTERANGE = new PdfName(L.PdfName.Byterange);
        public static readonly PdfName CONTACTINFO = new PdfName(L.PdfName.Contactinfo);
        public static readonly PdfName CONTENTS = new PdfName(L.PdfName.Contents);
        public static readonly PdfName ETSI_CADES_DETACHED = new PdfName(L.PdfName.EtsiCadesDetached);
        public static readonly PdfName N = new PdfName(L.PdfName.N);
        public static readonly PdfName NEEDAPPEARANCES = new PdfName(L.PdfName.Needappearances);
        public static readonly PdfName P = new PdfName(L.PdfName.P);
        public static readonly PdfName REASON = new PdfName(L.PdfName.Reason);
        public static readonly PdfName V = new PdfName(L.PdfName.V);

        public override bool Equals(object obj) => obj is PdfName other && Nm.Equals(other.Nm);
        public override int GetHashCode() => Nm.GetHashCode();
    }

    public class PdfString : PdfObject
    {
        internal L.PdfString S => (L.PdfString)O;
        internal PdfString(L.PdfString s) : base(s) { }

        public PdfString(byte[] bytes) : this(new L.PdfString(bytes)) { }
        public PdfString(string value) : this(new L.PdfString(value)) { }
        public PdfString(string value, string encoding) : this(new L.PdfString(value, encoding)) { }

        public virtual byte[] GetBytes() => S.GetBytes();
        public virtual string ToUnicodeString() => S.ToUnicodeString();
        public virtual PdfString SetHexWriting(bool hexWriting) { S.SetHexWriting(hexWriting); return this; }
    }

    public class PdfDate : PdfString
    {
        public PdfDate(System.DateTime d) : base(new L.PdfDate(d)) { }
    }

    public class PdfArray : PdfObject
    {
        internal L.PdfArray A => (L.PdfArray)O;
        internal PdfArray(L.PdfArray a) : base(a) { }

        public virtual long[] AsLongArray()
        {
            var r = new long[A.Size];
            for (int i = 0; i < r.Length; i++)
                r[i] = (long)A.GetAsNumber(i).DoubleValue;
            return r;
        }
    }

    public class PdfIndirectReference : PdfObject
    {
        internal L.PdfIndirectReference Ref => (L.PdfIndirectReference)O;
        internal PdfIndirectReference(L.PdfIndirectReference r) : base(r) { }

        public virtual int Number => Ref.Number;
    }

    public class PRIndirectReference : PdfIndirectReference
    {
        internal PRIndirectReference(L.PrIndirectReference r) : base(r) { }
    }

    public class PdfDictionary : PdfObject
    {
        internal L.PdfDictionary D => (L.PdfDictionary)O;
        internal PdfDictionary(L.PdfDictionary d) : base(d) { }

        public PdfDictionary() : this(new L.PdfDictionary()) { }

        public virtual PdfObject Get(PdfName key) => Wrap(D.Get(key.Nm));
        public virtual PdfArray GetAsArray(PdfName key) => (PdfArray)Wrap(D.GetAsArray(key.Nm));
        public virtual PdfString GetAsString(PdfName key) => (PdfString)Wrap(D.GetAsString(key.Nm));
        public virtual void Put(PdfName key, PdfObject value) => D.Put(key.Nm, value?.O);
        public virtual void Remove(PdfName key) => D.Remove(key.Nm);
    }

    public class PdfSignature : PdfDictionary
    {
        internal L.PdfSignature Sig => (L.PdfSignature)O;

        public PdfSignature(PdfName filter, PdfName subFilter) : base(new L.PdfSignature(filter.Nm, subFilter.Nm)) { }

        public virtual PdfDate Date { set => Sig.Date = (L.PdfDate)value.S; }
        public virtual string Name { set => Sig.Name = value; }
        public virtual string Reason { set => Sig.Reason = value; }
        public virtual string Location { set => Sig.Location = value; }
        public virtual string Contact { set => Sig.Contact = value; }
    }

    public class PdfAnnotation : PdfDictionary
    {
        public const int FLAGS_PRINT = 4;
        public const int FLAGS_LOCKED = 128;
        public static readonly PdfName APPEARANCE_NORMAL = new PdfName(L.PdfAnnotation.AppearanceNormal);
        public static readonly PdfName HIGHLIGHT_OUTLINE = new PdfName(L.PdfAnnotation.HighlightOutline);

        internal L.PdfAnnotation Annot => (L.PdfAnnotation)O;
        internal PdfAnnotation(L.PdfAnnotation a) : base(a) { }

        public virtual int Flags { set => Annot.Flags = value; }
        public virtual int Page { set => Annot.Page = value; }
        public virtual void SetAppearance(PdfName ap, PdfTemplate template) => Annot.SetAppearance(ap.Nm, template.Tpl);
    }

    public class PdfFormField : PdfAnnotation
    {
        internal L.PdfFormField Field => (L.PdfFormField)O;
        internal PdfFormField(L.PdfFormField f) : base(f) { }

        public static PdfFormField CreateSignature(PdfWriter writer) => new PdfFormField(L.PdfFormField.CreateSignature(writer.W));

        public virtual string FieldName { set => Field.FieldName = value; }
        public virtual void SetWidget(Rectangle rect, PdfName highlight) => Field.SetWidget(rect.R, highlight?.Nm);
    }

    public class PdfDeveloperExtension
    {
        internal readonly L.PdfDeveloperExtension E;
        private PdfDeveloperExtension(L.PdfDeveloperExtension e) { E = e; }

        public static readonly PdfDeveloperExtension ESIC_1_7_EXTENSIONLEVEL2 = new PdfDeveloperExtension(L.PdfDeveloperExtension.Esic17Extensionlevel2);
    }

    public class PRAcroForm : PdfDictionary
    {
        internal L.PrAcroForm Form => (L.PrAcroForm)O;
        internal PRAcroForm(L.PrAcroForm f) : base(f) { }

        /// <summary>
        /// This builds a new list on each read, unlike iTextSharp, which returns the form's own
        /// list, so adding to or removing from the result does not change the form.
        /// </summary>
        public virtual List<FieldInformation> Fields
        {
            get
            {
                var list = new List<FieldInformation>();
                foreach (var f in Form.Fields)
                    list.Add(new FieldInformation(f));
                return list;
            }
        }

        public class FieldInformation
        {
            private readonly L.PrAcroForm.FieldInformation info;
            internal FieldInformation(L.PrAcroForm.FieldInformation f) { info = f; }

            public virtual string Name => info.Name;
            public virtual PRIndirectReference Ref => info.Ref == null ? null : new PRIndirectReference(info.Ref);
        }
    }
}
