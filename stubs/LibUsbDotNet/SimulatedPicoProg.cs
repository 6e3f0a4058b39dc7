// Stand-in (simulated hardware): a simulated PicoProg USB adapter carrying a simulated AS6031.
using System;
using System.Linq;
using LibUsbDotNet.Main;

namespace SimulatedHardware
{
  /// <summary>
  /// A blank adapter (0x194E:0x100A) only takes firmware into its memory through RW_INTERNAL while
  /// its CPU is held (CPUCS 0xE600 = 1); when the CPU is released after a download, it leaves the
  /// bus and comes back as a programmed one (0x194E:0x1010) under a new device path. A programmed
  /// adapter passes RW_SPI transfers to its chip, answers RW_PICOPROG, and in read mode streams
  /// each published front-end result on Ep02.
  /// </summary>
  public class SimulatedPicoProg
  {
    public const ushort VendorId = 0x194E;
    public const ushort BlankProductId = 0x100A;
    public const ushort ProgrammedProductId = 0x1010;

    private const byte RW_INTERNAL = 0xA0;
    private const byte RW_SPI = 0xB0;
    private const byte RW_PICOPROG = 0xB1;
    private const ushort READ_FW_VERSION = 0x21;
    private const ushort GP30_SET_READ_MODE = 0x62;
    private const ushort GP30_CLEAR_READ_MODE = 0x63;
    private const ushort CPUCS = 0xE600;

    public SimulatedAS6031 Chip { get; }

    public ushort ProductId { get; private set; }

    public string DevicePath { get; private set; }

    /// <summary>
    /// The byte that READ_FW_VERSION returns.
    /// </summary>
    public byte FirmwareVersion { get; set; } = 6;

    /// <summary>
    /// The adapter's memory that RW_INTERNAL writes reach; a downloaded firmware lands here.
    /// </summary>
    public byte[] Memory { get; } = new byte[0x10000];

    private bool downloaded;

    private bool readMode;

    private int streamed;

    public SimulatedPicoProg(SimulatedAS6031 chip, bool blank = false)
    {
      Chip = chip;
      ProductId = blank ? BlankProductId : ProgrammedProductId;
      DevicePath = SimulatedBus.NewDevicePath(VendorId, ProductId);
    }

    internal bool ControlTransfer(UsbSetupPacket setupPacket, byte[] data, int length)
    {
      var value = (ushort) setupPacket.Value;
      var index = (ushort) setupPacket.Index;
      var read = (setupPacket.RequestType & 0x80) != 0;
      if (setupPacket.Request == RW_INTERNAL && !read)
      {
        Array.Copy(data, 0, Memory, value, length);
        if (value != CPUCS)
        {
          downloaded |= (Memory[CPUCS] & 1) != 0;
        }
        else if ((data[0] & 1) == 0 && downloaded && ProductId == BlankProductId)
        {
          Reenumerate();
        }

        return true;
      }

      // Without firmware the adapter answers nothing else.
      if (ProductId == BlankProductId)
      {
        return false;
      }

      switch (setupPacket.Request)
      {
        case RW_SPI:
          if (read)
          {
            Chip.Read((byte) value, index, length).CopyTo(data, 0);
          }
          else
          {
            Chip.Write((byte) value, index, data.Take(length).ToArray());
          }

          return true;
        case RW_PICOPROG:
          switch (value)
          {
            case READ_FW_VERSION:
              data[0] = FirmwareVersion;
              return true;
            case GP30_SET_READ_MODE:
              streamed = Chip.FrontendResults;
              readMode = true;
              return true;
            case GP30_CLEAR_READ_MODE:
              readMode = false;
              return true;
          }

          break;
      }

      return false;
    }

    /// <summary>
    /// A stream frame: a nonzero first byte, then the front-end data buffer; null when no new
    /// result came within timeout ms.
    /// </summary>
    internal byte[] ReadStream(int timeout)
    {
      var result = readMode ? Chip.WaitForFrontendResult(ref streamed, timeout) : null;
      return result == null ? null : new byte[] {1}.Concat(result).ToArray();
    }

    private void Reenumerate()
    {
      SimulatedBus.Remove(this);
      ProductId = ProgrammedProductId;
      DevicePath = SimulatedBus.NewDevicePath(VendorId, ProductId);
      SimulatedBus.Attach(this);
    }
  }
}
