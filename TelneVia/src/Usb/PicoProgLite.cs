/*
 * Drives a HID adapter through HidLite with 64-byte reports. Each request is one report: byte 0 is
 * the target, byte 1 the command, byte 2 the opcode length and bytes 3 and 4 a little-endian
 * length, then the opcode from byte 5 followed by data. Longer data continues in 0x15 stream
 * reports, and replies come back as reports. In continuous read mode, frame reports marked C1 AA
 * and C2 55 can arrive: ContinuousRead joins a pair into 112 bytes, while ContinuousSafeRead skips
 * them to reach a command reply.
 */
using System;
using System.IO;
using System.Linq;
using TelviTia.Scheduling;
using TelneVia.Usb;

namespace TelneVia.Usb
{
  public class PicoProgLite : PicoProgInterface
  {
    #region internalEnum

    /// <summary>
    /// Goes in byte 0 of each report; DataStream (21) equals the 0x15 that Write puts in stream
    /// reports.
    /// </summary>
    public enum TargetDevice : byte
    {
      PPLite = 10,
      PCap04 = 11,
      GP31_40 = 12,
      GPX2 = 13,
      DataStream = 21
    }

    /// <summary>
    /// Goes in byte 1; ReadData and ReadFWVersion share 16, and the shown calls send them to
    /// different targets, GP31_40 and PPLite.
    /// </summary>
    public enum Command : byte
    {
      ReadData = 16,
      WriteData = 32,
      WriteOPC = 48,
      ReadFWVersion = 16,
      SET_IIC_ADDR = 17,
      SET_COM_TYP = 18,
      ContinuousRead = 19,
      ReadActiveInterface = 15
    }

    #endregion

    #region Internal HidLiteProperties

    private HidLite device;

    public override PicoProgInterfaceType Type
    {
      get { return PicoProgInterfaceType.PicoProgLite; }
    }

    public override IoInterfaceType IoType { get; protected set; }

    /// <summary>
    /// Read straight from the handle, so it throws NullReferenceException while the instance is a
    /// zombie.
    /// </summary>
    public override string Serial
    {
      get { return device.Serial; }
      protected set { }
    }

    public override bool IsZombie
    {
      get
      {
        return device == null;
      }
      protected set { }
    }

    #endregion

    #region HidLiteFunctions

    public override void Zombify()
    {
      if (device != null)
      {
        device.Close();
        device = null;
      }
    }

