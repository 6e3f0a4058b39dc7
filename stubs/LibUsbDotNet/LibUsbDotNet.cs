// Stand-in for the LibUsbDotNet package, which is not served here: the members that 010 calls.
using System.Collections.Generic;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
  public abstract class UsbDevice
  {
    public static UsbRegDeviceList AllDevices => new UsbRegDeviceList();

    public abstract string DevicePath { get; }

    public abstract bool IsOpen { get; }

    public abstract bool Open();

    public abstract bool Close();

    public abstract bool ControlTransfer(ref UsbSetupPacket setupPacket, object buffer, int bufferLength, out int lengthTransferred);

    public abstract UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID);
  }

  public abstract class UsbEndpointReader
  {
    public abstract ErrorCode Read(byte[] buffer, int timeout, out int transferLength);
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
    Ep01 = 0x81,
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
    public UsbDevice Device { get; }

    public string DevicePath => Device.DevicePath;

    public UsbRegistry(UsbDevice device)
    {
      Device = device;
    }
  }

  public class UsbRegDeviceList : List<UsbRegistry>
  {
    public UsbRegDeviceList FindAll(UsbDeviceFinder finder)
    {
      return new UsbRegDeviceList();
    }
  }
}
