using System.Collections.Generic;
using System.Linq;
using System.Text;
using HidLibrary;

namespace TelneVia.Usb
{
  /// <summary>
  /// HID access to a PicoProg Lite: 64-byte reports on the vendor usage page 0xFFA0, sent and
  /// received behind report id 0.
  /// </summary>
  public class HidLite
  {
    private const ushort VendorUsagePage = 0xFFA0;

    private readonly HidDevice device;

    public string Path => device.DevicePath;

    public string Serial { get; }

    public bool isOpen => device.IsOpen;

    private HidLite(HidDevice device)
    {
      this.device = device;
      device.ReadSerialNumber(out var serial);
      Serial = serial == null ? "" : Encoding.Unicode.GetString(serial).TrimEnd('\0');
    }

    public static List<HidLite> Enumerate(UsbId id)
    {
      return HidDevices.Enumerate(id.VendorId, id.ProductId)
        .Where(d => (ushort) d.Capabilities.UsagePage == VendorUsagePage)
        .Select(d => new HidLite(d))
        .ToList();
    }

    public bool Open()
    {
      device.OpenDevice();
      return device.IsOpen;
    }

    public void Close()
    {
      device.CloseDevice();
    }

    /// <summary>
    /// Returns up to len bytes of the next input report, without its report id, or null when none
    /// is waiting. A reply longer than one report is read on with further calls.
    /// </summary>
    public byte[] Read(int len)
    {
      var report = device.Read(0);
      if (report.Status != HidDeviceData.ReadStatus.Success || report.Data == null || report.Data.Length < 2)
      {
        return null;
      }

      return report.Data.Skip(1).Take(len).ToArray();
    }

    public bool Write(byte[] data)
    {
      var report = new byte[data.Length + 1];
      data.CopyTo(report, 1);
      return device.Write(report);
    }

    /// <summary>
    /// Drops the reports that are waiting to be read.
    /// </summary>
    public void Clear()
    {
      while (device.Read(0).Status == HidDeviceData.ReadStatus.Success)
      {
      }
    }
  }
}
