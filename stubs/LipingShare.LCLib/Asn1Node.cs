// Stand-in for the outside LipingShare.LCLib ASN.1 library, written from this project's callers
// (Zalriza.SESeal's frmSESealSignature tree view). BouncyCastle's Asn1InputStream reads each BER/DER object;
// the node keeps where the object stands in the data (offset, header and content lengths), its
// identifier octet, its children (the objects inside a constructed encoding) and the text of its value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1;

namespace LipingShare.LCLib.Asn1Processor
{
    public class Asn1Node
    {
        // Bits of the label mask given to GetLabel.
        internal const uint ShowOffset = 0x1;
        internal const uint ShowLength = 0x2;
        internal const uint ShowTagNumber = 0x4;
        internal const uint ShowTagName = 0x8;
        internal const uint ShowValue = 0x10;

        private const int MaxHexBytes = 64;

        private readonly List<Asn1Node> children = new List<Asn1Node>();
        private readonly Asn1Object value;
        private readonly byte[] data;
        private readonly bool indefinite;

        private Asn1Node(byte[] data, long offset)
        {
            this.data = data;
            Offset = offset;

            MemoryStream ms = new MemoryStream(data, (int)offset, data.Length - (int)offset, false);
            Asn1InputStream input = new Asn1InputStream(ms, (int)ms.Length);
            value = input.ReadObject();
            if (value == null)
            {
                throw new IOException("No ASN.1 object at offset " + offset + ".");
            }
            long end = offset + ms.Position;

            int pos = (int)offset;
            Tag = data[pos++];
            TagNumber = Tag & 0x1F;
            if (TagNumber == 0x1F)
            {
                TagNumber = 0;
                byte b;
                do
                {
                    b = data[pos++];
                    TagNumber = (TagNumber << 7) | (b & 0x7F);
                }
                while ((b & 0x80) != 0);
            }
            int lengthByte = data[pos++];
            indefinite = lengthByte == 0x80;
            if (lengthByte > 0x80)
            {
                pos += lengthByte & 0x7F;
            }
            HeaderLength = pos - offset;
            DataLength = end - offset - HeaderLength - (indefinite ? 2 : 0);

            if (IsConstructed)
            {
                long childOffset = offset + HeaderLength;
                long contentEnd = childOffset + DataLength;
                while (childOffset < contentEnd)
                {
                    Asn1Node child = new Asn1Node(data, childOffset);
                    children.Add(child);
                    childOffset += child.TotalLength;
                }
            }
        }

        /// <summary>Parses the first ASN.1 object of the data.</summary>
        internal static Asn1Node Parse(byte[] data)
        {
            if (data == null || data.Length < 2)
            {
                throw new IOException("The data is too short for an ASN.1 object.");
            }
            return new Asn1Node(data, 0);
        }

        /// <summary>The identifier octet: class in the top two bits, constructed bit 0x20, tag number below.</summary>
        public byte Tag { get; }

        internal int TagNumber { get; }

        internal bool IsConstructed => (Tag & 0x20) != 0;

        internal long Offset { get; }

        internal long HeaderLength { get; }

        /// <summary>Length of the content octets.</summary>
        internal long DataLength { get; }

        internal long TotalLength => HeaderLength + DataLength + (indefinite ? 2 : 0);

        public long ChildNodeCount => children.Count;

        public Asn1Node GetChildNode(int index)
        {
            return children[index];
        }

        internal byte[] Data
        {
            get
            {
                byte[] content = new byte[DataLength];
                Array.Copy(data, Offset + HeaderLength, content, 0, DataLength);
                return content;
            }
        }

