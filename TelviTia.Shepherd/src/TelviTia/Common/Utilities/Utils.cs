using System;
using System.IO;
using System.Reflection;

namespace TelviTia.Common.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long getUnixTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Resolves a path against the program's folder (not the working directory); an absolute
        /// path is returned as it is.
        /// </summary>
        public static string getAbsolutePathFromRelative(string relativePath)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath));
        }

        /// <summary>
        /// The WPF pack URI of a resource compiled into the entry assembly, e.g.
        /// "Styles/Colors.xaml".
        /// </summary>
        public static Uri getAbsoluteResourceUri(string relativePath)
        {
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;
            return new Uri($"pack://application:,,,/{assemblyName};component/{relativePath.TrimStart('/')}", UriKind.Absolute);
        }
    }
}
