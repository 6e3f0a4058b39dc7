/*
 * A sensor reached through a CP2112 bridge. It can lose its device and become a zombie, or be
 * revived with a new one. deviceSemaphore guards the device reference, and both changes reset
 * Inited and announce IsZombie.
 */
using TelviTia.min.Data;

namespace TelneVia.Usb.Hid {
    public class Chip : ConnectableBindableBase {

        protected readonly object deviceSemaphore = new object();
        protected CP2112 device;
        private bool _Inited;
        public bool IsZombie => device == null;
        public bool Inited {
            get { return _Inited; }
            internal set { SetProperty(ref _Inited, value); }
        }

        public Chip(CP2112 device) {
            this.device = device;
        }

        internal void Zombify() {
            lock (deviceSemaphore) {
                this.device = null;
            }
            Inited = false;
            OnPropertyChanged("IsZombie");
        }

        /// <summary>
        /// A live chip keeps its device unless force is set; the new device starts uninitialised.
        /// </summary>
        internal virtual void Revive(CP2112 device, bool force = false) {
            if (force || IsZombie) {
                lock (deviceSemaphore) {
                    this.device = device;
                }
                Inited = false;
                OnPropertyChanged("IsZombie");
            }
        }
    }
}
