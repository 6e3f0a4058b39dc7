/*
 * Backs the About window with three commands: two open a license file and release notes that sit
 * beside the program, and one opens whatever value the view passes in. Each command is built on
 * the first read of its property and cached in its field, so every binding gets the same instance.
 * The two file commands are enabled only while their file exists.
 */
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using TelneVia.Common.Commands;
using System.Diagnostics;
using System.IO;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels
{
    public class AboutWindowViewModel : ViewModelBase, IAboutWindowViewModel
    {
        /// <summary>
        /// These paths are relative, so File.Exists and the started process resolve them against
        /// the current working directory, which need not be the executable's folder.
        /// </summary>
        const string licensePath = "LICENSE.rtf"; 
        const string releaseNotesPath = "ReleaseNotes.txt";

        private DelegateCommand openLicenseAgreementCommand;
        public DelegateCommand OpenLicenseAgreementCommand => openLicenseAgreementCommand ?? (openLicenseAgreementCommand = new DelegateCommand(ExecuteOpenLicenseAgreementCommand, () => System.IO.File.Exists(licensePath)));

        private DelegateCommand openReleaseNotesCommand;
        public DelegateCommand OpenReleaseNotesCommand => openReleaseNotesCommand ?? (openReleaseNotesCommand = new DelegateCommand(ExecuteOpenReleaseNotesCommand, () => System.IO.File.Exists(releaseNotesPath)));

        private DelegateCommand<string> openWebLinkCommand;
        public DelegateCommand<string> OpenWebLinkCommand => openWebLinkCommand ?? (openWebLinkCommand = new DelegateCommand<string>(ExecuteOpenWebLinkCommand));

        public AboutWindowViewModel(IAssemblyInfoService assemblyInfoService) : base(assemblyInfoService)
        {
        }

        private void ExecuteOpenLicenseAgreementCommand()
        {
            // The file is checked again because the enabled state can be stale if the file is
            // removed after CanExecute was last queried.
            if (System.IO.File.Exists(licensePath))
            {
                Process.Start(new ProcessStartInfo(licensePath));
            }
        }

        private void ExecuteOpenReleaseNotesCommand()
        {
            if (System.IO.File.Exists(releaseNotesPath))
            {
                Process.Start(new ProcessStartInfo(releaseNotesPath));
            }
        }

        /// <summary>
        /// The parameter supplied at execution is passed unchanged as the file name to start.
        /// </summary>
        private void ExecuteOpenWebLinkCommand(string url)
        {
            Process.Start(new ProcessStartInfo(url));
        }
    }
}
