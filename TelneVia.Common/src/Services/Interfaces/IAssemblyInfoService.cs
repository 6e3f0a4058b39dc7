using System.Diagnostics;

namespace TelneVia.Common.Services.Interfaces
{
    public interface IAssemblyInfoService
    {
        string GetEntryAssemblyTitle();
        FileVersionInfo GetEntryAssemblyFileVersionInfo();
        /// <summary>
        /// The program's folder for its own files: Documents\&lt;entry assembly title&gt;.
        /// </summary>
        string GetLocalStoragePath();
    }
}
