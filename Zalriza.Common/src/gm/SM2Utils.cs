/*
 * Provides SM2 public-key encryption, decryption, signing and verification on the sm2p256v1 curve,
 * using both BouncyCastle's SM2Engine and the SM2 and Cipher helper types from elsewhere in the
 * program. Ciphertexts move between several byte layouts: SM2Engine's 0x04||X||Y||C2||C3, a
 * compact X||Y||C3||C2 without the 0x04 prefix, a DER SEQUENCE, and a blob with a 164-byte header
 * (two 64-byte coordinate fields, a 32-byte hash, a 4-byte length). The conversion methods only
 * reorder bytes between these layouts. Keys arrive as raw byte arrays, BigIntegers, PEM text read
 * through PemReader, or X.509 certificates. Every method is static, and the only shared state is
 * the curve fields and SM2.Instance, so calls need no set order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Utilities;


namespace Zalriza.Common.gm
{
    public class SM2Utils
    {
        /// <summary>
        /// Curve parameters for sm2p256v1 from BouncyCastle's GM named curves. The curve and base
        /// point are reused by every key parameter object built through the two helper methods
        /// below.
        /// </summary>
        private static X9ECParameters x9ECParameters = GMNamedCurves.GetByName("sm2p256v1");
        /// <summary>
        /// Domain parameters built from that curve, base point G and order N. Both
        /// getPrivatekeyParamFromD and getPublickeyParamFromXY attach this one instance, so keys
        /// made through them share the domain SM2Engine works on.
        /// </summary>
        private static ECDomainParameters ecDomainParameters = new ECDomainParameters(x9ECParameters.Curve,x9ECParameters.G,x9ECParameters.N);

        /// <summary>
        /// Wraps a scalar d as an SM2 private key bound to the shared domain parameters.
        /// BCSM2Decrypt_bykey and the test methods get their private keys this way.
        /// </summary>
        public static ECPrivateKeyParameters getPrivatekeyParamFromD(BigInteger d)
        {
            return new ECPrivateKeyParameters(d,ecDomainParameters);
        }
        public static ECPublicKeyParameters getPublickeyParamFromXY(BigInteger x,BigInteger y)
        {
            // Builds the point from affine coordinates on the sm2p256v1 curve. Callers pass
            // non-negative values, produced by reading 32-byte big-endian halves as unsigned
            // numbers.
            ECPoint point = x9ECParameters.Curve.CreatePoint(x, y);
            return new ECPublicKeyParameters(point,ecDomainParameters);
        }
        /**
     * 生成秘钥对
     */
        public static void GenerateKeyPair()
        {
            // Draws a fresh key pair from the generator held by SM2.Instance. The pair is only
            // printed; it is not returned or stored.
            AsymmetricCipherKeyPair key = SM2.Instance.ecc_key_pair_generator.GenerateKeyPair() ;
            ECPrivateKeyParameters ecpriv = (ECPrivateKeyParameters)key.Private;
            ECPublicKeyParameters ecpub = (ECPublicKeyParameters)key.Public;
            BigInteger privateKey = ecpriv.D;
            ECPoint publicKey = ecpub.Q;

            Console.Out.WriteLine("公钥: "+ Encoding.UTF8.GetString(Hex.Encode(publicKey.GetEncoded())).ToUpper());
            // BigInteger.ToByteArray is two's complement. When the top bit of d is set, the
            // printed private key gains a leading 00 byte and is 33 bytes rather than 32.
            Console.Out.WriteLine("私钥: "+ Encoding.UTF8.GetString(Hex.Encode(privateKey.ToByteArray())).ToUpper());

        }

        /**
     * 将C1(不含04)||C3||C2格式密文按DER编码为 SEQUENCE { C1, C2, C3 }
     */
        public static byte[] EncryptDerEncode(byte[] cipher)
        {
            // The input is X||Y (64 bytes), then C3 (32 bytes), then C2. The 0x04
            // uncompressed-point prefix is put back so C1 becomes a full 65-byte point encoding.
            byte[] c1 = new byte[65];
            c1[0] = 0x04;
            Array.Copy(cipher, 0, c1, 1, 64);

            byte[] c3 = new byte[32];
            Array.Copy(cipher, 64, c3, 0, 32);

            // C2's length is the input length minus 96 bytes: three 32-byte runs for X, Y and C3.
            // For example, a 112-byte input gives a 16-byte C2.
            byte[] c2 = new byte[cipher.Length - 32 - 32 - 32];
            Array.Copy(cipher, 96, c2, 0, c2.Length);

            // The octet strings go in the order C1, C2, C3. A decoder must therefore read the
            // middle element as the ciphertext and the last one as the hash.
            Asn1EncodableVector v = new Asn1EncodableVector();
            v.Add(new DerOctetString(c1));
            v.Add(new DerOctetString(c2));
            v.Add(new DerOctetString(c3));

            return new DerSequence(v).GetEncoded("DER");
        }

        /**
     * 将C1(不含04)||C3||C2格式密文转为BC的C1||C2||C3格式
     */
        public static byte[] CipherC1C3C2ToC1C2C3(byte[] cipher)
        {
            // Uses the same split as EncryptDerEncode: restore 0x04 before the 64 coordinate
            // bytes, take C3 from offset 64, and take C2 from offset 96 to the end.
            byte[] c1 = new byte[65];
            c1[0] = 0x04;
            Array.Copy(cipher, 0, c1, 1, 64);

            byte[] c3 = new byte[32];
            Array.Copy(cipher, 64, c3, 0, 32);

            byte[] c2 = new byte[cipher.Length - 32 - 32 - 32];
            Array.Copy(cipher, 96, c2, 0, c2.Length);

            // The output is one byte longer than the input. For example, 112 bytes in (C2 of 16)
            // gives 65 + 16 + 32 = 113 bytes out, in the layout SM2Engine produces and accepts.
            byte[] cTemp = new byte[c1.Length + c2.Length + c3.Length];
            Array.Copy(c1, 0, cTemp, 0, c1.Length);
            Array.Copy(c2, 0, cTemp, c1.Length, c2.Length);
            Array.Copy(c3, 0, cTemp, c1.Length + c2.Length, c3.Length);
            return cTemp;
        }

        /**
     * BC的SM2加密算法转为国密SM2加密算法(C1C3C2)；
     * BC的加密实现是（C1C2C3）
     * @param cipher BC加密算法输出(C1||C2||C3)
     * @return c1||c3||c2
     */
        public static byte[] CipherC1C2C3ToC1C3C2(byte[] cipher)
        {
            // Dropping the leading 0x04 makes the result one byte shorter. With C2 length L =
            // cipher.Length − 97, X||Y is copied from offset 1, C3 from offset 65 + L, and C2 from
            // offset 65.
            byte[] c1c3c2 = new byte[cipher.Length - 1];
            Array.Copy(cipher, 1, c1c3c2, 0, 64);
            // Example: a 113-byte SM2Engine ciphertext has L = 16. C3 is read from bytes 81–112
            // and placed at 64–95, and C2 (bytes 65–80) goes to 96–111. This reverses
            // CipherC1C3C2ToC1C2C3.
            Array.Copy(cipher, 65 + (cipher.Length - 64 - 32 - 1), c1c3c2, 64, 32);
            Array.Copy(cipher, 65, c1c3c2, 64 + 32, cipher.Length - 64 - 32 - 1);
            return c1c3c2;
        }

        /// <summary>
        /// publicKey must hold at least 64 bytes: X in the first 32 and Y in the next 32, both
        /// big-endian. The result is SM2Engine's C1||C2||C3 output with the 0x04-prefixed C1.
        /// </summary>
        public static byte[] BCSM2Encrypt_bykey(byte[] pubkey, byte[] data) {
            byte[] x = new byte[32];
            System.Array.Copy(pubkey,0,x,0,32);
            byte[] y = new byte[32];
            System.Array.Copy(pubkey,32,y,0,32);

            // Parsing the hex string with radix 16 reads the bytes as an unsigned big-endian
            // number, so a coordinate whose high bit is set stays positive.
            BigInteger xg = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(x)), 16);
            BigInteger yg = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(y)), 16);

            ECPublicKeyParameters publicKey = getPublickeyParamFromXY(xg,yg);

            SM2Engine sm2Engine = new SM2Engine();
            // A new SecureRandom per call supplies the ephemeral scalar, so encrypting the same
            // data twice gives different ciphertexts.
            ParametersWithRandom pwr = new ParametersWithRandom(publicKey, new SecureRandom());
            sm2Engine.Init(true, pwr);
            return sm2Engine.ProcessBlock(data, 0, data.Length);
        }


        /// <summary>
        /// Reads the whole prikey array as an unsigned big-endian d. encryptedData must be in
        /// SM2Engine's C1||C2||C3 layout, as BCSM2Encrypt_bykey returns; SM2Engine raises
        /// InvalidCipherTextException when the embedded hash does not match.
        /// </summary>
        public static byte[] BCSM2Decrypt_bykey(byte[] prikey,byte[] encryptedData) {

            ECPrivateKeyParameters privateKey = getPrivatekeyParamFromD(new BigInteger(Encoding.UTF8.GetString(Hex.Encode(prikey)), 16));

            SM2Engine sm2Engine = new SM2Engine();
            sm2Engine.Init(false, privateKey);

            return sm2Engine.ProcessBlock(encryptedData, 0, encryptedData.Length);
        }


        /// <summary>
        /// publicKey here is the bytes of an X.509 certificate, not a raw point. The certificate's
        /// key must be EC, or the cast throws InvalidCastException. The output is SM2Engine's
        /// C1||C2||C3 layout.
        /// </summary>
        public static byte[] Encrypt(byte[] publicKey, byte[] data)
        {
            X509CertificateParser X509Cert = new X509CertificateParser();

            X509Certificate cerX509 = X509Cert.ReadCertificate(publicKey);
            ECPublicKeyParameters pubKeyParams = (ECPublicKeyParameters)cerX509.GetPublicKey();

            BigInteger xg = pubKeyParams.Q.AffineXCoord.ToBigInteger();
            BigInteger yg = pubKeyParams.Q.AffineYCoord.ToBigInteger();

            SM2Engine sm2Engine = new SM2Engine();
            ParametersWithRandom pwr = new ParametersWithRandom(pubKeyParams, new SecureRandom());
            sm2Engine.Init(true, pwr);
            return sm2Engine.ProcessBlock(data, 0, data.Length);
        }
        /// <summary>
        /// privateKey is UTF-8 PEM text, and MyPasswordFinder hands passwd to PemReader for
        /// encrypted PEM. The object read must be an ECPrivateKeyParameters, or the cast throws.
        /// encryptedData must be in the C1||C2||C3 layout that Encrypt returns.
        /// </summary>
        public static byte[] Decrypt(byte[] privateKey, byte[] encryptedData, string passwd)
        {
            ECPrivateKeyParameters privateKeyParams = (ECPrivateKeyParameters)new PemReader(new StringReader(Encoding.UTF8.GetString(privateKey)), new MyPasswordFinder(passwd)).ReadObject();

            SM2Engine sm2Engine = new SM2Engine();
            sm2Engine.Init(false, privateKeyParams);
            
            return sm2Engine.ProcessBlock(encryptedData, 0, encryptedData.Length);
        }

        /// <summary>
        /// Converts SM2Engine output (0x04||X||Y||C2||C3) into a blob: 64-byte X, 64-byte Y,
        /// 32-byte hash, 4-byte length, then the ciphertext. The blob is 67 bytes longer than the
        /// input; for example, 113 bytes in (mLen 16) gives 180 bytes out.
        /// </summary>
        public static byte[] BCCipher2ECCCipher(byte[] cipher)
        {
            byte[] ecc_cipher = new byte[(cipher.Length - 1) + 4 + 64];
            int mLen = cipher.Length - 1 - 32 - 32 - 32;
            // Each 32-byte coordinate lands in the upper half of its 64-byte field (bytes 32–63
            // for X, 96–127 for Y); the lower halves stay zero from array creation. C3 is read
            // from just after C2, at offset 65 + mLen, and written at 128.
            for (int i = 0; i < 32; i++)
            {
                ecc_cipher[i + 32] = cipher[i + 1];
                ecc_cipher[i + 64 + 32] = cipher[i + 32 + 1];
                ecc_cipher[i + 64 + 64] = cipher[i + 32 + 32 + 1 + mLen];

            }
            for (int i = 0; i < mLen; i++)
            {
                // The ciphertext goes after the 164-byte header, at offset 164.
                ecc_cipher[i + 64 + 64 + 32 + 4] = cipher[i + 32 + 32 + 1];
            }

            // BitConverter writes mLen in the platform's byte order into bytes 160–163.
            // ECCCipher2BCCipher does not read this field; it derives the length from the total
            // size instead.
            byte[] _len = BitConverter.GetBytes(mLen);
            for (int i = 0; i < _len.Length; i++)
            {
                ecc_cipher[(64 + 64 + 32) + i] = _len[i];
            }

            return ecc_cipher;
        }

        /// <summary>
        /// Reverses BCCipher2ECCCipher. It reads X from 32, Y from 96, the hash from 128 and the
        /// ciphertext from 164, skipping the zero halves and the length field, and rebuilds
        /// 0x04||X||Y||C2||C3. For example, 180 bytes in gives len 16 and 113 bytes out.
        /// </summary>
        public static byte[] ECCCipher2BCCipher(byte[] cipher)
        {
            byte[] bcipher = new byte[cipher.Length + 1 - 64 - 4];

            bcipher[0] = 0x04;
            // len is the total minus the 164-byte header: two 64-byte coordinate fields, the
            // 32-byte hash and the 4-byte length.
            int len = cipher.Length - 64 - 64 - 32 - 4;
            for (int i = 0; i < 32; i++)
            {
                bcipher[i + 1] = cipher[i + 32];
                bcipher[i + 1 + 32] = cipher[i + 64 + 32];
                // The hash goes after C2 in the SM2Engine layout, so its position depends on len:
                // for len 16 it occupies bytes 81–112.
                bcipher[i + 1 + 32 + 32 + len] = cipher[i + 64 + 64];

            }
            for (int i = 0; i < len; i++)
            {
                bcipher[1 + 32 + 32 + i] = cipher[i + 64 + 64 + 32 + 4];
            }

            return bcipher;
        }

        /// <summary>
        /// Produces the same bytes as ECCCipher2BCCipher for the same blob, so the result can go
        /// straight to SM2Engine decryption.
        /// </summary>
        public static byte[] ECCCipher2C1C2C3(byte[] cipher)
        {
            byte[] Ret = new byte[cipher.Length + 1 - 64 - 4];
            Ret[0] = 0x04;
            int len = cipher.Length - 64 - 64 - 32 - 4;
            for (int i = 0; i < 32; i++)
            {
                Ret[i + 1] = cipher[i + 32];
                Ret[i + 1 + 32] = cipher[i + 64 + 32];
                Ret[i + 1 + 32 + 32 + len] = cipher[i + 64 + 64];

            }
            for (int i = 0; i < len; i++)
            {
                Ret[1 + 32 + 32 + i] = cipher[i + 64 + 64 + 32 + 4];
            }
            return Ret;
        }

        /**
     * 根据DER编码格式分析获取r、s
     */
        public static BigInteger[] DerDecode(byte[] encoding) {
            // Returns null unless the input is a two-element SEQUENCE whose re-encoding by
            // DerEncode matches it byte for byte. Any encoding that is not exactly the DER form of
            // that (r, s) pair is rejected; input that is not valid ASN.1 at all can still throw
            // from the parser.
            Asn1Sequence seq = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(encoding));
            if (seq.Count != 2) {
                return null;
            }
            // DerInteger.GetInstance throws if either element is not an INTEGER.
            BigInteger r = DerInteger.GetInstance(seq[0]).Value;
            BigInteger s = DerInteger.GetInstance(seq[1]).Value;
            if (!Arrays.ConstantTimeAreEqual(DerEncode(r, s), encoding)) {
                return null;
            }
            return new BigInteger[] { r, s };
        }

        /**
         * DER编码
         * @param r
         * @param s
         * @return
         */
        public static byte[] DerEncode(BigInteger r, BigInteger s) {
            // Encodes r and s as SEQUENCE { INTEGER r, INTEGER s } in DER. DerDecode relies on
            // this exact output to check its own input.
            return new DerSequence(
                new Asn1Encodable []{new DerInteger(r),new DerInteger(s ) }).GetEncoded("DER");
        }

        /**
     * 数据加密
     * @param userPublicKey  ：用户公钥
     * @param data ：待加密数据
     * @return byte[] ：加密后数据；当发生错误时返回null
     */
        public static byte[] Encrypt_bykey(byte[] publicKey,byte[] data) {
            // Returns null for a null or empty key or data. publicKey is X||Y (at least 64 bytes).
            // The result is C1's X||Y without the 0x04 prefix, then the 32-byte C3, then C2: 96
            // bytes more than data. Decrypt_bykey reads this layout, and CipherC1C3C2ToC1C2C3
            // turns it into SM2Engine's.
            if (publicKey == null || publicKey.Length == 0) {
                return null;
            }
            if (data == null || data.Length == 0) {
                return null;
            }

            // data is copied into source. The copy is what goes to cipher.Encrypt and is then
            // written out as C2.
            byte[] source = new byte[data.Length];
            Array.Copy(data,0,source,0,data.Length );

            Cipher cipher = new Cipher();
            SM2 sm2 = SM2.Instance;

            byte[] x = new byte[32];
            Array.Copy(publicKey, 0, x, 0, 32);
            byte[] y = new byte[32];
            Array.Copy(publicKey, 32, y, 0, 32);


            string sx = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(x));
            string sy = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(y));

            BigInteger userKey_x = new BigInteger(sx, 16);
            BigInteger userKey_y = new BigInteger(sy, 16);

            ECPoint userKey = sm2.getUserKey(userKey_x, userKey_y);

            // Cipher calls run in a fixed order: Init_enc returns the ephemeral point C1, Encrypt
            // processes the message, and Dofinal fills the 32-byte C3 last.
            ECPoint c1 = cipher.Init_enc(sm2, userKey);
            cipher.Encrypt(source);
            byte[] c3 = new byte[32];
            cipher.Dofinal(c3);
            
            // The uncompressed encoding is 0x04||X||Y (65 bytes); copying from index 1 keeps only
            // the 64 coordinate bytes.
            byte[] byC1 = c1.GetEncoded(false);
            byte[] encryptedData = new byte[64 + c3.Length + source.Length];

            System.Array.Copy(byC1, 1, encryptedData, 0, 64);
            System.Array.Copy(c3, 0, encryptedData, 64, c3.Length);
            System.Array.Copy(source, 0, encryptedData, 96, source.Length);
            return encryptedData ;

        }
        /***
     * 数据解密
     * @param privateKey：用户私钥
     * @param encryptedData ：待解密数据
     * @return byte[] ：解密后数据；当发生错误时返回null
     */
        public static byte[] Decrypt_bykey(byte[] privateKey,byte[] encryptedData) {
            // Reads the layout Encrypt_bykey writes: C1's X at 0–31, Y at 32–63, C3 at 64–95, and
            // C2 from 96. Returns null for empty inputs or when the recomputed hash differs from
            // C3. Input shorter than 96 bytes throws from the array copies instead.
            if (privateKey == null || privateKey.Length == 0) {
                return null;
            }

            if (encryptedData == null || encryptedData.Length == 0) {
                return null;
            }

            byte[] c1_x = new byte[32];
            Array.Copy(encryptedData, 0, c1_x, 0, 32);
            byte[] c1_y = new byte[32];
            Array.Copy(encryptedData, 32, c1_y, 0, 32);

            string s_c1_x = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(c1_x));
            string s_c1_y = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(c1_y));

            BigInteger c1_c1 = new BigInteger(s_c1_x, 16);
            BigInteger c1_c2 = new BigInteger(s_c1_y, 16);

            byte[] c3 = new byte[32];
            Array.Copy(encryptedData, 64, c3, 0, 32);

            // For example, a 112-byte input leaves inLen = 16 bytes of C2.
            int inLen = encryptedData.Length - 64 - 32;
            byte[] inData = new byte[inLen];
            Array.Copy(encryptedData, 96, inData, 0, inLen);

            SM2 sm2 = SM2.Instance;
            // Only the first 32 bytes of privateKey are used as d, read as unsigned big-endian.
            byte[] userD = new byte[32];
            Array.Copy(privateKey, 0, userD, 0, 32);
            BigInteger userKey = new BigInteger(Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(userD)), 16);

            ECPoint c1 = sm2.CreatePoint2(c1_c1, c1_c2);
            Cipher cipher = new Cipher();
            // Init_dec takes d and C1, Decrypt processes inData, and Dofinal yields the 32-byte
            // digest that is compared against C3. inData is what gets returned when they match.
            cipher.Init_dec(userKey, c1);
            cipher.Decrypt(inData);
            byte[] digest = new byte[32];
            cipher.Dofinal(digest);
            if (!Arrays.ConstantTimeAreEqual(c3, digest)) {
                return null;
            }

            return inData;

        }

        /***
     * 数字签名
     * @param userId ：
     * @param privateKey ：用户私钥
     * @param sourceDataStr：待签名原文
     * @return byte[] : 签名后编码（DER）数据
     */
        public static byte[] Sign_bykey(byte[] userId, byte[] privateKey, byte[] sourceData) {
            // Returns null for an empty key or data. d is the whole privateKey read as unsigned
            // hex, and the public key is recomputed as G·d for the Z value. The digest is SM3(Z ||
            // sourceData), with Z from Sm2GetZ over userId and that key. The result is raw r||s
            // (64 bytes), not a DER structure; DerEncode can wrap the pair.
            if (privateKey == null || privateKey.Length == 0) {
                return null;
            }
            if (sourceData == null || sourceData.Length == 0) {
                return null;
            }

            SM2 sm2 = SM2.Instance;
            BigInteger userD = new BigInteger(Hex.ToHexString(privateKey), 16);
            ECPoint userKey = sm2.ecc_point_g.Multiply(userD);

            SM3Digest sm3 = new SM3Digest();
            byte[] z = sm2.Sm2GetZ(userId, userKey);
            sm3.BlockUpdate(z, 0, z.Length);
            sm3.BlockUpdate(sourceData, 0, sourceData.Length);

            byte[] md = new byte[32];
            sm3.DoFinal(md, 0);

            BigInteger[] sign = sm2.sm2Sign(md, userD, userKey);
            // AsUnsignedByteArray(32, …) pads short values with leading zeros. For example, an r
            // with 31 significant bytes still fills bytes 0–31, so s always starts at byte 32.
            byte[] r = BigIntegers.AsUnsignedByteArray(32, sign[0]);
            byte[] s = BigIntegers.AsUnsignedByteArray(32, sign[1]);

            byte[] signdata = new byte[r.Length + s.Length];
            System.Array.Copy(r, 0, signdata, 0, r.Length);
            System.Array.Copy(s, 0, signdata, r.Length, s.Length);
            Console.Write("r: " + sign[0].ToString(16));
            Console.Write("s: " + sign[1].ToString(16));

            return signdata;
        }

        /**
     * 签名验证
     * @param userId ：用户标识
     * @param publicKey ：用户公钥
     * @param sourceData：原文数据
     * @param signData ：签名数据
     * @return boolean：验签结果 true / false
     */
        public static bool Verify_bykey(byte[] userId, byte[] publicKey, byte[] sourceData, byte[] signData) {
            // Returns false for an empty key or data. publicKey is X||Y (64 bytes) and signData is
            // raw r||s (64 bytes), matching what Sign_bykey produces.
            if (publicKey == null || publicKey.Length == 0) {
                return false;
            }

            if (sourceData == null || sourceData.Length == 0) {
                return false;
            }

            SM2 sm2 = SM2.Instance;

            byte[] eccdata = new byte[65];
            // Prefixing 0x04 turns the 64 coordinate bytes into an uncompressed point encoding
            // that DecodePoint accepts.
            eccdata[0] = 0x04;
            System.Array.Copy(publicKey, 0, eccdata, 1, 64);

            ECPoint userKey = sm2.ecc_curve.DecodePoint(eccdata);

            SM3Digest sm3 = new SM3Digest();
            // With a null userId, the digest is SM3(sourceData) alone. A non-null userId prefixes
            // Z, as Sign_bykey does.
            if (userId != null) {
                byte[] z = sm2.Sm2GetZ(userId, userKey);
                sm3.BlockUpdate(z, 0, z.Length);
            }
            sm3.BlockUpdate(sourceData, 0, sourceData.Length);

            byte[] md = new byte[32];
            sm3.DoFinal(md, 0);
            Console.Write("SM3摘要值: " + Hex.ToHexString(md));

            byte[] _r = new byte[32];
            Array.Copy(signData, 0, _r, 0, 32);

            byte[] _s = new byte[32];
            Array.Copy(signData, 32, _s, 0, 32);

            // r and s are read as unsigned big-endian, matching the fixed 32-byte halves
            // Sign_bykey writes.
            BigInteger r = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(_r)), 16);
            BigInteger s = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(_s)), 16);


            Console.Write("r: " + r.ToString(16));
            Console.Write("s: " + s.ToString(16));

            return sm2.sm2Verify(md, userKey, r, s);
        }
        /// <summary>
        /// Same as Sign_bykey, except sourceData is passed to sm2Sign where Sign_bykey passes SM3(Z
        /// || message). The caller therefore supplies that digest already computed. The output is
        /// again raw 64-byte r||s.
        /// </summary>
        public static byte[] Sign_bykey_pre(byte[] privateKey, byte[] sourceData)
        {
            if (privateKey == null || privateKey.Length == 0)
            {
                return null;
            }
            if (sourceData == null || sourceData.Length == 0)
            {
                return null;
            }

            SM2 sm2 = SM2.Instance;
            BigInteger userD = new BigInteger(Hex.ToHexString(privateKey), 16);
            ECPoint userKey = sm2.ecc_point_g.Multiply(userD);
            
            BigInteger[] sign = sm2.sm2Sign(sourceData, userD, userKey);
            byte[] r = BigIntegers.AsUnsignedByteArray(32, sign[0]);
            byte[] s = BigIntegers.AsUnsignedByteArray(32, sign[1]);

            byte[] signdata = new byte[r.Length + s.Length];
            System.Array.Copy(r, 0, signdata, 0, r.Length);
            System.Array.Copy(s, 0, signdata, r.Length, s.Length);
            Console.Write("r: " + sign[0].ToString(16));
            Console.Write("s: " + sign[1].ToString(16));

            return signdata;
        }
        /**
    * 签名验证
    * @param publicKey ：用户公钥
    * @param sourceData：原文数据
    * @param signData ：签名数据
    * @return boolean：验签结果 true / false
    */
        public static bool Verify_bykey_pre(byte[] publicKey, byte[] sourceData, byte[] signData)
        {
            // Counterpart of Sign_bykey_pre: sourceData goes to sm2Verify as the digest itself,
            // with no SM3 or Z step. The key and signature use the same 64-byte X||Y and r||s
            // layouts as Verify_bykey.
            if (publicKey == null || publicKey.Length == 0)
            {
                return false;
            }

            if (sourceData == null || sourceData.Length == 0)
            {
                return false;
            }

            SM2 sm2 = SM2.Instance;

            byte[] eccdata = new byte[65];
            eccdata[0] = 0x04;
            System.Array.Copy(publicKey, 0, eccdata, 1, 64);

            ECPoint userKey = sm2.ecc_curve.DecodePoint(eccdata);


            byte[] _r = new byte[32];
            Array.Copy(signData, 0, _r, 0, 32);

            byte[] _s = new byte[32];
            Array.Copy(signData, 32, _s, 0, 32);

            BigInteger r = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(_r)), 16);
            BigInteger s = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(_s)), 16);


            Console.Write("r: " + r.ToString(16));
            Console.Write("s: " + s.ToString(16));
            return sm2.sm2Verify(sourceData, userKey, r, s);
        }

        /**
     * 数据加密
     * @param userPublicKey  ：用户公钥
     * @param data ：待加密数据
     * @return byte[] ：加密后数据；当发生错误时返回null
     */
       public static byte[] EncryptEcc(byte[] publicKey ,byte[] privateKey,byte[] data)
        {

            // Encrypts into the blob with the 164-byte header that DecryptEcc reads. publicKey
            // must be a point encoding DecodePoint accepts, such as 0x04||X||Y. Returns null for
            // an empty key or data. The output is data length + 164 bytes; for example, 16 bytes
            // of data give 180.
            if (publicKey == null || publicKey.Length == 0)
                {
                    return null;
                }
                if (data == null || data.Length == 0)
                {
                    return null;
                }

                byte[] source = new byte[data.Length];
                Array.Copy(data, 0, source, 0, data.Length);
                
                // A null privateKey leaves ks null and skips the private-key step further down. A
                // non-null one is PEM text read with an empty password and must yield
                // ECPrivateKeyParameters, or the cast throws.
                BigInteger ks = privateKey == null ? null : ((ECPrivateKeyParameters)
                    new PemReader(new StringReader(Encoding.UTF8.GetString(privateKey)), new MyPasswordFinder("")).ReadObject()).D;

                Cipher cipher = new Cipher();
                SM2 sm2 = SM2.Instance;
                ECPoint key=sm2.ecc_curve.DecodePoint(publicKey);

                ECPoint c1 = cipher.Init_enc(sm2, key);
                cipher.Encrypt(source);
                byte[] c3 = new byte[32];
                cipher.Dofinal(c3);

                // ECCCIPHERBLOB is filled field by field and then marshalled into raw bytes below.
                SM2CertOper.ECCCIPHERBLOB ecc_cipher;
                ecc_cipher = new SM2CertOper.ECCCIPHERBLOB();
                ecc_cipher.CipherLen = source.Length;
                ecc_cipher.Cipher = new byte[ecc_cipher.CipherLen];
                ecc_cipher.HASH = new byte[32];
                ecc_cipher.XCoordinate = new byte[64];
                ecc_cipher.YCoordinate = new byte[64];
                for (int i = 0; i < 32; i++)
                {
                    ecc_cipher.HASH[i] = c3[i];
                }
                for (int i = 0; i < ecc_cipher.CipherLen; i++)
                {
                    ecc_cipher.Cipher[i] = source[i];
                }
               
                
                // ToByteArrayUnsigned drops leading zero bytes, so a coordinate can be shorter
                // than 32 bytes. Writing at j + 64 − x.Length right-aligns it; for example, a
                // 31-byte x lands at 33–63 with bytes 0–32 zero.
                byte[] x = c1.XCoord.ToBigInteger().ToByteArrayUnsigned();
                byte[] y = c1.YCoord.ToBigInteger().ToByteArrayUnsigned();
                for (int j = 0; j < x.Length; j++)
                {
                    ecc_cipher.XCoordinate[j + 64 - x.Length] = x[j];
                }
                for (int k = 0; k < y.Length; k++)
                {
                    ecc_cipher.YCoordinate[k + 64 - y.Length] = y[k];
                }

                // The 164 header bytes are the two 64-byte coordinate fields, the 32-byte hash and
                // the 4-byte CipherLen; the ciphertext follows them.
                int length = source.Length + 64 + 64 + 32 + 4;
                byte[] nbuffer = new byte[length];
                // Marshal.StructureToPtr lays the structure's fields out as bytes in unmanaged
                // memory. That block is copied into nbuffer and then released with FreeHGlobal.
                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);
                System.Runtime.InteropServices.Marshal.StructureToPtr(ecc_cipher, ptr, false);
                System.Runtime.InteropServices.Marshal.Copy(ptr, nbuffer, 0, length);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                // The struct marshals one byte of Cipher; the whole cipher text follows the length.
                Array.Copy(source, 0, nbuffer, length - source.Length, source.Length);

              
                byte[] C1 = c1.GetEncoded();


                byte[] inData = new byte[source.Length];
                System.Array.Copy(source, inData, source.Length);
                byte[] c333 = new byte[c3.Length];
                System.Array.Copy(c3, c333, c3.Length);
                if (ks != null)
                {
                ECPoint c11 = SM2.Instance.ecc_curve.DecodePoint(C1);
                Cipher cipher1 = new Cipher();
                cipher1.Init_dec(ks, c11);
                cipher1.Decrypt(inData);
                cipher1.Dofinal(c333);
                }
 
                return nbuffer;
           
        }
        /***
     * 数据解密
     * @param privateKey：用户私钥
     * @param encryptedData ：待解密数据
     * @return byte[] ：解密后数据；当发生错误时返回null
     */
           public static byte[] DecryptEcc( byte[] privateKey, byte[] encryptedData)
        {

            // Reads the blob that EncryptEcc and BCCipher2ECCCipher produce. privateKey is PEM
            // text read with an empty password. Returns null for empty inputs or when the hash
            // does not match.
            if (privateKey == null || privateKey.Length == 0)
            {
                return null;
            }

            if (encryptedData == null || encryptedData.Length == 0)
            {
                return null;
            }

            SM2 sm2 = SM2.Instance;

            // D is turned into unsigned bytes and back with sign 1, which gives the same positive
            // scalar.
            byte[] sm2_ks = ((ECPrivateKeyParameters)new PemReader(new StringReader(Encoding.UTF8.GetString(privateKey)),
                new MyPasswordFinder("")).ReadObject()).D.ToByteArrayUnsigned();
            BigInteger ks = new BigInteger(1, sm2_ks);


            byte[] eccdata = null;
            byte[] inData = null;
            byte[] c3 = null;

            int eccdatalen = encryptedData.Length;
            // The stored length field at bytes 160–163 is not read; the ciphertext length comes
            // from the total size. For example, 180 − 164 = 16.
            int inDatalen = eccdatalen- (64 + 64 + 32 + 4);
            eccdata = new byte[64 + 64];
            c3 = new byte[32];
            inData = new byte[inDatalen];

            SM2CertOper.ECCCIPHERBLOB ecc_cipher;
            ecc_cipher = new SM2CertOper.ECCCIPHERBLOB();
            ecc_cipher.XCoordinate = new byte[64];
            ecc_cipher.YCoordinate = new byte[64];
            ecc_cipher.HASH = new byte[32];
            ecc_cipher.CipherLen = eccdatalen - 64 - 64 - 32 - 4;
            ecc_cipher.Cipher = new byte[ecc_cipher.CipherLen];
            byte[] x = new byte[32];
            byte[] y = new byte[32];



            // Only the upper 32 bytes of each 64-byte coordinate field (32–63 and 96–127) are
            // read, because that is where EncryptEcc right-aligns the coordinates.
            for (int i = 0; i < 32; i++)
            {
                ecc_cipher.XCoordinate[i] = encryptedData[i + 32];
                ecc_cipher.YCoordinate[i] = encryptedData[i + 96];
                x[i] = encryptedData[i + 32];
                y[i] = encryptedData[i + 96];
            }
            BigInteger g1 = new BigInteger(1, x);
            BigInteger g2 = new BigInteger(1, y);
            // eccdata holds the encoding of the point built by CreatePoint2. It is decoded back
            // onto ecc_curve below before Init_dec uses it.
            eccdata = sm2.CreatePoint2(g1, g2).GetEncoded();

            for (int i = 0; i < 32; i++)
            {
                ecc_cipher.HASH[i] = encryptedData[i + 64 + 64];
                c3[i] = ecc_cipher.HASH[i];
            }
            for (int i = 0; i < ecc_cipher.CipherLen; i++)
            {
                // The ciphertext starts right after the 164-byte header.
                ecc_cipher.Cipher[i] = encryptedData[i + 64 + 64 + 32 + 4];
                inData[i] = ecc_cipher.Cipher[i];
            }
            
            ECPoint c1 = sm2.ecc_curve.DecodePoint(eccdata);
            Cipher cipher = new Cipher();
            cipher.Init_dec(ks, c1);

           
            cipher.Decrypt(inData);

            
            byte[] digest = new byte[32];
            cipher.Dofinal(digest);
            // The hash check runs after decryption; a mismatch returns null instead of the
            // decrypted bytes.
            if (!Arrays.ConstantTimeAreEqual(c3, digest))
            {
                return null;
            }

            return inData;

        }

        /// <summary>
        /// Takes encryptedData in SM2Engine's layout, 0x04||X||Y (65 bytes) || C2 || C3 (32 bytes),
        /// which is what Encrypt2 returns once hex-decoded. The bytes are split through a hex
        /// string: 130 hex digits of C1, then inLen × 2 of C2, then 64 of C3.
        /// </summary>
        public static byte[] Decrypt2(BigInteger userD,byte[] encryptedData)
        {
            if (encryptedData == null || encryptedData.Length == 0)
            {
                return null;
            }

            string C = Encoding.UTF8.GetString(Hex.Encode(encryptedData));
            byte[] c1 = Hex.Decode(Encoding.UTF8.GetBytes(C.Substring(0, 130)));
            // For example, 113 bytes gives inLen = 113 − 65 − 32 = 16, so C2 is hex digits 130–161
            // and C3 is digits 162–225.
            int inLen = encryptedData.Length - 32 - 65;
            byte[] inData = Hex.Decode(Encoding.UTF8.GetBytes(C.Substring(130, inLen * 2)));
            byte[] c3 = Hex.Decode(Encoding.UTF8.GetBytes(C.Substring(130+inLen * 2, 64)));

            ECPoint c11 = SM2.Instance.ecc_curve.DecodePoint(c1);
            Cipher cipher = new Cipher();
            cipher.Init_dec(userD, c11);
            cipher.Decrypt(inData);
            byte[] digest = new byte[32];
            cipher.Dofinal(digest);
            // Returns null when the recomputed digest differs from C3.
            if (!Arrays.ConstantTimeAreEqual(c3, digest))
            {
                return null;
            }

            return inData;
        }

        /// <summary>
        /// Encrypts to the public point (xg, yg) and returns upper-case hex of 0x04||X||Y || C2 ||
        /// C3. For example, 16 bytes of data give 226 hex characters. Returns null for empty data.
        /// Decrypt2 and Decrypt3 read this layout after hex decoding.
        /// </summary>
        public static String Encrypt2( BigInteger xg ,BigInteger yg, byte[] data)
        {

            if (data == null || data.Length == 0)
            {
                return null;
            }

            byte[] source = new byte[data.Length];
            Array.Copy(data, 0, source, 0, data.Length);

            Cipher cipher = new Cipher();
            SM2 sm2 = SM2.Instance;
            ECPoint userKey = sm2.getUserKey(xg, yg);

            ECPoint c1 = cipher.Init_enc(sm2, userKey);
            cipher.Encrypt(source);
            byte[] c3 = new byte[32];
            cipher.Dofinal(c3);

 
            // GetEncoded(false) keeps the 0x04 prefix, which is why the decoders take the first
            // 130 hex digits as C1.
            String x = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(c1.GetEncoded(false)));
            String y = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(source));
            String z = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(c3));


            return (x+y+z).ToUpper();
        }

        /// <summary>
        /// A null or empty key or data returns null before any encryption. publicKey must be a
        /// point encoding that DecodePoint accepts, such as 0x04||X||Y.
        /// </summary>
        public static byte[] Encrypt3(byte[] publicKey, byte[] data)
        {
            if (publicKey == null || publicKey.Length == 0)
            {
                return null;
            }
            if (data == null || data.Length == 0)
            {
                return null;
            }

            byte[] source = new byte[data.Length];
            Array.Copy(data, 0, source, 0, data.Length);

            Cipher cipher = new Cipher();
            SM2 sm2 = SM2.Instance;
            ECPoint userKey = sm2.ecc_curve.DecodePoint(publicKey);

            ECPoint c1 = cipher.Init_enc(sm2, userKey);
            cipher.Encrypt(source);
            
            byte[] c3 = new byte[32];
            cipher.Dofinal(c3);


            return null;
        }

        /// <summary>
        /// Parses input the same way as Decrypt2 (0x04||X||Y || C2 || C3) but takes the private key
        /// as raw bytes, read as an unsigned big-endian d. Returns null for empty inputs or a hash
        /// mismatch.
        /// </summary>
        public static byte[] Decrypt3(byte[] privateKey, byte[] encryptedData)
        {
            if (privateKey == null || privateKey.Length == 0)
            {
                return null;
            }

            if (encryptedData == null || encryptedData.Length == 0)
            {
                return null;
            }

            string C = Encoding.UTF8.GetString(Hex.Encode(encryptedData));
            byte[] c1 = Hex.Decode(Encoding.UTF8.GetBytes(C.Substring(0, 130)));
            int inLen = encryptedData.Length - 32 - 65;
            byte[] inData = Hex.Decode(Encoding.UTF8.GetBytes(C.Substring(130, inLen * 2)));
            byte[] c3 = Hex.Decode(Encoding.UTF8.GetBytes(C.Substring(130 + inLen * 2, 64)));


            SM2 sm2 = SM2.Instance;

            BigInteger d = new BigInteger(1, privateKey);


            ECPoint c11 = sm2.ecc_curve.DecodePoint(c1);
            Cipher cipher = new Cipher();
            cipher.Init_dec(d, c11);
            cipher.Decrypt(inData);
            byte[] digest = new byte[32];
            cipher.Dofinal(digest);
            if (!Arrays.ConstantTimeAreEqual(c3, digest))
            {
                return null;
            }

            return inData;
        }
        /// <summary>
        /// Round trip through SM2Engine with keys from files: a PEM private key read with an empty
        /// password and a PEM certificate, both in a fixed test directory. The ciphertext is
        /// printed as hex, and the decrypted bytes are compared with the source.
        /// </summary>
        public static void testPemCertEncryptAndDecrypt()
        {

            byte[] source = Hex.Decode("0123456789ABCDEFFEDCBA98765432100123456789ABCDEFFEDCBA9876543210");
            string testPath = "D:\\tmp\\";
            string skpath = testPath + "Sm2Privatekey.pem";
            string certpath = testPath + "Sm2PublicCert.pem";

            FileStream flPrivate = new FileStream(skpath, FileMode.Open);
            byte[] Privatekey = new byte[flPrivate.Length];
            flPrivate.Read(Privatekey, 0, (int)flPrivate.Length);
            flPrivate.Close();

            FileStream flPublic = new FileStream(certpath, FileMode.Open);
            byte[] Certbuff = new byte[flPublic.Length];
            flPublic.Read(Certbuff, 0, (int)flPublic.Length);
            flPublic.Close();


            ECPrivateKeyParameters priv = (ECPrivateKeyParameters)new PemReader(new StringReader(Encoding.UTF8.GetString(Privatekey)), new MyPasswordFinder("")).ReadObject();

            X509CertificateParser X509Cert = new X509CertificateParser();

            X509Certificate cerX509 = X509Cert.ReadCertificate(Certbuff);
            ECPublicKeyParameters pub = (ECPublicKeyParameters)cerX509.GetPublicKey();

            // The certificate's point is read back as affine coordinates; encryption below uses
            // pub directly.
            BigInteger xg = pub.Q.AffineXCoord.ToBigInteger();
            BigInteger yg = pub.Q.AffineYCoord.ToBigInteger();


            SM2Engine sm2Engine = new SM2Engine();
            ParametersWithRandom pwr = new ParametersWithRandom(pub, new SecureRandom());
            sm2Engine.Init(true, pwr);
            byte[] result = sm2Engine.ProcessBlock(source, 0, source.Length);

            String C = Encoding.UTF8.GetString(Hex.Encode(result));
            Console.Out.WriteLine(C);

            Console.Out.WriteLine("解密: ");
            
            SM2Engine decryptionEngine = new SM2Engine();
            decryptionEngine.Init(false, priv);
            byte[] x = decryptionEngine.ProcessBlock(result, 0, result.Length);
            string result3 = Encoding.UTF8.GetString(x);
            Console.Out.WriteLine(result3);

            if (source.SequenceEqual(x))
            {
                Console.Out.WriteLine("加解密成功");
            }
            else
            {
                Console.Out.WriteLine("加解密失败");
            }

        }

        /// <summary>
        /// Runs three checks: Verify_bykey on a fixed 64-byte r||s value, a Sign_bykey/Verify_bykey
        /// pair with IDA as the user ID, and an Encrypt_bykey/Decrypt_bykey round trip. The results
        /// stay in locals, and the console then waits for input.
        /// </summary>
        public static void Main ()
        {
            byte[] source = Hex.Decode("57A29C48CD1909CB931BBBEFFD8B3E66");

            byte[] userKey = Hex.Decode("AF001A41F5D0F84189B21A9258B60E75F5BD7A8C35A88DDBA3877DAD16BF89633AF7727CB222EAA4C4FDA7E27E7D2CF724996D2A856AD5C0632D79295FED9163");
            String userD = "SM2_PRIVATE_KEY_HEX";
            String UserKey = "DE5C4D4245E93C49DE594720B3ABBD286A98D74DE769D983431864EC98AEB2B2299A775C70C082FCB568D7DCD662017E6CA5F797EDC9E2B9B4A4B2F1983F693C";
            byte[] IDA = Hex.Decode("C6A57B4D6F28F605BE389ED0AD411385");

            byte [] srr=new byte[32];
            Array.Copy(userKey, 0, srr, 0, 32);

            byte[] sss = new byte[32];
            Array.Copy(userKey, 32, sss, 0, 32);

            // The 64-byte value is split into r and s and wrapped as a DER SEQUENCE of two
            // INTEGERs, the same shape DerEncode builds.
            BigInteger srB = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(srr)), 16);
            BigInteger ssB = new BigInteger(Encoding.UTF8.GetString(Hex.Encode(sss)), 16);

            Console.Write("r: " + srB.ToString(16));
            Console.Write("s: " + ssB.ToString(16));

            DerInteger a = new DerInteger(srB);
            DerInteger b = new DerInteger(ssB);

            Asn1EncodableVector v2 = new Asn1EncodableVector();
            v2.Add(a);
            v2.Add(b);

            DerSequence v3 = new DerSequence(v2);


            Byte[] dd = v3.GetDerEncoded();


            //公钥验签
            Boolean flag = Verify_bykey(IDA, Hex.Decode(UserKey), source, userKey);

            byte[] sig1 = Sign_bykey(IDA, Hex.Decode(userD),source);
            Boolean flag1 = Verify_bykey(IDA, Hex.Decode(UserKey), source, sig1);

            //常规公钥加密
            byte[] pp = Encrypt_bykey(Hex.Decode(UserKey), source);
            String kk=Encoding.UTF8.GetString(Hex.Encode(pp));


            String yyy = Hex.ToHexString(Decrypt_bykey(Hex.Decode(userD), pp));

            Console.ReadLine();
           
        }

        /// <summary>
        /// Round trip with raw keys: a 64-byte X||Y public key and a private scalar hex string go
        /// through SM2Engine encryption and decryption. The recovered plaintext is printed as hex.
        /// </summary>
        public static void test_BC_encrypt_decrypt()
        {

            string str = "0123456789ABCDEFFEDCBA98765432100123456789ABCDEFFEDCBA9876543210";
            byte[] source = SM2CertOper.HexDecode(Encoding.UTF8.GetBytes(str));

            string Key = "SM2_PRIVATE_KEY_HEX";

            byte[] kk = Hex.Decode("16CD2FC35792DA83D56B72D1B5588C5392F51A7F222AAF340531A6D364690FBB32D91974897C33345F5EE5ECD0190A9B14C37BFAA6428EF74C0085C8C6F5577E");
            byte[] key = Hex.Decode(Key);

            // BigInteger(byte[], offset, length) reads the slice as signed two's complement,
            // unlike the BigInteger(1, bytes) form used elsewhere, so a slice whose first byte has
            // its high bit set is read as negative.
            BigInteger xg = new BigInteger(kk, 0, 32);
            BigInteger yg = new BigInteger(kk, 32, 32);

            ECPrivateKeyParameters priv = getPrivatekeyParamFromD(new BigInteger(key, 0, 32));
            ECPublicKeyParameters pub = getPublickeyParamFromXY(xg, yg);

            SM2Engine sm2Engine = new SM2Engine();
            ParametersWithRandom pwr = new ParametersWithRandom(pub, new SecureRandom());
            sm2Engine.Init(true, pwr);
            byte[] result = sm2Engine.ProcessBlock(source, 0, source.Length);

            byte[] result1 = new byte[result.Length];
            System.Array.Copy(result, result1, result.Length);

            SM2Engine decryptionEngine = new SM2Engine();
            decryptionEngine.Init(false, priv);

            string result3 = SM2CertOper.HexEncode(decryptionEngine.ProcessBlock(result1,0, result1.Length) );
            Console.Out.WriteLine(result3);
            

        }



        /// <summary>
        /// Reads a password-protected PEM private key and a PEM certificate, then runs the
        /// certificate-based Encrypt and the PEM-based Decrypt as a pair. The decrypted bytes are
        /// printed as hex.
        /// </summary>
        public static void test_BC_encrypt_decrypt01()
        {

            byte[] result = null;
            string str = "0123456789ABCDEFFEDCBA98765432100123456789ABCDEFFEDCBA9876543210";
            byte[] source = SM2CertOper.HexDecode(Encoding.UTF8.GetBytes(str));

  

            string testPath = "D:\\tmp\\";
            string skpath = testPath + "Sm2Privatekey.pem";
            string certpath = testPath + "Sm2PublicCert.pem";
            string passwd = "PEM_PASSWORD";

            FileStream flPrivate = new FileStream(skpath, FileMode.Open);
            byte[] Privatekey = new byte[flPrivate.Length];
            flPrivate.Read(Privatekey, 0, (int)flPrivate.Length);
            flPrivate.Close();

            FileStream flPublic = new FileStream(certpath, FileMode.Open);
            byte[] Certbuff = new byte[flPublic.Length];
            flPublic.Read(Certbuff, 0, (int)flPublic.Length);
            flPublic.Close();

            String pubkey=Encoding.UTF8.GetString(Certbuff);
            // The PEM text is turned into a .NET certificate by SM2CertOper.GetX509CertByPem and
            // converted to BouncyCastle's X509Certificate type.
            X509Certificate cert = DotNetUtilities.FromX509Certificate(SM2CertOper.GetX509CertByPem(pubkey));
            AsymmetricKeyParameter publicKeyParameter = cert.GetPublicKey();
           
            result=Encrypt(Certbuff, source);
            
        
            int len1 = result.Length;

            byte[] s = Decrypt(Privatekey, result, passwd);
            int len2 = s.Length;

            string result3 = SM2CertOper.HexEncode(s);
            Console.Out.WriteLine(result3);


        }
    }
}
