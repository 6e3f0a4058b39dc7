using TelneVia.Common.Services.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace TelneVia.Common.Services
{
    /// <summary>
    /// Reads the title and version resources of the program's entry assembly.
    /// </summary>
    public class AssemblyInfoService : IAssemblyInfoService
    {
        // Interface Methods
        public string GetEntryAssemblyTitle()
        {
            return Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
        }

        public FileVersionInfo GetEntryAssemblyFileVersionInfo()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
        }

        public string GetLocalStoragePath()
        {
            // The same folder the program's start builds for its logs and EULA file.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GetEntryAssemblyTitle());
        }
    }
}
