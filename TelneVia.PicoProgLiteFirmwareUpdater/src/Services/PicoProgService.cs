/*
 * Keeps one current PicoProg device for the application, starting from a dummy and following the
 * shared device manager's list as devices are added and removed. The constructor subscribes to
 * that list's change notifications and then picks an initial device. Later changes go through
 * ReInitialize, which on the UI dispatcher first clears the current device and then takes the
 * requested one, the first listed one, or a new dummy. Every real change of the current device
 * raises PicoProgDeviceChanged, so one reinitialization raises it twice, the first time with the
 * device set to null. The bootloader request acts only while the current device is a Lite.
 */
using TelviTia.Shepherd.Logging;
using TelneVia.PicoProgLiteFirmwareUpdater.Services.Interfaces;
using TelneVia.Usb;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace TelneVia.PicoProgLiteFirmwareUpdater.Services
{
    public class PicoProgService : IPicoProgService
    {
        /// <summary>
        /// Starts as a dummy; the constructor replaces it with the first listed device, or with a
        /// new dummy when the list is empty.
        /// </summary>
        private PicoProgInterface picoProgInterface = new PicoProgDummy();
        /// <summary>
        /// Serializes InitializePicoProg, which the constructor calls directly and ReInitialize
        /// calls on the dispatcher.
        /// </summary>
        private readonly object deviceLock = new object();

        public event EventHandler PicoProgDeviceChanged;

        protected PicoProgInterface PicoProgInterface
        {
            get
            {
                return picoProgInterface;
            }
            private set
            {
                // Equals stops the event from being raised when the same device is assigned again;
                // assigning null while the device is already null is also no change.
                if(! Equals(picoProgInterface, value))
                {
                    picoProgInterface = value;
                    PicoProgDeviceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Both checks are false when no device is set, because comparing the null-conditional
        /// result with an enum value gives false.
        /// </summary>
        protected bool IsDummy => PicoProgInterface?.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgDummy;
        protected bool IsPicoProgLite => PicoProgInterface?.Type == PicoProgInterface.PicoProgInterfaceType.PicoProgLite;

        public PicoProgService()
        {
            PicoProgInterface.SharedDeviceManager.Devices.CollectionChanged += PicoProgDevices_CollectionChanged;
            // The manager's first scan ran before this subscription, so a device attached at start
            // is selected here.
            InitializePicoProg();
        }

        public PicoProgInterface GetPicoProgInterface()
        {
            return PicoProgInterface;
        }

        public ICollection<PicoProgInterface> GetPicoProgDevices()
        {
            return PicoProgInterface.SharedDeviceManager.Devices;
        }

        /// <summary>
        /// A null argument falls back to the first listed device or a dummy. A given device is
        /// taken when nothing is set, when the current one is a dummy, or when its Uuid differs;
        /// selecting the current device again does nothing.
        /// </summary>
        public virtual void SelectPicoProgDevice(PicoProgInterface picoProg)
        {
            if(picoProg == null)
            {
                ReInitialize();
            }
            else if (PicoProgInterface == null || IsDummy || ! PicoProgInterface.Uuid.Equals(picoProg.Uuid))
            {
                ReInitialize(picoProg);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs both steps synchronously on the UI thread, so event handlers run
        /// there and the caller waits for them. Clearing to null first makes the following
        /// assignment a real change even when the same device is chosen again, so subscribers are
        /// notified every time.
        /// </summary>
        public virtual void ReInitialize(PicoProgInterface picoProg = null)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                PicoProgInterface = null;
                InitializePicoProg(picoProg);
            }));
        }

        /// <summary>
        /// Without an argument it takes the first device in the manager's list, or a new dummy when
        /// the list is empty, and makes the result the current device.
        /// </summary>
        protected virtual bool InitializePicoProg(PicoProgInterface picoProg = null)
        {
            lock (deviceLock)
            {
                if (picoProg == null)
                {
                    if (PicoProgInterface.SharedDeviceManager.Devices.Count > 0)
                    {
                        picoProg = PicoProgInterface.SharedDeviceManager.Devices.First();
                    }
                    else // Dummy because no device found
                    {
                        picoProg = new PicoProgDummy();
                    }
                }

                if (picoProg != null)
                {
                    this.PicoProgInterface = picoProg;
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        #region Event Handler

        /// <summary>
        /// Only additions and removals are handled; any other collection action leaves the current
        /// device as it is.
        /// </summary>
        private void PicoProgDevices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Example: with a dummy current and two devices added in one notification, the
                    // first non-null one is selected and the handler returns; with a real device
                    // current, additions are ignored.
                    foreach (PicoProgInterface newPicoProg in e.NewItems)
                    {
                        if (newPicoProg != null)    // Choose newly plugged in pico prog as device
                        {
                            if(PicoProgInterface == null || IsDummy)
                            {
                                SelectPicoProgDevice(newPicoProg);
                                // Choose the first plugged in one
                                return;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Only the removal of the current device, matched by Uuid, leads to a
                    // reinitialization, which then takes the first remaining device or a dummy.
                    foreach (PicoProgInterface oldPicoProg in e.OldItems)
                    {
                        if (oldPicoProg != null)    // Invalidate device
                        {
                            if (PicoProgInterface.Uuid.Equals(oldPicoProg.Uuid))
                            {
                                ReInitialize();
                                return;
                            }
                        }
                    }
                    break;
            }
        }

        #endregion Event Handler

        #region Methods

        /// <summary>
        /// Does nothing while a dummy or any other type is selected.
        /// </summary>
        public void EnablePicoProgLiteBootloader()
        {
            if (PicoProgInterface != null && IsPicoProgLite)
            {
                (PicoProgInterface as PicoProgLite).EnterBootloaderMode();
            }
        }
        #endregion Methods

    }
}
