/*
 * Computes an MD5 digest and returns it as hex text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Zalriza.Common
{
    public class SecurityOper
    {
        /// <summary>
        /// MD5 of the data as 32 upper-case hex digits.
        /// </summary>
        public static string GetMD5(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(data))
                {
                    // The "X2" format gives two upper-case hex digits per byte, so 16 bytes yield
                    // 32 characters.
                    sb.Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }
}
