using System;

namespace TelneVia.Usb
{
  /// <summary>
  /// A USB vendor and product id pair.
  /// </summary>
  public class UsbId
  {
    public UInt16 VendorId { get; }

    public UInt16 ProductId { get; }

    public UsbId(UInt16 vid, UInt16 pid)
    {
      VendorId = vid;
      ProductId = pid;
    }
  }
}
