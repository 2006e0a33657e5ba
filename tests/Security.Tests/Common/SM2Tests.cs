/*
 * Checks the project's two SM2 code paths, SM2CertOper and SM2Utils, against each other. A
 * signature or ciphertext made by one must verify or decrypt with the other. The conversions
 * between ciphertext layouts (C1C3C2, C1C2C3, DER and ECCCIPHERBLOB) must round-trip without loss.
 * RawKeys gives each raw-key test a fresh key pair. The built-in PEM key and certificate cover
 * certificate signing and the SM3 digest with the Z value.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Xunit;
using Zalriza.Common;
using Zalriza.Common.gm;

namespace Security.Tests.Common
{
    public class SM2Tests
    {
        static readonly byte[] Message = Encoding.UTF8.GetBytes("电子印章 SM2 test message");
        static readonly byte[] UserId = Encoding.ASCII.GetBytes("1234567812345678");

        /// <summary>
        /// Normalize gives affine coordinates; d becomes 32 big-endian bytes with leading zeros as
        /// needed (a 31-byte D gets one), and pub becomes X||Y, 64 bytes with no 04 prefix.
        /// </summary>
        static (byte[] d, byte[] pub) RawKeys()
        {
            var pair = SM2.Instance.ecc_key_pair_generator.GenerateKeyPair();
            var q = ((ECPublicKeyParameters)pair.Public).Q.Normalize();
            byte[] d = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(32, ((ECPrivateKeyParameters)pair.Private).D);
            return (d, q.AffineXCoord.GetEncoded().Concat(q.AffineYCoord.GetEncoded()).ToArray());
        }

        [Fact]
        public void LocalCertSign_SignAndVerifyWithBuiltInTestKey()
        {
            byte[] blob = SM2CertOper.SignatureSM2(Message, SM2CertOper.GetSM2TestPrivatekey(), "sesealca");
            // 128 bytes: r and s, each right-aligned in a 64-byte field, which is why the SM3 test
            // takes bytes 32-63 and 96-127.
            Assert.Equal(128, blob.Length);
            Assert.True(SM2CertOper.VerifySM2(Message, blob, SM2CertOper.GetSM2TestPublickey()));
            Assert.False(SM2CertOper.VerifySM2(Encoding.UTF8.GetBytes("changed"), blob, SM2CertOper.GetSM2TestPublickey()));
            // A wrong PEM password gives null instead of throwing.
            Assert.Null(SM2CertOper.SignatureSM2(Message, SM2CertOper.GetSM2TestPrivatekey(), "wrong"));
        }

        [Fact]
        public void RawKeySM2_SignaturesOfBothImplementationsVerifyEachOther()
        {
            var (d, pub) = RawKeys();
            byte[] bc = SM2CertOper.BCSM2Sign_bykey(Message, d, UserId);
            Assert.True(SM2Utils.Verify_bykey(UserId, pub, Message, bc));
            byte[] own = SM2Utils.Sign_bykey(UserId, d, Message);
            Assert.True(SM2CertOper.BCSM2Verify_bykey(Message, own, pub, UserId));
            // The user ID enters the digest that is signed, so a different ID must fail
            // verification.
            Assert.False(SM2CertOper.BCSM2Verify_bykey(Message, own, pub, Encoding.ASCII.GetBytes("other id")));
        }

        [Fact]
        public void RawKeySM2_EncryptDecryptAcrossImplementationsAndCipherFormats()
        {
            var (d, pub) = RawKeys();
            byte[] c1c3c2 = SM2CertOper.BCSM2Encrypt_bykey(pub, Message);
            Assert.Equal(Message, SM2Utils.Decrypt_bykey(d, c1c3c2));
            byte[] own = SM2Utils.Encrypt_bykey(pub, Message);
            Assert.Equal(Message, SM2CertOper.BCSM2Decrypt_bykey(d, own));
            // Flipping one bit must make decryption return null, not wrong plaintext.
            own[100] ^= 1;
            Assert.Null(SM2Utils.Decrypt_bykey(d, own));

            byte[] der = SM2CertOper.C1C3C2ToDer(c1c3c2);
            Assert.Equal(c1c3c2, SM2CertOper.DerToC1C3C2(der));
            byte[] c1c2c3 = SM2CertOper.CipherC1C3C2ToC1C2C3(c1c3c2);
            // SM2Utils.BCSM2Decrypt_bykey takes the C1C2C3 order.
            Assert.Equal(Message, SM2Utils.BCSM2Decrypt_bykey(d, c1c2c3));
            Assert.Equal(c1c3c2, SM2CertOper.CipherC1C2C3ToC1C3C2(c1c2c3));

            // The ECCCIPHERBLOB of the public key alone: C1's coordinates right-aligned in 64 bytes, C3, the length, C2.
            byte[] blob = SM2Utils.EncryptEcc(new byte[] { 4 }.Concat(pub).ToArray(), null, Message);
            // Builds C1C3C2 without the 04 prefix from the blob: the low 32 bytes of X (bytes
            // 32-63), the low 32 bytes of Y plus C3 (bytes 96-159), then C2 from byte 164,
            // skipping the 4 length bytes at 160-163.
            byte[] fromBlob = blob.Skip(32).Take(32).Concat(blob.Skip(96).Take(64)).Concat(blob.Skip(164)).ToArray();
            Assert.Equal(blob, SM2CertOper.C1C3C2ToECCCIPHERBLOB(fromBlob));
            Assert.Equal(Message, SM2Utils.Decrypt_bykey(d, fromBlob));
        }

        [Fact]
        public void SM3WithZ_DigestIsWhatTheCertificateSignatureSigns()
        {
            byte[] blob = SM2CertOper.SignatureSM2(Message, SM2CertOper.GetSM2TestPrivatekey(), "sesealca");
            // r and s are taken back out of the 128-byte blob; see the layout noted above.
            byte[] rs = blob.Skip(32).Take(32).Concat(blob.Skip(96).Take(32)).ToArray();
            byte[] certDer = new System.Security.Cryptography.X509Certificates.X509Certificate2(SM2CertOper.GetSM2TestPublickey()).RawData;
            // e is the SM3 digest over Z, taken from the certificate's public key, and the
            // message; it verifies the raw signature, while a plain SM3 of the message alone does
            // not.
            byte[] e = SM2CertOper.SM3DigestHash(certDer, Message);

            var cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certDer);
            var q = ((ECPublicKeyParameters)cert.GetPublicKey()).Q.Normalize();
            byte[] pub = q.AffineXCoord.GetEncoded().Concat(q.AffineYCoord.GetEncoded()).ToArray();
            Assert.True(SM2Utils.Verify_bykey_pre(pub, e, rs));
            Assert.False(SM2Utils.Verify_bykey_pre(pub, SM2CertOper.BCSM3DigestHash(Message), rs));

            var key = (ECPrivateKeyParameters)new PemReader(new StringReader(Encoding.UTF8.GetString(SM2CertOper.GetSM2TestPrivatekey())), new MyPasswordFinder("sesealca")).ReadObject();
            // Computing the same e from the raw key pair with UserId "1234567812345678" shows that
            // the certificate path uses that same user ID.
            Assert.Equal(e, SM2CertOper.BCSM3Digest_bykey(pub, UserId, key.D.ToByteArrayUnsigned(), Message));
        }
    }
}
