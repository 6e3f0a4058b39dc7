/*
 * Tests the AS6031 firmware jobs on a simulated chip: reading code and data text files, writing
 * with checksums, recalling, the checksum test, deleting, and exporting the data area. Each test
 * binds its device through Bind with a chosen code range. It passes file contents through the one
 * temporary file, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimulatedHardware;
using TelneVia.Usb;
using Xunit;
using Code = TelneVia.Usb.TelneViaUsbException.ErrorCode;
using Result = TelneVia.Usb.AS6031.FirmwareChecksumTestResult;

namespace TelneVia.Tests
{
  /// <summary>
  /// The AS6031 firmware jobs on a simulated adapter listed by the shared device manager.
  /// </summary>
  [Collection("SharedDeviceManager")]
  public class FirmwareTests : ChipTestBase
  {
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty temporary file.
    /// </summary>
    private readonly string file = Path.GetTempFileName();

    /// <summary>
    /// Attaches a simulated adapter carrying chip, whose firmware code range (SRR_FWU_RNG) is
    /// codeRange bytes, and binds an AS6031 to it.
    /// </summary>
    private AS6031 Bind(SimulatedAS6031 chip, uint codeRange, bool lite = false)
    {
      chip.Ram[0xEC] = codeRange;
      return Bind(chip, lite);
    }

    public override void Dispose()
    {
      // The base cleanup runs before the file is deleted.
      base.Dispose();
      File.Delete(file);
    }

    [Fact]
    public void LoadFirmwareFilesReadTheirTextFormats()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip, 6);
      // Only the hex after the first colon counts, and the offset before it is not read.
      File.WriteAllLines(file, new[] {"// code 0000: FF", "0000: 01 02 // 03", "no colon 04", "0010:0A0B", "0001: 0C"});
      // Lines starting with //, text after //, and the line without a colon add nothing. Bytes are
      // appended in file order whatever the offset, and are zero-padded to the 6-byte range: 1, 2,
      // 0A, 0B, 0C, 0.
      Assert.Equal(new byte[] {1, 2, 0x0A, 0x0B, 0x0C, 0}, device.LoadFirmwareUserCodeFile(file));
      chip.Ram[0xEC] = 4;
      // The status register is reloaded so the device sees the new 4-byte range, and the same file
      // is then cut to 4 bytes.
      device.StatusResultRegister.Reload();
      Assert.Equal(new byte[] {1, 2, 0x0A, 0x0B}, device.LoadFirmwareUserCodeFile(file));

      File.WriteAllLines(file, new[] {"org FW_DATA_CONTENT", " EQUAL 0x0000002a\t; [0x000] A", "; equal 0x11111111", "equal 0xDEADBEEF"});
      // Each equal word becomes four big-endian bytes (0x2A gives 0, 0, 0, 2A). Case and leading
      // spaces don't matter, and the line starting with ; is skipped.
      Assert.Equal(new byte[] {0, 0, 0, 0x2A, 0xDE, 0xAD, 0xBE, 0xEF}, device.LoadFirmwareUserDataFile(file));
      File.WriteAllLines(file, new[] {"org FW_DATA_CONTENT"}.Concat(Enumerable.Repeat("equal 0x01020304", 121)));
      // 121 words would be 484 bytes, but the result stops at 120 words, 480 bytes.
      Assert.Equal(480, device.LoadFirmwareUserDataFile(file).Length);

      File.WriteAllLines(file, new[] {"org ROM_ADD_CFG", "equal 0x00000001"});
      // A data file whose org is not FW_DATA_CONTENT is refused.
      Assert.Equal(Code.INVALID_FIRMWARE_DATA_FILE, Assert.Throws<TelneViaUsbException>(() => device.LoadFirmwareUserDataFile(file)).Code);
    }

    [Fact]
    public void WriteFirmwareStoresCodeAndDataAndRecallBringsThemBack()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip, 0x60, lite: true);
      var code = Enumerable.Range(0, 0x60).Select(i => (byte) (i * 7)).ToArray();
      var data = new byte[] {0x11, 0x22, 0x33, 0x44, 0xA0, 0xB0, 0xC0, 0xD0};

      Assert.Equal(Result.OK, device.WriteFirmware(code, data, false));
      // Only the code from byte 32 on is compared, 0x60 - 32 = 0x40 bytes.
      Assert.Equal(code.Skip(32), chip.StoredFirmwareCode.Skip(32).Take(0x40));
      // The stored data starts with the byte sum of the code from byte 32 on and the byte sum of
      // the data (0x11+0x22+0x33+0x44+0xA0+0xB0+0xC0+0xD0 = 0x38A), then the data as big-endian
      // words, then a zero.
      var words = new uint[] {(uint) code.Skip(32).Sum(b => b), (uint) data.Sum(b => b), 0x11223344, 0xA0B0C0D0, 0};
      Assert.Equal(words, chip.StoredFirmwareData.Take(5));

      Array.Clear(chip.FirmwareCode, 0, 0x60);
      Array.Clear(chip.FirmwareData, 0, 5);
      // The working copies were cleared above, so only the recall calls can bring the stored
      // values back.
      device.RecallFirmwareCode();
      device.RecallFirmwareData();
      Assert.Equal(code.Skip(32), chip.FirmwareCode.Skip(32).Take(0x40));
      Assert.Equal(words, chip.FirmwareData.Take(5));
    }

    [Fact]
    public void WriteFirmwareRefusesWrongSizesAndArguments()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip, 0x40);
      Action<Code, byte[], byte[], bool> refused = (expected, code, data, withLock) =>
        Assert.Equal(expected, Assert.Throws<TelneViaUsbException>(() => device.WriteFirmware(code, data, withLock)).Code);

      // One byte more than the 0x40 code range.
      refused(Code.INVALID_FIRMWARE_CODE, new byte[0x41], null, false);
      refused(Code.INVALID_FIRMWARE_DATA, null, new byte[473], false);
      // Giving neither code nor data, or locking while writing code alone, is refused.
      refused(Code.INVALID_FIRMWARE_OPERATION, null, null, false);
      refused(Code.INVALID_FIRMWARE_OPERATION, new byte[0x40], null, true);
    }

    [Fact]
    public void ChecksumTestFindsAChangedByteAndDeleteErases()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip, 0x40);
      var code = Enumerable.Repeat((byte) 0x5A, 0x40).ToArray();
      var data = new byte[] {1, 2, 3, 4};
      Assert.Equal(Result.OK, device.WriteFirmware(code, data, false));

      // A changed stored code byte shows when only the data is written again.
      chip.StoredFirmwareCode[40] ^= 0x80;
      Assert.Equal(Result.FWCU_CS_ERR, device.WriteFirmware(null, data, false));

      Assert.Equal(Result.OK, device.DeleteFirmware());
      // Deleting zeroes both stored areas.
      Assert.True(chip.StoredFirmwareCode.All(b => b == 0) && chip.StoredFirmwareData.All(w => w == 0));

      // Once locked, the stored firmware stays and differs from what is written next.
      Assert.Equal(Result.OK, device.WriteFirmware(code, data, true));
      // Both mismatch flags come back together in one result.
      Assert.Equal(Result.CODE_CHECKSUM_MISMATCH | Result.DATA_CHECKSUM_MISMATCH, device.WriteFirmware(Enumerable.Repeat((byte) 1, 0x40).ToArray(), new byte[] {9}, false));
    }

    [Fact]
    public void SaveFWDUAsLegacyDatWritesTheDataArea()
    {
      var device = Bind(new SimulatedAS6031(), 0x40);
      device.Firmware.DataUser.Data.Add(new AS6031.FirmwareDataUserMemory.FirmwareDataUserItem {Value = 0x2A, DisplayName = "TOF_RATE_INIT"});
      device.Firmware.DataUser.Data.Add(new AS6031.FirmwareDataUserMemory.FirmwareDataUserItem {Value = 0xDEADBEEF, DisplayName = "FHL_UD_INIT"});
      device.SaveFWDUAsLegacyDat(file);

      var lines = File.ReadAllLines(file);
      Assert.StartsWith("org FW_DATA_CONTENT", lines[0]);
      Assert.Equal("equal 0xDEADBEEF\t; [0x001] FHL_UD_INIT", lines[2]);
      // The exported file loads back into the same big-endian bytes.
      Assert.Equal(new byte[] {0, 0, 0, 0x2A, 0xDE, 0xAD, 0xBE, 0xEF}, device.LoadFirmwareUserDataFile(file));
    }
  }
}
