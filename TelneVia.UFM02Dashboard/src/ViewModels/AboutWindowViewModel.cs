/*
 * Backs the About window with three commands, each passing a path or URL to Process.Start: two
 * open the local license and release-notes files, and one opens the web link given as the command
 * parameter. The file commands are enabled only while their file exists, and the execute methods
 * check again before starting. Title, version and help state come from ViewModelBase.
 */
using System.Diagnostics;
using System.IO;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;

namespace TelneVia.UFM02Dashboard.ViewModels
{
    /// <summary>
    /// Class representing the ViewModel of the AboutWindow.
    /// Inherits from the class ViewModelBase.
    /// Implements the interface IAboutWindowViewModel for dependency injection.
    /// </summary>
    public class AboutWindowViewModel : ViewModelBase, IAboutWindowViewModel
    {
        #region Fields

        /// <summary>
        /// Both paths are relative, so File.Exists and Process.Start resolve them against the
        /// process's current working directory, which need not be the executable's folder.
        /// </summary>
        private const string licensePath = "LICENSE.rtf";
        private const string releaseNotesPath = "ReleaseNotes.txt";

        private DelegateCommand openLicenseAgreementCommand;
        private DelegateCommand openReleaseNotesCommand;
        private DelegateCommand<string> openWebLinkCommand;

        #endregion Fields

        #region Properties

        #region Commands

        /// <summary>
        /// Created lazily on first access and cached in the field; enabled only while LICENSE.rtf
        /// exists.
        /// </summary>
        public DelegateCommand OpenLicenseAgreementCommand => openLicenseAgreementCommand ?? (openLicenseAgreementCommand = new DelegateCommand(ExecuteOpenLicenseAgreementCommand, () => File.Exists(licensePath)));

        public DelegateCommand OpenReleaseNotesCommand => openReleaseNotesCommand ?? (openReleaseNotesCommand = new DelegateCommand(ExecuteOpenReleaseNotesCommand, () => File.Exists(releaseNotesPath)));

        public DelegateCommand<string> OpenWebLinkCommand => openWebLinkCommand ?? (openWebLinkCommand = new DelegateCommand<string>(ExecuteOpenWebLinkCommand));

        #endregion Commands

        #endregion Properties

        #region Constructor

        public AboutWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService) : base(assemblyInfoService, helpService)
        {
        }

        #endregion Constructor

        #region Private Methods

        private void ExecuteOpenLicenseAgreementCommand()
        {
            // Checked again because the file can disappear between the enable check and the click;
            // without it Process.Start would fail on a missing file.
            if (File.Exists(licensePath))
            {
                Process.Start(new ProcessStartInfo(licensePath));
            }
        }

        private void ExecuteOpenReleaseNotesCommand()
        {
            if (File.Exists(releaseNotesPath))
            {
                Process.Start(new ProcessStartInfo(releaseNotesPath));
            }
        }

        private void ExecuteOpenWebLinkCommand(string url)
        {
            // The URL arrives as given by the binding's command parameter.
            Process.Start(new ProcessStartInfo(url));
        }

        #endregion Private Methods
    }
}
