// Stand-in (simulated hardware): a simulated PicoProg Lite USB-HID adapter carrying a simulated
// AS6031.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimulatedHardware
{
  /// <summary>
  /// Speaks 64-byte reports. A request is [target, command, opcode length, length LE(2), opcode,
  /// data]; write data that does not fit continues in reports [0x15, sequence, 62 data bytes].
  /// Replies are untagged reports, the data from [0]. In read mode each published front-end result
  /// is sent as two tagged reports, C1 AA with its first 62 bytes and C2 55 with the other 50. The
  /// bootloader request 0x0A 'L' DE C0 07 B0 makes the adapter leave the bus.
  /// </summary>
  public class SimulatedPicoProgLite
  {
    public const ushort VendorId = 0x194E;
    public const ushort ProductId = 0x1014;
    public const ushort UsagePage = 0xFFA0;
    public const int ReportLength = 64;

    private const byte TargetPPLite = 10;
    private const byte TargetGP31_40 = 12;
    private const byte ReadActiveInterface = 15;
    private const byte ReadData = 16;
    private const byte ContinuousRead = 19;
    private const byte WriteData = 32;
    private const byte Continuation = 0x15;

    private static readonly byte[] BootloaderRequest = {0x0A, (byte) 'L', 0xDE, 0xC0, 0x07, 0xB0};

    public SimulatedAS6031 Chip { get; }

    public string DevicePath { get; }

    public string SerialNumber { get; set; }

    /// <summary>
    /// The three bytes that ReadFWVersion returns.
    /// </summary>
    public byte[] FirmwareVersion { get; set; } = {1, 0, 0};

    /// <summary>
    /// The interface the adapter is switched to: 0xF0 SPI or 0xF1 I2C.
    /// </summary>
    public byte ActiveInterface { get; set; } = 0xF0;

    private readonly Queue<byte[]> input = new Queue<byte[]>();

    private List<byte> pendingData;

    private byte[] pendingOpcode;

    private int pendingLength;

    private byte pendingSequence;

    private bool readMode;

    private int streamed;

    public SimulatedPicoProgLite(SimulatedAS6031 chip, string serialNumber)
    {
      Chip = chip;
      SerialNumber = serialNumber;
      DevicePath = SimulatedBus.NewDevicePath(VendorId, ProductId);
    }

    internal void ClearInput()
    {
      lock (input)
      {
        input.Clear();
      }
    }

    /// <summary>
    /// The next input report, or null when none came within timeout ms.
    /// </summary>
    internal byte[] Read(int timeout)
    {
      lock (input)
      {
        var result = input.Count == 0 && readMode ? Chip.WaitForFrontendResult(ref streamed, timeout) : null;
        if (result != null)
        {
          input.Enqueue(new byte[] {0xC1, 0xAA}.Concat(result.Take(62)).ToArray());
          input.Enqueue(new byte[] {0xC2, 0x55}.Concat(result.Skip(62)).Concat(new byte[12]).ToArray());
        }

        return input.Count > 0 ? input.Dequeue() : null;
      }
    }

    internal void Write(byte[] report)
    {
      if (report.Take(BootloaderRequest.Length).SequenceEqual(BootloaderRequest))
      {
        SimulatedBus.Remove(this);
        return;
      }

      lock (input)
      {
        if (pendingData != null && report[0] == Continuation && report[1] == pendingSequence)
        {
          pendingData.AddRange(report.Skip(2).Take(Math.Min(62, pendingLength - pendingData.Count)));
          pendingSequence++;
        }
        else
        {
          pendingData = null;
          Request(report);
        }

        if (pendingData != null && pendingData.Count == pendingLength)
        {
          Chip.Write(pendingOpcode.FirstOrDefault(), Parameter(pendingOpcode), pendingData.ToArray());
          pendingData = null;
        }
      }
    }

    private void Request(byte[] report)
    {
      var opcode = report.Skip(5).Take(report[2]).ToArray();
      var length = report[3] | report[4] << 8;
      if (report[0] == TargetPPLite)
      {
        switch (report[1])
        {
          case ReadData:
            Reply(FirmwareVersion);
            break;
          case ReadActiveInterface:
            Reply(new[] {ActiveInterface});
            break;
          case ContinuousRead:
            // The two opcode bytes 0x0C, on/off stand in place of the length fields.
            streamed = Chip.FrontendResults;
            readMode = report[3] != 0;
            break;
        }
      }
      else if (report[0] == TargetGP31_40 && report[1] == ReadData)
      {
        Reply(Chip.Read(opcode.FirstOrDefault(), Parameter(opcode), length));
      }
      else if (report[0] == TargetGP31_40 && report[1] == WriteData)
      {
        pendingOpcode = opcode;
        pendingLength = length;
        pendingData = report.Skip(5 + opcode.Length).Take(Math.Min(length, ReportLength - 5 - opcode.Length)).ToList();
        pendingSequence = 1;
      }
    }

    /// <summary>
    /// The address or parameter after the opcode byte: one byte, or two sent high byte first.
    /// </summary>
    private static ushort Parameter(byte[] opcode)
    {
      return (ushort) (opcode.Length == 2 ? opcode[1] : opcode.Length == 3 ? opcode[1] << 8 | opcode[2] : 0);
    }

    private void Reply(byte[] data)
    {
      for (int i = 0; i < data.Length; i += ReportLength)
      {
        var report = new byte[ReportLength];
        Array.Copy(data, i, report, 0, Math.Min(ReportLength, data.Length - i));
        input.Enqueue(report);
      }
    }
  }
}
