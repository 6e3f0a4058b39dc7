using System;
using TelneVia.Usb;

namespace TelneVia.Example
{
  /// <summary>
  /// Attaches simulated adapters and shows the library's jobs on them.
  /// </summary>
  public static class Program
  {
    public static void Main()
    {
      Console.WriteLine($"Adapters listed: {PicoProgInterface.SharedDeviceManager.Devices.Count}");
    }
  }
}
