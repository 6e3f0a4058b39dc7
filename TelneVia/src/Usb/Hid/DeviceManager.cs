/*
 * Singleton that keeps the list of ENS160 sensors on CP2112 bridges. It listens for WMI device
 * arrival (EventType 2) and removal (EventType 3) events, and each handler rescans every HID
 * device with the CP2112 vendor and product IDs, matching sensors by serial number. Arrival
 * revives known zombies or probes unknown bridges and adds those reporting an ENS160. Removal
 * zombifies sensors whose serial is gone and, with AutoRemoveZombies, queues them for removal one
 * second after the latest removal. DeviceChangeEventSemaphore serializes both handlers, the timer
 * and the Free methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using HidLibrary;
using System.Timers;

namespace TelneVia.Usb.Hid {
    public sealed class DeviceManager {
        private static readonly Lazy<DeviceManager> _SharedInstance = new Lazy<DeviceManager>(() => new DeviceManager());

        public static DeviceManager SharedInstance {
            get {
                return _SharedInstance.Value;
            }
        }

        public ObservableCollection<ENS160> Devices { get; private set; } = new ObservableCollection<ENS160>();

        public bool AutoRemoveZombies { get; set; }

        private object DeviceChangeEventSemaphore = new object();
        private HashSet<ENS160> AutoRemoveList = new HashSet<ENS160>();
        /// <summary>
        /// Fires once per Start because AutoReset is false; each removal restarts it, so queued
        /// zombies go only after a second with no new removal.
        /// </summary>
        private Timer AutoRemoveTimer = new Timer(1000);

        public DeviceManager() {
            ManagementEventWatcher arrival = new ManagementEventWatcher();
            arrival.Query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            arrival.EventArrived += DeviceArrivalHandler;
            arrival.Start();

            ManagementEventWatcher removal = new ManagementEventWatcher();
            removal.Query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            removal.EventArrived += DeviceRemovalHandler;
            removal.Start();

            AutoRemoveTimer.Elapsed += AutoRemoveTimer_Elapsed;
            AutoRemoveTimer.AutoReset = false;

            // The first scan runs with null arguments and picks up bridges already connected when
            // the manager is created.
            DeviceArrivalHandler(null, null);
        }

        private void AutoRemoveTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // The device lock is taken first, in the order the removal handler takes both.
            lock (DeviceChangeEventSemaphore)
            lock (AutoRemoveList) {
                foreach (ENS160 deleteEns160 in AutoRemoveList) {
                    FreeZombie(deleteEns160);
                }
                AutoRemoveList.Clear();
            }
        }

        private void DeviceArrivalHandler(object sender, EventArrivedEventArgs args) {
            lock (DeviceChangeEventSemaphore) {
                foreach (var d in HidDevices.Enumerate(CP2112.DEVICE_VID, CP2112.DEVICE_PID)) {
                    HID hid = new HID(d);
                    string serial = hid.ReadSerialNumber();
                    bool onWatchList = false;
                    foreach (ENS160 ens160 in Devices) {
                        if (ens160.RawSerial.Equals(serial)) {
                            onWatchList = true;
                            // A known live sensor is left alone, with no new CP2112 and no
                            // reconfiguration.
                            if (ens160.IsZombie) ens160.Revive(new CP2112(hid));
                            break;
                        }
                    }
                    if (!onWatchList) {
                        var cp2112 = new CP2112(hid);
                        // Creating the CP2112 already sends its configuration reports; the probe
                        // then checks only for ENS160, since enableEns210 defaults to false.
                        ChipType chipType = cp2112.GetChipType();
                        if (chipType.HasFlag(ChipType.ENS160)) {
                            Devices.Add(new ENS160(cp2112));
                        }
                    }
                }
            }
        }

        private void DeviceRemovalHandler(object sender, EventArrivedEventArgs args) {
            lock (DeviceChangeEventSemaphore) {
                // Every live sensor starts as a candidate, and any serial still enumerated takes
                // its sensor off the list. Example: with live A and B and only A's bridge found, B
                // is zombified.
                List<ENS160> removedList = new List<ENS160>();
                foreach (ENS160 ens160 in Devices) {
                    if (!ens160.IsZombie) removedList.Add(ens160);
                }
                foreach (var d in HidDevices.Enumerate(CP2112.DEVICE_VID, CP2112.DEVICE_PID)) {
                    HID hid = new HID(d);
                    string serial = hid.ReadSerialNumber();
                    foreach (ENS160 ens160 in removedList) {
                        if (ens160.RawSerial.Equals(serial)) {
                            // The break right after Remove stops the loop before it iterates the
                            // list it just changed.
                            removedList.Remove(ens160);
                            break;
                        }
                    }
                }
                foreach (ENS160 deleteEns160 in removedList) {
                    deleteEns160.Zombify();
                    if (AutoRemoveZombies) {
                        lock (AutoRemoveList) {
                            AutoRemoveList.Add(deleteEns160);
                            // Stop then Start restarts the countdown from the full second.
                            AutoRemoveTimer.Stop();
                            AutoRemoveTimer.Start();
                        }
                    }
                }
            }
        }

        public void FreeZombie(ENS160 zombie) {
            lock (DeviceChangeEventSemaphore) {
                // A sensor revived before the timer fired is no longer a zombie and stays. The
                // lock can be taken again from the timer, which already holds it, because Monitor
                // locks are reentrant.
                if (zombie.IsZombie) Devices.Remove(zombie);
            }
        }

        public void FreeAllZombies() {
            lock (DeviceChangeEventSemaphore) {
                // Zombies are gathered first because removing from Devices while iterating it
                // would throw.
                List<ENS160> deleteList = new List<ENS160>();
                foreach (ENS160 ens160 in Devices) {
                    if (ens160.IsZombie) deleteList.Add(ens160);
                }
                foreach (ENS160 deleteEns160 in deleteList) {
                    Devices.Remove(deleteEns160);
                }
            }
        }
    }
}
