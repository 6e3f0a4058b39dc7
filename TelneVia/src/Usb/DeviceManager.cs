using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;

namespace TelneVia.Usb
{
  /// <summary>
  /// Keeps the list of attached devices. The first scan runs on creation; every WMI device arrival
  /// or removal scans again. Devices that are gone are zombified and taken off the list; they are
  /// kept as Zombies, so that one that comes back is revived and put on the list again.
  /// </summary>
  public abstract class DeviceManager<T> where T : DeviceProxyInterface
  {
    public ObservableCollection<T> Devices { get; private set; } = new ObservableCollection<T>();

    /// <summary>
    /// Devices taken off the list because they went away; AddNewDevices revives one that is back.
    /// </summary>
    protected List<T> Zombies { get; } = new List<T>();

    /// <summary>
    /// Held while a scan changes Devices; views that read Devices from another thread take it too.
    /// </summary>
    public object DeviceChangeEventSemaphore { get; } = new object();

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
      ScanAttachedDevices();
    }

    /// <summary>
    /// Scans as a device arrival does. A scan that fails (a blank adapter while its firmware path
    /// is missing) must not stop the manager; the next scan tries again.
    /// </summary>
    protected void ScanAttachedDevices()
    {
      try
      {
        DeviceArrivalHandler(null, null);
      }
      catch (Exception)
      {
      }
    }

    protected abstract void AddNewDevices();

    protected abstract List<T> FindMissingDevices(List<T> activeDevices);

    private void DeviceArrivalHandler(object sender, EventArrivedEventArgs args)
    {
      lock (DeviceChangeEventSemaphore)
      {
        try
        {
          AddNewDevices();
        }
        finally
        {
          foreach (var device in Zombies.Where(d => !d.IsZombie).ToList())
          {
            Zombies.Remove(device);
            Devices.Add(device);
          }
        }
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
          Zombies.Add(device);
        }
      }
    }
  }
}
