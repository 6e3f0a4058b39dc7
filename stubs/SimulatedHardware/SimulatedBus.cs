// Stand-in (simulated hardware): the USB bus that simulated adapters are attached to and removed
// from; the System.Management stand-in turns its changes into WMI device-change events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimulatedHardware
{
  /// <summary>
  /// The process-wide bus. DeviceChanged is raised synchronously on the caller's thread after each
  /// change, with the Win32_DeviceChangeEvent EventType: 2 for an arrival, 3 for a removal.
  /// </summary>
  public static class SimulatedBus
  {
    public const int DeviceArrival = 2;
    public const int DeviceRemoval = 3;

    /// <summary>
    /// Each attached adapter with the token of its current attachment; a handle opened under one
    /// token dies when the adapter leaves the bus.
    /// </summary>
    private static readonly Dictionary<object, object> attached = new Dictionary<object, object>();

    private static int paths;

    public static event Action<int> DeviceChanged;

    public static void Attach(object adapter)
    {
      lock (attached)
      {
        if (attached.ContainsKey(adapter))
        {
          return;
        }

        attached.Add(adapter, new object());
      }

      DeviceChanged?.Invoke(DeviceArrival);
    }

    public static void Remove(object adapter)
    {
      lock (attached)
      {
        if (!attached.Remove(adapter))
        {
          return;
        }
      }

      DeviceChanged?.Invoke(DeviceRemoval);
    }

    public static List<T> Attached<T>()
    {
      lock (attached)
      {
        return attached.Keys.OfType<T>().ToList();
      }
    }

    /// <summary>
    /// The token of the adapter's current attachment, or null while it is not attached.
    /// </summary>
    public static object Connection(object adapter)
    {
      lock (attached)
      {
        return attached.TryGetValue(adapter, out var token) ? token : null;
      }
    }

    public static string NewDevicePath(ushort vendorId, ushort productId)
    {
      lock (attached)
      {
        return $@"\\?\usb#vid_{vendorId:x4}&pid_{productId:x4}#sim{++paths}";
      }
    }
  }
}
