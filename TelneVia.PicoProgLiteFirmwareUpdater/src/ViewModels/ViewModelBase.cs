/*
 * Reads the entry assembly's title, product name and file version, plus a local storage path, once
 * from the injected service during construction. The values stay fixed afterwards, and
 * MainWindowViewModel builds the window title from AppTitle and AppVersion.
 */
using TelviTia.Data;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels
{
    public class ViewModelBase : BindableBase
    {
        public string AppTitle { get; }
        public string AppName { get; }
        public string AppVersion { get; }
        public string LocalStoragePath { get; }
        protected IAssemblyInfoService AssemblyInfoService { get; private set; }

        public ViewModelBase(IAssemblyInfoService assemblyInfoService) 
        {
            AssemblyInfoService = assemblyInfoService;
            AppTitle = AssemblyInfoService.GetEntryAssemblyTitle();
            AppName = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;
            AppVersion = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;
            LocalStoragePath = AssemblyInfoService.GetLocalStoragePath();
        }
    }
}
