/*
 * Gives every view model the application title, name, version, local storage path and help state,
 * all read once from the injected services in the constructor. It also provides commands to show
 * and hide help text. HelpInfo is the object HelpService returns, so view models built with the
 * same HelpService instance share it, and a show or hide in one is seen by all.
 */
using System.Security.Policy;
using System.Windows;
using TelviTia.Common.Utilities;
using TelviTia.Data;
using TelviTia.Shepherd.Config;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Models;
using TelneVia.UFM02Dashboard.Services.Interfaces;

namespace TelneVia.UFM02Dashboard.ViewModels
{
    /// <summary>
    /// Base class for all other ViewModels.
    /// Inherits from the class BindableBase.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        #region Fields

        private DelegateCommand<string> showInformationCommand;
        private DelegateCommand hideInformationCommand;

        #endregion Fields

        #region Properties

        #region App Information

        public string AppTitle { get; }

        public string AppName { get; }

        public string AppVersion { get; }

        public string LocalStoragePath { get; }

        #endregion App Information

        #region HelpService

        public HelpInfo HelpInfo { get; }

        #endregion HelpService

        #region Services

        protected IAssemblyInfoService AssemblyInfoService { get; private set; }

        protected IHelpService HelpService { get; private set; }

        #endregion Services

        #endregion Properties

        #region Constructor

        public ViewModelBase(IAssemblyInfoService assemblyInfoService, IHelpService helpService)
        {
            AssemblyInfoService = assemblyInfoService;
            HelpService = helpService;

            // Concrete service instances
            HelpInfo = HelpService.GetHelpInfo();

            AppTitle = AssemblyInfoService.GetEntryAssemblyTitle();

            // Product name and file version both come from the entry assembly's file version info,
            // which is fetched separately for each.
            AppName = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().ProductName;

			AppVersion = AssemblyInfoService.GetEntryAssemblyFileVersionInfo().FileVersion;

			// MainWindowViewModel uses this path for the recent configuration list and the default
			// data folder.
			LocalStoragePath = AssemblyInfoService.GetLocalStoragePath();
		}

		#endregion Constructor

		#region HelpService

		public DelegateCommand<string> ShowInformationCommand => showInformationCommand ?? (showInformationCommand = new DelegateCommand<string>(ExecuteShowInformationCommand));

        public DelegateCommand HideInformationCommand => hideInformationCommand ?? (hideInformationCommand = new DelegateCommand(ExecuteHideInformationCommand));

        public void ExecuteShowInformationCommand(string param)
        {
            // Text is set before ShowHelp, so the help text is already in place when the help is
            // shown.
            HelpInfo.Text = param;
            HelpInfo.ShowHelp = true;
        }

        public void ExecuteHideInformationCommand()
        {
            // Text is left as it is, so the last help text stays in HelpInfo after hiding.
            HelpInfo.ShowHelp = false;
        }

        #endregion HelpService
    }
}