    /// <summary>
    /// Acts only while zombie, and only for a HidLite that opens; otherwise the instance stays a
    /// zombie.
    /// </summary>
    public override void Revive(object otherDevice, bool force = false)
    {
      if (IsZombie)
      {
        HidLite cDevice = otherDevice as HidLite;
        if (cDevice != null)
        {
          var booRet = cDevice.Open();
          if (booRet)
          {
            this.device = cDevice;
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Does not open the handle; Uuid is the HID path that the device manager matches on.
    /// </summary>
    public PicoProgLite(HidLite device)
    {
      if (device == null)
      {
        throw new ArgumentNullException("device");
      }

      this.device = device;
      Uuid = device.Path;
    }

    /// <summary>
    /// Closes a handle still held when the instance is collected; a zombie has none.
    /// </summary>
    ~PicoProgLite()
    {
      if (device != null)
      {
        device.Close();
      }
    }

    /// <summary>
    /// ioMutex guards one report on the handle and the shared outBuffer, while lock(this) wraps a
    /// request with its reply. In the shown code lock(this) is always taken first and never inside
    /// ioMutex.
    /// </summary>
    private object ioMutex = new object();
    /// <summary>
    /// Set by EnableReadMode and cleared by DisableReadMode; it makes ContinuousSafeRead skip frame
    /// reports and drops the 10 ms pause between stream reports in Write.
    /// </summary>
    private bool continuousReadActive;
    /// <summary>
    /// Counts frame reports skipped by ContinuousSafeRead and wraps to 1 after 100000;
    /// ContinuousRead sets it to 0 when it joins a frame.
    /// </summary>
    private int dirty;

    /// <summary>
    /// After the handle opens, continuous mode is switched off and the active interface is queried
    /// so that IoType is current; a failure in either throws out of Open.
    /// </summary>
    public override bool Open()
    {
      if (IsZombie)
      {
        return false;
      }

      var ret = device.isOpen; // Test if open
      if (!ret)
      {
        ret = device.Open(); // Try to (re)open
      }

      if (ret)
      {
        DisableReadMode(); // SensorReadMode mode is turned off
        ReadActiveInterface(true); // Test active interface of Pico Prog
      }

      return ret;
    }

    /// <summary>
    /// Expects three bytes, e.g. {1, 4, 2} becomes "1.4.2"; a shorter reply gives an empty string.
    /// </summary>
    public override string ReadPicoProgFirmwareVersion()
    {
      byte[] vBytes;
      lock (this)
      {
        Write(TargetDevice.PPLite, Command.ReadFWVersion);
        vBytes = ContinuousSafeRead(3);
      }
      if (vBytes != null && vBytes.Length == 3)
      {
        return String.Format("{0}.{1}.{2}", vBytes[0], vBytes[1], vBytes[2]);
      }

      return "";
    }
    
    private TimeScheduler ts = new TimeScheduler();
    private Byte[] outBuffer = new Byte[64];

    /// <summary>
    /// With continuous read active and force false, the cached IoType is returned without asking
    /// the adapter. A reply byte other than I2C (0xF1) or SPI (0xF0) sets UNKNOWN.
    /// </summary>
    public IoInterfaceType ReadActiveInterface(bool force = false)
    {
      lock (this)
      {
        if (force || !continuousReadActive)
        {
          Write(TargetDevice.PPLite, Command.ReadActiveInterface);
          var activeInterface = ContinuousSafeRead(1);
          if (activeInterface[0] == (byte) IoInterfaceType.I2C || activeInterface[0] == (byte) IoInterfaceType.SPI)
          {
            IoType = (IoInterfaceType) activeInterface[0];
          }
          else
          {
            IoType = IoInterfaceType.UNKNOWN;
          }
        }

        return IoType;
      }
    }

    /// <summary>
    /// Same test as on PicoProg, but a passing chip also refreshes IoType through a forced
    /// interface query.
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

      var ret = SRR_UINT32 != 0xFFFFFFFF;
      if (ret)
      {
        ReadActiveInterface(true); // Test active interface of Pico Prog
      }

      return ret;
    }

    internal override void Sleep(int v)
    {
      ts.Sleep(v);
    }

    internal override double[] AccurateSleep(int v, double[] deviation = null)
    {
      return ts.AccurateSleep(v, deviation);
    }

    /// <summary>
    /// Same decision as PicoProg: GetBitRange(7, 7) of SRR_GPI equal to 0 means AS6031, and 1 means
    /// AS6040 only when TestChipConnection passes, which here also refreshes IoType.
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
    /// Reads until len bytes are gathered. A short report is topped up after a 1 ms pause, and each
    /// null top-up costs one retry; a null first read is retried after 1 ms. retry is at least 1.
    /// If retries run out part-way, the shorter buffer is returned. HidLite exceptions come back as
    /// COMMUNICATION_FALIED with their message.
    /// </summary>
    private byte[] Read(int len = 64, int retry = 2000)
    {
      byte[] buffer = null;
      retry = retry <= 0 ? 1 : retry;

      lock (ioMutex)
      {
        if (IsZombie)
        {
          throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_DEVICE_DISCONNECTED);
        }

        try
        {
          while (retry > 0)
          {
            buffer = device.Read(len); //Read up to HID private 64 byte buffer

            while (retry > 0 && buffer != null && buffer.Length < len)
            {
              ts.AccurateSleep(1);
              var buffer2 = device.Read(len - buffer.Length); //Cont
              if (buffer2 != null)
              {
                buffer = buffer.Concat(buffer2).ToArray();
              }
              else
              {
                retry--;
              }
            }

            retry--;
            if (buffer != null || retry == 0)
            {
              break;
            }

            ts.AccurateSleep(1);
          }
        }
        catch (Exception ex)
        {
          throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED, ex.Message);
        }

        // E.g. Read(64, 1) with no report waiting makes one attempt and ends here with 64 zero
        // bytes.
        if (buffer == null)
        {
          buffer = new Byte[len];
        }
      }

      return buffer;
    }

    /// <summary>
    /// Builds the command byte plus address bytes. Without an index, the five RAA/FWD/FWC commands
    /// get a 0 address byte and other commands go alone. A byte index, or an integer index below
    /// 256, gives two bytes. A larger integer index, or any integer index with RC_FWC_WR, gives
    /// three bytes with the 16-bit address placed by InsertBytes. Other index types give null,
    /// which Write sends as no opcode. E.g. index 0x1A gives {cmd, 0x1A}, and 0x123 gives three
    /// bytes.
    /// </summary>
    private byte[] GenOpcode(UInt16 value, object index)
    {
      byte[] opcode = null;
      if (index == null)
      {
        if (value == (ushort) AS6031.RemoteCommand.RC_RAA_RD || value == (ushort) AS6031.RemoteCommand.RC_FWD_RD ||
            value == (ushort) AS6031.RemoteCommand.RC_RAA_WR || value == (ushort) AS6031.RemoteCommand.RC_FWD_WR ||
            value == (ushort) AS6031.RemoteCommand.RC_FWC_WR)
        {
          opcode = new byte[2] {(byte) value, 0};
        }
        else
        {
          opcode = new byte[1] {(byte) value};
        }
      }
      else if (index is Byte)
      {
        opcode = new byte[2] {(byte) value, (byte) index};
      }
      else if (index is UInt16 || index is Int16 || index is Int32 || index is UInt32)
      {
        UInt32 val = 0;
        if (index is Int16)
        {
          val = (UInt32) (Int16) index;
        }
        else if (index is UInt16)
        {
          val = (UInt16) index;
        }
        else if (index is Int32)
        {
          val = (UInt32) (Int32) index;
        }
        else if (index is UInt32)
        {
          val = (UInt32) index;
        }

        if (val < 256 && value != (ushort) AS6031.RemoteCommand.RC_FWC_WR)
        {
          opcode = new byte[2] {(byte) value, (byte) val};
        }
        else
        {
          opcode = new byte[3];
          opcode[0] = (byte) value;
          opcode.InsertBytes((UInt16) val, 1);
        }
      }

      return opcode;
    }

    public override byte[] Read(UInt16 value, object index, UInt16 len)
    {
      Byte[] opcode = GenOpcode(value, index);
      // Request and reply are taken together, so a ContinuousRead poller cannot take the reply.
      lock (this)
      {
        // The request carries len as the number of bytes wanted; the reply is read with
        // ContinuousSafeRead so that frame reports do not pass for it.
        Write(TargetDevice.GP31_40, Command.ReadData, opcode, len);

        return ContinuousSafeRead(len);
      }
    }

    /// <summary>
    /// Two-byte markers at the start of the first and second frame reports.
    /// </summary>
    private Byte[] magic1 = new byte[] {0xC1, 0xAA};
    private Byte[] magic2 = new byte[] {0xC2, 0x55};

    /// <summary>
    /// Only a report of exactly 64 bytes can match, so a short read never counts as a frame.
    /// </summary>
    private bool isFirstContinuousPackage(byte[] data)
    {
      if (data != null && data.Length == 64)
      {
        if (data[0] == magic1[0] && data[1] == magic1[1])
        {
          return true;
        }
      }

      return false;
    }

    private bool isSecondContinuousPackage(byte[] data)
    {
      if (data != null && data.Length == 64)
      {
        if (data[0] == magic2[0] && data[1] == magic2[1])
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// In continuous mode it reads whole reports, each with up to 100 retries, for at most fail
    /// tries. Frame reports are counted and dropped, and the first other report is returned cut to
    /// len; if every try is a frame, it returns len zero bytes. A timed-out read yields 64 zero
    /// bytes, which is not a frame and so is taken as the reply. Outside continuous mode it is a
    /// plain Read(len).
    /// </summary>
    private Byte[] ContinuousSafeRead(int len, uint fail = 30)
    {
      Byte[] safeBytes = null;
      if (continuousReadActive)
      {
        while (fail > 0)
        {
          fail--;
          var rawBytes = Read(64, 100);
          if (isFirstContinuousPackage(rawBytes) || isSecondContinuousPackage(rawBytes))
          {
            dirty = dirty < 100000 ? dirty + 1 : 1;
          }
          else
          {
            safeBytes = rawBytes;
            break;
          }
        }

        if (safeBytes != null)
        {
          safeBytes = safeBytes.Take(len).ToArray();
        }
        else
        {
          safeBytes = new byte[len];
        }
      }
      else
      {
        //simple read
        safeBytes = Read(len);
      }


      return safeBytes;
    }

    /// <summary>
    /// When data is given, its length replaces len. Opcode bytes go from offset 5 and data follows
    /// them, so a two-byte opcode with 100 data bytes puts 57 bytes in the first report and the
    /// other 43 in one stream report. A failed device.Write returns quietly without sending the
    /// rest.
    /// </summary>
    private void Write(TargetDevice target, Command command, byte[] opcode = null, UInt16 len = 0,
      byte[] data = null)
    {
      if (data != null)
      {
        len = (UInt16) data.Length;
      }

      lock (ioMutex)
      {
        if (IsZombie)
        {
          throw new TelneViaUsbException(TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_DEVICE_DISCONNECTED);
        }

        outBuffer[0] = (byte) target;
        outBuffer[1] = (byte) command;
        outBuffer[2] = (byte) (opcode == null ? 0 : opcode.Length);
        // Swapped on big-endian hosts so the length always goes out little-endian, e.g. 300 as
        // 0x2C 0x01.
        var lenBytes = BitConverter.GetBytes(len);
        if (BitConverter.IsLittleEndian == false)
        {
          Array.Reverse(lenBytes);
        }

        outBuffer.InsertBytes(lenBytes, 3);
        if (opcode != null)
        {
          // For this command the two opcode bytes go into offsets 2 and 3, in place of the opcode
          // length and the low length byte, and offsets 4 and 5 are zeroed.
          if (command == Command.ContinuousRead)
          {
            outBuffer[2] = opcode[0];
            outBuffer[3] = opcode[1];
            outBuffer[4] = 0;
            outBuffer[5] = 0;
          }
          else
          {
            if (opcode.Length > 0)
            {
              outBuffer[5] = opcode[0];
            }

            if (opcode.Length > 1)
            {
              outBuffer[6] = opcode[1];
            }

            if (opcode.Length > 2)
            {
              outBuffer[7] = opcode[2];
            }

            if (opcode.Length > 3)
            {
              outBuffer[8] = opcode[3];
            }
          }
        }

        int writeDone = 0;
        if (data != null)
        {
          int Idx = 5 + (opcode == null ? 0 : opcode.Length);
          int Len = Math.Min(64 - Idx, data.Length);
          writeDone = Len;
          Buffer.BlockCopy(data, 0, outBuffer, Idx, Len);
        }

        if (device.Write(outBuffer) == false)
        {
          return;
        }

        if (data != null && data.Length != writeDone)
        {
          //Send rest of the data
          Byte cont = 1;
          while (writeDone != data.Length)
          {
            outBuffer[0] = 0x15; //Data stream
            outBuffer[1] = cont++; //Sequence number
            // Up to 62 bytes fit after the two header bytes; outside continuous mode, each stream
            // report waits 10 ms first.
            int Len = Math.Min(62, data.Length - writeDone);
            if (continuousReadActive == false)
            {
              ts.AccurateSleep(10);
            }

            Buffer.BlockCopy(data, writeDone, outBuffer, 2, Len);
            if (device.Write(outBuffer) == false)
            {
              return;
            }

            writeDone += Len;
          }
        }
      }
    }

    /// <summary>
    /// The private Write replaces len with data's length whenever data is given, so the len
    /// argument counts only when data is null.
    /// </summary>
    public override void Write(UInt16 value, object index, Byte[] data, UInt16 len = 0xFFFF)
    {
      Byte[] opcode = GenOpcode(value, index);
      Write(TargetDevice.GP31_40, Command.WriteData, opcode, (byte) len, data);
    }

    /// <summary>
    /// Both mode commands go to the adapter with opcodes that differ only in their second byte; the
    /// flag changes after the command is sent.
    /// </summary>
    internal override void EnableReadMode()
    {
      Write(TargetDevice.PPLite, Command.ContinuousRead, new byte[] {0x0C, 0x01});
      continuousReadActive = true;
    }

    internal override void DisableReadMode()
    {
      Write(TargetDevice.PPLite, Command.ContinuousRead, new byte[] {0x0C, 0x00});
      device.Clear();
      continuousReadActive = false;
    }

    /// <summary>
    /// Takes at most one report, and only if it is a first frame report does it wait up to 10 tries
    /// for the second. A matched pair yields the 62 bytes of the first after its marker and 50
    /// bytes of the second, 112 in all, and resets dirty. Any other outcome returns null, and the
    /// reports read are dropped.
    /// </summary>
    internal override Byte[] ContinuousRead()
    {
      Byte[] buffer = null;
      lock (this)
      {
        Byte[] fixBuffer = null;
        Byte[] stickyBuffer = null;

        fixBuffer = Read(64, 1); //Read at most one package
        if (isFirstContinuousPackage(fixBuffer))
        {
          //The first package arrived
          stickyBuffer = fixBuffer;
          fixBuffer = Read(64, 10); // Read at most two packages (first magic and second magic) 
          if (isSecondContinuousPackage(fixBuffer))
          {
            var SecondMagicPackage = fixBuffer;
            dirty = 0; // For debuging
            buffer = new Byte[112];
            Buffer.BlockCopy(stickyBuffer, 2, buffer, 0, 62);
            Buffer.BlockCopy(SecondMagicPackage, 2, buffer, 62, 50);
          }
        }
      }

      return buffer;
    }

    /// <summary>
    /// True once ContinuousSafeRead has skipped a frame report since the last joined frame.
    /// </summary>
    internal override bool isDirty()
    {
      lock (this)
      {
        return dirty > 0;
      }
    }

    internal override void Clear()
    {
      lock (this)
      {
        device.Clear();
      }
    }

    /// <summary>
    /// Leaves continuous mode and clears the handle, then writes a raw report straight to the
    /// handle, outside the header format that Write builds.
    /// </summary>
    public void EnterBootloaderMode()
    {
      lock (this)
      {
        DisableReadMode();
        Clear();
        device.Write(new Byte[] {0x0A, (Byte) 'L', 0xDE, 0xC0, 0x07, 0xB0});
      }
    }
  }
}
