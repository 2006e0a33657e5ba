/*
 * Gathers the host name, IPv4 addresses, a board or machine identifier, CPU identifiers and disk
 * identifiers into public properties in one LoadFromSystem call. Reads from files go through
 * helpers that swallow exceptions, so a missing source gives an empty string or an empty array
 * instead of an error. Until LoadFromSystem runs, every property is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Zalriza.Common.WinOper
{
    /// <summary>
    /// Identity of this machine, read from the running system (on Linux from /sys, /proc and /dev/disk).
    /// </summary>
    public class HostInformation
    {
        public string HostName { get; set; }
        public string MainboardId { get; set; }
        public string[] LocalIPs { get; set; }
        public string[] CpuIds { get; set; }
        public string[] DiskIds { get; set; }

        public void LoadFromSystem()
        {
            HostName = Dns.GetHostName();
            // Only interfaces that are up and not loopback count, and only their IPv4 unicast
            // addresses, so an IPv6-only host gets an empty array.
            LocalIPs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()).ToArray();
            // The first source with non-empty trimmed text wins; if none has any, the result is
            // the empty string.
            MainboardId = ReadFirst("/sys/class/dmi/id/board_serial", "/sys/class/dmi/id/product_uuid", "/etc/machine-id");
            CpuIds = ReadCpuIds();
            // Names containing "-part" are partition links, so only whole-disk entries remain.
            DiskIds = Directory.Exists("/dev/disk/by-id")
                ? Directory.GetFiles("/dev/disk/by-id").Select(Path.GetFileName).Where(n => !n.Contains("-part")).ToArray()
                : new string[0];
        }

        private static string ReadFirst(params string[] files)
        {
            foreach (string f in files)
            {
                try
                {
                    string v = File.ReadAllText(f).Trim();
                    if (v != "") { return v; }
                }
                catch (Exception) { }
            }
            return "";
        }

        private static string[] ReadCpuIds()
        {
            List<string> ids = new List<string>();
            try
            {
                foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
                {
                    if (line.StartsWith("physical id") || line.StartsWith("Serial"))
                    {
                        ids.Add(line.Substring(line.IndexOf(':') + 1).Trim());
                    }
                }
            }
            catch (Exception) { }
            // Distinct collapses repeats, e.g. eight "physical id : 0" lines give one id "0".
            return ids.Distinct().ToArray();
        }
    }
}
