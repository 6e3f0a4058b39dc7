// Stand-in (simulated hardware): a simulated AS6031 flow chip that keeps its RAM, registers and
// firmware areas and answers the adapters' SPI transactions from them.
using System.Threading;

namespace SimulatedHardware
{
  /// <summary>
  /// A simulated AS6031 (or AS6040). Words are 32 bits and travel big-endian. RAA opcodes address
  /// the RAM/register space (front-end data buffer from 0x80, configuration registers 0xC0-0xCF,
  /// special-handling registers 0xD0-0xDF, status/result registers 0xE0-0xEF, up to 0x1FF); FWD
  /// opcodes address the firmware data words, and FWC_WR the firmware code bytes. Every other
  /// opcode and every register write go to the partial hooks below, which the other parts of this
  /// class implement. A caller sets the state directly (Ram, FirmwareData, FirmwareCode, IsAS6040)
  /// and calls PublishFrontendResult when a new front-end result is ready to stream.
  /// </summary>
  public partial class SimulatedAS6031
  {
    public const byte RC_RAA_WR = 0x5A;
    public const byte RC_FWD_WR = 0x5B;
    public const byte RC_FWC_WR = 0x5C;
    public const byte RC_RAA_RD = 0x7A;
    public const byte RC_FWD_RD = 0x7B;

    public const ushort FrontendDataBuffer = 0x80;
    public const int FrontendDataBufferLength = 112;
    public const ushort SRR_GPI = 0xE3;

    /// <summary>
    /// RAM and registers, word addresses 0x000-0x1FF.
    /// </summary>
    public uint[] Ram { get; } = new uint[0x200];

    public uint[] FirmwareData { get; } = new uint[0x100];

    public byte[] FirmwareCode { get; } = new byte[0x10000];

    /// <summary>
    /// Held while the chip serves a transaction (the hooks run under it); pulsed when a front-end
    /// result is published.
    /// </summary>
    private readonly object sync = new object();

    private int frontendResults;

    /// <summary>
    /// SRR_GPI bit 7: 0 on an AS6031, 1 on an AS6040.
    /// </summary>
    public bool IsAS6040
    {
      get { return (Ram[SRR_GPI] & 0x80) != 0; }
      set { Ram[SRR_GPI] = value ? Ram[SRR_GPI] | 0x80 : Ram[SRR_GPI] & ~0x80u; }
    }

    public int FrontendResults
    {
      get { lock (sync) { return frontendResults; } }
    }

    /// <summary>
    /// A write transaction: opcode, its address or parameter (0 when it has none), and the data.
    /// The status/result registers are read-only, so a write there only reaches the hook.
    /// </summary>
    public void Write(byte opcode, ushort parameter, byte[] data)
    {
      lock (sync)
      {
        switch (opcode)
        {
          case RC_RAA_WR:
            for (int i = 0; i + 4 <= data.Length; i += 4)
            {
              var address = (ushort) ((parameter + i / 4) % Ram.Length);
              var value = (uint) (data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3]);
              if (address < 0xE0 || address > 0xEF)
              {
                Ram[address] = value;
              }

              OnRegisterWritten(address, value);
            }

            break;
          case RC_FWD_WR:
            for (int i = 0; i + 4 <= data.Length; i += 4)
            {
              FirmwareData[(parameter + i / 4) % FirmwareData.Length] =
                (uint) (data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3]);
            }

            break;
          case RC_FWC_WR:
            for (int i = 0; i < data.Length; i++)
            {
              FirmwareCode[(parameter + i) % FirmwareCode.Length] = data[i];
            }

            break;
          default:
            OnCommand(opcode, parameter, data);
            break;
        }
      }
    }

    /// <summary>
    /// A read transaction of length bytes. Other opcodes than RAA/FWD reads get their reply from
    /// the OnCommandRead hook.
    /// </summary>
    public byte[] Read(byte opcode, ushort parameter, int length)
    {
      var reply = new byte[length];
      lock (sync)
      {
        if (opcode == RC_RAA_RD || opcode == RC_FWD_RD)
        {
          var words = opcode == RC_RAA_RD ? Ram : FirmwareData;
          for (int i = 0; i < length; i++)
          {
            reply[i] = (byte) (words[(parameter + i / 4) % words.Length] >> (24 - 8 * (i % 4)));
          }
        }
        else
        {
          OnCommandRead(opcode, parameter, reply);
        }
      }

      return reply;
    }

    /// <summary>
    /// Signals that the front-end data buffer holds a new result; a streaming adapter sends it.
    /// </summary>
    public void PublishFrontendResult()
    {
      lock (sync)
      {
        frontendResults++;
        Monitor.PulseAll(sync);
      }
    }

    /// <summary>
    /// Waits up to timeout ms for a result newer than seen. Returns the front-end data buffer
    /// (FrontendDataBufferLength bytes from 0x80) and moves seen on, or null when none came.
    /// </summary>
    public byte[] WaitForFrontendResult(ref int seen, int timeout)
    {
      lock (sync)
      {
        if (frontendResults == seen && timeout > 0)
        {
          Monitor.Wait(sync, timeout);
        }

        if (frontendResults == seen)
        {
          return null;
        }

        seen = frontendResults;
        return Read(RC_RAA_RD, FrontendDataBuffer, FrontendDataBufferLength);
      }
    }

    /// <summary>
    /// A write of any opcode but RAA/FWD/FWC writes (a remote command such as RC_IF_CLR, RC_SYS_RST
    /// or RC_MT_REQ with its parameter).
    /// </summary>
    partial void OnCommand(byte opcode, ushort parameter, byte[] data);

    /// <summary>
    /// A read of any opcode but RAA/FWD reads; fills reply.
    /// </summary>
    partial void OnCommandRead(byte opcode, ushort parameter, byte[] reply);

    /// <summary>
    /// Called after each word an RAA write stores (remote control and executable registers
    /// included), and for writes to the read-only status/result registers, which are not stored.
    /// </summary>
    partial void OnRegisterWritten(ushort address, uint value);
  }
}
