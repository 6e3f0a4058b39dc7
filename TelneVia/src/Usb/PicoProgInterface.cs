/*
 * Defines the abstract adapter contract and the shared DeviceManager that finds adapters on the
 * bus. Each scan first adds UniProg adapters found by VID/PID through LibUsbDotNet, then Lite
 * adapters from HidLite enumeration, and last loads firmware into blank adapters. Identity is the
 * Uuid, the system path of the device. A path that matches a known instance revives it if it is a
 * zombie, and FindMissingDevices returns the known instances whose path no longer shows up. One
 * DeviceManager is shared through a lazily created static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using TelneVia.Usb;

namespace TelneVia.Usb
{
  public abstract class PicoProgInterface : DeviceProxyInterface
  {
    public sealed class DeviceManager : DeviceManager<PicoProgInterface>
    {
      /// <summary>
      /// The three ids share a vendor id; blank adapters (0x100A) only receive firmware and are
      /// never added to Devices.
      /// </summary>
      private static UsbId UsbId_PICOPROG_BLANK =
        new UsbId(0x194E, 0x100A);

      private static UsbId UsbId_PICOPROG_UNIPROG =
        new UsbId(0x194E, 0x1010);

      private static UsbId UsbId_PICOPROG_LITE =
        new UsbId(0x194E, 0x1014);

      private string firmwarePath;

      /// <summary>
      /// Setting it scans again, so that blank adapters already attached receive the firmware.
      /// </summary>
      public string FirmwarePath
      {
        get { return firmwarePath; }
        set
        {
          firmwarePath = value;
          ScanAttachedDevices();
        }
      }

      /// <summary>
      /// Each blank adapter whose Device is not null gets a PicoProg that downloads FirmwarePath
      /// and closes itself; none of these is kept in Devices.
      /// </summary>
      private void InitBlankPicoProgDevices()
      {
        var BlankDevices = UsbDevice.AllDevices.FindAll(
          new UsbDeviceFinder(UsbId_PICOPROG_BLANK.VendorId, UsbId_PICOPROG_BLANK.ProductId));
        foreach (UsbRegistry BlankDevice in BlankDevices)
        {
          var uDevice = BlankDevice.Device;
          if (uDevice != null)
          {
            var pp = new PicoProg(uDevice);
            // A null or bad FirmwarePath makes the file read throw out of AddNewDevices; setting
            // FirmwarePath scans again.
            pp.DownloadFirmwareToPicoProg(FirmwarePath);
          }
        }
      }

      /// <summary>
      /// For each UniProg adapter whose Device is not null, every known instance with the same path
      /// is checked: a zombie gets the new handle through Revive, while a live one keeps its own
      /// handle and the new one is closed. An unknown path gets a new PicoProg, which joins Devices
      /// only if Open succeeds; exceptions there are swallowed, so a failing adapter is just left
      /// out.
      /// </summary>
      private void AddPicoProgDevices()
      {
        var UniprogDevicesList = UsbDevice.AllDevices.FindAll(
          new UsbDeviceFinder(UsbId_PICOPROG_UNIPROG.VendorId, UsbId_PICOPROG_UNIPROG.ProductId));
        foreach (UsbRegistry UniprogDevice in UniprogDevicesList)
        {
          var booCont = false;
          var uDevice = UniprogDevice.Device;
          if (uDevice != null)
          {
            foreach (PicoProgInterface device in Devices.Concat(Zombies))
            {
              if (device.Uuid.Equals(UniprogDevice.DevicePath))
              {
                booCont = true;
                if (device.IsZombie)
                {
                  device.Revive(uDevice);
                }
                else
                {
                  uDevice.Close();
                }
              }
            }

            if (!booCont)
            {
              try
              {
                PicoProg pp = new PicoProg(uDevice);
                if (pp.Open())
                {
                  Devices.Add(pp);
                }
              }
              catch
              {
              }
            }
          }
        }
      }

      /// <summary>
      /// Same matching for Lite adapters, except that only the first instance with the path is
      /// considered and nothing is done with the new handle when that instance is live.
      /// </summary>
      private void AddPicoProgLiteDevices()
      {
        List<HidLite> hidDevices = HidLite.Enumerate(UsbId_PICOPROG_LITE); //User-enabled devices Usage Page=0xFFA0
        foreach (var hidDevice in hidDevices)
        {
          var booCont = false;
          foreach (PicoProgInterface device in Devices.Concat(Zombies))
          {
            if (device.Uuid.Equals(hidDevice.Path))
            {
              booCont = true;
              if (!device.IsZombie)
              {
                break;
              }

              device.Revive(hidDevice);
              break;
            }
          }

          if (!booCont)
          {
            try
            {
              PicoProgLite pp = new PicoProgLite(hidDevice);
              if (pp.Open())
              {
                Devices.Add(pp);
              }
            }
            catch
            {
            }
          }
        }
      }

      /// <summary>
      /// Blank adapters come last, so a missing firmware file, which throws out of here, does not
      /// keep the other adapters off the list.
      /// </summary>
      protected override void AddNewDevices()
      {
        AddPicoProgDevices();
        AddPicoProgLiteDevices();
        InitBlankPicoProgDevices();
      }

      /// <summary>
      /// Removes from activeDevices, in place, every instance whose path is still enumerated as a
      /// Lite or UniProg adapter, and returns that same list, so what remains is missing. With A
      /// and B active and only A plugged in, the result is [B]. Iterating over ToArray copies keeps
      /// the removals from breaking the enumeration.
      /// </summary>
      protected override List<PicoProgInterface> FindMissingDevices(List<PicoProgInterface> activeDevices)
      {
        var hidDevices = HidLite.Enumerate(UsbId_PICOPROG_LITE);
        foreach (var hidDevice in hidDevices)
        {
          foreach (PicoProgInterface device in activeDevices.ToArray())
          {
            if (device.Uuid.Equals(hidDevice.Path))
            {
              activeDevices.Remove(device);
              break;
            }
          }
        }

        var UniprogDevicesList = UsbDevice.AllDevices.FindAll(
          new UsbDeviceFinder(UsbId_PICOPROG_UNIPROG.VendorId, UsbId_PICOPROG_UNIPROG.ProductId));
        foreach (UsbRegistry UniprogDevice in UniprogDevicesList)
        {
          foreach (PicoProgInterface device in activeDevices.ToArray())
          {
            if (device.Uuid.Equals(UniprogDevice.DevicePath))
            {
              activeDevices.Remove(device);
              break;
            }
          }
        }

        return activeDevices;
      }
    }

    /// <summary>
    /// Lazy creates the manager on first use of SharedDeviceManager and is thread-safe by default.
    /// </summary>
    private static readonly Lazy<DeviceManager> _SharedDeviceManager =
      new Lazy<DeviceManager>(() => { return new DeviceManager(); });


    public static DeviceManager SharedDeviceManager
    {
      get { return _SharedDeviceManager.Value; }
    }

    #region Properties

    public string Uuid { get; protected set; } //The system path to the device

    /// <summary>
    /// PicoProgLite.ReadActiveInterface accepts only the I2C and SPI bytes from the adapter and
    /// maps any other reply to UNKNOWN.
    /// </summary>
    public enum IoInterfaceType : byte
    {
      Disconnected = 0x00,
      UnsupportedUsb = 0xFE,
      UNKNOWN = 0xFF,
      I2C = 0xF1,
      SPI = 0xF0
    }

    public enum PicoProgInterfaceType
    {
      None = -1,
      PicoProgDummy,
      PicoProg,
      PicoProgLite
    }

    public abstract PicoProgInterfaceType Type { get; }

    public abstract IoInterfaceType IoType { get; protected set; }

    public abstract string Serial { get; protected set; }

    /// <summary>
    /// The shown implementations derive it from whether a handle is held and ignore the setter.
    /// </summary>
    public abstract bool IsZombie { get; protected set; }

    #endregion

    #region Functions

    /// <summary>
    /// Default no-ops; PicoProgLite overrides both, to clear its HID handle and to report skipped
    /// frame reports.
    /// </summary>
    internal virtual void Clear()
    {
    }

    internal virtual bool isDirty()
    {
      return false;
    }

    public abstract void Zombify();

    public abstract void Revive(object otherDevice, bool force = false);

    public abstract bool Open();

    public abstract bool TestChipConnection(object SRR_GPI = null);

    public abstract string ReadPicoProgFirmwareVersion();

    public abstract ChipType GetChipType();

    /// <summary>
    /// value carries the chip command and index the address or null; in Write, len 0xFFFF stands
    /// for the length of data.
    /// </summary>
    public abstract Byte[] Read(UInt16 value, object index, UInt16 len);

    public abstract void Write(UInt16 value, object index, Byte[] data, UInt16 len = 0xFFFF);

    #endregion

    #region InternalFunctions

    internal abstract void Sleep(int v);

    internal abstract double[] AccurateSleep(int v, double[] deviation = null);

    /// <summary>
    /// EnableReadMode must come before ContinuousRead, which in both hardware classes returns null
    /// when no complete frame arrives.
    /// </summary>
    internal abstract void EnableReadMode();

    internal abstract void DisableReadMode();

    internal abstract Byte[] ContinuousRead();

    #endregion
  }
}
