/*
 * Turns a file's bytes into a Base64 string and checks whether text has the shape of Base64.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Zalriza.Common
{
    public class Base64Oper
    {
        public static string FileToBase64String(string fileName)
        {
            return Convert.ToBase64String(File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// True when the text, white space aside, is non-empty Base64.
        /// </summary>
        public static bool IsBase64Formatted(string data)
        {
            if (data == null)
            {
                return false;
            }
            string s = Regex.Replace(data, @"\s", "");
            // White space is removed first, so "QUJD\nRA==" becomes "QUJDRA==", eight characters
            // that match the pattern, giving true. "QUJ" fails the multiple-of-4 length test.
            return s.Length > 0 && s.Length % 4 == 0 && Regex.IsMatch(s, "^[A-Za-z0-9+/]*={0,2}$");
        }
    }
}
