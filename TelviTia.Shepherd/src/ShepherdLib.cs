using TelviTia.Shepherd.Logging;

namespace TelviTia.Shepherd
{
    /// <summary>
    /// Entry point of the library: sets up where log entries go.
    /// </summary>
    public static class ShepherdLib
    {
        /// <summary>
        /// Sends log entries to "path.log" when useLogFile is set (with useFileRolling, to one file
        /// per day, "path_yyyy_MM_dd.log") and to System.Diagnostics.Debug when useDebugWriter is
        /// set. Until this is called, logging does nothing.
        /// </summary>
        public static void Init(bool useFileRolling, bool useLogFile, bool useDebugWriter, string path)
        {
            Log.Configure(useLogFile ? path : null, useFileRolling, useDebugWriter);
        }
    }
}
