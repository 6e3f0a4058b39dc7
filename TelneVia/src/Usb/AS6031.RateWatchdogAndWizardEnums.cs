/*
 * Nested AS6031 enums name the codes for measurement rates, the watchdog and the wizard settings;
 * they hold no logic.
 */
namespace TelneVia.Usb
{
  public partial class AS6031 : Chip
  {
    public enum VoltageMeasurementRate
    {
      Disabled = 0,
      T_1 = 1,
      T_3 = 2,
      T_5 = 3,
      T_10 = 4,
      T_20 = 5,
      T_50 = 6,
      T_100 = 7
    }

    /// <summary>
    /// Watchdog is backed by uint so that its two full 32-bit words fit; Unknown (0) matches
    /// neither, so casting 0 gives Unknown.
    /// </summary>
    public enum Watchdog : uint
    {
      Unknown = 0u,
      WatchdogEnable = 0xAF0A7435u,
      WatchdogDisable = 0x48DBA399u
    }

    public enum WizardFireBurstFrequency
    {
      KHZ_200 = 200000,
      KHZ_500 = 500000,
      MHZ_1 = 1000000,
      MHZ_2 = 2000000,
      MHZ_4 = 4000000
    }

    public enum WizardMeasurementRate
    {
      HZ_2 = 0,
      HZ_4 = 1,
      HZ_8 = 2,
      HZ_12 = 3,
      HZ_16 = 4
    }

    public enum ZeroCrossCalibrationRate
    {
      Disabled = 0,
      T_1 = 1,
      T_2 = 2,
      T_3 = 3,
      T_4 = 4,
      T_5 = 5,
      T_6 = 6,
      T_7 = 7
    }
  }
}
