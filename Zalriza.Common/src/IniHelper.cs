/*
 * Reads and rewrites a plain-text INI file line by line, with no cache, so every call reads the
 * whole file again. Section and key names are trimmed and compared without regard to case. Both
 * methods use the path stored by SetIniPath, so it must be called first. Until then a read returns
 * "".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zalriza.Common
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers of the INI file set by SetIniPath.
    /// </summary>
    public class IniHelper
    {
        /// <summary>
        /// This path is shared by every caller in the process, so the last call to SetIniPath
        /// applies to all later reads and writes.
        /// </summary>
        private static string iniPath;

        public static void SetIniPath(string path)
        {
            iniPath = path;
        }

        /// <summary>
        /// The value, or "" when the file, section or key is missing.
        /// </summary>
        public static string IniReadValue(string section, string key)
        {
            if (!File.Exists(iniPath))
            {
                return "";
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(iniPath))
            {
                string line = raw.Trim();
                // Each header switches the current section, and lines before the first header
                // belong to no section and are skipped.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (current != null && current.Equals(section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    // The line is split at the first '=', so "a=b=c" gives key "a" and value
                    // "b=c", and the first matching line wins.
                    int p = line.IndexOf('=');
                    if (line.Substring(0, p).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(p + 1).Trim();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the key's value, or adds the key (and the section) when missing.
        /// </summary>
        public static void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = File.Exists(iniPath) ? new List<string>(File.ReadAllLines(iniPath)) : new List<string>();
            // sectionAt is the index of the first matching header and end is the index of the next
            // header after it, or the line count if there is none.
            int sectionAt = -1, end = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (sectionAt >= 0) { end = i; break; }
                    if (line.Substring(1, line.Length - 2).Trim().Equals(section, StringComparison.OrdinalIgnoreCase)) { sectionAt = i; }
                }
                else if (sectionAt >= 0 && line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    // The replaced line uses the caller's spelling of the key, so the case and
                    // indentation of the old line are lost.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(iniPath, lines.ToArray());
                    return;
                }
            }
            if (sectionAt < 0)
            {
                // A missing section is appended at the end of the file, and the new key goes
                // directly below it.
                lines.Add("[" + section + "]");
                end = lines.Count;
            }
            // Trailing blank lines are stepped over so the key follows the last entry. For
            // example, with lines "[a]", "k=v", "" and "[b]", end moves from 3 to 2, and the new
            // key is inserted before the blank line.
            while (end > sectionAt + 1 && lines[end - 1].Trim() == "") { end--; }
            lines.Insert(end, key + "=" + value);
            File.WriteAllLines(iniPath, lines.ToArray());
        }
    }
}
