/*
 * Mirrors the state of IPicoProgService for PicoProg-based windows. It reads the device,
 * measurement state, device info and device list at construction, then updates DeviceInterface and
 * IsMeasuring from the service's DeviceChanged and MeasurementStateChanged events. Each PicoProg
 * command calls a service method and is enabled from DeviceInterface, IsMeasuring and IsDummy. The
 * setters of the first two re-raise CanExecute on the commands that read them. Derived classes
 * extend the virtual handlers, and Dispose removes both event subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using TelviTia.Data;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.Usb;
using TelneVia.UFM02Dashboard.Models;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;
using TelneVia.UFM02Dashboard.Views;

namespace TelneVia.UFM02Dashboard.ViewModels
{
    /// <summary>
    /// Class representing the base ViewModel of PicoProg based windows.
    /// Inherits from the class ViewModelBase.
    /// </summary>
    public class PicoProgViewModelBase : ViewModelBase
    {
        #region Fields

        private AS6031 deviceInterface;
        public bool isMeasuring;

        private DelegateCommand systemResetCommand;
        private DelegateCommand clearResetFlagCommand;
        private DelegateCommand clearErrorFlagCommand;
        private DelegateCommand reloadSystemStatusCommand;
        private DelegateCommand reloadErrorFlagsCommand;
        private DelegateCommand reloadSerialNumberCommand;
        private DelegateCommand<MeasurementTimerMode> startMeasurementCommand;
        private DelegateCommand stopMeasurementCommand;
        private DelegateCommand reinitializeChipCommand;

        #endregion Fields

        #region Properties

        internal IPicoProgService PicoProgService { get; private set; }

        public PicoProgInfo PicoProgInfo { get; }

        public ObservableCollection<PicoProgInterface> PicoProgDevices { get; }

        public ObservableCollection<AS6031.CustomFlagFacade> MonitoredCustomFlags { get; }

        public MeasurementTimerMode DefaultMeasurementTimerMode => MeasurementTimerMode.InternalHighPerformance;

        public AS6031 DeviceInterface
        {
            get
            {
                return deviceInterface;
            }
            protected set
            {
                // Commands are refreshed only when SetProperty reports a change, so setting the
                // same device again does nothing; all eight PicoProg commands read the device,
                // while ReinitializeChipCommand has no CanExecute and is left out.
                if (SetProperty(ref deviceInterface, value))
                {
                    SystemResetCommand.RaiseCanExecuteChangedDispatched();
                    ClearResetFlagCommand.RaiseCanExecuteChangedDispatched();
                    ClearErrorFlagCommand.RaiseCanExecuteChangedDispatched();
                    ReloadSystemStatusCommand.RaiseCanExecuteChangedDispatched();
                    ReloadErrorFlagsCommand.RaiseCanExecuteChangedDispatched();
                    ReloadSerialNumberCommand.RaiseCanExecuteChangedDispatched();
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();

                    // SelectedPicoProgDevice and IsDummy are both derived from DeviceInterface,
                    // but only SelectedPicoProgDevice gets a notification here; IsDummy shows up
                    // through the refreshed command states.
                    OnPropertyChanged(nameof(SelectedPicoProgDevice));
                }
            }
        }

        public bool IsMeasuring
        {
            get
            {
                return isMeasuring;
            }
            protected set
            {
                // Only the five commands whose CanExecute reads IsMeasuring are refreshed;
                // ClearResetFlag, ClearErrorFlag and ReloadSystemStatus depend on the device
                // alone.
                if (SetProperty(ref isMeasuring, value))
                {
                    SystemResetCommand.RaiseCanExecuteChangedDispatched();
                    ReloadErrorFlagsCommand.RaiseCanExecuteChangedDispatched();
                    ReloadSerialNumberCommand.RaiseCanExecuteChangedDispatched();
                    StartMeasurementCommand.RaiseCanExecuteChangedDispatched();
                    StopMeasurementCommand.RaiseCanExecuteChangedDispatched();
                }
            }
        }

        public PicoProgInterface SelectedPicoProgDevice
        {
            get
            {
                // Null when no device is connected.
                return DeviceInterface?.PicoProgInterface;
            }
            set
            {
                // Stores nothing itself: the getter changes only after DeviceInterface changes,
                // and that setter raises the notification for this property.
                PicoProgService.SelectPicoProgDevice(value);
            }
        }

        /// <summary>
        /// False when no device is connected, so in that case the device check alone disables the
        /// dummy-gated commands.
        /// </summary>
        public bool IsDummy => DeviceInterface?.IsDummy ?? false;

        #region PicoProg Commands

        /// <summary>
        /// Each command is created on first access and binds the PicoProgService method at that
        /// moment, so PicoProgService must be assigned before any command is read. Reset, start and
        /// stop are never enabled for a dummy device.
        /// </summary>
        public DelegateCommand SystemResetCommand => systemResetCommand ?? (systemResetCommand = new DelegateCommand(PicoProgService.ResetDeviceSystem
            , () => DeviceInterface != null && IsMeasuring == false && IsDummy == false));

        public DelegateCommand ClearResetFlagCommand => clearResetFlagCommand ?? (clearResetFlagCommand = new DelegateCommand(PicoProgService.ClearResetFlag
            , () => DeviceInterface != null));

        public DelegateCommand ClearErrorFlagCommand => clearErrorFlagCommand ?? (clearErrorFlagCommand = new DelegateCommand(PicoProgService.ClearErrorFlag
            , () => DeviceInterface != null));

        public DelegateCommand ReloadSystemStatusCommand => reloadSystemStatusCommand ?? (reloadSystemStatusCommand = new DelegateCommand(PicoProgService.ReloadSystemStatus
            , () => DeviceInterface != null));

        public DelegateCommand ReloadErrorFlagsCommand => reloadErrorFlagsCommand ?? (reloadErrorFlagsCommand = new DelegateCommand(PicoProgService.ReloadErrorFlags
            , () => DeviceInterface != null && IsMeasuring == false));

        public DelegateCommand ReloadSerialNumberCommand => reloadSerialNumberCommand ?? (reloadSerialNumberCommand = new DelegateCommand(PicoProgService.ReloadSerialNumber
            , () => DeviceInterface != null && IsMeasuring == false));

        /// <summary>
        /// Enabled only while idle; the timer mode parameter is passed to the service unchecked.
        /// </summary>
        public DelegateCommand<MeasurementTimerMode> StartMeasurementCommand => startMeasurementCommand ?? (startMeasurementCommand = new DelegateCommand<MeasurementTimerMode>(PicoProgService.StartMeasurement
            , timerMode => DeviceInterface != null && IsMeasuring == false && IsDummy == false));

        /// <summary>
        /// The counterpart of StartMeasurementCommand: enabled only while a measurement runs.
        /// </summary>
        public DelegateCommand StopMeasurementCommand => stopMeasurementCommand ?? (stopMeasurementCommand = new DelegateCommand(PicoProgService.StopMeasurement
            , () => DeviceInterface != null && IsMeasuring == true && IsDummy == false));

        #endregion PicoProg Commands

        #region Reinitialize Command

        public DelegateCommand ReinitializeChipCommand => reinitializeChipCommand ?? (reinitializeChipCommand = new DelegateCommand(ExecuteReinitializeCommand));

        #endregion Reinitialize Command

        #endregion Properties

        #region Private Fields

        /// <summary>
        /// Initialized before the constructor body runs, so it exists when collection
        /// synchronization is enabled. It is the lock the device manager holds while it changes
        /// the list.
        /// </summary>
        private object devicesLock = PicoProgInterface.SharedDeviceManager.DeviceChangeEventSemaphore;

        #endregion Private Fields

        #region Constructor

        public PicoProgViewModelBase(IPicoProgService picoProgService, IAssemblyInfoService assemblyInfoService, IHelpService helpService)
            : base(assemblyInfoService, helpService)
        {
            // Assigned first because the DeviceInterface setter below touches the commands, which
            // bind PicoProgService methods.
            PicoProgService = picoProgService;
            // Subscribing before reading the initial state means a change raised between the two
            // is not lost, since the handler reads the service again.
            PicoProgService.DeviceChanged += OnDeviceChanged;
            PicoProgService.MeasurementStateChanged += OnMeasurementStateChanged;

            PicoProgInfo = PicoProgService.GetPicoProgInfo();
            DeviceInterface = PicoProgService.GetDeviceInterface();
            IsMeasuring = PicoProgService.GetIsMeasuring();
            // The service must return an ObservableCollection; otherwise as yields null and
            // EnableCollectionSynchronization throws.
            PicoProgDevices = PicoProgService.GetPicoProgDevices() as ObservableCollection<PicoProgInterface>;

            // Lets the device manager change the list from a background thread while bound
            // controls lock on devicesLock.
            BindingOperations.EnableCollectionSynchronization(PicoProgDevices, devicesLock);
        }

        #endregion Constructor

        #region Virtual Methods on Event Handler

        public virtual void Dispose()
        {
            // Undoes both constructor subscriptions; without this, the service keeps this view
            // model reachable and keeps calling its handlers.
            PicoProgService.DeviceChanged -= OnDeviceChanged;
            PicoProgService.MeasurementStateChanged -= OnMeasurementStateChanged;
        }
        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            // Reads the device again from the service instead of from the event arguments;
            // MainWindowViewModel calls this before doing its own work.
            DeviceInterface = PicoProgService.GetDeviceInterface();
        }

        protected virtual void OnMeasurementStateChanged(object sender, EventArgs e)
        {
            IsMeasuring = PicoProgService.GetIsMeasuring();
        }

        #endregion Virtual Methods on Event Handler

        #region Reinitialize Command

        private void ExecuteReinitializeCommand()
        {
            // With a device, the service reinitializes that device's PicoProg interface; without
            // one, the overload with no arguments is used.
            if (DeviceInterface != null)
            {
                PicoProgService.ReInitialize(DeviceInterface.PicoProgInterface);
            }
            else
            {
                PicoProgService.ReInitialize();
            }
        }

        #endregion Reinitialize Command
    }
}
