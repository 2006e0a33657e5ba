using System;
using System.IO;

namespace Zalriza.Common
{
    /// <summary>
    /// Appends time-stamped lines to a daily log file, log/yyyyMMdd.log beside the program; a failure to write is ignored.
    /// </summary>
    public class MyLog
    {
        private static readonly object sync = new object();

        public static void WritLog(string msg)
        {
            try
            {
                lock (sync)
                {
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void writestr(string msg)
        {
            WritLog(msg);
        }
    }
}
