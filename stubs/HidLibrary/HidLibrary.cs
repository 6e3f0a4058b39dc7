// Stand-in for the HidLibrary package, which is not served here: the members that HidLite calls.
using System.Collections.Generic;
using System.Linq;

namespace HidLibrary
{
  public static class HidDevices
  {
    public static IEnumerable<HidDevice> Enumerate(int vendorId, params int[] productIds)
    {
      return Enumerable.Empty<HidDevice>();
    }
  }

  public abstract class HidDevice
  {
    public abstract string DevicePath { get; }

    public abstract bool IsOpen { get; }

    public abstract HidDeviceCapabilities Capabilities { get; }

    public abstract void OpenDevice();

    public abstract void CloseDevice();

    public abstract HidDeviceData Read(int timeout);

    public abstract bool Write(byte[] data);

    public abstract bool ReadSerialNumber(out byte[] data);
  }

  public class HidDeviceCapabilities
  {
    public short UsagePage { get; set; }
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
