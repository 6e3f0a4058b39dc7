using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;

namespace TelneVia.Usb
{
  /// <summary>
  /// Keeps the list of attached devices. The first scan runs on creation; every WMI device arrival
  /// or removal scans again. Devices that are gone are zombified and taken off the list.
  /// </summary>
  public abstract class DeviceManager<T> where T : DeviceProxyInterface
  {
    public ObservableCollection<T> Devices { get; private set; } = new ObservableCollection<T>();

    private object DeviceChangeEventSemaphore = new object();

    protected DeviceManager()
    {
      // EventType 2 is device arrival and 3 is removal.
      ManagementEventWatcher arrival = new ManagementEventWatcher();
      arrival.Query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
      arrival.EventArrived += DeviceArrivalHandler;
      arrival.Start();

      ManagementEventWatcher removal = new ManagementEventWatcher();
      removal.Query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
      removal.EventArrived += DeviceRemovalHandler;
      removal.Start();

      // Picks up the devices already attached.
      DeviceArrivalHandler(null, null);
    }

    protected abstract void AddNewDevices();

    protected abstract List<T> FindMissingDevices(List<T> activeDevices);

    private void DeviceArrivalHandler(object sender, EventArrivedEventArgs args)
    {
      lock (DeviceChangeEventSemaphore)
      {
        AddNewDevices();
      }
    }

    private void DeviceRemovalHandler(object sender, EventArrivedEventArgs args)
    {
      lock (DeviceChangeEventSemaphore)
      {
        var missing = FindMissingDevices(Devices.Where(d => !d.IsZombie).ToList());
        foreach (var device in missing)
        {
          device.Zombify();
          Devices.Remove(device);
        }
      }
    }
  }
}
