/*
 * Copies the start of a stream into a fresh stream without moving the source, and dumps one stream
 * into another in 1024-byte chunks. MaxMemoryStream is the size limit above which TempStream uses
 * a temp file instead of memory. With the limit at 0, any content of one byte or more goes to a
 * temp file.
 */
using System.IO;

namespace Zalriza.Utility.Helper
{
    public static class Utility
    {
        public const long MaxMemoryStream = 0;

        /// <summary>
        /// 创建临时stream
        /// </summary>
        /// <returns></returns>
        public static Stream TempStream()
        {
            // GetTempFileName creates an empty file, which Truncate then opens for reading and
            // writing.
            return new FileStream(Path.GetTempFileName(), FileMode.Truncate, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
        }

        public static Stream TempStream(Stream s, long length = 0)
        {
            string tempFileName = null;
            var result = TempStream(s, ref tempFileName, length);
            if (tempFileName != null)
            {
                result.Dispose();
                result = new FileStream(tempFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            }
            return result;
        }

        /// <summary>
        /// Copies the first length bytes, counted from position 0 and limited to s.Length, and
        /// returns the copy at position 0. The source's position is put back afterwards.
        /// tempFileName is set only when a temp file is used.
        /// </summary>
        public static Stream TempStream(Stream s, ref string tempFileName, long length = 0)
        {
            var lastPosition = s.Position;
            s.Position = 0;
            if (length <= 0 || length > s.Length)
            {
                length = s.Length;
            }

            if (length > MaxMemoryStream)
            {
                tempFileName = Path.GetTempFileName();
                FileStream fs = new FileStream(tempFileName, FileMode.Create);
                var bytes = new byte[1024];
                var left = length;
                int readLength;
                // For length 2500: 1024 and 1024 are written, then 452 remain, which is at most
                // the next read, so 452 bytes are written and the loop stops.
                while ((readLength = s.Read(bytes, 0, bytes.Length)) > 0)
                {
                    if (left <= readLength)
                    {
                        fs.Write(bytes, 0, (int) left);
                        break;
                    }
                    fs.Write(bytes, 0, readLength);
                    left -= readLength;
                }
                fs.Position = 0;
                s.Position = lastPosition;
                return fs;
            }
            else
            {
                // Reached only when length is 0, which gives an empty MemoryStream.
                var bytes = new byte[length];
                s.Read(bytes, 0, (int) length);
                s.Position = lastPosition;
                return new MemoryStream(bytes);
            }
        }

        /// <summary>
        ///     Dump inputstream 
        /// </summary>
        /// <param name="sourceStream"></param>
        /// <param name="targetStream"></param>
        /// <param name="length">长度，如果不指定，就导出全部</param>
        public static void DumpStream(Stream sourceStream, Stream targetStream, int length = 0)
        {
            var lastPosition = sourceStream.Position;
            sourceStream.Position = 0;
            var byteArray = new byte[1024];
            if (length <= 0 || length > sourceStream.Length)
            {
                length = (int)(sourceStream.Length);
            }
            int readSize;
            while (length > 0 && (readSize = sourceStream.Read(byteArray, 0, byteArray.Length)) > 0)
            {
                // For length 1500: 1024 bytes are written, then Min(476, 1024) = 476, after which
                // length is negative and the loop ends.
                targetStream.Write(byteArray, 0, System.Math.Min(length, readSize));
                length -= readSize;
            }
            sourceStream.Position = lastPosition;
        }
    }

}
