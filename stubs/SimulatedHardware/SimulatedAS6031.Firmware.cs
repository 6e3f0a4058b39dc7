// Stand-in (simulated hardware): the simulated AS6031's stored firmware code and data, their
// recall, store and erase through the remote control word, and the firmware checksum test.
using System;

namespace SimulatedHardware
{
  /// <summary>
  /// FirmwareCode and FirmwareData are the working copies that the FWC/FWD opcodes write; the
  /// stored (non-volatile) copies stand behind them. A remote control word in SHR_RC acts only
  /// while SHR_RC_RLS holds the firmware release code, and both words clear themselves after it:
  /// a recall copies stored to working, a store working to stored, an erase clears the stored
  /// copies, and a store with lock stores both and refuses every later store and erase. Each of
  /// them ends with FW_TRANS_FNS, RC_FW_CHKSUM with CHKSUM_FNS (each set in SRR_IRQ_FLAG while
  /// CR_IEH enables it).
  /// </summary>
  public partial class SimulatedAS6031
  {
    public const byte RC_FW_CHKSUM = 0xB8;

    public const ushort CR_IEH = 0xC4;
    public const ushort SHR_GPO = 0xD3;
    public const ushort SHR_RC_RLS = 0xDF;
    public const ushort SRR_FWU_RNG = 0xEC;

    public const uint RC_RLS_1_FIRMWARE = 0x50F5B8CA;

    /// <summary>
    /// SHR_RC bits.
    /// </summary>
    public const uint FW_STORE_ALL = 1 << 16, FW_STORE_LOCK = 1 << 17, FW_ERASE = 1 << 18,
      FWC_RECALL = 1 << 19, FWD_RECALL = 1 << 20, FWC_STORE = 1 << 21, FWD_STORE = 1 << 22;

    private const uint IRQ_EN_TRANS_FNS = 1 << 17, IRQ_EN_CHKSUM_FNS = 1 << 19, FW_TRANS_FNS = 1 << 1,
      CHKSUM_FNS = 1 << 3, FWCU_CS_ERR = 1 << 12, FWDU_CS_ERR = 1 << 13;

    /// <summary>
    /// The code checksum covers the code bytes from 32 (after the header) up to SRR_FWU_RNG; the
    /// data checksum the user data words 2 to 119 (472 bytes). Both are plain byte sums, kept in
    /// data words 0 and 1.
    /// </summary>
    public const int CodeHeaderLength = 32, FirmwareDataUserWords = 118;

    /// <summary>
    /// The stored (non-volatile) firmware code.
    /// </summary>
    public byte[] StoredFirmwareCode { get; } = new byte[0x10000];

    /// <summary>
    /// The stored (non-volatile) firmware data words.
    /// </summary>
    public uint[] StoredFirmwareData { get; } = new uint[0x100];

    public bool FirmwareLocked { get; private set; }

    partial void OnRemoteControl(uint value)
    {
      const uint firmware = FW_STORE_ALL | FW_STORE_LOCK | FW_ERASE | FWC_RECALL | FWD_RECALL | FWC_STORE | FWD_STORE;
      if ((value & firmware) == 0 || Ram[SHR_RC_RLS] != RC_RLS_1_FIRMWARE)
      {
        return;
      }

      if (!FirmwareLocked)
      {
        if ((value & FW_ERASE) != 0)
        {
          Array.Clear(StoredFirmwareCode, 0, StoredFirmwareCode.Length);
          Array.Clear(StoredFirmwareData, 0, StoredFirmwareData.Length);
        }

        if ((value & (FWC_STORE | FW_STORE_ALL | FW_STORE_LOCK)) != 0) FirmwareCode.CopyTo(StoredFirmwareCode, 0);
        if ((value & (FWD_STORE | FW_STORE_ALL | FW_STORE_LOCK)) != 0) FirmwareData.CopyTo(StoredFirmwareData, 0);
        FirmwareLocked = (value & FW_STORE_LOCK) != 0;
      }

      if ((value & FWC_RECALL) != 0) StoredFirmwareCode.CopyTo(FirmwareCode, 0);
      if ((value & FWD_RECALL) != 0) StoredFirmwareData.CopyTo(FirmwareData, 0);
      Ram[SHR_RC] = Ram[SHR_RC_RLS] = 0;
      RaiseInterrupt(IRQ_EN_TRANS_FNS, FW_TRANS_FNS);
    }

    /// <summary>
    /// RC_FW_CHKSUM: sums the stored code and data and sets SHR_GPO.FWCU_CS_ERR and FWDU_CS_ERR
    /// where a sum differs from its stored checksum.
    /// </summary>
    partial void OnOtherCommand(byte opcode, ushort parameter, byte[] data)
    {
      if (opcode != RC_FW_CHKSUM)
      {
        return;
      }

      uint code = 0, userData = 0;
      for (int i = CodeHeaderLength; i < Math.Min(Ram[SRR_FWU_RNG], (uint) StoredFirmwareCode.Length); i++)
      {
        code += StoredFirmwareCode[i];
      }

      for (int i = 2; i < 2 + FirmwareDataUserWords; i++)
      {
        uint word = StoredFirmwareData[i];
        userData += (word >> 24) + (word >> 16 & 0xFF) + (word >> 8 & 0xFF) + (word & 0xFF);
      }

      Ram[SHR_GPO] = Ram[SHR_GPO] & ~(FWCU_CS_ERR | FWDU_CS_ERR)
        | (code != StoredFirmwareData[0] ? FWCU_CS_ERR : 0)
        | (userData != StoredFirmwareData[1] ? FWDU_CS_ERR : 0);
      RaiseInterrupt(IRQ_EN_CHKSUM_FNS, CHKSUM_FNS);
    }

    /// <summary>
    /// Sets flag in SRR_IRQ_FLAG when CR_IEH holds its enable bit.
    /// </summary>
    private void RaiseInterrupt(uint enable, uint flag)
    {
      if ((Ram[CR_IEH] & enable) != 0)
      {
        Ram[SRR_IRQ_FLAG] |= flag;
      }
    }
  }
}
