/*
 * Drives a USB adapter through LibUsbDotNet vendor control transfers. Read and Write map chip
 * register access onto RW_SPI transfers: the value field carries the chip command and the index
 * field carries the address. Adapter housekeeping uses RW_INTERNAL and RW_PICOPROG. The device
 * field is the only connection state: Zombify and Close drop it, which makes IsZombie true and
 * makes later transfers throw, and Revive installs a freshly opened handle. Firmware download
 * halts the adapter CPU, writes the data records of an Intel HEX file into its memory, restarts it
 * and closes this instance.
 */
using System;
using System.Linq;
using System.Threading;
using LibUsbDotNet.Main;
using TelneVia.Usb;
using LibUsbDotNet;
using System.Diagnostics;
using System.IO;

namespace TelneVia.Usb
{
  public class PicoProg : PicoProgInterface
  {
    /// <summary>
    /// Values go into the bRequest field of the setup packet that ControlTransfer builds.
    /// </summary>
    internal enum USBRequest : byte
    {
      RW_INTERNAL = 0xA0,
      RW_EEPROM = 0xA2,
      RW_MEMORY = 0xA3,

      GET_EEPROM_SIZE = 0xA5,

      RW_SPI = 0xB0,

      RW_PICOPROG = 0xB1
    }

    /// <summary>
    /// These are standard bmRequestType values for a vendor request to the device: 0xC0 has the
    /// device-to-host direction bit set, and 0x40 is host-to-device.
    /// </summary>
    internal enum USBRequestType : byte
    {
      READ = 0xC0,
      WRITE = 0x40
    }

    /// <summary>
    /// Placed in the setup packet's value field; with RW_INTERNAL, CPUCS serves as the memory
    /// location that StopCpu and StartCpu write.
    /// </summary>
    internal enum RemoteCommand : ushort
    {
      READ_FW_VERSION = 0x21,
      UART_ENABLE = 0x55,
      LED_SET = 0x6B,

      UNI_GPIO_WRITE = 0x7B,
      UNI_GPIO_READ = 0x7C,

      GP30_SET_READ_MODE = 0x62,
      GP30_CLEAR_READ_MODE = 0x63,

      CPUCS = 0xE600
    }

    /// <summary>
    /// The only handle; null means zombie and makes every transfer throw
    /// COMMUNICATION_FALIED_DEVICE_NOT_OPEN.
    /// </summary>
    private UsbDevice device;
    public override PicoProgInterfaceType Type => PicoProgInterfaceType.PicoProg;
    public override IoInterfaceType IoType { get => IoInterfaceType.SPI; protected set { } }

    #region Internal PicoProgProperties

    public override string Serial { get; protected set; }

    public override bool IsZombie { get => device == null; protected set { } }

    private bool DownloadingFirmware;

    #endregion

    #region  PicoProgFunctions

    /// <summary>
    /// Closes and drops the handle so IsZombie turns true; the device manager can later pass a new
    /// handle for the same path to Revive.
    /// </summary>
    public override void Zombify()
    {
      if (device != null)
      {
        device.Close();
        device = null;
      }
    }

    /// <summary>
    /// Acts only while zombie, and only if otherDevice is a UsbDevice that opens; otherwise the
    /// instance stays a zombie.
    /// </summary>
    public override void Revive(object otherDevice, bool force = false)
    {
      if (IsZombie)
      {
        var cDevice = otherDevice as UsbDevice;
        if (cDevice != null)
        {
          if (cDevice.Open())
          {
            device = cDevice;
          }
        }
      }
    }

    #endregion

    public bool IsOpen
    {
      get { return device != null && device.IsOpen; }
    }

    /// <summary>
    /// Set by EnableReadMode and cleared by DisableReadMode; ContinuousRead returns null while it
    /// is null.
    /// </summary>
    internal UsbEndpointReader EndpointReader { get; private set; }


    private Byte[] _epr_buf = new Byte[1024];

    /// <summary>
    /// Does not open the device; Uuid takes the system device path, which the device manager uses
    /// to match this instance on later scans.
    /// </summary>
    internal PicoProg(UsbDevice device)
    {
      if (device == null)
      {
        throw new ArgumentNullException("device");
      }

      this.device = device;

      Uuid = device.DevicePath;
    }

