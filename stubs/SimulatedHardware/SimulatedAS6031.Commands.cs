// Stand-in (simulated hardware): the simulated AS6031's remote commands, executables, system
// status, reset and the VCC/HCC measure tasks.
namespace SimulatedHardware
{
  /// <summary>
  /// Implements the hooks of the core part. Other parts extend the chip through the hooks declared
  /// at the end: remote control words (SHR_RC) and opcodes not handled here.
  /// </summary>
  public partial class SimulatedAS6031
  {
    public const byte RC_TSC_CLR = 0x86;
    public const byte RC_BM_RLS = 0x87;
    public const byte RC_BM_REQ = 0x88;
    public const byte RC_RF_CLR = 0x89;
    public const byte RC_MCT_OFF = 0x8A;
    public const byte RC_MCT_ON = 0x8B;
    public const byte RC_IF_CLR = 0x8D;
    public const byte RC_RD_STATUS = 0x8F;
    public const byte RC_SYS_RST = 0x99;
    public const byte RC_MT_REQ = 0xDA;

    public const ushort CR_WD_DIS = 0xC0;
    public const ushort SHR_EXC = 0xDD;
    public const ushort SHR_RC = 0xDE;
    public const ushort SRR_IRQ_FLAG = 0xE0;
    public const ushort SRR_ERR_FLAG = 0xE1;
    public const ushort SRR_FEP_STF = 0xE2;
    public const ushort SRR_HCC_VAL = 0xE4;
    public const ushort SRR_VCC_VAL = 0xE5;
    public const ushort SRR_MSC_STF = 0xEA;

    public const uint WatchdogDisable = 0x48DBA399;

    /// <summary>
    /// The values the configuration and special-handling registers (0xC0-0xDF) take on a reset.
    /// </summary>
    public uint[] RegisterDefaults { get; } = new uint[0x20];

    /// <summary>
    /// The supply in mV that a VCC measure task finds (SRR_VCC_VAL: 2100 mV + 25 mV per step).
    /// </summary>
    public double SupplyVoltage { get; set; } = 3000;

    /// <summary>
    /// The high speed clock in Hz that a clock calibration finds (SRR_HCC_VAL: 4 low speed clock
    /// periods of 32768 Hz in high speed periods, 16 fractional bits).
    /// </summary>
    public double HighSpeedClock { get; set; } = 4000000;

    /// <summary>
    /// System status: a power-on sets the reset flag.
    /// </summary>
    private bool resetFlag = true;

    private bool measureCycleTimer;

    /// <summary>
    /// The system status byte: MCT_STATE (4), RST_FLAG (6) and ERR_FLAG (7, set while SRR_ERR_FLAG
    /// holds an error); the bus is never busy and measure tasks are done at once (MT_REQ_CTR 0).
    /// </summary>
    public byte SystemStatus
    {
      get
      {
        return (byte) ((measureCycleTimer ? 1 << 4 : 0) | (resetFlag ? 1 << 6 : 0) | (Ram[SRR_ERR_FLAG] != 0 ? 1 << 7 : 0));
      }
    }

    partial void OnCommand(byte opcode, ushort parameter, byte[] data)
    {
      switch (opcode)
      {
        case RC_IF_CLR:
          Ram[SRR_IRQ_FLAG] = 0;
          break;
        case RC_RF_CLR:
          resetFlag = false;
          break;
        case RC_MCT_ON:
          measureCycleTimer = true;
          break;
        case RC_MCT_OFF:
          measureCycleTimer = false;
          break;
        case RC_SYS_RST:
          Reset();
          break;
        case RC_MT_REQ:
          MeasureTasks((byte) parameter);
          break;
        case RC_TSC_CLR:
        case RC_BM_RLS:
        case RC_BM_REQ:
          // Task sequencer and bus master control leave nothing that the code reads back.
          break;
        default:
          OnOtherCommand(opcode, parameter, data);
          break;
      }
    }

    partial void OnCommandRead(byte opcode, ushort parameter, byte[] reply)
    {
      if (opcode == RC_RD_STATUS && reply.Length > 0)
      {
        reply[0] = SystemStatus;
      }
    }

    partial void OnRegisterWritten(ushort address, uint value)
    {
      switch (address)
      {
        case CR_WD_DIS:
          // SRR_MSC_STF.WD_DIS (bit 15) shows the watchdog disabled by its code.
          Ram[SRR_MSC_STF] = value == WatchdogDisable ? Ram[SRR_MSC_STF] | 1u << 15 : Ram[SRR_MSC_STF] & ~(1u << 15);
          break;
        case SHR_EXC:
          // Executables act once and clear themselves: IF_CLR, EF_CLR, FES_CLR.
          if ((value & 1) != 0) Ram[SRR_IRQ_FLAG] = 0;
          if ((value & 2) != 0) Ram[SRR_ERR_FLAG] = 0;
          if ((value & 4) != 0) Ram[SRR_FEP_STF] = 0;
          Ram[SHR_EXC] = 0;
          break;
        case SHR_RC:
          OnRemoteControl(value);
          break;
      }
    }

    /// <summary>
    /// A system reset: the configuration and special-handling registers take their defaults, the
    /// flags and the measure cycle timer are cleared, the reset flag is set.
    /// </summary>
    private void Reset()
    {
      RegisterDefaults.CopyTo(Ram, 0xC0);
      Ram[SRR_IRQ_FLAG] = Ram[SRR_ERR_FLAG] = Ram[SRR_FEP_STF] = 0;
      OnRegisterWritten(CR_WD_DIS, Ram[CR_WD_DIS]);
      measureCycleTimer = false;
      resetFlag = true;
    }

    /// <summary>
    /// EC_MT_REQ bits: VCC (0) measures the supply; TM (5) and HSCC (6) calibrate the high speed
    /// clock and set FEP_STF.HCC_UPD.
    /// </summary>
    private void MeasureTasks(byte tasks)
    {
      if ((tasks & 1) != 0)
      {
        Ram[SRR_VCC_VAL] = (uint) System.Math.Max(0, System.Math.Round((SupplyVoltage - 2100) / 25));
      }

      if ((tasks & (1 << 5 | 1 << 6)) != 0)
      {
        Ram[SRR_HCC_VAL] = (uint) System.Math.Round(HighSpeedClock * 4 / 32768 * 65536);
        Ram[SRR_FEP_STF] |= 1;
      }
    }

    /// <summary>
    /// A word written to SHR_RC (remote control: firmware recall/store/erase, system init/reset).
    /// </summary>
    partial void OnRemoteControl(uint value);

    /// <summary>
    /// Remote command opcodes not handled here, such as RC_FW_CHKSUM.
    /// </summary>
    partial void OnOtherCommand(byte opcode, ushort parameter, byte[] data);
  }
}
