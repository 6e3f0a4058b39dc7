// Stand-in for the LibUsbDotNet package, which is not served here: the members that TelneVia calls,
// over the simulated PicoProg adapters on SimulatedBus (simulated hardware).
using System.Linq;
using LibUsbDotNet.Main;
using SimulatedHardware;

namespace LibUsbDotNet
{
  /// <summary>
  /// A handle to a simulated PicoProg. It dies when the adapter leaves the bus, so a transfer on a
  /// removed or re-enumerated adapter fails.
  /// </summary>
  public class UsbDevice
  {
    private readonly SimulatedPicoProg adapter;

    private object connection;

    internal UsbDevice(SimulatedPicoProg adapter)
    {
      this.adapter = adapter;
      DevicePath = adapter.DevicePath;
    }

    public static UsbRegDeviceList AllDevices
    {
      get
      {
        var list = new UsbRegDeviceList();
        // Only the simulated PicoProg adapters on SimulatedBus are listed, whereas LibUsbDotNet
        // lists every USB device it can see.
        list.AddRange(SimulatedBus.Attached<SimulatedPicoProg>().Select(a => new UsbRegistry(a)));
        return list;
      }
    }

    public string DevicePath { get; }

    public bool IsOpen => connection != null && connection == SimulatedBus.Connection(adapter);

    public bool Open()
    {
      connection = SimulatedBus.Connection(adapter);
      return connection != null;
    }

    public bool Close()
    {
      connection = null;
      return true;
    }

    public bool ControlTransfer(ref UsbSetupPacket setupPacket, object buffer, int bufferLength, out int lengthTransferred)
    {
      lengthTransferred = 0;
      if (!IsOpen || !adapter.ControlTransfer(setupPacket, buffer as byte[] ?? new byte[0], bufferLength))
      {
        return false;
      }

      // On success, the stub reports the whole requested length as transferred; LibUsbDotNet
      // reports the bytes actually moved, which can be fewer on a short transfer.
      lengthTransferred = bufferLength;
      return true;
    }

    public UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID)
    {
      // The endpoint id is ignored here, and every reader reads the adapter's stream; LibUsbDotNet
      // opens the endpoint it is given.
      return new UsbEndpointReader(this, adapter);
    }
  }

  /// <summary>
  /// The bulk stream endpoint of a simulated PicoProg.
  /// </summary>
  public class UsbEndpointReader
  {
    private readonly UsbDevice device;

    private readonly SimulatedPicoProg adapter;

    internal UsbEndpointReader(UsbDevice device, SimulatedPicoProg adapter)
    {
      this.device = device;
      this.adapter = adapter;
    }

    public ErrorCode Read(byte[] buffer, int timeout, out int transferLength)
    {
      transferLength = 0;
      if (!device.IsOpen)
      {
        return ErrorCode.DeviceNotFound;
      }

      var frame = adapter.ReadStream(timeout);
      if (frame == null)
      {
        return ErrorCode.IoTimedOut;
      }

      frame.CopyTo(buffer, 0);
      transferLength = frame.Length;
      return ErrorCode.None;
    }
  }
}

namespace LibUsbDotNet.Main
{
  public enum ErrorCode
  {
    None = 0,
    IoTimedOut = -7,
    DeviceNotFound = -5
  }

  public enum ReadEndpointID : byte
  {
    Ep02 = 0x82
  }

  public struct UsbSetupPacket
  {
    public byte RequestType;
    public byte Request;
    public short Value;
    public short Index;
    public short Length;

    public UsbSetupPacket(byte requestType, byte request, int value, int index, int length)
    {
      RequestType = requestType;
      Request = request;
      Value = (short) value;
      Index = (short) index;
      Length = (short) length;
    }
  }

  public class UsbDeviceFinder
  {
    public int Vid { get; }

    public int Pid { get; }

    public UsbDeviceFinder(int vid, int pid)
    {
      Vid = vid;
      Pid = pid;
    }
  }

  public class UsbRegistry
  {
    private readonly SimulatedPicoProg adapter;

    internal UsbRegistry(SimulatedPicoProg adapter)
    {
      this.adapter = adapter;
      DevicePath = adapter.DevicePath;
      ProductId = adapter.ProductId;
    }

    internal ushort ProductId { get; }

    /// <summary>
    /// Opens a new handle to the device; null when it cannot be opened.
    /// </summary>
    public UsbDevice Device
    {
      get
      {
        var device = new UsbDevice(adapter);
        return device.Open() ? device : null;
      }
    }

    public string DevicePath { get; }
  }

  public class UsbRegDeviceList : System.Collections.Generic.List<UsbRegistry>
  {
    public UsbRegDeviceList FindAll(UsbDeviceFinder finder)
    {
      var list = new UsbRegDeviceList();
      list.AddRange(this.Where(r => finder.Vid == SimulatedPicoProg.VendorId && finder.Pid == r.ProductId));
      return list;
    }
  }
}
