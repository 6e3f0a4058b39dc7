// Stand-in for the HidLibrary package, which is not served here: the members that HidLite calls,
// over the simulated PicoProg Lite adapters on SimulatedBus (simulated hardware).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimulatedHardware;

namespace HidLibrary
{
  public static class HidDevices
  {
    public static IEnumerable<HidDevice> Enumerate(int vendorId, params int[] productIds)
    {
      return SimulatedBus.Attached<SimulatedPicoProgLite>()
        .Where(a => vendorId == SimulatedPicoProgLite.VendorId && productIds.Contains(SimulatedPicoProgLite.ProductId))
        .Select(a => new HidDevice(a))
        .ToList();
    }
  }

  /// <summary>
  /// A handle to a simulated PicoProg Lite. Reports carry the report id at [0]. The handle dies
  /// when the adapter leaves the bus.
  /// </summary>
  public class HidDevice
  {
    private readonly SimulatedPicoProgLite adapter;

    private object connection;

    internal HidDevice(SimulatedPicoProgLite adapter)
    {
      this.adapter = adapter;
      DevicePath = adapter.DevicePath;
      Capabilities = new HidDeviceCapabilities(unchecked((short) SimulatedPicoProgLite.UsagePage));
    }

    public string DevicePath { get; }

    public bool IsOpen => connection != null && connection == SimulatedBus.Connection(adapter);

    public HidDeviceCapabilities Capabilities { get; }

    /// <summary>
    /// A new handle starts with no pending input.
    /// </summary>
    public void OpenDevice()
    {
      connection = SimulatedBus.Connection(adapter);
      if (connection != null)
      {
        adapter.ClearInput();
      }
    }

    public void CloseDevice()
    {
      connection = null;
    }

    /// <summary>
    /// Waits up to timeout ms for an input report.
    /// </summary>
    public HidDeviceData Read(int timeout)
    {
      if (!IsOpen)
      {
        return new HidDeviceData(null, HidDeviceData.ReadStatus.NotConnected);
      }

      var report = adapter.Read(timeout);
      return report == null
        ? new HidDeviceData(null, HidDeviceData.ReadStatus.WaitTimedOut)
        : new HidDeviceData(new byte[] {0}.Concat(report).ToArray(), HidDeviceData.ReadStatus.Success);
    }

    public bool Write(byte[] data)
    {
      if (!IsOpen)
      {
        return false;
      }

      var report = new byte[SimulatedPicoProgLite.ReportLength];
      System.Array.Copy(data, 1, report, 0, System.Math.Min(report.Length, data.Length - 1));
      adapter.Write(report);
      return true;
    }

    public bool ReadSerialNumber(out byte[] data)
    {
      data = Encoding.Unicode.GetBytes(adapter.SerialNumber);
      return true;
    }
  }

  public class HidDeviceCapabilities
  {
    public short UsagePage { get; }

    internal HidDeviceCapabilities(short usagePage)
    {
      UsagePage = usagePage;
    }
  }

  public class HidDeviceData
  {
    public enum ReadStatus
    {
      Success,
      WaitTimedOut,
      NotConnected
    }

    public byte[] Data { get; }

    public ReadStatus Status { get; }

    public HidDeviceData(byte[] data, ReadStatus status)
    {
      Data = data;
      Status = status;
    }
  }
}
