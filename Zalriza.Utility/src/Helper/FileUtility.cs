/*
 * Whole-file helpers for ImageUtility's temp files: read all bytes, delete if present.
 */
using System.IO;

namespace Zalriza.Utility.Helper
{
    public static class FileUtility
    {
        public static byte[] ReadByte(string path)
        {
            return File.ReadAllBytes(path);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
