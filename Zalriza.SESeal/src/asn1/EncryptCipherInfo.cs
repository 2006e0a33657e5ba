/*
 * Carries an SM2 ciphertext as four parts (two coordinates, a hash and the cipher bytes) and
 * converts it to and from an ASN.1 SEQUENCE of two INTEGERs and two OCTET STRINGs. Parsing goes
 * through GetInstance, which hands off to a private constructor, and encoding goes through
 * ToAsn1Object.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities;
using Zalriza.Common;

namespace Zalriza.SESeal.asn1
{
    /// <summary>
    /// SM2密文ASN结构: SEQUENCE { XCoordinate INTEGER, YCoordinate INTEGER, HASH OCTET STRING, CipherText OCTET STRING }
    /// 各部分存于SM2CertOper.ECCCIPHERBLOB
    /// </summary>
    public class EncryptCipherInfo : Asn1Encodable
    {
        /// <summary>
        /// Holds the four parts plus CipherLen, which both constructors set from the cipher array's
        /// length.
        /// </summary>
        private SM2CertOper.ECCCIPHERBLOB blob;

        /// <summary>
        /// Stores the arrays as given, without padding; cipher must be non-null because its Length
        /// is read.
        /// </summary>
        public EncryptCipherInfo(byte[] r, byte[] s, byte[] hash, byte[] cipher)
        {
            blob.XCoordinate = r;
            blob.YCoordinate = s;
            blob.HASH = hash;
            blob.Cipher = cipher;
            blob.CipherLen = cipher.Length;
        }

        private EncryptCipherInfo(Asn1Sequence seq)
        {
            if (seq.Count != 4)
            {
                throw new ArgumentException("Bad sequence size: " + seq.Count);
            }
            // Coordinates are left-padded to 32 bytes, so an INTEGER whose value fits in 31 bytes
            // gains one leading zero byte.
            blob.XCoordinate = BigIntegers.AsUnsignedByteArray(32, DerInteger.GetInstance(seq[0]).PositiveValue);
            blob.YCoordinate = BigIntegers.AsUnsignedByteArray(32, DerInteger.GetInstance(seq[1]).PositiveValue);
            blob.HASH = Asn1OctetString.GetInstance(seq[2]).GetOctets();
            blob.Cipher = Asn1OctetString.GetInstance(seq[3]).GetOctets();
            blob.CipherLen = blob.Cipher.Length;
        }

        public static EncryptCipherInfo GetInstance(object obj)
        {
            // null yields null and an existing instance is returned as is; anything else must
            // convert to an Asn1Sequence.
            if (obj == null || obj is EncryptCipherInfo)
            {
                return (EncryptCipherInfo)obj;
            }
            return new EncryptCipherInfo(Asn1Sequence.GetInstance(obj));
        }

        public byte[] GetR() { return blob.XCoordinate; }

        public byte[] GetS() { return blob.YCoordinate; }

        public byte[] GetHash() { return blob.HASH; }

        public byte[] GetCipher() { return blob.Cipher; }

        public override Asn1Object ToAsn1Object()
        {
            // The coordinate bytes are read as unsigned, so leading zero bytes are dropped in the
            // DER INTEGER, and a first byte of 0x80 or above gains a zero sign byte.
            return new DerSequence(new DerInteger(new BigInteger(1, blob.XCoordinate)), new DerInteger(new BigInteger(1, blob.YCoordinate)),
                new DerOctetString(blob.HASH), new DerOctetString(blob.Cipher));
        }
    }
}
