/*
 * Exercises the shared device manager against simulated PicoProg and PicoProg Lite adapters.
 * SimulatedBus raises DeviceChanged synchronously on the test thread, so each test checks the
 * device list, the adapter's memory or a thrown exception as soon as Attach or Remove returns.
 * Devices are looked up by path through Listed. The tests cover listing and zombie state, firmware
 * loading from an Intel HEX file, RAA reads and writes to the chip, and a Lite leaving for its
 * bootloader. Removing an adapter that is not attached returns without an event, so each finally
 * block may repeat a removal the test already made.
 */
using System.IO;
using System.Linq;
using SimulatedHardware;
using TelneVia.Usb;
using Xunit;

namespace TelneVia.Tests
{
  /// <summary>
  /// The adapter jobs on simulated adapters, through PicoProgInterface.SharedDeviceManager. The
  /// manager is process-wide, so every test that uses it joins this collection and removes what it
  /// attached.
  /// </summary>
  [Collection("SharedDeviceManager")]
  public class AdapterTests
  {
    /// <summary>
    /// Looks a device up by its path: null when none is listed, and an exception if two share it.
    /// </summary>
    private static PicoProgInterface Listed(string path)
    {
      // Uuid is compared with the simulated adapter's DevicePath, so a device listed under a path
      // the adapter no longer has is not found.
      return PicoProgInterface.SharedDeviceManager.Devices.SingleOrDefault(d => d.Uuid == path);
    }

    [Fact]
    public void DeviceListFollowsAttachAndRemove()
    {
      var picoProg = new SimulatedPicoProg(new SimulatedAS6031());
      var lite = new SimulatedPicoProgLite(new SimulatedAS6031(), "L1");
      SimulatedBus.Attach(picoProg);
      SimulatedBus.Attach(lite);
      try
      {
        var listed = Assert.IsType<PicoProg>(Listed(picoProg.DevicePath));
        Assert.IsType<PicoProgLite>(Listed(lite.DevicePath));

        // Removal drops the device from the list, but the instance the test still holds stays
        // usable and reports IsZombie.
        SimulatedBus.Remove(picoProg);
        Assert.Null(Listed(picoProg.DevicePath));
        Assert.True(listed.IsZombie);

        // A new attachment gets a new connection token, yet the test expects the manager to hand
        // back the same instance and to be able to open it again.
        SimulatedBus.Attach(picoProg);
        Assert.Same(listed, Listed(picoProg.DevicePath));
        Assert.True(listed.Open());
      }
      finally
      {
        SimulatedBus.Remove(picoProg);
        SimulatedBus.Remove(lite);
      }
    }

    [Fact]
    public void BlankPicoProgGetsTheHexFileAndIsListedProgrammed()
    {
      // The records are Intel HEX: three data bytes 02 00 0C at address 0, an extended linear
      // address record of 0, two bytes AB CD at 0x1000, and the end-of-file record.
      var hex = Path.GetTempFileName();
      // Two data records around an extended address record, which is not data.
      File.WriteAllLines(hex, new[] {":0300000002000CEF", ":020000040000FA", ":02100000ABCD76", ":00000001FF"});
      var blank = new SimulatedPicoProg(new SimulatedAS6031(), true);
      // Read before Attach because the test expects the path to change once the adapter is
      // programmed: the old path drops out of the list and the new one is listed as a PicoProg.
      var blankPath = blank.DevicePath;
      // Set before Attach, so the arrival event finds the file while the adapter is still blank.
      PicoProgInterface.SharedDeviceManager.FirmwarePath = hex;
      try
      {
        SimulatedBus.Attach(blank);
        Assert.Equal(new byte[] {0x02, 0x00, 0x0C}, blank.Memory.Take(3));
        Assert.Equal(new byte[] {0xAB, 0xCD}, blank.Memory.Skip(0x1000).Take(2));
        Assert.Null(Listed(blankPath));
        Assert.IsType<PicoProg>(Listed(blank.DevicePath));
      }
      finally
      {
        SimulatedBus.Remove(blank);
        File.Delete(hex);
      }
    }

