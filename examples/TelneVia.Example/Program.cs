/*
 * Puts a simulated PicoProg and a simulated PicoProg Lite, each carrying a simulated AS6031 (the
 * Lite's flagged as AS6040), on SimulatedBus, then walks the shared device manager's list, opening
 * each adapter, querying it and doing a register write and read-back. It then removes and
 * re-attaches the PicoProg to show the listed count, wraps that adapter in an AS6031 driver found
 * by its device path, and drives configuration, status reads and one measurement cycle whose
 * results are planted directly in the simulated chip's RAM.
 */
using System;
using System.Linq;
using SimulatedHardware;
using TelneVia.Usb;

namespace TelneVia.Example
{
  /// <summary>
  /// Attaches simulated adapters and shows the library's jobs on them.
  /// </summary>
  public static class Program
  {
    public static void Main()
    {
      var picoProg = new SimulatedPicoProg(new SimulatedAS6031());
      var lite = new SimulatedPicoProgLite(new SimulatedAS6031 {IsAS6040 = true}, "PPL-0001");
      SimulatedBus.Attach(picoProg);
      SimulatedBus.Attach(lite);

      var devices = PicoProgInterface.SharedDeviceManager.Devices;
      Console.WriteLine($"Adapters listed: {devices.Count}");
      // ToList iterates over a copy, so the loop is unaffected if the manager's list changes while
      // the adapters are opened.
      foreach (var device in devices.ToList())
      {
        device.Open();
        Console.WriteLine($"{device.Type} at {device.Uuid}");
        Console.WriteLine($"  firmware version: {device.ReadPicoProgFirmwareVersion()}");
        Console.WriteLine($"  interface: {device.IoType}");
        Console.WriteLine($"  chip: {device.GetChipType()}, connected: {device.TestChipConnection()}");
        device.Write(0x5A, (ushort) 0xC5, new byte[] {0x12, 0x34, 0x56, 0x78});
        // The write uses opcode 0x5A and the read-back uses 0x7A at the same address 0xC5.
        Console.WriteLine($"  CR_CPM written 12345678, read back {device.Read(0x7A, (ushort) 0xC5, 4).ToUInt32():X8}");
      }

      SimulatedBus.Remove(picoProg);
      Console.WriteLine($"PicoProg removed: {devices.Count} listed");
      SimulatedBus.Attach(picoProg);
      Console.WriteLine($"PicoProg attached again: {devices.Count} listed");

      picoProg.Chip.Ram[0xFF] = 0x00C0FFEE;
      // Single throws unless exactly one listed device has the PicoProg's current device path as
      // its Uuid.
      var chip = new AS6031(devices.Single(d => d.Uuid == picoProg.DevicePath));
      chip.Init();
      Console.WriteLine($"AS6031 on the PicoProg: {chip.ChipType}, serial {chip.ReloadSerialNumber():X8}");
      chip.ConfigurationRegister.CR_USM_OPT = 0xCAFE;
      chip.ConfigurationRegister.Commit();
      Console.WriteLine($"  CR_USM_OPT committed, the chip holds {picoProg.Chip.Ram[0xC3]:X8}");
      Console.WriteLine($"  system status: {chip.ReloadSystemStatus()}, VCC {chip.ReloadVCCVoltage()} mV, HCC {chip.CalibrateHSC()} Hz");

      // One measurement cycle: first hits 16.5 and 16 periods, amplitudes between the calibration words.
      Console.WriteLine($"  measurement setup valid: {chip.SetupMeasurement(false)}, forced: {chip.SetupMeasurement(true)}");
      Console.WriteLine($"  measurement started: {chip.StartMeasurement()}");
      var ram = picoProg.Chip.Ram;
      ram[0x88] = 0x108000;
      ram[0x92] = 0x100000;
      ram[0x83] = 0xC80000;
      ram[0x87] = 0x640000;
      ram[0x82] = 0x960000;
      // The results are written straight into the simulated RAM first, and FinishCycle with these
      // update flags then ends the cycle before MeasurementUpdate is called.
      picoProg.Chip.FinishCycle(SimulatedAS6031.US_U_UPD | SimulatedAS6031.US_D_UPD | SimulatedAS6031.US_TOF_UPD | SimulatedAS6031.US_AM_UPD | SimulatedAS6031.US_AMC_UPD);
      Console.WriteLine($"  update: {chip.MeasurementUpdate()}, TOF_0 up {chip.FrontendDataBufferTOF.FDB_US_TOF_0_U} ns, down {chip.FrontendDataBufferTOF.FDB_US_TOF_0_D} ns, AM up {chip.FrontendDataBufferAM.AM_U_V} mV");
      chip.StopMeasurement();
      Console.WriteLine($"  measurement stopped, running: {chip.MeasurementIsRunning}");
    }
  }
}
