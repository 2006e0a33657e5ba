/*
 * Writes the file header, the info header, a 256-entry grey palette and the padded pixel rows, in
 * that order, through one BinaryWriter, then rewinds the stream.
 */
using System;
using System.IO;

namespace Zalriza.Common
{
    /// <summary>
    /// Writes a raw 8-bit grey image (width * height bytes, top row first) as a BMP file into a stream.
    /// </summary>
    public class BitmapFormat
    {
        public static void GetBitmap(byte[] buffer, int nWidth, int nHeight, ref MemoryStream ms)
        {
            // Each row is padded to a multiple of 4 bytes: a width of 10 gives (13 / 4) * 4 = 12.
            int stride = (nWidth + 3) / 4 * 4;
            // Pixel data starts after the 14-byte file header, the 40-byte info header and 256
            // four-byte palette entries, which is 1078 bytes.
            int offset = 14 + 40 + 256 * 4;
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((ushort)0x4D42);
            w.Write(offset + stride * nHeight);
            w.Write(0);
            w.Write(offset);
            w.Write(40);
            w.Write(nWidth);
            w.Write(nHeight);
            w.Write((ushort)1);
            w.Write((ushort)8);
            w.Write(0);
            w.Write(stride * nHeight);
            w.Write(0);
            w.Write(0);
            w.Write(256);
            w.Write(0);
            for (int i = 0; i < 256; i++)
            {
                w.Write((byte)i); w.Write((byte)i); w.Write((byte)i); w.Write((byte)0);
            }
            byte[] row = new byte[stride];
            // With a positive height, rows are stored bottom first, so copying starts at the last
            // row. Padding bytes stay zero because only the first nWidth bytes of row are
            // overwritten.
            for (int y = nHeight - 1; y >= 0; y--)
            {
                Array.Copy(buffer, y * nWidth, row, 0, nWidth);
                w.Write(row);
            }
            w.Flush();
            ms.Position = 0;
        }
    }
}
