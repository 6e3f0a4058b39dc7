/*
 * Formats each entry with a local timestamp and its level, then, under one lock, sends it to Debug
 * and appends it to a file, using the destination and flags that Configure stores under that same
 * lock. Info, Warning, Error and Exception all go through Write; for a null exception, Exception
 * logs an empty message.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TelviTia.Shepherd.Logging
{
    /// <summary>
    /// Process-wide log. Each entry starts "yyyy-MM-dd HH:mm:ss.fff [LEVEL]" and is appended to the
    /// log file at once; entries made before ShepherdLib.Init are dropped.
    /// </summary>
    public static class Log
    {
        private static readonly object writeLock = new object();
        private static string logFilePath;
        private static bool useFileRolling;
        private static bool useDebugWriter;

        internal static void Configure(string path, bool fileRolling, bool debugWriter)
        {
            lock (writeLock)
            {
                logFilePath = path;
                useFileRolling = fileRolling;
                useDebugWriter = debugWriter;
            }
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Warning(string message)
        {
            Write("WARNING", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Exception(Exception exception)
        {
            Write("EXCEPTION", exception?.ToString());
        }

        private static void Write(string level, string message)
        {
            // The time is read before the lock is taken, so when threads contend, entries can
            // reach the file slightly out of timestamp order.
            var now = DateTime.Now;
            var entry = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";

            // Holding the lock keeps concurrent entries from interleaving in the file and keeps
            // the path and flags consistent with a concurrent Configure.
            lock (writeLock)
            {
                if (useDebugWriter)
                    Debug.WriteLine(entry);

                // Debug output comes first, so it still works when only the debug writer is set; a
                // null path means there is no log file.
                if (logFilePath == null)
                    return;

                // With rolling, the path "logs/app" gives "logs/app_" plus the entry's local date
                // as yyyy_MM_dd and ".log", so a new file starts at local midnight; otherwise the
                // file is always "logs/app.log".
                var file = useFileRolling ? $"{logFilePath}_{now:yyyy_MM_dd}.log" : logFilePath + ".log";
                try
                {
                    File.AppendAllText(file, entry + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    // A log file that cannot be written must not break the caller.
                    Debug.WriteLine(ex.Message);
                }
            }
        }
    }
}
