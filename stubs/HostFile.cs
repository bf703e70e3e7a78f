// Stand-in helper shared by the stand-ins of Intuit's managed libraries (linked into each project):
// reads and writes the host file named by QBHOST_FILE, the INI file that holds what QuickBooks,
// DCE and the Intuit sign-in know (layout in README.md). It is re-read on every call.
using System;
using System.Collections.Generic;
using System.IO;

namespace QBHostStandIn
{
    internal static class HostFile
    {
        public static string Path
        {
            get { return Environment.GetEnvironmentVariable("QBHOST_FILE") ?? ""; }
        }

        public static string Get(string section, string key)
        {
            string current = null;
            foreach (string raw in Lines())
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (current != null && string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(eq + 1).Trim();
                    }
                }
            }
            return null;
        }

        public static void Set(string section, string key, string value)
        {
            List<string> lines = new List<string>(Lines());
            string current = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(Path, lines);
                        return;
                    }
                    if (line.Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
            }
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            File.WriteAllLines(Path, lines);
        }

        // The log that TraceMessage and the QuickBooks host stand-in append to: [Host] LogFile, else qbhost.log beside the host file.
        public static string LogPath
        {
            get
            {
                string log = Get("Host", "LogFile");
                if (string.IsNullOrEmpty(log))
                {
                    log = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)), "qbhost.log");
                }
                return log;
            }
        }

        private static string[] Lines()
        {
            return File.Exists(Path) ? File.ReadAllLines(Path) : new string[0];
        }
    }
}
