/*
 * Wraps the SM4 block cipher for strings and bytes. Each instance method builds a fresh
 * SM4_Context, turns the instance's key (and, for CBC, its IV) into bytes, sets the padding flag
 * and mode, schedules the key, then runs ECB or CBC over the input. The hexString field decides
 * whether secretKey and iv are read as hex or as UTF-8 text, so set it together with them before
 * any instance call. The string methods carry ciphertext as hex text, while the static helpers
 * build a throwaway instance and pass keys and data as raw bytes or Base64. The test methods and
 * Main run these paths against files and fixed hex vectors.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Utilities.Encoders;

namespace Zalriza.Common.gm
{
    public class SM4Utils
    {
        /// <summary>
        /// Key text, read as hex when hexString is true and otherwise taken as its UTF-8 bytes;
        /// "0123" gives two key bytes in hex mode but four in text mode.
        /// </summary>
        public string secretKey = "";
        /// <summary>
        /// Initial vector for CBC, decoded by the same hexString rule as secretKey; only the CBC
        /// methods read it.
        /// </summary>
        public string iv = "";
        /// <summary>
        /// Defaults to false, so an instance that only sets secretKey treats it as UTF-8 text.
        /// </summary>
        public bool hexString ;

        //ECB模式
        public string Encrypt_ECB(String plainText)
        {
            SM4_Context ctx = new SM4_Context();
            // With padding off, the plaintext's UTF-8 bytes go to the cipher unchanged; the result
            // comes back as hex, and Decrypt_ECB expects that hex form.
            ctx.isPadding = false;
            // Mode 1 goes with the encryption key schedule set below; the decrypting methods pair
            // mode 0 with sm4_setkey_dec.
            ctx.mode = 1;

            byte[] keyBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_enc(ctx, keyBytes);
            byte[] encrypted = sm4.sm4_crypt_ecb(ctx, Encoding.UTF8.GetBytes(plainText));
            // Hex encoding keeps any cipher bytes printable, so 16 cipher bytes become 32
            // characters.
            String cipherText = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(encrypted));
            return cipherText;
        }

        public string Decrypt_ECB(String cipherText)
        {
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = false;
            ctx.mode = 0;

            byte[] keyBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_dec(ctx, keyBytes);
            byte[] decrypted = sm4.sm4_crypt_ecb(ctx, Org.BouncyCastle.Utilities.Encoders.Hex.Decode(cipherText));
            // The decrypted bytes are read back as UTF-8, which reverses the GetBytes call in
            // Encrypt_ECB.
            return Encoding.UTF8.GetString(decrypted);
        }

        //原始二进制数据 使用PKCS7Padding
        //返回结果为原始二进制数据
        public static byte[] SM4Encrypt(byte[] data, byte[] key)
        {
            // A null data or key returns null instead of throwing.
            if (data == null || key == null) { return null; }
            SM4Utils sm4utils = new SM4Utils();
            // The raw key is hex-encoded so that the hexString branch decodes it back unchanged:
            // bytes 0x01,0xAB become "01ab" and return as 0x01,0xAB. Key bytes that are not valid
            // UTF-8 would not round-trip through the text path.
            sm4utils.secretKey = System.Text.Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(key));
            sm4utils.hexString = true;
            return sm4utils.Encrypt_ECB_Padding(data, true);
        }

        public static byte[] SM4Decrypt(byte[] cipher, byte[] key)
        {
            if (cipher == null || key == null) { return null; }
            SM4Utils sm4utils = new SM4Utils();
            sm4utils.secretKey = System.Text.Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(key));
            sm4utils.hexString = true;
            return sm4utils.Decrypt_ECB_Padding(cipher, true);
        }


        //Base64字符串 固定密钥 使用PKCS7Padding
        //返回结果为Base64字符串
        public static string SM4EncryptB64(string plaintextB64)
        {
            // Only the empty string short-circuits; any other input must be valid Base64, or
            // FromBase64String throws FormatException.
            if (plaintextB64 == "") { return ""; }
            SM4Utils sm4utils = new SM4Utils();
            sm4utils.secretKey = "<SM4_KEY_HEX>";
            sm4utils.hexString = true;
            // The input is Base64 of raw bytes, so binary data can pass through, and the padded
            // ciphertext is re-encoded as Base64.
            byte[] data = System.Convert.FromBase64String(plaintextB64);
            return System.Convert.ToBase64String(sm4utils.Encrypt_ECB_Padding(data, true));
        }

        public static string SM4DecryptB6(string cipherTextB64)
        {
            if (cipherTextB64 == "") { return ""; }
            SM4Utils sm4utils = new SM4Utils();
            sm4utils.secretKey = "<SM4_KEY_HEX>";
            sm4utils.hexString = true;
            byte[] data = System.Convert.FromBase64String(cipherTextB64);
            // Returns the recovered plaintext bytes as Base64, not as text, which mirrors the
            // input of SM4EncryptB64.
            return System.Convert.ToBase64String(sm4utils.Decrypt_ECB_Padding(data, true));
        }

        public byte[] Encrypt_ECB_Padding(byte[] data, bool isPadding = true)
        {
            SM4_Context ctx = new SM4_Context();
            // The padding flag comes from the caller; every static helper passes true.
            ctx.isPadding = isPadding;
            ctx.mode = 1;

            byte[] keyBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_enc(ctx, keyBytes);
            // Returns the raw cipher bytes with no encoding, unlike the string methods.
            byte[] encrypted = sm4.sm4_crypt_ecb(ctx, data);
            return encrypted;
        }

        public byte[] Decrypt_ECB_Padding(byte[] cipherText, bool isPadding = true)
        {
            SM4_Context ctx = new SM4_Context();
            // Pass the same flag that was used to encrypt the data; the static helpers pair true
            // with true.
            ctx.isPadding = isPadding;
            ctx.mode = 0;

            byte[] keyBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_dec(ctx, keyBytes);
            byte[] decrypted = sm4.sm4_crypt_ecb(ctx, cipherText);
            return decrypted;
        }

        public string Encrypt_ECB_NoPadding_test(String plainText)
        {
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = false;
            ctx.mode = 1;

            byte[] keyBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_enc(ctx, keyBytes);
            // Plaintext arrives as hex and leaves as hex, so any byte values can be tested without
            // padding. Main passes 64 hex characters, which is 32 bytes or two 16-byte blocks.
            byte[] dxx = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(plainText);
            byte[] encrypted = Org.BouncyCastle.Utilities.Encoders.Hex.Encode(sm4.sm4_crypt_ecb(ctx, dxx));

            return Encoding.UTF8.GetString(encrypted);
        }

        public string Decrypt_ECB_NoPadding_test(String cipherText)
        {
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = false;
            ctx.mode = 0;

            byte[] keyBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_dec(ctx, keyBytes);
            byte[] decrypted = sm4.sm4_crypt_ecb(ctx, Org.BouncyCastle.Utilities.Encoders.Hex.Decode(cipherText));
            // The decrypted bytes are hex-encoded rather than read as UTF-8, so the output can be
            // compared directly with a hex test vector.
            return Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(decrypted));
        }

        //CBC模式
        public string Encrypt_CBC(String plainText)
        {
            SM4_Context ctx = new SM4_Context();
            // The CBC paths turn padding on, unlike the unpadded string ECB methods.
            ctx.isPadding = true;
            ctx.mode = 1;

            byte[] keyBytes;
            byte[] ivBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
                // The IV follows the same hexString rule as the key, so both must be given in the
                // same form.
                ivBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(iv);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
                ivBytes = Encoding.UTF8.GetBytes(iv);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_enc(ctx, keyBytes);
            // A new context and freshly decoded ivBytes on every call mean no chaining state
            // carries between calls; each call starts from the iv field.
            byte[] encrypted = sm4.sm4_crypt_cbc(ctx, ivBytes, Encoding.UTF8.GetBytes(plainText));
            String cipherText = Encoding.UTF8.GetString(Org.BouncyCastle.Utilities.Encoders.Hex.Encode(encrypted));
            return cipherText;
        }

        public string Decrypt_CBC(String cipherText)
        {
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = true;
            ctx.mode = 0;

            byte[] keyBytes;
            byte[] ivBytes;
            if (hexString)
            {
                keyBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(secretKey);
                ivBytes = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(iv);
            }
            else
            {
                keyBytes = Encoding.UTF8.GetBytes(secretKey);
                ivBytes = Encoding.UTF8.GetBytes(iv);
            }

            SM4 sm4 = new SM4();
            sm4.sm4_setkey_dec(ctx, keyBytes);
            byte[] decrypted = sm4.sm4_crypt_cbc(ctx, ivBytes, Org.BouncyCastle.Utilities.Encoders.Hex.Decode(cipherText));
            return Encoding.UTF8.GetString(decrypted);
        }

        public void testEncrypt()
        {
            // Loads the whole source file into memory and encrypts it in one padded call, using
            // this instance's key settings.
            using (FileStream fileIn = new FileStream(@"d:\tmp\aa22.asn1", FileMode.Open, FileAccess.Read))
            {
                byte[] encBytes = new byte[fileIn.Length];

                fileIn.Read(encBytes, 0, (int)fileIn.Length);
                
                byte[] encrypted = Encrypt_ECB_Padding(encBytes, true);
                // CreateNew throws IOException if the output file already exists, so remove old
                // output before a rerun.
                using (FileStream fs = new FileStream(@"d:\tmp\cip.asn1", FileMode.CreateNew, FileAccess.Write))
                {
                    fs.Write(encrypted, 0, encrypted.Length);
                }
            }
        }

        public void testDecrypt()
        {
            // Relies on testEncrypt having written the ciphertext file with the same secretKey and
            // hexString; the original is read again to check the round trip.
            using (FileStream fileIn = new FileStream(@"d:\tmp\aa22.asn1", FileMode.Open, FileAccess.Read))
            {
                byte[] encBytes = new byte[fileIn.Length];

                fileIn.Read(encBytes, 0, (int)fileIn.Length);

                using (FileStream fileCip = new FileStream(@"d:\tmp\cip.asn1", FileMode.Open, FileAccess.Read))
                {
                    byte[] cipBytes = new byte[fileCip.Length];
                    fileCip.Read(cipBytes, 0, (int)fileCip.Length);

                    byte[] decrypted = Decrypt_ECB_Padding(cipBytes, true);

                    // Also uses CreateNew, so this output file must not exist beforehand.
                    using (FileStream fs = new FileStream(@"d:\tmp\testcip.asn1", FileMode.CreateNew, FileAccess.Write))
                    {
                        fs.Write(decrypted, 0, decrypted.Length);
                    }
                    // A mismatch is only reported on the console; nothing is thrown.
                    if (!ArrayUtility.IsEqual(encBytes, decrypted))
                    {
                        Console.Out.WriteLine("解密结果与原文不一致");
                    }
                }
            }
        }

        public static void Main()
        {
            string plainText, cipherText, sec;

            // Fixed hex vectors: plainText goes through the encrypt path and cipherText through
            // the decrypt path, and the printed results are compared by eye.
            plainText="DED8BB52DDFEA1804D7098362FB2E3D78910D3A9F25D82B7ABC8010E0CF05F7C";
            sec="<SM4_TEST_KEY_HEX>";
            cipherText="DF4466C625CB161CFD23CD619665603CA431AED0D596FBABE4F3773E2CE9EE75";  

            SM4Utils sm4utils = new SM4Utils();
            sm4utils.secretKey = sec;
            // Hex mode is needed because the test key is given as hex.
            sm4utils.hexString = true;

            string encryptedText = sm4utils.Encrypt_ECB_NoPadding_test(plainText);
            Console.Out.WriteLine("密文: " + encryptedText);
            Console.Out.WriteLine("");

            string plaintext = sm4utils.Decrypt_ECB_NoPadding_test(cipherText);
            Console.Out.WriteLine("明文: " + plaintext);
            Console.Out.WriteLine("");
        }
    }
}
