/*
 * Listens for Windows device-change events through WMI and calls Update once on construction and
 * again on each event of the two queried types. ReviveUsbRegistry swaps a stored registry entry
 * for the current one with the same device path.
 */
using System;
using System.Management;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace TelneVia.Usb
{
    public partial class TelneViaUsbManager
    {
        public TelneViaUsbManager()
        {
            var watcher = new ManagementEventWatcher();
            watcher.Query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 OR EventType = 3");
            watcher.EventArrived += DeviceChangedHandler;
            // Events can arrive once Start returns, so Update may run from the handler before the
            // constructor's own call finishes.
            watcher.Start();
            Update();
        }

        private void DeviceChangedHandler(object sender, EventArrivedEventArgs args)
        {
            Update();
        }

        public UsbRegistry ReviveUsbRegistry(UsbRegistry usbRegistry, int vendorID)
        {
            // The finder sets only the vendor ID, so the product ID plays no part and DevicePath
            // alone picks the match.
            foreach (UsbRegistry tmpRegistry in UsbDevice.AllDevices.FindAll(new UsbDeviceFinder(vendorID)))
            {
                // A device is matched by its DevicePath among this vendor's devices; if none
                // matches the passed registry is returned unchanged.
                if (usbRegistry.DevicePath == tmpRegistry.DevicePath)
                {
                    usbRegistry = tmpRegistry;
                    break;
                }
            }
            return usbRegistry;
        }
    }
}
