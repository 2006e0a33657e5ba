/*
 * Wraps SM2 signing, verification and encryption, and SM3 hashing, around BouncyCastle, and
 * converts between the byte layouts these produce and those used by native code. Signatures are
 * DER SEQUENCE{r,s} inside the library and fixed-width r||s arrays outside it (64 or 128 bytes),
 * with DerEncode and DerDecode bridging the two. Ciphertext moves between four forms: C1|C2|C3
 * from the engine, C1|C3|C2 handed to callers, a DER sequence, and a flat blob matching
 * ECCCIPHERBLOB. Certificate helpers choose a bundled root or revocation-list source by finding a
 * CA marker in a name, check validity windows, and verify issuance or platform chains. Most
 * failures are logged through MyLog and returned as null or false, but the ciphertext conversions,
 * encryption, decryption and several certificate routines have no catch and let exceptions
 * through.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

using Org.BouncyCastle;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Math.EC;

using Zalriza.Common.gm;
namespace Zalriza.Common
{
    public class SM2CertOper
    {
         #region PDF签名时使用DLL
        /// <summary>
        /// Native entry points that take certificate bytes, PDF text and caller-allocated output
        /// buffers, each returning an int status. sigLen is passed by reference so the native call
        /// can read it and also report a length back.
        /// </summary>
        [DllImport("ZySESeal.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int ComputeSM3(byte[] pbCert, int nbCert, byte[] strPdfText, int nPdfTextLen, byte[] hash);
        [DllImport("ZySESeal.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int SM2Signature(byte[] pbPriCert, int nbPriCert, string priPassword, byte[] hash, byte[] signature, ref uint sigLen);
        [DllImport("ZySESeal.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int VerifySM2Signature(byte[] signature, byte[] strPdfText, int nPdfTextLen, byte[] pbCert, int nbCert);
        #endregion

        #region 国密密钥对转换：X962签名解码、X962签名编码
        /// <summary>
        /// Parses a DER SEQUENCE of two INTEGERs into {r, s}. It returns null when the sequence
        /// does not hold exactly two elements. It also returns null when re-encoding r and s
        /// through DerEncode does not reproduce the input byte for byte, so non-canonical encodings
        /// such as padded integers are rejected. Malformed ASN.1 throws instead.
        /// </summary>
        public static BigInteger[] DerDecode(byte[] encoding)
        {
            Asn1Sequence asn1sequence = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(encoding));
            if (asn1sequence.Count != 2) { return null; }

            BigInteger r = DerInteger.GetInstance(asn1sequence[0]).Value;
            BigInteger s = DerInteger.GetInstance(asn1sequence[1]).Value;
            // Compares in constant time, so the comparison's duration does not depend on where the
            // two encodings first differ.
            if (!Arrays.ConstantTimeAreEqual(DerEncode(r, s), encoding)) { return null; }

            return new BigInteger[] { r, s };
        }
        /// <summary>
        /// Inverse of DerDecode: builds SEQUENCE { INTEGER r, INTEGER s }, the form SM2Signer
        /// produces and VerifySignature consumes.
        /// </summary>
        public static byte[] DerEncode(BigInteger r, BigInteger s)
        {
            Asn1EncodableVector v = new Asn1EncodableVector();
            v.Add(new DerInteger(r));
            v.Add(new DerInteger(s));

            return new DerSequence(v).GetEncoded("DER");
        }
        #endregion

        #region 国密算法：SM2/SM3
        public static byte[] GetSM2TestPrivatekey()
        {
            // Returns the bundled resource text as UTF-8 bytes; SignatureSM2 turns such bytes back
            // into text before reading them as PEM.
            return Encoding.UTF8.GetBytes(Resource.SM2TestPrivatekey);
        }
        public static byte[] GetSM2TestPublickey()
        {
            return Encoding.UTF8.GetBytes(Resource.SM2TestPublickey);
        }
        // 签名HashSM2
        public static byte[] SignatureSM2(byte[] sourceData, byte[] sm2Privatekey, String privatePassword)
        {
            // Signs with a password-protected PEM private key and returns 128 bytes. r is
            // right-aligned in bytes 0..63 and s in bytes 64..127, the same field widths as
            // ECCSIGNATUREBLOB. Any failure, including DerDecode returning null, is logged and
            // gives null.
            try
            {
                SM2Signer signer = new SM2Signer();
                PemReader pem = new PemReader(new StringReader(Encoding.UTF8.GetString(sm2Privatekey)), new MyPasswordFinder(privatePassword));
                AsymmetricKeyParameter AsymmetricKeyParams = pem.ReadObject() as AsymmetricKeyParameter;
                ParametersWithRandom priKeyspara = new ParametersWithRandom(AsymmetricKeyParams, new SecureRandom());
                // The ID "1234567812345678" enters the SM2 signing computation. VerifySM2 and
                // SM3DigestHash use the same ID, and a different ID on either side makes
                // verification fail.
                signer.Init(true, new ParametersWithID(priKeyspara, Strings.ToByteArray("1234567812345678")));
                signer.BlockUpdate(sourceData, 0, sourceData.Length);
                BigInteger[] signlist = DerDecode(signer.GenerateSignature());
                byte[] signaBit = new byte[128];
                byte[] rBytes = signlist[0].ToByteArrayUnsigned();
                byte[] sBytes = signlist[1].ToByteArrayUnsigned();
                // Example: a 32-byte r lands in bytes 32..63. A 31-byte r, whose leading zero was
                // dropped by ToByteArrayUnsigned, lands in 33..63 and leaves byte 32 zero. Either
                // way every value ends at offset 63 or 127.
                for (int i = 0; i < 32; i++)
                {
                    if (rBytes.Length > i) { signaBit[64 - rBytes.Length + i] = rBytes[i]; }
                    if (sBytes.Length > i) { signaBit[128 - sBytes.Length + i] = sBytes[i]; }
                }
                return signaBit;
            }
            catch (Exception e) { MyLog.WritLog("SM2签名异常:" + e.Message); }
            return null;
        }
        // 验签SM2
        public static bool VerifySM2(byte[] sourceData, byte[] signedData, byte[] certData)
        {
            // Accepts the 128-byte layout from SignatureSM2. r is read from bytes 32..63 and s
            // from 96..127, the low halves of each 64-byte field, then re-wrapped as DER and
            // checked against the certificate's public key under the same fixed ID. Parse or key
            // errors are logged and return false.
            try
            {
                string rHex = "", sHex = "";  //二进制签名转X，Y点
                for (int i = 0; i < 32; i++)
                {
                    if (signedData.Length > 32 + i) { rHex = rHex + signedData[32 + i].ToString("X2"); }
                    if (signedData.Length > 96 + i) { sHex = sHex + signedData[96 + i].ToString("X2"); }
                }
                byte[] decode = DerEncode(new BigInteger(rHex, 16), new BigInteger(sHex, 16));

                // The certificate is loaded as an X509Certificate2 and its raw DER is re-parsed by
                // BouncyCastle, which supplies the EC public key parameters that SM2Signer needs.
                X509Certificate2 x509Cert = new X509Certificate2(certData);
                X509CertificateParser certPaser = new X509CertificateParser();
                Org.BouncyCastle.X509.X509Certificate bcCert = certPaser.ReadCertificate(x509Cert.GetRawCertData());
                AsymmetricKeyParameter pubParam = bcCert.GetPublicKey();
                ECPublicKeyParameters pubKey = pubParam as ECPublicKeyParameters;

                SM2Signer verifier = new SM2Signer();
                verifier.Init(false, new ParametersWithID(pubKey, Strings.ToByteArray("1234567812345678")));
                verifier.BlockUpdate(sourceData, 0, sourceData.Length);
                return verifier.VerifySignature(decode);
            }
            catch (Exception e) { MyLog.WritLog("SM2验证签名异常:" + e.Message); }
            return false;
        }
        // 签名HashSM2
        public static byte[] BCSM2Sign_bykey(byte[] sourceData, byte[] prikey, byte[] pubId)
        {
            // Signs the same way as SignatureSM2, but with a raw private scalar and a
            // caller-supplied ID, and returns a compact 64-byte r||s with each value right-aligned
            // in 32 bytes. Example: a 31-byte s is written to bytes 33..63.
            try
            {
                // The hex round trip reads the key bytes as a non-negative big-endian integer, so
                // a first byte of 0x80 or higher still gives a positive scalar.
                BigInteger pribi = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(prikey)), 16);
                SM2Signer signer = new SM2Signer();
                ParametersWithRandom priKeyspara = new ParametersWithRandom(SM2Utils.getPrivatekeyParamFromD(pribi), new SecureRandom());
                signer.Init(true, new ParametersWithID(priKeyspara, pubId));
                signer.BlockUpdate(sourceData, 0, sourceData.Length);
                BigInteger[] signlist = DerDecode(signer.GenerateSignature());
                byte[] signaBit = new byte[64];
                byte[] rBytes = signlist[0].ToByteArrayUnsigned();
                byte[] sBytes = signlist[1].ToByteArrayUnsigned();
                for (int i = 0; i < 32; i++)
                {
                    if (rBytes.Length > i) { signaBit[32 - rBytes.Length + i] = rBytes[i]; }
                    if (sBytes.Length > i) { signaBit[64 - sBytes.Length + i] = sBytes[i]; }
                }
                return signaBit;
            }
            catch (Exception e) { MyLog.WritLog("SM2签名异常:" + e.Message); }
            return null;
        }
        // 验签SM2
        public static bool BCSM2Verify_bykey(byte[] sourceData, byte[] signedData, byte[] pubkey, byte[] pubId)
        {
            // Reverse of BCSM2Sign_bykey: signedData is 64-byte r||s and pubkey is 64-byte X||Y
            // with no 0x04 prefix. Shorter arrays make the indexing or copying throw, which is
            // logged and returns false. pubId must equal the ID used when signing.
            try
            {
                string rHex = "", sHex = "";  //二进制签名转X，Y点
                for (int i = 0; i < 32; i++)
                {
                    rHex = rHex + signedData[i].ToString("X2");
                    sHex = sHex + signedData[32 + i].ToString("X2");
                }
                byte[] pubKeyX = new byte[32];
                System.Array.Copy(pubkey, 0, pubKeyX, 0, 32);
                byte[] pubKeyY = new byte[32];
                System.Array.Copy(pubkey, 32, pubKeyY, 0, 32);
                //指定生成公钥类型为ECC/SM2，并进行公钥A的XY区赋值
                BigInteger pubkeyB_X = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(pubKeyX)), 16);
                BigInteger pubkeyB_Y = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(pubKeyY)), 16);
                ECPublicKeyParameters pubKey = SM2Utils.getPublickeyParamFromXY(pubkeyB_X, pubkeyB_Y);

                byte[] signa = DerEncode(new BigInteger(rHex, 16), new BigInteger(sHex, 16));

                SM2Signer verifier = new SM2Signer();
                verifier.Init(false, new ParametersWithID(pubKey, pubId));
                verifier.BlockUpdate(sourceData, 0, sourceData.Length);
                return verifier.VerifySignature(signa);
            }
            catch (Exception e) { MyLog.WritLog("SM2验证签名异常:" + e.Message); }
            return false;
        }
        /// <summary>
        /// Repacks C1|C3|C2 (X 32, Y 32, hash 32, then ciphertext) into the flat ECCCIPHERBLOB
        /// layout. X goes to 32..63 and Y to 96..127, so each is right-aligned in its 64-byte
        /// field. The hash goes to 128..159, a 4-byte length to 160..163, and the ciphertext from
        /// 164. Example: a 100-byte input gives clen 4 and a 168-byte blob. Null or input under 96
        /// bytes returns null.
        /// </summary>
        public static byte[] C1C3C2ToECCCIPHERBLOB(byte[] c1c3c2)
        {
            if (c1c3c2 == null || c1c3c2.Length < 96) return null;
            int clen = c1c3c2.Length - 96;
            byte[] cipherBlob = new byte[164 + clen];
            Array.Copy(c1c3c2, 0, cipherBlob, 32, 32);
            Array.Copy(c1c3c2, 32, cipherBlob, 96, 32);
            Array.Copy(c1c3c2, 64, cipherBlob, 128, 32);
            // BitConverter uses the machine's byte order, so on a little-endian host clen 4 is
            // written as 04 00 00 00.
            byte[] byteClen = BitConverter.GetBytes(clen);
            for (int m = 0; m < byteClen.Length; m++) { cipherBlob[160 + m] = byteClen[m]; }
            Array.Copy(c1c3c2, 96, cipherBlob, 164, clen); return cipherBlob;
        }
        // C1|C3|C2 -> C1|C2|C3 SM2加密的密文 from C++
        public static byte[] CipherC1C3C2ToC1C2C3(byte[] cipher)
        {
            // Input is C1|C3|C2 with C1 as a bare 64-byte X||Y. The output puts 0x04 in front as
            // the uncompressed-point marker and moves C2 ahead of C3. Example: a 100-byte input
            // has a 4-byte C2 and gives 101 bytes: 0x04, X||Y, C2, C3. Input under 96 bytes
            // throws.
            byte[] newCipher = new byte[65];
            newCipher[0] = 0x04;
            Array.Copy(cipher, 0, newCipher, 1, 64);
            byte[] C3 = new byte[32];
            Array.Copy(cipher, 64, C3, 0, 32);
            byte[] C2 = new byte[cipher.Length - 32 - 32 - 32];
            Array.Copy(cipher, 96, C2, 0, C2.Length);

            byte[] newC1C2C3 = new byte[newCipher.Length + C2.Length + C3.Length];
            Array.Copy(newCipher, 0, newC1C2C3, 0, newCipher.Length);
            Array.Copy(C2, 0, newC1C2C3, newCipher.Length, C2.Length);
            Array.Copy(C3, 0, newC1C2C3, newCipher.Length + C2.Length, C3.Length);
            return newC1C2C3;
        }
        // C1|C2|C3 -> C1|C3|C2 SM2加密的密文 from C++
        public static byte[] CipherC1C2C3ToC1C3C2(byte[] cipher)
        {
            // Inverse of CipherC1C3C2ToC1C2C3: drops the leading format byte and keeps X||Y. C3 is
            // taken from the last 32 bytes and C2 from the span between them. Example: 101 bytes
            // gives C2 at 65..68 and C3 at 65+(101-97)=69..100, for a 100-byte result.
            byte[] c1c3c2 = new byte[cipher.Length - 1];
            Array.Copy(cipher, 1, c1c3c2, 0, 64);
            Array.Copy(cipher, 65 + (cipher.Length - 64 - 32 - 1), c1c3c2, 64, 32);
            Array.Copy(cipher, 65, c1c3c2, 96, cipher.Length - 64 - 32 - 1);
            return c1c3c2;
        }
        // 将ASN1编码的数据(由C++生成)转成C1|C3|C2(C#使用的封装数据)
        public static byte[] DerToC1C3C2(byte[] encoding)
        {
            // Reads SEQUENCE { C1, C2, C3 } of octet strings, the order C1C3C2ToDer writes, and
            // returns C1|C3|C2 with C1's first byte dropped. There is no catch, so parsing and
            // cast errors reach the caller.
            Asn1Sequence asn1Sequence = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(encoding));
            if (asn1Sequence.Count != 3) { return null; }
            DerOctetString C1 = (DerOctetString)Asn1OctetString.GetInstance(asn1Sequence[0]);
            DerOctetString C2 = (DerOctetString)Asn1OctetString.GetInstance(asn1Sequence[1]);
            DerOctetString C3 = (DerOctetString)Asn1OctetString.GetInstance(asn1Sequence[2]);
            byte[] c1Bbyte = C1.GetOctets();
            byte[] c2Bbyte = C2.GetOctets();
            byte[] c3Bbyte = C3.GetOctets();
            // C3 must be exactly 32 bytes and C1 at least 65, but only C1's bytes 1..64 are kept.
            if (c1Bbyte == null || c2Bbyte == null || c3Bbyte == null || c1Bbyte.Length < 65 || c3Bbyte.Length != 32) { return null; }
            byte[] pubKey = new byte[64];
            Array.Copy(c1Bbyte, 1, pubKey, 0, 64);
            byte[] c1c3c2 = new byte[pubKey.Length + c2Bbyte.Length + c3Bbyte.Length];
            Array.Copy(pubKey, 0, c1c3c2, 0, pubKey.Length);
            Array.Copy(c3Bbyte, 0, c1c3c2, pubKey.Length, c3Bbyte.Length);
            Array.Copy(c2Bbyte, 0, c1c3c2, pubKey.Length + c3Bbyte.Length, c2Bbyte.Length);
            // C1C3C2ToDer always rebuilds C1 as 0x04 plus 64 bytes. Requiring its output to equal
            // the input therefore rejects a C1 longer than 65 bytes, a C1 not starting with 0x04,
            // and any non-canonical DER.
            if (!Arrays.ConstantTimeAreEqual(C1C3C2ToDer(c1c3c2), encoding)) { return null; }
            return c1c3c2;
        }
        // 加密SM2
        public static byte[] BCSM2Encrypt_bykey(byte[] pubkey, byte[] data)
        {
            //指定加密算法为SM2
            SM2Engine sm2Engine = new SM2Engine();
            // pubkey must be at least 64 bytes, read as X||Y without a prefix. The engine's output
            // is reordered from C1|C2|C3 to C1|C3|C2, the form BCSM2Decrypt_bykey and C1C3C2ToDer
            // accept. Example: a 4-byte plaintext gives 64+32+4 = 100 bytes.
            byte[] pubKeyX = new byte[32];
            System.Array.Copy(pubkey, 0, pubKeyX, 0, 32);
            byte[] pubKeyY = new byte[32];
            System.Array.Copy(pubkey, 32, pubKeyY, 0, 32);
            //指定生成公钥类型为ECC/SM2，并进行公钥A的XY区赋值
            BigInteger m_bcpubkeyX = new BigInteger(System.Text.Encoding.UTF8.GetString(Hex.Encode(pubKeyX)), 16);
            BigInteger m_bcpubkeyY = new BigInteger(System.Text.Encoding.UTF8.GetString(Hex.Encode(pubKeyY)), 16);
            ECPublicKeyParameters m_pubkeyB = SM2Utils.getPublickeyParamFromXY(m_bcpubkeyX, m_bcpubkeyY);
            // A new SecureRandom is made on each call, so encrypting the same data twice gives
            // different ciphertexts.
            ParametersWithRandom m_ecpubkeyB = new ParametersWithRandom(m_pubkeyB, new SecureRandom());
            //进行数据加密处理
            sm2Engine.Init(true, m_ecpubkeyB);
            byte[] encryptedData = sm2Engine.ProcessBlock(data, 0, data.Length);
            return CipherC1C2C3ToC1C3C2(encryptedData);
        }
        // C1|C3|C2 -> ASN1编码的SM2密文
        public static byte[] C1C3C2ToDer(byte[] encryptedData)
        {
            // Splits C1|C3|C2 and restores the 0x04 prefix on C1, then encodes in the order C1,
            // C2, C3, which DerToC1C3C2 expects. Null or input under 96 bytes returns null.
            if (encryptedData == null || encryptedData.Length < 96) { return null; }
            byte[] c1Bbyte = new byte[65];
            c1Bbyte[0] = 0x04;
            Array.Copy(encryptedData, 0, c1Bbyte, 1, 64);
            byte[] c3Bbyte = new byte[32];
            Array.Copy(encryptedData, 64, c3Bbyte, 0, 32);
            byte[] c2Bbyte = new byte[encryptedData.Length - 64 - 32];
            Array.Copy(encryptedData, 96, c2Bbyte, 0, c2Bbyte.Length);
            DerOctetString C1 = new DerOctetString(c1Bbyte);
            DerOctetString C2 = new DerOctetString(c2Bbyte);
            DerOctetString C3 = new DerOctetString(c3Bbyte);
            Asn1EncodableVector v = new Asn1EncodableVector();
            v.Add(C1);
            v.Add(C2);
            v.Add(C3);
            DerSequence seq = new DerSequence(v);
            return seq.GetEncoded("DER");
        }
        // 解密SM2
        public static byte[] BCSM2Decrypt_bykey(byte[] prikey, byte[] encryptedData)
        {
            //这里解的是C#加密的
            byte[] c1c2c3 = CipherC1C3C2ToC1C2C3(encryptedData);
            //指定加密算法为SM2
            SM2Engine sm2EngineDe = new SM2Engine();
            // Takes C1|C3|C2 as produced by BCSM2Encrypt_bykey and restores the engine's C1|C2|C3
            // order. It then decrypts with the private scalar, derived by the same hex route as
            // BCSM2Sign_bykey. There is no catch, so a wrong key or altered ciphertext makes
            // ProcessBlock throw to the caller.
            ECPrivateKeyParameters priKeyParameters = SM2Utils.getPrivatekeyParamFromD(new BigInteger(System.Text.Encoding.UTF8.GetString(Hex.Encode(prikey)), 16));
            sm2EngineDe.Init(false, priKeyParameters);
            byte[] plaintext = sm2EngineDe.ProcessBlock(c1c2c3, 0, c1c2c3.Length);
            return plaintext;
        }
        // SM3摘要
        public static byte[] SM3DigestHash(byte[] pubCert, byte[] sourceData)
        {
            // pubCert is DER that BouncyCastle parses directly. The bytes CreateZ returns for its
            // public key and the fixed ID are hashed ahead of the data in one SM3 run. Errors are
            // logged and return null.
            try
            {
                X509CertificateParser certPaser = new X509CertificateParser();
                Org.BouncyCastle.X509.X509Certificate bcCert = certPaser.ReadCertificate(pubCert);
                AsymmetricKeyParameter pubParam = bcCert.GetPublicKey();
                ECPublicKeyParameters pubKey = pubParam as ECPublicKeyParameters;

                SM3Digest digest = new SM3Digest();
                byte[] metohdSM3Hashed = new byte[digest.GetDigestSize()];   //摘要长度固定32字节

                byte[] z = GMUtils.CreateZ(digest, pubKey, Strings.ToByteArray("1234567812345678"));
                // The order matters: CreateZ's bytes must go in before the data, and swapping them
                // changes the digest.
                digest.BlockUpdate(z, 0, z.Length);
                digest.BlockUpdate(sourceData, 0, sourceData.Length);
                digest.DoFinal(metohdSM3Hashed, 0);

                return metohdSM3Hashed;
            }
            catch (Exception e) { MyLog.WritLog("SM3摘要异常:" + e.Message); }
            return null;
        }
        // 传入数据摘要
        public static byte[] BCSM3DigestHash(byte[] sourceData)
        {
            try
            {
                // Plain SM3 over the data alone, with no key or ID, always giving 32 bytes.
                SM3Digest digest = new SM3Digest();
                byte[] metohdSM3Hashed = new byte[digest.GetDigestSize()];   //摘要长度固定32字节
                digest.BlockUpdate(sourceData, 0, sourceData.Length);
                digest.DoFinal(metohdSM3Hashed, 0);

                return metohdSM3Hashed;
            }
            catch (Exception e) { MyLog.WritLog("SM3摘要异常:" + e.Message); }
            return null;
        }
        // 传入密钥摘要，不验证，此方法需确认传入密钥相互匹配
        public static byte[] BCSM3Digest_bykey(byte[] pubkey, byte[] pubId, byte[] prikey, byte[] sourceData)
        {
            try
            {
                // Builds the public key from a 64-byte X||Y and hashes as SM3DigestHash does, but
                // with the caller's ID instead of the fixed one.
                string xHex = "", yHex = "";  //二进制公钥转X，Y点
                for (int i = 0; i < 32; i++)
                {
                    xHex = xHex + pubkey[i].ToString("X2");
                    yHex = yHex + pubkey[32 + i].ToString("X2");
                }
                BigInteger pubkeyB_X = new BigInteger(xHex, 16);
                BigInteger pubkeyB_Y = new BigInteger(yHex, 16);
                // Reads only the first 32 bytes of prikey; a shorter array throws, which is logged
                // and returns null.
                ECPrivateKeyParameters priParam = SM2Utils.getPrivatekeyParamFromD(new BigInteger(prikey, 0, 32));
                ECPublicKeyParameters pubKey = SM2Utils.getPublickeyParamFromXY(pubkeyB_X, pubkeyB_Y);

                SM3Digest digest = new SM3Digest();
                byte[] metohdSM3Hashed = new byte[digest.GetDigestSize()];   //摘要长度固定32字节

                byte[] z = GMUtils.CreateZ(digest, pubKey, pubId);
                digest.BlockUpdate(z, 0, z.Length);
                digest.BlockUpdate(sourceData, 0, sourceData.Length);
                digest.DoFinal(metohdSM3Hashed, 0);

                return metohdSM3Hashed;
            }
            catch (Exception e) { MyLog.WritLog("SM3摘要异常:" + e.Message); }
            return null;
        }
        #endregion

        #region 证书验证类
        //验证证书有效性
        public static bool VerifyCertValid(X509Certificate2 cert, DateTime curTime)
        {
            // Returns true only when NotBefore <= curTime <= NotAfter, with both ends inclusive,
            // so a curTime equal to NotAfter still passes. DateTime.Compare ignores Kind, so
            // curTime must use the same time base as the certificate's dates.
            int dateCompare = DateTime.Compare(cert.NotAfter, curTime);
            if (dateCompare < 0)
            {
                return false;
            }
            dateCompare = DateTime.Compare(cert.NotBefore, curTime);
            if (dateCompare > 0)
            {
                return false;
            }
            return true;
        }
        //验证时间有效性
        public static bool VerifyDatetimeValid(DateTime notBefore, DateTime notAfter, DateTime curTime)
        {
            // The same inclusive window check as VerifyCertValid, on explicit bounds.
            int dateCompare = DateTime.Compare(notAfter, curTime);
            if (dateCompare < 0)
            {
                return false;
            }
            dateCompare = DateTime.Compare(notBefore, curTime);
            if (dateCompare > 0)
            {
                return false;
            }
            return true;
        }
        //获取CA根证书
        public static string GetCertRoot(string caname)
        {
            // Tests the markers in order and returns the first match's bundled root PEM. If none
            // matches, it returns "".
            string ret = "";
            if (caname.Contains("BJCA"))
            {
                ret = Resource.BJCA_SM2_ROOT;
            }
            else if (caname.Contains("HNCA"))
            {
                ret = Resource.HNCA_SM2_ROOT;
            }
            else if (caname.Contains("天威诚信"))
            {
                ret = Resource.TWCX_SM2_CENTERCA;
            }
            return ret;
        }
        // 获取证书吊销文件地址
        public static string GetCACrlFile(X509Certificate2 cert)
        {
            // Runs the same marker test against the issuer DN and returns a fixed local file name
            // for that CA, or "" when none matches.
            X509CertificateParser certPaser = new X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate bcCert = certPaser.ReadCertificate(cert.RawData);
            string issue = bcCert.IssuerDN.ToString();
            string sCrlFile = "";
            if (issue.Contains("BJCA"))
            {
                sCrlFile = "C:\\tmp\\bjca_sm2.crl";
            }
            else if (issue.Contains("HNCA"))
            {
                sCrlFile = "C:\\tmp\\hnca_sm2.crl";
            }
            else if (issue.Contains("天威诚信"))
            {
                sCrlFile = "C:\\tmp\\twcx_sm2.crl";
            }
            return sCrlFile;
        }
        // 下载CA吊销文件
        public static bool DownloadCACrlFile(string caname, string filename)
        {
            // A name with no known marker returns false before any network access.
            string sCrlUrl = "";
            if (caname.Contains("BJCA"))
            {
                sCrlUrl = Resource.BJCA_SM2_CRL;
            }
            else if (caname.Contains("HNCA"))
            {
                sCrlUrl = Resource.HNCA_SM2_CRL;
            }
            else if (caname.Contains("天威诚信"))
            {
                sCrlUrl = Resource.TWCX_SM2_CRL;
            }
            else
            {
                return false;
            }
            try
            {
                WebRequest req = WebRequest.Create(new Uri(sCrlUrl));
                using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
                using (Stream sTemp = rsp.GetResponseStream())
                {
                    // Any existing file is removed first, so File.Create writes fresh content.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    using (Stream sFile = File.Create(filename))
                    {
                        // Copies the response in 1024-byte chunks until Read returns 0.
                        byte[] fByte = new byte[1024];
                        int fNum = 0;
                        do
                        {
                            fNum = sTemp.Read(fByte, 0, fByte.Length);
                            if (fNum > 0) { sFile.Write(fByte, 0, fNum); }
                        } while (fNum > 0);
                        sFile.Close();
                    }
                    sTemp.Close();
                }
                // For the third CA the downloaded file is Base64 text. It is moved to a temporary
                // name, decoded, and written back as binary under the original name.
                // FileMode.CreateNew succeeds there only because the move left that path free.
                if (caname.Contains("天威诚信"))
                {
                    string tmpfile = @"C:\tmp\tmp.crl";
                    if (File.Exists(tmpfile)) { File.Delete(tmpfile); }
                    File.Move(filename, tmpfile);
                    using (FileStream FStream = new FileStream(tmpfile, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bytearr = new byte[FStream.Length];
                        FStream.Read(bytearr, 0, (int)FStream.Length);
                        byte[] rpwoasn1 = Convert.FromBase64String(Encoding.UTF8.GetString(bytearr));
                        using (FileStream FStream1 = new FileStream(filename, FileMode.CreateNew, FileAccess.Write))
                        {
                            FStream1.Write(rpwoasn1, 0, rpwoasn1.Length);
                        }
                    }
                    File.Delete(tmpfile);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any network or file error is logged and the method returns false.
                MyLog.WritLog("执行VerifyCertCRLIsRevoked函数异常:" + e.Message + "\r\n");
            }
            return false;
        }
        //验证证书链 
        public static bool VerifyCertRoot(X509Certificate2 cert, ref string errorinfo)
        {
            // Chooses the bundled root by a marker in the issuer DN, then runs a validity check
            // and a signature check against the root's public key. Both checks run even if the
            // first fails, and their messages build up in info. The signature check passes only
            // for certificates signed directly by that root key. An unknown issuer returns false
            // and leaves errorinfo unchanged.
            string info = "\n";
            X509CertificateParser certPaser = new X509CertificateParser();
            //获取签发证书对象
            Org.BouncyCastle.X509.X509Certificate bcCert = certPaser.ReadCertificate(cert.RawData);
            string issue = bcCert.IssuerDN.ToString();
            string sRootPem = "";
            if (issue.Contains("BJCA"))
            {
                sRootPem = Resource.BJCA_SM2_ROOT;
            }
            else if (issue.Contains("HNCA"))
            {
                sRootPem = Resource.HNCA_SM2_ROOT;
            }
            else if (issue.Contains("天威诚信"))
            {
                sRootPem = Resource.TWCX_SM2_CENTERCA;
            }
            else
            {
                return false;
            }
            Org.BouncyCastle.X509.X509Certificate rootcert = certPaser.ReadCertificate(Encoding.UTF8.GetBytes(sRootPem));
            bool check = true;
            try
            {
                //验证证书有效性
                bcCert.CheckValidity();
            }
            catch (Exception e)
            {
                check = false;
                info += "\n证书检查失败！" + e.Message;
            }
            try
            {
                AsymmetricKeyParameter key = rootcert.GetPublicKey();
                bcCert.Verify(key);
            }
            catch (Exception e)
            {
                check = false;
                info += "\n根证书验证失败！" + e.Message;
            }
            // errorinfo is written only when it was non-null on entry, so a caller must pass "" to
            // receive the messages.
            if (errorinfo != null) { errorinfo = info; }
            return check;
        }
        //验证证书链
        public static bool VerifyCertChain(X509Certificate2 cert, ref string errorinfo)
        {
            // Build checks revocation online across the whole chain, but its statuses only go into
            // errorinfo. String concatenation treats a null errorinfo as empty. The return value
            // depends solely on the Disallowed-store lookup and X509Certificate2.Verify.
            X509Chain chainCert = new X509Chain
            {
                ChainPolicy = {
                    RevocationMode = X509RevocationMode.Online,
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    UrlRetrievalTimeout = new TimeSpan(1000),
                    VerificationFlags = X509VerificationFlags.NoFlag,
                    VerificationTime = DateTime.Now
                }
            };
            chainCert.Build(cert);
            foreach (X509ChainStatus status in chainCert.ChainStatus)
            {
                string information = status.Status.ToString();
                errorinfo += information + "\r\n";
            }
            X509Store storeDestroy = new X509Store(StoreName.Disallowed, StoreLocation.LocalMachine);
            storeDestroy.Open(OpenFlags.ReadOnly);
            // Looks the certificate up in the LocalMachine Disallowed store; a match makes the
            // method return false regardless of Verify.
            bool ifOnList = storeDestroy.Certificates.Contains(cert);
            storeDestroy.Close();
            return !ifOnList && cert.Verify();
        }
        //获取用户姓名
        public static string GetCertInfo(string certB64)
        {
            // certB64 must be Base64-encoded DER. The false argument selects the subject's simple
            // name rather than the issuer's.
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certB64));
            return cert.GetNameInfo(X509NameType.SimpleName, false);
        }
        //字符转Hex
        public static string HexEncode(byte[] data)
        {
            // Gives uppercase hex; for example {0x0A, 0xFF} becomes "0AFF".
            return Encoding.UTF8.GetString(Hex.Encode(data)).ToUpper();
        }
        //Hex转字符
        public static byte[] HexDecode(byte[] data)
        {
            return Hex.Decode(data);
        }
        public static byte[] HexDecode(string data)
        {
            return Hex.Decode(data);
        }
        //证书操作
        public static string GetX509CertPem(X509Certificate2 cert)
        {
            try
            {
                // Wraps the DER export in PEM markers. InsertLineBreaks breaks the Base64 every 76
                // characters. Failures are rethrown with the original exception as the inner one.
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("-----BEGIN CERTIFICATE-----");
                builder.AppendLine(Convert.ToBase64String(cert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
                builder.AppendLine("-----END CERTIFICATE-----");
                return builder.ToString();
            }
            catch (Exception ex) { throw new Exception("Certificate could not be saved.  ", ex); }
        }
        public static X509Certificate2 GetX509CertByPem(string pem)
        {
            // The PEM text is passed as UTF-16 bytes through Encoding.Unicode. Any import failure
            // returns null instead of throwing.
            X509Certificate2 cert = new X509Certificate2();
            try
            {
                cert.Import(Encoding.Unicode.GetBytes(pem));
            }
            catch (Exception) { cert = null; }
            return cert;
        }
        #endregion

        #region 公钥加密密文结构体
        /// <summary>
        /// Field sizes 64+64+32+4+1 give offsets 0, 64, 128, 160 and 164, the layout
        /// C1C3C2ToECCCIPHERBLOB builds by hand. Cipher has SizeConst 1, so marshalling carries
        /// only the first ciphertext byte. The full ciphertext exists only in the flat byte form.
        /// </summary>
        public struct ECCCIPHERBLOB
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] XCoordinate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] YCoordinate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] HASH;
            [MarshalAs(UnmanagedType.U4)]
            public int CipherLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] Cipher;
        };
        #endregion

        #region 公钥类型
        /// <summary>
        /// A 4-byte bit length followed by X and Y, each held in a 64-byte field.
        /// </summary>
        public struct ECCPUBLICKEYBLOB
        {
            [MarshalAs(UnmanagedType.U4)]
            public int BitLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] XCoordinate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] YCoordinate;
        }
        #endregion

        #region ECC签名结构
        /// <summary>
        /// r and s each take a 64-byte field, the same 128-byte layout SignatureSM2 returns and
        /// VerifySM2 reads.
        /// </summary>
        public struct ECCSIGNATUREBLOB
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] r;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] s;
        }
        #endregion
    }
}
