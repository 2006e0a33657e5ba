/*
 * Static properties describing the running OS; only Name reads a file, and the rest come from
 * Environment.
 */
using System;
using System.IO;

namespace Zalriza.Common.WinOper
{
    /// <summary>
    /// The running operating system: name (from /etc/os-release where there is one), service pack, version and bits.
    /// </summary>
    public class OSVersionInfo
    {
        public static string Name
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadAllLines("/etc/os-release"))
                    {
                        // The 12-character prefix is cut and surrounding quotes are trimmed, so
                        // PRETTY_NAME="Some OS 1" gives Some OS 1.
                        if (line.StartsWith("PRETTY_NAME=")) { return line.Substring(12).Trim('"'); }
                    }
                }
                catch (Exception) { }
                return Environment.OSVersion.VersionString;
            }
        }

        public static string ServicePack { get { return Environment.OSVersion.ServicePack; } }

        public static string Edition { get { return Environment.OSVersion.Version.ToString(); } }

        /// <summary>
        /// This is the bitness of the OS, not the process: a 32-bit process on a 64-bit system
        /// still gets 64.
        /// </summary>
        public static int OSBits { get { return Environment.Is64BitOperatingSystem ? 64 : 32; } }
    }
}