    public override bool Open()
    {
      if (IsZombie)
        return false;
      return device.IsOpen || device.Open(); //True if already open 
    }

    public void Close()
    {
      if (device != null)
      {
        device.Close();
        device = null;
      }
    }

    /// <summary>
    /// Reads the 4-byte SRR_GPI register and lets GetBitRange(7, 7) decide: 0 means AS6031, and 1
    /// means AS6040 only if TestChipConnection passes. A chip that reads 0xFFFFFFFF fails that
    /// test, so it comes out UNKNOWN rather than AS6040.
    /// </summary>
    public override ChipType GetChipType()
    {
      ChipType chipType = ChipType.UNKNOWN;
      var gpi = Read((ushort) AS6031.RemoteCommand.RC_RAA_RD, (ushort) AS6031.StatusResultRegisterAddress.SRR_GPI, 4);
      var decode = gpi.ToUInt32().GetBitRange(7, 7);
      if (decode == 0)
      {
        chipType = ChipType.AS6031;
      }
      else if (decode == 1 && TestChipConnection(gpi))
      {
        chipType = ChipType.AS6040;
      }

      return chipType;
    }

    /// <summary>
    /// Every transfer goes through here; data is the buffer filled for READ or sent for WRITE. A
    /// closed instance throws before anything is sent. A failed transfer throws DEVICE_DISCONNECTED
    /// if the instance became a zombie meanwhile, and otherwise COMMUNICATION_FALIED with the setup
    /// fields in the message.
    /// </summary>
    internal void ControlTransfer(USBRequestType requestType, USBRequest request, UInt16 value, UInt16 index,
      object data, UInt16 len)
    {
      bool booRet;
      int theTransferLength;

      if (!IsOpen)
      {
        throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_DEVICE_NOT_OPEN);
      }

