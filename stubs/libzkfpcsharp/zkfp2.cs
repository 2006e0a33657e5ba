// Stand-in for the outside library libzkfpcsharp (a fingerprint reader's SDK), written from the
// project's callers (FingerDev, FingerIdentifyFrm). The reader is a device, so this is a plain
// simulation: one reader, present while the folder named by the environment variable
// ZKFP_READER_DIR exists. Each finger press is a file NAME.tpl (the template bytes) dropped in that
// folder, with an optional picture NAME.png/.bmp/.jpg (the sensor image); a capture takes the
// oldest press by name and removes its files. Templates match when their bytes are equal (trailing
// zero bytes of a buffer are not counted).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace libzkfpcsharp
{
    public class zkfp
    {
        public const int ZKFP_ERR_OK = 0;
    }

    public class zkfperrdef
    {
        public const int ZKFP_ERR_OK = 0;
    }

    public class zkfp2
    {
        private const int ERR_FAIL = -1, ERR_NO_CAPTURE = -8;
        private const int SensorWidth = 300, SensorHeight = 400, MatchScore = 100;
        private static readonly object sync = new object();
        private static readonly Dictionary<long, Dictionary<int, byte[]>> caches = new Dictionary<long, Dictionary<int, byte[]>>();
        private static readonly HashSet<long> devices = new HashSet<long>();
        private static long nextHandle = 1;

        private static string ReaderDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("ZKFP_READER_DIR");
                return !string.IsNullOrEmpty(dir) && Directory.Exists(dir) ? dir : null;
            }
        }

        public static int Init() => zkfp.ZKFP_ERR_OK;

        public static int Terminate() => zkfp.ZKFP_ERR_OK;

        public static int GetDeviceCount() => ReaderDir == null ? 0 : 1;

        public static IntPtr OpenDevice(int index)
        {
            if (index != 0 || ReaderDir == null)
                return IntPtr.Zero;
            lock (sync)
            {
                devices.Add(nextHandle);
                return new IntPtr(nextHandle++);
            }
        }

        public static int CloseDevice(IntPtr devHandle)
        {
            lock (sync)
                return devices.Remove(devHandle.ToInt64()) ? zkfp.ZKFP_ERR_OK : ERR_FAIL;
        }

        /// <summary>Parameter 1 is the sensor width, 2 its height, each as a 4-byte integer.</summary>
        public static int GetParameters(IntPtr devHandle, int code, byte[] paramValue, ref int size)
        {
            if (!devices.Contains(devHandle.ToInt64()) || (code != 1 && code != 2) || size < 4)
                return ERR_FAIL;
            BitConverter.GetBytes(code == 1 ? SensorWidth : SensorHeight).CopyTo(paramValue, 0);
            size = 4;
            return zkfp.ZKFP_ERR_OK;
        }

        public static bool ByteArray2Int(byte[] buf, ref int value)
        {
            if (buf == null || buf.Length < 4)
                return false;
            value = BitConverter.ToInt32(buf, 0);
            return true;
        }

        /// <summary>Takes the next press from the reader folder: the template into template (size is set to
        /// its length), the picture as 8-bit grey pixels into imgBuffer; no press gives an error.</summary>
        public static int AcquireFingerprint(IntPtr devHandle, byte[] imgBuffer, byte[] template, ref int size)
        {
            string dir = ReaderDir;
            if (!devices.Contains(devHandle.ToInt64()) || dir == null)
                return ERR_FAIL;
            string tpl = Directory.GetFiles(dir, "*.tpl").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (tpl == null)
                return ERR_NO_CAPTURE;
            byte[] data = File.ReadAllBytes(tpl);
            if (data.Length > size || data.Length > template.Length)
                return ERR_FAIL;
            Array.Clear(template, 0, template.Length);
            Array.Copy(data, template, data.Length);
            size = data.Length;
            for (int i = 0; i < imgBuffer.Length; i++)
                imgBuffer[i] = 255;
            string stem = Path.Combine(dir, Path.GetFileNameWithoutExtension(tpl));
            foreach (string pic in new[] { ".png", ".bmp", ".jpg" }.Select(e => stem + e).Where(File.Exists))
            {
                using (var bmp = new Bitmap(pic))
                    for (int y = 0; y < Math.Min(bmp.Height, SensorHeight); y++)
                        for (int x = 0; x < Math.Min(bmp.Width, SensorWidth); x++)
                            if (y * SensorWidth + x < imgBuffer.Length)
                                imgBuffer[y * SensorWidth + x] = (byte)(bmp.GetPixel(x, y).GetBrightness() * 255);
                File.Delete(pic);
            }
            File.Delete(tpl);
            return zkfp.ZKFP_ERR_OK;
        }

        public static IntPtr DBInit()
        {
            lock (sync)
            {
                caches.Add(nextHandle, new Dictionary<int, byte[]>());
                return new IntPtr(nextHandle++);
            }
        }

        public static int DBFree(IntPtr dbHandle)
        {
            lock (sync)
                return caches.Remove(dbHandle.ToInt64()) ? zkfp.ZKFP_ERR_OK : ERR_FAIL;
        }

        public static int DBAdd(IntPtr dbHandle, int fid, byte[] regTemplate)
        {
            var cache = Cache(dbHandle);
            if (cache == null || Trim(regTemplate).Length == 0)
                return ERR_FAIL;
            lock (sync)
                cache[fid] = Trim(regTemplate);
            return zkfp.ZKFP_ERR_OK;
        }

        /// <summary>1:N search of the cache: the first fid whose template equals this one.</summary>
        public static int DBIdentify(IntPtr dbHandle, byte[] template, ref int fid, ref int score)
        {
            var cache = Cache(dbHandle);
            if (cache == null)
                return ERR_FAIL;
            byte[] t = Trim(template);
            lock (sync)
                foreach (var entry in cache.OrderBy(e => e.Key))
                    if (entry.Value.SequenceEqual(t))
                    {
                        fid = entry.Key;
                        score = MatchScore;
                        return zkfp.ZKFP_ERR_OK;
                    }
            return ERR_FAIL;
        }

        /// <summary>1:1 comparison: a positive score when the templates match, else 0.</summary>
        public static int DBMatch(IntPtr dbHandle, byte[] template1, byte[] template2)
        {
            if (Cache(dbHandle) == null)
                return ERR_FAIL;
            return Trim(template1).SequenceEqual(Trim(template2)) ? MatchScore : 0;
        }

        /// <summary>Joins three presses of one finger into the registration template.</summary>
        public static int DBMerge(IntPtr dbHandle, byte[] temp1, byte[] temp2, byte[] temp3, byte[] regTemp, ref int regTempLen)
        {
            byte[] t = Trim(temp1);
            if (Cache(dbHandle) == null || t.Length == 0 || !t.SequenceEqual(Trim(temp2)) || !t.SequenceEqual(Trim(temp3)) || t.Length > regTemp.Length)
                return ERR_FAIL;
            Array.Clear(regTemp, 0, regTemp.Length);
            Array.Copy(t, regTemp, t.Length);
            regTempLen = t.Length;
            return zkfp.ZKFP_ERR_OK;
        }

        public static string BlobToBase64(byte[] blob, int cbBlob) => Convert.ToBase64String(blob, 0, cbBlob);

        public static byte[] Base64ToBlob(string base64Str) => Convert.FromBase64String(base64Str);

        private static Dictionary<int, byte[]> Cache(IntPtr dbHandle)
        {
            lock (sync)
                return caches.TryGetValue(dbHandle.ToInt64(), out var cache) ? cache : null;
        }

        private static byte[] Trim(byte[] buf)
        {
            int n = buf.Length;
            while (n > 0 && buf[n - 1] == 0)
                n--;
            return buf.Take(n).ToArray();
        }
    }
}
