/*
 * Drives the AS6031 chip jobs against SimulatedAS6031 instances bound through ChipTestBase, which
 * attaches an adapter, opens it and initializes the device. Each test first presets chip words in
 * Ram or RegisterDefaults, then calls the device API and checks both the device's view and the
 * chip's Ram. The assertions therefore tie register names to addresses, such as CR_USM_OPT at
 * 0xC3, CR_TPM at 0xC7, SHR_TOF_RATE at 0xD0 and SHR_ZCD_FHL_U at 0xDA. The tests cover init and
 * commit, chip control commands, session save and load, custom flag facades and the legacy cfg
 * export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SimulatedHardware;
using TelneVia.Usb;
using TelviTia.Data;
using Xunit;

namespace TelneVia.Tests
{
  /// <summary>
  /// The AS6031 chip jobs, each on a simulated adapter listed by the shared device manager.
  /// </summary>
  [Collection("SharedDeviceManager")]
  public class ChipTests : ChipTestBase
  {
    [Fact]
    public void InitReadsTheChipAndCommitWritesIt()
    {
      var chip = new SimulatedAS6031();
      // Word 0xFF is expected to come back as the serial number.
      chip.Ram[0xFF] = 0x00C0FFEE;
      chip.Ram[0xC3] = 0x12345678;
      chip.Ram[0xC4] = (uint) AS6031.InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS;
      chip.Ram[0xD0] = 5;
      // 0xEC is SRR_FWU_RNG.
      chip.Ram[0xEC] = 0x1E0;
      // A clock calibrated marginally below the nominal 7.733248 MHz.
      chip.Ram[0xE4] = 7700000 * 8;

      var device = Bind(chip);
      device.ReloadSerialNumber();

      Assert.Equal(ChipType.AS6031, device.ChipType);
      Assert.Equal(0x00C0FFEEu, device.SerialNumber);
      Assert.Equal(0x12345678u, device.ConfigurationRegister.CR_USM_OPT);
      Assert.Equal(AS6031.InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS, device.ConfigurationRegister.CR_IEH);
      Assert.Equal(5u, device.SpecialHandlingRegister.SHR_TOF_RATE);
      Assert.Equal(0x1E0u, device.StatusResultRegister.SRR_FWU_RNG);
      // The simulator's HCC_VAL equals clock × 4 / 32768 × 65536, that is clock × 8, so the preset
      // word stands for 7.7 MHz, and the guess is expected to be 8 MHz.
      Assert.Equal(8000000u, device.GuessedHSOFrequency);
      // Enums read only as many bytes as their type holds.
      Assert.Equal(AS6031.SystemStatus.RST_FLAG, new byte[] { (byte) AS6031.SystemStatus.RST_FLAG, 0xFF, 0xFF, 0xFF }.ToEnum<AS6031.SystemStatus>());
      // Two bytes are read big-endian, giving 0x00E3, which is SRR_GPI.
      Assert.Equal(AS6031.StatusResultRegisterAddress.SRR_GPI, new byte[] { 0x00, 0xE3, 0xFF }.ToEnum<AS6031.StatusResultRegisterAddress>());
      Assert.False(device.ConfigurationRegister.IsDirty);

      device.ConfigurationRegister.CR_TPM = 0x00010ABC;
      Assert.True(device.ConfigurationRegister.IsDirty);
      // Only CR_TPM changed, so after the commit 0xC3 must still hold its initial value.
      device.ConfigurationRegister.Commit();
      device.SpecialHandlingRegister.SHR_ZCD_FHL_U = 77;
      // Commit with a member name writes only that register.
      device.SpecialHandlingRegister.Commit(nameof(AS6031.SpecialHandlingRegisterMemory.SHR_ZCD_FHL_U));
      Assert.Equal(0x00010ABCu, chip.Ram[0xC7]);
      Assert.Equal(0x12345678u, chip.Ram[0xC3]);
      Assert.Equal(77u, chip.Ram[0xDA]);
      Assert.False(device.ConfigurationRegister.IsDirty);

      chip.Ram[0xE1] = (uint) AS6031.ErrorFlags.EF_TOF_TMO;
      device.StatusResultRegister.ReloadErrorFlags();
      Assert.Equal(AS6031.ErrorFlags.EF_TOF_TMO, device.StatusResultRegister.SRR_ERR_FLAG);
      // ERR_FLAG comes from the nonzero SRR_ERR_FLAG, and RST_FLAG from the power-on value of the
      // chip's reset flag.
      Assert.Equal(AS6031.SystemStatus.ERR_FLAG | AS6031.SystemStatus.RST_FLAG, device.ReloadSystemStatus());
    }

    [Fact]
    public void ChipControlSendsItsCommandsAndShowsWhatComesBack()
    {
      var chip = new SimulatedAS6031 { SupplyVoltage = 3300, HighSpeedClock = 8000000 };
      // Index 6 of RegisterDefaults is address 0xC6, so a reset turns the 0xFFFF written below
      // back into 0x1000.
      chip.RegisterDefaults[0x06] = 0x1000;
      var device = Bind(chip, lite: true);

      device.DisableWatchdog();
      Assert.Equal((uint) AS6031.Watchdog.WatchdogDisable, chip.Ram[0xC0]);
      Assert.False(device.WatchdogStatus);

      // A reset brings the defaults back, and a disabled watchdog stays disabled.
      chip.Ram[0xC6] = 0xFFFF;
      device.ClearSystemStatusResetFlag();
      // The chip's reset copies RegisterDefaults, whose entry for 0xC0 is 0. The watchdog code
      // found at 0xC0 afterwards must therefore be written again by the device, which leaves its
      // configuration dirty.
      device.SystemReset();
      Assert.Equal(0x1000u, chip.Ram[0xC6]);
      Assert.Equal((uint) AS6031.Watchdog.WatchdogDisable, chip.Ram[0xC0]);
      Assert.True(device.ConfigurationRegister.IsDirty);
      // The reset flag was cleared just before, so RST_FLAG here can only come from the reset.
      Assert.Equal(AS6031.SystemStatus.RST_FLAG, device.Status);

      device.EnableWatchdog();
      Assert.True(device.WatchdogStatus);
      device.ClearSystemStatusResetFlag();
      chip.Ram[0xE1] = (uint) AS6031.ErrorFlags.EF_AM_TMO;
      Assert.Equal(AS6031.SystemStatus.ERR_FLAG, device.ReloadSystemStatus());
      // After this the status is 0: the reset flag is already clear, the error flag is now gone
      // and the measure cycle timer is off.
      device.ClearSystemStatusErrorFlag();
      Assert.Equal((AS6031.SystemStatus) 0, device.ReloadSystemStatus());

      // The chip stores (3300 − 2100) / 25 = 48, and the reading is expected to convert that back
      // to 3300 mV.
      Assert.Equal(3300, device.ReloadVCCVoltage());
      // 8 MHz is stored as 64,000,000 in HCC_VAL, and the result is also expected in HCC.
      Assert.Equal(8000000, device.CalibrateHSC());
      Assert.Equal(8000000, device.HCC);

      chip.Ram[0xD8] = 0x11223344;
      // The test expects the probe word at 0xD8 to be restored after the communication test.
      Assert.True(device.TestCommunication());
      Assert.Equal(0x11223344u, chip.Ram[0xD8]);
    }

    [Fact]
    public void SessionSavesLoadsPeeksAndRefusesAnotherChipType()
    {
      var first = new SimulatedAS6031();
      first.Ram[0xC3] = 0xA5A5;
      first.Ram[0xC5] = 0x101;
      first.Ram[0xD1] = 42;
      var source = Bind(first);
      // The 0.5 here is expected to scale the raw word: the raw value 8 at 0x10 on the second chip
      // must read as 4.0 after the load.
      source.CustomMemoryMonitor.Add(new AS6031.DWord(source, 0x10, 1, "VOLUME", "Volume", "", 0.5, "l"));
      source.Firmware.CodeUser.Data.Add(0x5C);
      source.Firmware.DataUser.Data.Add(new AS6031.FirmwareDataUserMemory.FirmwareDataUserItem { Value = 9, DisplayName = "N" });
      var file = Path.GetTempFileName();
      // With CFMM turned off, Peek must report that part as absent while reporting every other
      // part as present.
      new Session(source, file).Save(new Session.SessionSettings { CFMM = false });

      var second = new SimulatedAS6031();
      second.Ram[0x10] = 8;
      var target = Bind(second);
      var session = new Session(target, file);
      // A null-omitting serialization elsewhere leaves its converter registered for the load.
      Assert.Equal(Json.serialize(ChipType.AS6031), Json.serialize(ChipType.AS6031, true));
      var peek = session.Peek();
      Assert.True(peek.FWC && peek.FWD && peek.CR && peek.SHR && peek.CMM);
      Assert.False(peek.CFMM);

      Assert.True(session.Load());
      // The load is expected to change only the device's copies, so both commits are needed before
      // the chip's Ram is compared.
      target.ConfigurationRegister.Commit();
      target.SpecialHandlingRegister.Commit();
      // This compares the words 0xC0 to 0xCE.
      Assert.Equal(first.Ram.Skip(0xC0).Take(15), second.Ram.Skip(0xC0).Take(15));
      Assert.Equal(42u, second.Ram[0xD1]);
      Assert.Equal(new byte[] { 0x5C }, target.Firmware.CodeUser.Data);
      var item = Assert.Single(target.Firmware.DataUser.Data);
      Assert.Equal((9u, "N"), (item.Value, item.DisplayName));
      target.CustomMemoryMonitor.Reload();
      var word = Assert.Single(target.CustomMemoryMonitor.GetItems());
      Assert.Equal(0x10, word.Address);
      Assert.Equal("Volume", word.DisplayName);
      Assert.Equal(4.0, word.CalculatedValue);

      // Setting IsAS6040 sets bit 7 of SRR_GPI, so the bound device identifies as another chip
      // type and Load must refuse the file.
      var other = new SimulatedAS6031 { IsAS6040 = true };
      var ex = Assert.Throws<TelneViaUsbException>(() => new Session(Bind(other), file).Load());
      Assert.Equal(TelneViaUsbException.ErrorCode.SESSION_CHIP_TYPE_MISMATCH, ex.Code);
      File.Delete(file);
    }

    [Fact]
    public void CustomFlagsFollowTheirRegister()
    {
      var chip = new SimulatedAS6031();
      // This is bit 3 of word 0x30, the bit that facades with Number 3 read.
      chip.Ram[0x30] = 1 << 3;
      var device = Bind(chip);
      var facade = device.CustomFlagsFacade.Create();
      var raised = new List<string>();
      facade.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
      // Leaving register 0x27 and joining 0x30 each tell the bound values.
      facade.RegisterAddress = 0x30;
      Assert.Equal(2, raised.Count(n => n == "RegisterName"));
      raised.Clear();
      facade.Number = 3;
      Assert.Contains("Value", raised);

      var shared = device.CustomFlagsFacade.Create();
      shared.RegisterAddress = 0x30;
      shared.Number = 3;
      // Two facades on the same register and bit share one monitor entry.
      Assert.Equal(1, device.CustomFlagsMemoryMonitor.Length);

      raised.Clear();
      device.CustomFlagsFacade.Reload();
      Assert.True(facade.Value);
      Assert.True(shared.Value);
      Assert.Contains("Value", raised);

      raised.Clear();
      // InterpretAs on one facade changes the Value both show. Yet the commit below still writes
      // bit 3 set, so the held register word does not change with it.
      shared.InterpretAs = false;
      Assert.False(facade.Value);
      Assert.Contains("Value", raised);

      chip.Ram[0x30] = 0;
      // The commit writes the monitor's held word rather than the chip's current 0.
      device.CustomFlagsMemoryMonitor.Commit();
      Assert.Equal(1u << 3, chip.Ram[0x30]);

      // Clearing the list releases the register its facades held.
      device.CustomFlagsFacade.Clear();
      Assert.Equal(0, device.CustomFlagsMemoryMonitor.Length);

      // Facades that nobody disposes are finalized without throwing and release their register.
      // The group is followed through the finalizers: its registers keep the facades alive.
      WeakReference group = null;
      // The facades are built on another thread so that no reference to them stays on this
      // thread's stack. The weak reference tracks resurrection, so the group stays reachable while
      // the finalizers run.
      var thread = new Thread(() =>
      {
        var memoryGroup = new AS6031.Memory.MemoryGroup(device);
        group = new WeakReference(memoryGroup, true);
        new AS6031.CustomFlagFacade(memoryGroup) { RegisterAddress = 0x41, Number = 7 };
        new AS6031.CustomFlagFacade(memoryGroup) { RegisterAddress = 0x41, Number = 1 };
      });
      thread.Start();
      thread.Join();
      GC.Collect();
      GC.WaitForPendingFinalizers();
      Assert.Equal(0, ((AS6031.Memory.MemoryGroup) group.Target).Length);
    }

    [Fact]
    public void SaveConfigAsLegacyCfgWritesTheRegisters()
    {
      var chip = new SimulatedAS6031();
      chip.Ram[0xC3] = 0xCAFE0001;
      chip.Ram[0xDB] = 0x2A;
      var device = Bind(chip);
      var file = Path.GetTempFileName();
      device.SaveConfigAsLegacyCfg(file);

      var lines = File.ReadAllLines(file);
      File.Delete(file);
      Assert.StartsWith("org ROM_ADD_CFG", lines[0]);
      // The file is a header line followed by 20 register lines of the form "equal 0x%08X", a tab,
      // then "; [address] name". 0xC3 is the fifth line and 0xDB the last.
      Assert.Equal(21, lines.Length);
      Assert.Equal("equal 0xCAFE0001\t; [0xC3] CR_USM_OPT", lines[4]);
      Assert.Equal("equal 0x0000002A\t; [0xDB] SHR_ZCD_FHL_D", lines[20]);
    }
  }
}