      UsbSetupPacket setupPack =
        new UsbSetupPacket((byte) requestType, (byte) request, value, index, len);
      booRet = device.ControlTransfer(ref setupPack, data, len, out theTransferLength);
      if (booRet == false)
      {
        // In case of removal of the device e.g.
        if (IsZombie)
        {
          throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_DEVICE_DISCONNECTED);
        }
        else
        {
          var message = $"type: {requestType}\n" + $" request:{request}\n" +
                        $" value:{value}\n" + $" index:{index}\n" + $" data:{data}\n";
          throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED, message);
        }
      }
    }

    /// <summary>
    /// Returns a fresh len-byte buffer filled by the transfer. A null index means address 0; any
    /// other index goes through Convert.ToInt32, so numeric types and numeric strings are accepted.
    /// </summary>
    public override Byte[] Read(UInt16 value, object index, UInt16 len)
    {
      Byte[] buffer = new Byte[len];
      if (index == null)
      {
        index = (UInt16) 0;
      }
      else
      {
        index = (UInt16) Convert.ToInt32(index);
      }

      ControlTransfer(USBRequestType.READ, USBRequest.RW_SPI, value, (UInt16) index, buffer, len);

      return (buffer);
    }

    public override void Write(UInt16 value, object index, Byte[] data, UInt16 len = 0xFFFF)
    {
      // 0xFFFF is the sentinel for sending all of data, so a null data with the default len throws
      // NullReferenceException here.
      if (len == 0xFFFF)
      {
        len = (UInt16) data.Length;
      }

      if (index == null)
      {
        index = (UInt16) 0;
      }
      else
      {
        index = (UInt16) Convert.ToInt32(index);
      }

      ControlTransfer(USBRequestType.WRITE, USBRequest.RW_SPI, value, (UInt16) index, data, len);
    }
    
    /// <summary>
    /// Writing 1 to the CPUCS location holds the adapter CPU, and StartCpu writes 0 to release it;
    /// DownloadFirmwareToPicoProg calls them around its memory writes.
    /// </summary>
    void StopCpu()
    {
      Byte[] buf = new Byte[1] {1};
      this.ControlTransfer(USBRequestType.WRITE, USBRequest.RW_INTERNAL, (ushort) RemoteCommand.CPUCS, 0, buf, 1);
    }

    void StartCpu()
    {
      Byte[] buf = new Byte[1] {0};
      this.ControlTransfer(USBRequestType.WRITE, USBRequest.RW_INTERNAL, (ushort) RemoteCommand.CPUCS, 0, buf, 1);
    }

    internal override void Sleep(int v)
    {
      Thread.Sleep(v);
    }

    /// <summary>
    /// Waits v milliseconds by mixing coarse and fine waits. deviation[0] is the remaining time
    /// above which Thread.Sleep(1) is used, and deviation[1] the time above which Thread.Yield is
    /// used; below both it spins until the deadline. After each Sleep or Yield its threshold moves
    /// toward twice the measured overshoot, as an average weighted 0.9 on the old value, with
    /// floors of 10 and 5 ms. The same array is returned so a caller can pass it back in.
    /// </summary>
    internal override double[] AccurateSleep(int v, double[] deviation = null)
    {
      Stopwatch s = Stopwatch.StartNew();
      double t = v, a = 0.9;
      if (deviation == null)
      {
        deviation = new Double[2] {40, 20};
      }

      if (t > deviation[0])
      {
        Thread.Sleep(1);
        var y = t;
        t = v - s.Elapsed.TotalMilliseconds;
        // Example: a threshold of 40 and a Sleep(1) that used 15.6 ms give 0.9 * 40 + 0.2 * (15.6
        // - 1) = 38.92.
        deviation[0] = Math.Max(10, deviation[0] * a + (y - t - 1.0) * 2.0 * (1.0 - a));
      }

      if (t > deviation[1])
      {
        Thread.Yield();
        var x = t;
        t = v - s.Elapsed.TotalMilliseconds;
        deviation[1] = Math.Max(5, deviation[1] * a + (x - t - 1.0) * 2.0 * (1.0 - a));
      }

      while (true)
      {
        t = v - s.Elapsed.TotalMilliseconds;
        if (t > 80)
        {
          // The cast applies to t before the division, so 95.7 ms remaining sleeps 95 / 2 = 47 ms,
          // halving the gap on each pass.
          Thread.Sleep((int) t / 2);
        }
        else if (t > deviation[0])
        {
          Thread.Sleep(1);
          var y = t;
          t = v - s.Elapsed.TotalMilliseconds;
          deviation[0] = Math.Max(10, deviation[0] * a + (y - t - 1.0) * 2.0 * (1.0 - a));
        }
        else if (t > deviation[1])
        {
          Thread.Yield();
          var x = t;
          t = v - s.Elapsed.TotalMilliseconds;
          deviation[1] = Math.Max(5, deviation[1] * a + (x - t - 1.0) * 2.0 * (1.0 - a));
        }
        else
        {
          // This is the only exit; with the default thresholds, v <= 0 returns almost at once.
          if (t <= 0)
          {
            break;
          }
        }
      }

      s.Stop();

      return deviation;
    }

    /// <summary>
    /// Turns each pair of hex digits into one byte, e.g. "0A1F" into {0x0A, 0x1F}. An odd length
    /// makes the last Substring throw ArgumentOutOfRangeException, and a non-hex pair throws
    /// FormatException.
    /// </summary>
    public static byte[] StringToByteArray(string hex)
    {
      int NumberChars = hex.Length;
      byte[] bytes = new byte[NumberChars / 2];
      for (int i = 0; i < NumberChars; i += 2)
        bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
      return bytes;
    }

    /// <summary>
    /// Each line starting with ':' is read as an Intel HEX record: byte 0 is the payload count,
    /// bytes 1 and 2 the big-endian address, byte 3 the record type and the payload starts at byte
    /// 4; the trailing checksum is not checked. Only type 0 data records are written, each to its
    /// address through RW_INTERNAL. After the restart and a 100 ms wait the instance closes itself
    /// and becomes a zombie; the method returns true or throws.
    /// </summary>
    internal bool DownloadFirmwareToPicoProg(string path)
    {
      DownloadingFirmware = true;
      StopCpu();
      string[] lines = File.ReadAllLines(path);
      char[] clearChars = {':'};
      foreach (String Line in lines)
      {
        if (Line.Length > 0 && Line[0] == ':')
        {
          byte[] data = StringToByteArray(Line.Trim(clearChars));
          ushort length = data[0];
          // Both branches yield data[1] * 256 + data[2] on any host, e.g. ":10010000..." gives
          // length 16 and address 0x0100.
          ushort address = BitConverter.IsLittleEndian
            ? BitConverter.ToUInt16(new byte[2] {data[2], data[1]}, 0)
            : BitConverter.ToUInt16(new byte[2] {data[1], data[2]}, 0);
          byte command = data[3];
          byte[] payload = new byte[length];
          Array.Copy(data, 4, payload, 0, length);
          if (command == 0)
          {
            this.ControlTransfer(USBRequestType.WRITE, USBRequest.RW_INTERNAL, address, 0, payload, length);
          }
        }
      }

      StartCpu();
      Sleep(100);
      Close();
      DownloadingFirmware = false;
      return (true);
    }

    /**
     * @brief Read PicoProg's Firmware Version from PicoProg
     * 
     */
    public override string ReadPicoProgFirmwareVersion()
    {
      // The version is a single byte shown in decimal, so 0x17 reads back as "23".
      Byte[] vBytes = new Byte[1];
      this.ControlTransfer(USBRequestType.READ, USBRequest.RW_PICOPROG, (UInt16) RemoteCommand.READ_FW_VERSION,
        0, vBytes,
        1);
      return vBytes[0].ToString();
    }

    /// <summary>
    /// Accepts a UInt32, a byte array or GeneralPurposeInFlags, and reads SRR_GPI itself when given
    /// null; any other type counts as all ones. The test fails only for the word 0xFFFFFFFF.
    /// </summary>
    public override bool TestChipConnection(object SRR_GPI = null)
    {
      if (SRR_GPI == null)
      {
        SRR_GPI = Read((ushort) AS6031.RemoteCommand.RC_RAA_RD, (ushort) AS6031.StatusResultRegisterAddress.SRR_GPI, 4).ToUInt32();
      }

      UInt32 SRR_UINT32;
      if (SRR_GPI is UInt32)
      {
        SRR_UINT32 = (UInt32) SRR_GPI;
      }
      else if (SRR_GPI is Byte[])
      {
        SRR_UINT32 = ((Byte[]) SRR_GPI).ToUInt32();
      }
      else if (SRR_GPI is AS6031.GeneralPurposeInFlags)
      {
        SRR_UINT32 = (UInt32) ((AS6031.GeneralPurposeInFlags) SRR_GPI);
      }
      else
      {
        SRR_UINT32 = 0xFFFFFFFF;
      }

      return SRR_UINT32 != 0xFFFFFFFF;
    }

    /// <summary>
    /// The adapter is switched into read mode before the reader on endpoint 2 is opened.
    /// </summary>
    internal override void EnableReadMode()
    {
      this.ControlTransfer(USBRequestType.WRITE, USBRequest.RW_PICOPROG,
        (UInt16) RemoteCommand.GP30_SET_READ_MODE, 0, null,
        0);
      this.EndpointReader = device.OpenEndpointReader(ReadEndpointID.Ep02);
    }

    internal override void DisableReadMode()
    {
      this.ControlTransfer(USBRequestType.WRITE, USBRequest.RW_PICOPROG,
        (UInt16) RemoteCommand.GP30_CLEAR_READ_MODE, 0, null,
        0);
      this.EndpointReader = null;
    }

    /// <summary>
    /// Waits up to 2000 ms for one bulk transfer. It is accepted only if it is longer than 112
    /// bytes and its first byte is non-zero, and then bytes 1 through 112 are returned. A 113-byte
    /// transfer passes; a 112-byte one gives null, as do timeouts and errors.
    /// </summary>
    internal override Byte[] ContinuousRead()
    {
      Byte[] ret = null;
      if (EndpointReader != null)
      {
        int theTransferLength;
        if (EndpointReader.Read(_epr_buf, 2000, out theTransferLength) == ErrorCode.None &&
            theTransferLength > 112 && _epr_buf[0] > 0)
        {
          ret = _epr_buf.Skip(1).Take(112).ToArray();
        }
      }

      return ret;
    }
  }
}
