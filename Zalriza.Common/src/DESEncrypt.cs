using System;
using System.Security.Cryptography;
using System.Text;

namespace Zalriza.Common
{
    /// <summary>
    /// Decrypts a setting stored as hex DES-CBC cipher text; key and IV are the first 8 bytes of the MD5 of the program key.
    /// </summary>
    public class DESEncrypt
    {
        private const string ProgramKey = "Zalriza.Common";

        public static string Decrypt(string text)
        {
            byte[] cipher = new byte[text.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
            {
                cipher[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            byte[] key = new byte[8];
            using (MD5 md5 = MD5.Create())
            {
                Array.Copy(md5.ComputeHash(Encoding.UTF8.GetBytes(ProgramKey)), key, 8);
            }
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider { Key = key, IV = key })
            {
                byte[] plain = des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
