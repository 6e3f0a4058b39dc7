/*
 * Backs the EULA window, exposing a Title built from the application title and version and an
 * AcceptLicenseCommand; the other application data and the help commands come from ViewModelBase.
 */
using System.Windows;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Localization;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;

namespace TelneVia.UFM02Dashboard.ViewModels
{
    /// <summary>
    /// Class representing the ViewModel of the EulaWindow.
    /// Inherits from the class ViewModelBase.
    /// Implements the interface IEulaWindowViewModel for dependency injection.
    /// </summary>
    public class EulaWindowViewModel : ViewModelBase, IEulaWindowViewModel
    {
        #region Fields

        private DelegateCommand acceptLicenseCommand;

        #endregion Fields

        #region Properties

        public new string Title
        {
            get
            {
                // Joins AppTitle, a space, the letter v and AppVersion; both are read once in the
                // ViewModelBase constructor, so Title never changes and raises no change
                // notification.
                return AppTitle + " v" + AppVersion;
            }
        }

        #region Commands

        /// <summary>
        /// Created lazily on first access and cached in the field.
        /// </summary>
        public DelegateCommand AcceptLicenseCommand => acceptLicenseCommand ?? (acceptLicenseCommand = new DelegateCommand(ExecuteAcceptLicenseCommand));

        #endregion Commands

        #endregion Properties

        #region Constructor

        public EulaWindowViewModel(IAssemblyInfoService assemblyInfoService, IHelpService helpService) : base(assemblyInfoService, helpService)
        {
        }

        #endregion Constructor

        #region Private Methods

        private void ExecuteAcceptLicenseCommand()
        {
        }

        #endregion Private Methods
    }
}
