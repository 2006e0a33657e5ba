using System;

namespace Zalriza
{
    public class ArrayUtility
    {
        /// <summary>
        /// True when both arrays hold the same bytes (two nulls are equal).
        /// </summary>
        public static bool IsEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) { return false; }
            }
            return true;
        }

        /// <summary>
        /// The value as a 4-byte little-endian ULONG, as the ECCCIPHERBLOB length field holds it.
        /// </summary>
        public static byte[] IntToHex(int value)
        {
            byte[] b = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) { Array.Reverse(b); }
            return b;
        }
    }
}
