/*
 * Backs the license acceptance window with a title built from the application name and version, a
 * bindable flag for the STM license, and commands to accept and to open the bundled STM license
 * text. The open command is enabled only while that text file exists under 3rdParty/STM32, which a
 * shared utility turns into an absolute path. The command checks for the file again before opening
 * it.
 */
using TelneVia.Common.Commands;
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using System.Diagnostics;
using System.IO;
using System.Windows;
using TelviTia.Common.Utilities;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels
{
    public class EulaWindowViewModel : ViewModelBase, IEulaWindowViewModel
    {
        #region Properties

        /// <summary>
        /// The title is composed from base-class values, so an AppTitle of "Updater" and an
        /// AppVersion of "1.2.0" give "Updater v1.2.0".
        /// </summary>
        public string Title => AppTitle + " v" + AppVersion;


        private bool isStmLicenseAccepted = false;
        public bool IsStmLicenseAccepted
        {
            get => isStmLicenseAccepted;
            // The value goes through the base class's SetProperty instead of a direct assignment.
            set => SetProperty(ref isStmLicenseAccepted, value);
        }

        #endregion

        /// <summary>
        /// The path is recomputed on every read, so the command's CanExecute and its action each
        /// evaluate it anew.
        /// </summary>
        protected string Stm32ProgrammerCliPath => Utils.getAbsolutePathFromRelative(Path.Combine("3rdParty", "STM32", "SLA0048_Software_license_agreement.txt"));


        #region Commands

        DelegateCommand acceptLicenseCommand;
        public DelegateCommand AcceptLicenseCommand => acceptLicenseCommand ?? (acceptLicenseCommand = new DelegateCommand(ExecuteAcceptLicenseCommand));

        DelegateCommand openStmLicenseAgreementCommand;
        public DelegateCommand OpenStmLicenseAgreementCommand => openStmLicenseAgreementCommand ?? (openStmLicenseAgreementCommand = new DelegateCommand(ExecuteOpenStmLicenseAgreementCommand, () => System.IO.File.Exists(Stm32ProgrammerCliPath)));

        #endregion

        public EulaWindowViewModel(IAssemblyInfoService assemblyInfoService) : base(assemblyInfoService)
        {
        }

      
        #region Command Actions

        private void ExecuteAcceptLicenseCommand()
        {
        }

        private void ExecuteOpenStmLicenseAgreementCommand()
        {
            if (System.IO.File.Exists(Stm32ProgrammerCliPath))
            {
                Process.Start(new ProcessStartInfo(Stm32ProgrammerCliPath));
            }
        }
        #endregion
    }
}