    [Fact]
    public void MissingFirmwareFileIsReportedToTheScanAndSettingTheFileProgramsTheAttachedAdapter()
    {
      var hex = Path.GetTempFileName();
      File.WriteAllLines(hex, new[] {":0300000002000CEF", ":00000001FF"});
      var blank = new SimulatedPicoProg(new SimulatedAS6031(), true);
      PicoProgInterface.SharedDeviceManager.FirmwarePath = Path.Combine(Path.GetTempPath(), "missing-firmware.hex");
      try
      {
        // Attach adds the adapter before raising DeviceChanged, so the exception reaches the test
        // while the adapter stays on the bus.
        Assert.Throws<FileNotFoundException>(() => SimulatedBus.Attach(blank));
        Assert.Null(Listed(blank.DevicePath));

        // A cancelled file dialog sets no path: the scan it starts leaves the adapter blank.
        PicoProgInterface.SharedDeviceManager.FirmwarePath = null;
        Assert.Null(Listed(blank.DevicePath));

        // No new attach happens here: setting the path alone must program the adapter that is
        // already attached.
        PicoProgInterface.SharedDeviceManager.FirmwarePath = hex;
        Assert.Equal(new byte[] {0x02, 0x00, 0x0C}, blank.Memory.Take(3));
        Assert.IsType<PicoProg>(Listed(blank.DevicePath));
      }
      finally
      {
        SimulatedBus.Remove(blank);
        File.Delete(hex);
      }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AdapterReachesItsChip(bool isLite)
    {
      var chip = new SimulatedAS6031();
      // Both adapters share one chip but only one is attached. The test expects ActiveInterface
      // 0xF1 to report I2C and the Lite's version bytes 1, 2, 3 to read as "1.2.3".
      var lite = new SimulatedPicoProgLite(chip, "L2") {ActiveInterface = 0xF1, FirmwareVersion = new byte[] {1, 2, 3}};
      var picoProg = new SimulatedPicoProg(chip) {FirmwareVersion = 7};
      SimulatedBus.Attach(isLite ? lite : (object) picoProg);
      try
      {
        var device = Listed(isLite ? lite.DevicePath : picoProg.DevicePath);
        Assert.True(device.Open());
        Assert.Equal(isLite ? "1.2.3" : "7", device.ReadPicoProgFirmwareVersion());
        Assert.Equal(isLite ? PicoProgInterface.IoInterfaceType.I2C : PicoProgInterface.IoInterfaceType.SPI, device.IoType);

        Assert.Equal(ChipType.AS6031, device.GetChipType());
        // This sets SRR_GPI bit 7, which GetChipType is expected to read back.
        chip.IsAS6040 = true;
        Assert.Equal(ChipType.AS6040, device.GetChipType());
        Assert.True(device.TestChipConnection());
        // With every bit of SRR_GPI set, the connection test is expected to fail.
        chip.Ram[SimulatedAS6031.SRR_GPI] = 0xFFFFFFFF;
        Assert.False(device.TestChipConnection());

        // 0x5A is RC_RAA_WR and 0x7A is RC_RAA_RD. The word travels big-endian, and 0xC5 lies
        // outside the read-only range 0xE0 to 0xEF, so it is stored.
        device.Write(0x5A, (ushort) 0xC5, new byte[] {0x12, 0x34, 0x56, 0x78});
        Assert.Equal(0x12345678u, chip.Ram[0xC5]);
        Assert.Equal(new byte[] {0x12, 0x34, 0x56, 0x78}, device.Read(0x7A, (ushort) 0xC5, 4));

        // Longer than one Lite report each way, at an address that takes a two-byte parameter.
        var block = Enumerable.Range(1, 100).Select(i => (byte) i).ToArray();
        // The 100 bytes fill the 25 words 0x100 to 0x118 and come back unchanged.
        device.Write(0x5A, (ushort) 0x100, block);
        Assert.Equal(block, device.Read(0x7A, (ushort) 0x100, 100));
      }
      finally
      {
        SimulatedBus.Remove(lite);
        SimulatedBus.Remove(picoProg);
      }
    }

    [Fact]
    public void LiteInBootloaderModeLeavesTheList()
    {
      var lite = new SimulatedPicoProgLite(new SimulatedAS6031(), "L3");
      SimulatedBus.Attach(lite);
      try
      {
        ((PicoProgLite) Listed(lite.DevicePath)).EnterBootloaderMode();
        // The Lite is expected to leave both the manager's list and the bus itself.
        Assert.Null(Listed(lite.DevicePath));
        Assert.Empty(SimulatedBus.Attached<SimulatedPicoProgLite>());
      }
      finally
      {
        SimulatedBus.Remove(lite);
      }
    }
  }
}
