/*
 * Base for view models that show the service's current PicoProg device and its device list. A
 * bindable property mirrors the service's current device and is refreshed on every
 * PicoProgDeviceChanged. A command asks the service to switch a Lite to bootloader mode and is
 * enabled only while the mirrored device is a Lite. The device list is the service's own
 * collection, shared for binding under the device manager's lock.
 */
using TelviTia.Data;
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Commands;
using TelneVia.Common.Services.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.Services.Interfaces;
using TelneVia.Usb;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels
{
    public class PicoProgViewModelBase : ViewModelBase
    {
        private PicoProgInterface picoProgInterface;

        public ObservableCollection<PicoProgInterface> PicoProgDevices { get; }
        public PicoProgInterface PicoProgInterface
        {
            get { return picoProgInterface; }
            protected set
            {
                if (SetProperty(ref picoProgInterface, value))
                {
                    // Only a real change makes the command re-evaluate whether it is enabled.
                    EnablePicoProgLiteBootloaderCommand.RaiseCanExecuteChangedDispatched();
                }
            }
        }

        internal IPicoProgService PicoProgService { get; private set; }
        private object devicesLock = PicoProgInterface.SharedDeviceManager.DeviceChangeEventSemaphore;


        private DelegateCommand enablePicoProgLiteBootloaderCommand;

        /// <summary>
        /// The method group binds to PicoProgService when the command is created, so the service
        /// must be set before the first access.
        /// </summary>
        public DelegateCommand EnablePicoProgLiteBootloaderCommand => enablePicoProgLiteBootloaderCommand ?? (enablePicoProgLiteBootloaderCommand = new DelegateCommand(
            PicoProgService.EnablePicoProgLiteBootloader,
            () => PicoProgInterface != null && PicoProgInterface.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgLite));

        public PicoProgViewModelBase(IPicoProgService picoProgService, IAssemblyInfoService assemblyInfoService) : 
            base(assemblyInfoService)
        { 
            // Must come before the PicoProgInterface assignment below, because that setter creates
            // the command from PicoProgService.
            PicoProgService = picoProgService;
            PicoProgService.PicoProgDeviceChanged += OnDeviceChanged;

            PicoProgInterface = PicoProgService.GetPicoProgInterface();
            PicoProgDevices = PicoProgService.GetPicoProgDevices() as ObservableCollection<PicoProgInterface>;
            // Lets WPF bind the device list while the device manager changes it from other
            // threads, using the lock the manager holds.
            BindingOperations.EnableCollectionSynchronization(PicoProgDevices, devicesLock);
        }

        /// <summary>
        /// Detaches from the service's event so the service stops calling OnDeviceChanged on this
        /// instance.
        /// </summary>
        public virtual void Dispose()
        {
            PicoProgService.PicoProgDeviceChanged -= OnDeviceChanged;
        }

        protected virtual void OnDeviceChanged(object sender, EventArgs e)
        {
            PicoProgInterface = PicoProgService.GetPicoProgInterface();
        }
    }
}
