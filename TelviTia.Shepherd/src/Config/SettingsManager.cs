using System;
using System.Collections.Generic;
using System.IO;
using TelviTia.Common.Utilities;
using TelviTia.Shepherd.Logging;

namespace TelviTia.Shepherd.Config
{
    /// <summary>
    /// Loads plain settings files: one "key=value" per line; blank lines and lines starting with
    /// '#' or ';' are skipped. A key found in a later file replaces the earlier value.
    /// </summary>
    public static class SettingsManager
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A relative path is taken from the program's folder. A missing or unreadable file is
        /// logged and leaves the current values.
        /// </summary>
        public static void AddSettingsFile(string path)
        {
            try
            {
                foreach (var rawLine in File.ReadAllLines(Utils.getAbsolutePathFromRelative(path)))
                {
                    var line = rawLine.Trim();
                    var separator = line.IndexOf('=');
                    if (line.Length == 0 || line[0] == '#' || line[0] == ';' || separator < 0)
                        continue;

                    lock (values)
                    {
                        values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        internal static string GetValue(string key)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? value : null;
            }
        }
    }
}