        internal string TagName
        {
            get
            {
                switch (Tag & 0xC0)
                {
                    case 0x40: return "[APPLICATION " + TagNumber + "]";
                    case 0x80: return "[" + TagNumber + "]";
                    case 0xC0: return "[PRIVATE " + TagNumber + "]";
                }
                switch (TagNumber)
                {
                    case 0x01: return "BOOLEAN";
                    case 0x02: return "INTEGER";
                    case 0x03: return "BIT STRING";
                    case 0x04: return "OCTET STRING";
                    case 0x05: return "NULL";
                    case 0x06: return "OBJECT IDENTIFIER";
                    case 0x07: return "ObjectDescriptor";
                    case 0x08: return "EXTERNAL";
                    case 0x09: return "REAL";
                    case 0x0A: return "ENUMERATED";
                    case 0x0C: return "UTF8String";
                    case 0x0D: return "RELATIVE-OID";
                    case 0x10: return "SEQUENCE";
                    case 0x11: return "SET";
                    case 0x12: return "NumericString";
                    case 0x13: return "PrintableString";
                    case 0x14: return "T61String";
                    case 0x15: return "VideotexString";
                    case 0x16: return "IA5String";
                    case 0x17: return "UTCTime";
                    case 0x18: return "GeneralizedTime";
                    case 0x19: return "GraphicString";
                    case 0x1A: return "VisibleString";
                    case 0x1B: return "GeneralString";
                    case 0x1C: return "UniversalString";
                    case 0x1E: return "BMPString";
                    default: return "UNIVERSAL " + TagNumber;
                }
            }
        }

        /// <summary>The value as text; empty for a constructed node.</summary>
        internal string ValueText
        {
            get
            {
                if (IsConstructed)
                {
                    return "";
                }
                if ((Tag & 0xC0) != 0)
                {
                    return ToHex(Data);
                }
                switch (TagNumber)
                {
                    case 0x01:
                        return ((DerBoolean)value).IsTrue ? "TRUE" : "FALSE";
                    case 0x02:
                        return DataLength <= 8 ? ((DerInteger)value).Value.ToString() : ToHex(Data);
                    case 0x03:
                        DerBitString bits = (DerBitString)value;
                        return "unused " + bits.PadBits + ": " + ToHex(bits.GetBytes());
                    case 0x05:
                        return "";
                    case 0x06:
                        return ((DerObjectIdentifier)value).Id;
                    case 0x0A:
                        return ((DerEnumerated)value).Value.ToString();
                    case 0x17:
                    case 0x18:
                        return Encoding.ASCII.GetString(Data);
                }
                IAsn1String text = value as IAsn1String;
                return text != null ? text.GetString() : ToHex(Data);
            }
        }

        /// <summary>
        /// The text shown for the node. Mask bits: 0x1 offset, 0x2 header and content lengths,
        /// 0x4 identifier octet in hex, 0x8 tag name, 0x10 value.
        /// </summary>
        public string GetLabel(uint mask)
        {
            StringBuilder label = new StringBuilder();
            if ((mask & (ShowOffset | ShowLength)) != 0)
            {
                List<string> position = new List<string>();
                if ((mask & ShowOffset) != 0)
                {
                    position.Add(Offset.ToString());
                }
                if ((mask & ShowLength) != 0)
                {
                    position.Add(HeaderLength + "+" + DataLength);
                }
                label.Append("(").Append(string.Join(", ", position)).Append(") ");
            }
            if ((mask & ShowTagNumber) != 0)
            {
                label.Append(Tag.ToString("X2")).Append(' ');
            }
            if ((mask & ShowTagName) != 0)
            {
                label.Append(TagName).Append(' ');
            }
            if ((mask & ShowValue) != 0)
            {
                string text = ValueText;
                if (text.Length > 0)
                {
                    label.Append(": ").Append(text);
                }
            }
            return label.ToString().TrimEnd();
        }

        private static string ToHex(byte[] bytes)
        {
            int count = Math.Min(bytes.Length, MaxHexBytes);
            StringBuilder hex = new StringBuilder(count * 3 + 3);
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    hex.Append(' ');
                }
                hex.Append(bytes[i].ToString("X2"));
            }
            if (bytes.Length > count)
            {
                hex.Append(" ...");
            }
            return hex.ToString();
        }
    }
}
