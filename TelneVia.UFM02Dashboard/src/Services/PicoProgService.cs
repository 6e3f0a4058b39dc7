/*
 * Owns the connection to a PicoProg programmer and the AS6031 chip object built on it, and
 * forwards the dashboard's commands to that chip. Initialization uses a given device, else the
 * first one listed by the shared device manager, else a dummy when settings allow, and fills the
 * shared PicoProgInfo. Three dispatcher timers do background work: one polls measurement updates,
 * one retries the first listed device after a disconnect, and one checks a PicoProg Lite's IO
 * interface type. Device list changes and chip disconnects re-run initialization or tear state
 * down, and the public operations check IsInitialized and DeviceInterface before touching the
 * chip.
 */
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.Localization;
using TelneVia.UFM02Dashboard.Models;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.Usb;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace TelneVia.UFM02Dashboard.Services
{
    public class PicoProgService : IPicoProgService
    {
        /// <summary>
        /// Started after a chip disconnect and ticking once a second: it stops when the device list
        /// is empty, and when the first listed device passes its chip connection test it stops and
        /// re-initializes with that device.
        /// </summary>
        private DispatcherTimer timerCheckCommunication = new DispatcherTimer();
        /// <summary>
        /// Checks a PicoProg Lite's active IO interface every 3 seconds while initialized and not
        /// measuring; started after initialization and after a measurement stops.
        /// </summary>
        private DispatcherTimer timerCheckIoInterfaceType = new DispatcherTimer();
        /// <summary>
        /// Taken only by InitializePicoProg, so two initializations cannot interleave their reset
        /// and device setup.
        /// </summary>
        private readonly object deviceLock = new object();

        private AS6031 deviceInterface;
        /// <summary>
        /// The setter raises DeviceChanged only when the reference changes, including when it is
        /// set to null on teardown.
        /// </summary>
        protected AS6031 DeviceInterface
        {
            get => deviceInterface;
            private set
            {
                if (!Object.Equals(deviceInterface, value))
                {
                    deviceInterface = value;
                    DeviceChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Calls MeasurementUpdate on the dispatcher at Render priority in internal timer mode; its
        /// interval comes from StartMeasurement.
        /// </summary>
        private DispatcherTimer timerMeasurement = new DispatcherTimer(DispatcherPriority.Render);
        /// <summary>
        /// The default of 100 ms applies until StartMeasurement returns a positive interval.
        /// </summary>
        private TimeSpan MeasurementUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(100);

        private bool isMeasuring;
        /// <summary>
        /// The setter raises MeasurementStateChanged only on a real change, so repeated false
        /// assignments during teardown stay silent.
        /// </summary>
        protected bool IsMeasuring
        {
            get => isMeasuring;
            private set
            {
                if (!Object.Equals(isMeasuring, value))
                {
                    isMeasuring = value;
                    MeasurementStateChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Limits the IO interface warning to one per episode; it is cleared when the interface
        /// reads Disconnected or UnsupportedUsb, and by InvalidateDeviceInterface.
        /// </summary>
        private bool isNotifiedInvalidIoInterface = false;

        /// <summary>
        /// One instance for the service's lifetime; Reset changes it in place, so holders of
        /// GetPicoProgInfo see every change.
        /// </summary>
        protected PicoProgInfo PicoProgInfo { get; private set; }

        protected bool IsInitialized => PicoProgInfo.IsInitialized;
        protected bool IsDummy => PicoProgInfo.IsPicoProgDummy;
        protected bool IsPicoProgLite => PicoProgInfo.InterfaceType == PicoProgInterface.PicoProgInterfaceType.PicoProgLite;

        private INotificationService NotificationService { get; }
        private IDialogService DialogService { get; }

        public event EventHandler DeviceChanged;
        public event EventHandler MeasurementStateChanged;

        public PicoProgService(INotificationService notificationService, IDialogService dialogService)
        {
            NotificationService = notificationService;
            DialogService = dialogService;

            PicoProgInfo = new PicoProgInfo();
            PicoProgInfo.Reset();

            // Reset leaves FirmwarePath alone, so the path set here stays until InitializePicoProg
            // finds the file missing and asks the user for another.
            PicoProgInfo.FirmwarePath = TelviTia.Common.Utilities.Utils.getAbsolutePathFromRelative("PicoProgFW_GP31_GP40_v06.hex");
            PicoProgInterface.SharedDeviceManager.FirmwarePath = PicoProgInfo.FirmwarePath;

            timerMeasurement.Interval = MeasurementUpdateInterval;
            timerMeasurement.Tick += (s, e) =>
            {
                // The null-conditional call makes a tick after teardown do nothing.
                DeviceInterface?.MeasurementUpdate();
            };
            timerCheckCommunication.Interval = TimeSpan.FromMilliseconds(1000);
            timerCheckCommunication.Tick += (s, e) =>
            {
                // An empty list stops the retries; a device added later reaches initialization
                // through the collection changed handler instead.
                if (PicoProgInterface.SharedDeviceManager.Devices.Count == 0)
                {
                    timerCheckCommunication.Stop();
                }
                else
                {
                    PicoProgInterface p = PicoProgInterface.SharedDeviceManager.Devices.First();
                    if (p != null)
                    {
                        // While the chip does not answer, the timer keeps running, so the test
                        // repeats each second.
                        if (p.TestChipConnection())
                        {
                            timerCheckCommunication.Stop();
                            InitializePicoProg(p);
                        }
                    }
                }
            };
            timerCheckIoInterfaceType.Interval = TimeSpan.FromMilliseconds(3000);
            timerCheckIoInterfaceType.Tick += (s, e) =>
            {
                // Skipped while measuring and for any interface other than PicoProg Lite, since
                // the cast below needs a PicoProgLite.
                if (IsInitialized && DeviceInterface != null && !IsMeasuring && IsPicoProgLite)
                {
                    try
                    {
                        PicoProgInterface.IoInterfaceType interfaceType = ((PicoProgLite)DeviceInterface.PicoProgInterface).ReadActiveInterface(false);
                        switch (interfaceType)
                        {
                            // Disconnected and UnsupportedUsb count as acceptable and re-arm the
                            // warning; any other value raises it once.
                            case PicoProgInterface.IoInterfaceType.Disconnected:
                            case PicoProgInterface.IoInterfaceType.UnsupportedUsb:
                                isNotifiedInvalidIoInterface = false;
                                break;
                            default:
                                if (!isNotifiedInvalidIoInterface)
                                {
                                    // Calling Start after Stop restarts the 3000 ms countdown from
                                    // the moment the warning call returns.
                                    timerCheckIoInterfaceType.Stop();
                                    NotificationService.Warning(Strings.ErrorIoInterfaceMessage, Strings.ErrorIoInterfaceTitle);
                                    isNotifiedInvalidIoInterface = true;
                                    timerCheckIoInterfaceType.Start();
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                    }
                }
            };
        }

        /// <summary>
        /// Subscribes to the device list before initializing, so devices that appear afterwards
        /// reach the handler; initialization runs synchronously on the UI dispatcher.
        /// </summary>
        public virtual void Initialize()
        {
            PicoProgInterface.SharedDeviceManager.Devices.CollectionChanged += PicoProgDevices_CollectionChanged;

            Application.Current.Dispatcher.Invoke(() =>
            {
                InitializePicoProg();
            });
        }

        /// <summary>
        /// Tears down the current device, then initializes with picoProg or, when it is null, the
        /// automatic choice; both steps run synchronously on the UI dispatcher.
        /// </summary>
        public virtual void ReInitialize(PicoProgInterface picoProg = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                InvalidateDeviceInterface();
                InitializePicoProg(picoProg);
            });
        }

        /// <summary>
        /// Returns whether PicoProgInfo ended up initialized. With no device listed and dummies not
        /// allowed, picoProg stays null and the result is false.
        /// </summary>
        protected virtual bool InitializePicoProg(PicoProgInterface picoProg = null)
        {
            lock (deviceLock)
            {
                PicoProgInfo.Reset();

                timerMeasurement.Stop();
                IsMeasuring = false;

                if (picoProg == null)
                {
                    if (PicoProgInterface.SharedDeviceManager.Devices.Count > 0)
                    {
                        picoProg = PicoProgInterface.SharedDeviceManager.Devices.First();
                    }
                    else if (Settings.AllowDummyDevice)
                    {
                        picoProg = new PicoProgDummy();
                    }
                }

                if (picoProg != null)
                {
                    // When the firmware file is missing, the user picks one and the device manager
                    // gets the same path.
                    if (!File.Exists(PicoProgInfo.FirmwarePath))
                    {
                        PicoProgInfo.FirmwarePath = DialogService.OpenFile(Strings.DialogOpenPicoProgFirmwareTitle,
                            Strings.DialogOpenPicoProgFirmwareFilter,
                            TelneVia.Common.Services.DialogService.FileTypes.Any, "");
                        PicoProgInterface.SharedDeviceManager.FirmwarePath = PicoProgInfo.FirmwarePath;
                    }

                    try
                    {
                        // A false from Open shows only a busy warning and leaves the info reset,
                        // so the method returns false.
                        if (picoProg.Open())
                        {
                            DeviceInterface = new AS6031(picoProg);
                            DeviceInterface.Init();

                            // IsInitialized is set before the reads below, so if one of them
                            // throws, the exception is logged, the method still returns true and
                            // DeviceInterface stays set.
                            PicoProgInfo.IsInitialized = true;
                            PicoProgInfo.IsPicoProgDummy = picoProg.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgDummy;
                            PicoProgInfo.FirmwareVersion = picoProg.ReadPicoProgFirmwareVersion();
                            PicoProgInfo.InterfaceType = picoProg.Type;
                            PicoProgInfo.IoInterfaceType = picoProg.IoType;
                            PicoProgInfo.ChipType = DeviceInterface.ChipType;

                            // The connection test runs only when the chip type is UNKNOWN; with a
                            // known chip the serial number reload and disconnect hook follow
                            // directly. When neither holds, the device stays initialized but no
                            // Disconnected handler is attached.
                            if (DeviceInterface.ChipType != ChipType.UNKNOWN || picoProg.TestChipConnection())
                            {
                                DeviceInterface.ReloadSerialNumber();

                                // Use invariant culture and always a dot as decimal separator
                                // for log files regardless of system settings
                                DeviceInterface.Logger.Locale = CultureInfo.InvariantCulture;
                                DeviceInterface.Logger.UseCommaAsDecimalSeparator = false;

                                deviceInterface.Disconnected += DeviceInterface_Disconnected;
                            }

                            if (PicoProgInfo.IsInitialized && IsPicoProgLite)
                            {
                                timerCheckIoInterfaceType.Start();
                            }
                        }
                        else
                        {
                            NotificationService.Warning(Strings.ErrorDeviceBusyMessage, Strings.ErrorDeviceBusyTitle);
                        }
                    }
                    catch (TelneViaUsbException ex)
                    {
                        Log.Exception(ex);
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                    }
                }

                return PicoProgInfo.IsInitialized;
            }
        }

        /// <summary>
        /// Order matters: StopMeasurement needs DeviceInterface still set, and it restarts the IO
        /// check timer for a Lite, so that timer is stopped after it. The timers and flag are
        /// cleared again regardless, because StopMeasurement skips dummies and idle devices.
        /// </summary>
        protected virtual void InvalidateDeviceInterface()
        {
            StopMeasurement();
            timerMeasurement.Stop();
            timerCheckIoInterfaceType.Stop();
            isNotifiedInvalidIoInterface = false;

            IsMeasuring = false;

            if (DeviceInterface != null)
            {
                // Unhooking before the reference is cleared keeps the old chip object from calling
                // back into this service; setting null raises DeviceChanged.
                DeviceInterface.Disconnected -= DeviceInterface_Disconnected;
                DeviceInterface = null;
            }
            PicoProgInfo.Reset();
        }

        /// <summary>
        /// Null re-initializes with the automatic choice. Otherwise a switch happens only when
        /// there is no device, the current one is a dummy, or the Uuid differs, so selecting the
        /// active device again does nothing.
        /// </summary>
        public virtual void SelectPicoProgDevice(PicoProgInterface picoProg)
        {
            if (picoProg == null)
            {
                ReInitialize();
            }
            else
            {
                if (DeviceInterface == null || IsDummy || !DeviceInterface.PicoProgInterface.Uuid.Equals(picoProg.Uuid))
                {
                    ReInitialize(picoProg);
                }
            }
        }

        /// <summary>
        /// Reacts only to Add and Remove; other collection actions are ignored.
        /// </summary>
        private void PicoProgDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first non-null new item is considered: the loop breaks after it
                    // whether or not it was selected, and a running real device is not replaced by
                    // an added one.
                    foreach (PicoProgInterface item in e.NewItems)
                    {
                        if (item != null)
                        {
                            if (DeviceInterface == null || IsDummy)
                            {
                                timerCheckCommunication.Stop();
                                SelectPicoProgDevice(item);
                            }
                            break;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (PicoProgInterface item in e.OldItems)
                    {
                        // Re-initializes only when the removed device is the active real one,
                        // matched by Uuid; the automatic choice then takes the next listed device
                        // or a dummy.
                        if (item != null && DeviceInterface != null && !IsDummy && DeviceInterface.PicoProgInterface.Uuid.Equals(item.Uuid))
                        {
                            timerCheckCommunication.Stop();
                            ReInitialize();
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Stopping the measurement is attempted and any failure is logged, and the finally block
        /// clears state either way. PicoProgInfo is not reset, so IsInitialized can stay true with
        /// DeviceInterface null, which is why the operations below check both. The communication
        /// timer then polls until the chip answers again.
        /// </summary>
        private void DeviceInterface_Disconnected()
        {
            try
            {
                DeviceInterface.StopMeasurement();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            finally
            {
                timerMeasurement.Stop();
                IsMeasuring = false;

                DeviceInterface.Disconnected -= DeviceInterface_Disconnected;
                DeviceInterface = null;
                PicoProgInfo.ChipType = ChipType.UNKNOWN;

                timerCheckCommunication.Start();
            }
        }

        /// <summary>
        /// Runs only for a real, idle device: it resets the chip, then reloads volume, flow and
        /// temperature so those values follow the reset. Only TelneViaUsbException is caught; other
        /// exceptions reach the caller.
        /// </summary>
        public virtual void ResetDeviceSystem()
        {
            if (IsInitialized && DeviceInterface != null && !IsMeasuring && !IsDummy)
            {
                try
                {
                    DeviceInterface.SystemReset();
                    DeviceInterface.ReloadVolume();
                    DeviceInterface.ReloadFlowAndTemp();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// May return null after a disconnect or teardown.
        /// </summary>
        public AS6031 GetDeviceInterface()
        {
            return DeviceInterface;
        }

        public PicoProgInfo GetPicoProgInfo()
        {
            return PicoProgInfo;
        }

        public bool GetIsMeasuring()
        {
            return IsMeasuring;
        }

        /// <summary>
        /// Returns the shared device manager's collection itself, so callers see later additions
        /// and removals.
        /// </summary>
        public ICollection<PicoProgInterface> GetPicoProgDevices()
        {
            return PicoProgInterface.SharedDeviceManager.Devices;
        }

        /// <summary>
        /// Allowed while measuring and on a dummy; the status is reloaded after the clear so the
        /// model reflects the chip's flags.
        /// </summary>
        public void ClearResetFlag()
        {
            if (IsInitialized && DeviceInterface != null)
            {
                try
                {
                    DeviceInterface.ClearSystemStatusResetFlag();
                    DeviceInterface.ReloadSystemStatus();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        public void ClearErrorFlag()
        {
            if (IsInitialized && DeviceInterface != null)
            {
                try
                {
                    DeviceInterface.ClearSystemStatusErrorFlag();
                    DeviceInterface.ReloadSystemStatus();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        public void ReloadSystemStatus()
        {
            if (IsInitialized && DeviceInterface != null)
            {
                try
                {
                    DeviceInterface.ReloadSystemStatus();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Skipped during a measurement, as is the serial number reload below.
        /// </summary>
        public void ReloadErrorFlags()
        {
            if (IsInitialized && DeviceInterface != null && !IsMeasuring)
            {
                try
                {
                    DeviceInterface.StatusResultRegister.ReloadErrorFlags();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        public void ReloadSerialNumber()
        {
            if (IsInitialized && DeviceInterface != null && !IsMeasuring)
            {
                try
                {
                    deviceInterface.ReloadSerialNumber();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Only a real, idle device starts. Both polling timers are stopped first, so neither reads
        /// the device during the measurement.
        /// </summary>
        public void StartMeasurement(MeasurementTimerMode timerMode)
        {
            if (IsInitialized && DeviceInterface != null && !IsMeasuring && !IsDummy)
            {
                timerCheckCommunication.Stop();
                timerCheckIoInterfaceType.Stop();

                // Internal polls from this service's timer; any other mode counts as external and
                // lets the chip object's own thread update (InternalHighPerformance with its high
                // performance timer, which only that thread uses).
                bool externalMode = timerMode != MeasurementTimerMode.Internal;
                bool highPerformance = timerMode == MeasurementTimerMode.InternalHighPerformance;

                try
                {
                    // With Internal mode and a returned interval of 250, the timer ticks every 250
                    // ms; a result of 0 or less, or an external mode, leaves the timer off.
                    int interval = DeviceInterface.StartMeasurement(externalMode, highPerformance);
                    if (!externalMode && interval > 0)
                    {
                        MeasurementUpdateInterval = TimeSpan.FromMilliseconds(interval);
                        timerMeasurement.Interval = MeasurementUpdateInterval;
                        timerMeasurement.Start();
                    }
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }

                // The running state is read back from the chip even after an exception, so
                // IsMeasuring follows the device rather than the request.
                IsMeasuring = DeviceInterface.MeasurementIsRunning;
            }
        }

        public void StopMeasurement()
        {
            if (IsInitialized && DeviceInterface != null && IsMeasuring && !IsDummy)
            {
                try
                {
                    // The poll timer stops before the chip is told to stop, so no update tick runs
                    // in between.
                    timerMeasurement.Stop();
                    DeviceInterface.StopMeasurement();
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }

                IsMeasuring = DeviceInterface.MeasurementIsRunning;

                // Restarts the IO interface check that StartMeasurement stopped.
                if (IsPicoProgLite)
                {
                    timerCheckIoInterfaceType.Start();
                }
            }
        }

        /// <summary>
        /// Allowed while measuring, unlike the measurement task request below, which needs an idle
        /// device.
        /// </summary>
        public void RemoteCommand(AS6031.RemoteCommand command, object param = null)
        {
            if (IsInitialized && DeviceInterface != null && !IsDummy)
            {
                try
                {
                    DeviceInterface.Invoke(command, null, param, 100);
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        public void MeasurementTaskRequest(AS6031.MeasureTaskRequestParams param)
        {
            if (IsInitialized && DeviceInterface != null && !IsMeasuring && !IsDummy)
            {
                try
                {
                    DeviceInterface.Invoke(param, 100);
                }
                catch (TelneViaUsbException ex)
                {
                    Log.Exception(ex);
                }
            }
        }
    }
}
