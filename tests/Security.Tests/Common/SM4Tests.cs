/*
 * Checks SM4Utils against a known SM4 vector and with round trips in ECB and CBC mode. Each test
 * builds its own SM4Utils from the hex key, so the tests share no state.
 */
using Xunit;
using Zalriza.Common.gm;

namespace Security.Tests.Common
{
    public class SM4Tests
    {
        const string Key = "0123456789abcdeffedcba9876543210";

        [Fact]
        public void SM4Ecb_StandardVectorAndPaddedRoundTrip()
        {
            var sm4 = new SM4Utils { secretKey = Key, hexString = true };
            // The key is also the plaintext here, so one 16-byte block must encrypt to the
            // expected vector and decrypt back to the key.
            Assert.Equal("681edf34d206965e86b3e94f536e4246", sm4.Encrypt_ECB_NoPadding_test(Key));
            Assert.Equal(Key, sm4.Decrypt_ECB_NoPadding_test("681edf34d206965e86b3e94f536e4246"));

            byte[] data = System.Text.Encoding.UTF8.GetBytes("印章数据 of any length");
            byte[] cipher = SM4Utils.SM4Encrypt(data, Org.BouncyCastle.Utilities.Encoders.Hex.Decode(Key));
            // The UTF-8 text is 26 bytes (four 3-byte characters plus 14 ASCII bytes), which
            // padding raises to two 16-byte blocks, hence 32.
            Assert.Equal(32, cipher.Length);
            Assert.Equal(data, SM4Utils.SM4Decrypt(cipher, Org.BouncyCastle.Utilities.Encoders.Hex.Decode(Key)));
        }

        [Fact]
        public void SM4Cbc_RoundTripAndChaining()
        {
            var sm4 = new SM4Utils { secretKey = Key, iv = "00000000000000000000000000000000", hexString = true };
            string text = "sixteen byte txtand some more";
            string cipher = sm4.Encrypt_CBC(text);
            Assert.Equal(text, sm4.Decrypt_CBC(cipher));
            // With a zero IV the first CBC block equals ECB of the first 16 bytes. The 29-byte
            // text's second block is chained to the first ciphertext block, so it differs from its
            // padded plaintext encrypted alone.
            Assert.Equal(sm4.Encrypt_ECB("sixteen byte txt"), cipher.Substring(0, 32));
            Assert.NotEqual(sm4.Encrypt_ECB("and some more\u0003\u0003\u0003"), cipher.Substring(32, 32));
        }
    }
}
