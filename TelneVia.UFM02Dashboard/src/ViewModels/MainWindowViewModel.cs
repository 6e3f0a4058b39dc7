/*
 * Drives the main window, building on the device and measurement state kept by
 * PicoProgViewModelBase. It loads chip configurations from preset, recent or browsed files, and it
 * points the chip's data logger at a dated CSV file in the default data folder. A load goes
 * through SessionService.LoadConfig, then commits the configuration and special handling registers
 * and records the file as recent. On every device change the override refreshes this class's
 * command states, resets the logger path and sets the logger flags.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Models;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;
using TelviTia.Common.Utilities;
using TelviTia.Data;
using TelviTia.Shepherd.Logging;
using TelneVia.Usb;
using TelneVia.Common.Localization;
using TelneVia.UFM02Dashboard.Localization;
using TelneVia.UFM02Dashboard.Views;
using System.Windows.Controls;
using TelviTia.Chips.AS6031;
using TelviTia.Shepherd.Config;

namespace TelneVia.UFM02Dashboard.ViewModels
{
    /// <summary>
    /// Class representing the ViewModel of the MainWindow.
    /// Inherits from the class PicoProgViewModelBase.
    /// Implements the interface IMainWindowViewModel for dependency injection.
    /// </summary>
    public class MainWindowViewModel : PicoProgViewModelBase, IMainWindowViewModel
    {
        #region Fields

        private NavigationContext activeContext;
        private string selectedPresetConfigurationFile;
        private string selectedRecentConfigurationFile;

        private DelegateCommand setDefaultStoreDataFileCommand;
        private DelegateCommand<string> loadConfigCommand;
        private DelegateCommand loadConfigBrowseCommand;
        private DelegateCommand clearRecentConfigsCommand;

		#endregion Fields

		#region Properties

        /// <summary>
        /// Concatenates title and version, the same way as the EULA view model.
        /// </summary>
        public string Title
        {
            get
            {
                return AppTitle + " v" + AppVersion;
            }
        }

        public NavigationContext ActiveContext
        {
            get
            {
                return activeContext;
            }
            set
            {
                SetProperty(ref activeContext, value);
            }
        }

        public string SelectedPresetConfigurationFile
        {
            get
            {
                return selectedPresetConfigurationFile;
            }
            set
            {
                SetProperty(ref selectedPresetConfigurationFile, value);
            }
        }

        public string SelectedRecentConfigurationFile
        {
            get
            {
                return selectedRecentConfigurationFile;
            }
            set
            {
                SetProperty(ref selectedRecentConfigurationFile, value);
            }
        }

        /// <summary>
        /// Asks FileSystemService on every read, so each binding refresh gets a freshly queried
        /// list; no change notification is raised for it here.
        /// </summary>
        public IList<string> PresetConfigurationFiles
        {
            get
            {
                return FileSystemService.GetPresetConfigurationFiles();
            }
        }

        /// <summary>
        /// Filled once in the constructor and never replaced; later additions or clearing through
        /// FileSystemService show here only if the service changes this same list object.
        /// </summary>
        public IList<string> RecentConfigurationFiles { get; }

        #endregion Properties

        protected IFileSystemService FileSystemService { get; private set; }

        protected ISessionService SessionService { get; private set; }

        protected IDialogService DialogService { get; private set; }

        protected INotificationService NotificationService { get; private set; }

        /// <summary>
        /// Enabled only when a chip is connected; its CanExecute is re-raised in OnDeviceChanged.
        /// </summary>
        public DelegateCommand SetDefaultStoreDataFileCommand => setDefaultStoreDataFileCommand ?? (setDefaultStoreDataFileCommand = new DelegateCommand(ExecuteSetDefaultStoreDataFileCommand
            , () => DeviceInterface != null));

        /// <summary>
        /// Loads the configuration file given as parameter (the selected preset or recent file)
        /// into the chip.
        /// </summary>
        public DelegateCommand<string> LoadConfigCommand => loadConfigCommand ?? (loadConfigCommand = new DelegateCommand<string>(ExecuteLoadConfigCommand
            , filePath => DeviceInterface != null && IsMeasuring == false));

        public DelegateCommand LoadConfigBrowseCommand => loadConfigBrowseCommand ?? (loadConfigBrowseCommand = new DelegateCommand(ExecuteLoadConfigBrowseCommand
            , () => DeviceInterface != null && IsMeasuring == false));

        /// <summary>
        /// Binds the method of the FileSystemService held at first access, with no CanExecute
        /// given.
        /// </summary>
        public DelegateCommand ClearRecentConfigsCommand => clearRecentConfigsCommand ?? (clearRecentConfigsCommand = new DelegateCommand(FileSystemService.ClearRecentConfigurationFiles));

		#region Constructor

		public MainWindowViewModel(IPicoProgService picoProgService, IAssemblyInfoService assemblyInfoService, IHelpService helpService, IFileSystemService fileSystemService, ISessionService sessionService, IDialogService dialogService, INotificationService notificationService)
            : base(picoProgService, assemblyInfoService, helpService)
        {
            FileSystemService = fileSystemService;
            SessionService = sessionService;
            DialogService = dialogService;
            NotificationService = notificationService;

            // Runs after all four service properties are assigned, so a DeviceChanged raised
            // during initialization reaches an OnDeviceChanged override that can already use them.
            PicoProgService.Initialize();
            RecentConfigurationFiles = FileSystemService.GetRecentConfigurationFiles(LocalStoragePath);
        }

		#endregion Constructor

		#region PicoProgService Event Handler

		protected override void OnDeviceChanged(object sender, System.EventArgs e)
        {
            // The base call refreshes DeviceInterface first, so every check below sees the new
            // device, or null after a disconnect.
            base.OnDeviceChanged(sender, e);
            // These three commands depend on DeviceInterface but are not refreshed by the base
            // setter, so they are re-raised here.
            SetDefaultStoreDataFileCommand.RaiseCanExecuteChangedDispatched();
            LoadConfigCommand.RaiseCanExecuteChangedDispatched();
            LoadConfigBrowseCommand.RaiseCanExecuteChangedDispatched();
            // nameof yields only the member name, so this raises a change for a property of that
            // name on this view model.
            OnPropertyChanged(nameof(DeviceStatus.FDB_FLOW_LPH));
            // Resets the logger path for the new device; the method does nothing when there is no
            // device or logger.
            ExecuteSetDefaultStoreDataFileCommand();

            if (DeviceInterface != null)
            {
                if (DeviceInterface.Logger != null)
                {
                    // Applied on every device change, so each newly connected chip's logger gets
                    // the same settings, with the comma decimal separator turned off.
                    DeviceInterface.Logger.TOF = true;
                    DeviceInterface.Logger.ERR = true;
                    DeviceInterface.Logger.UseCommaAsDecimalSeparator = false;
                }
            }
        }

        #endregion PicoProgService Event Handler

        #region Private Methods

        private void ExecuteSetDefaultStoreDataFileCommand()
        {
            if (DeviceInterface != null && DeviceInterface.Logger != null)
            {
                try
                {
                    // The folder is LocalStoragePath combined with
                    // Settings.DefaultStoreDataFolder; if it does not exist, the logger path is
                    // left unchanged and nothing is created.
                    DirectoryInfo di = new DirectoryInfo(Path.Combine(LocalStoragePath, Settings.DefaultStoreDataFolder));

                    if (di.Exists)
                    {
                        // Uses the local date, so every run on the same day targets the same file,
                        // named year_month_day followed by _data.csv.
                        string dateTime = DateTime.Now.ToString("yyyy_MM_dd");
                        DeviceInterface.Logger.Path = Path.Combine(di.FullName, dateTime + "_data.csv");
                    }
                }
                catch (Exception e)
                {
                    // Errors from building the path, such as invalid characters in the folder
                    // setting, are logged and swallowed.
                    Log.Exception(e);
                }
            }
        }

        /// <summary>
        /// An empty path (nothing selected, or the dialog cancelled) loads nothing. The session
        /// fills the register copies, which are then written to the chip; only a file that loaded
        /// joins the recent list.
        /// </summary>
        private void ExecuteLoadConfigCommand(string filePath)
        {
            if (DeviceInterface != null && !string.IsNullOrEmpty(filePath))
            {
                // LoadConfig returns bool? and only true proceeds; false (a failure, already
                // logged) and null (no chip, or the user declined the mismatch prompt) skip
                // everything below.
                if (SessionService.LoadConfig(DeviceInterface, filePath) == true)
                {
                    try
                    {
                        // The configuration register is committed before special handling; if
                        // either commit throws a TelneViaUsbException, the remaining steps are
                        // skipped and the error is only logged. Other exception types are not
                        // caught here.
                        DeviceInterface.ConfigurationRegister.Commit();
                        DeviceInterface.SpecialHandlingRegister.Commit();
                        FileSystemService.AddRecentConfigurationFile(filePath);
                    }
                    catch (TelneViaUsbException e)
                    {
                        Log.Exception(e);
                    }
                }
            }
        }

        private void ExecuteLoadConfigBrowseCommand()
        {
            ExecuteLoadConfigCommand(DialogService.OpenFile(Strings.DialogLoadConfigTitle, Strings.DialogLoadConfigFilter));
        }

        #endregion Private Methods
    }
}
