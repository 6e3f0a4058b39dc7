using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SimulatedHardware;
using TelneVia.Usb;
using Xunit;

namespace TelneVia.Tests
{
  /// <summary>
  /// The AS6031 measurement jobs on simulated adapters. The chip's result words count high speed
  /// clock periods with 16 fractional bits; its clock calibration finds 4 MHz, a 250 ns period.
  /// </summary>
  [Collection("SharedDeviceManager")]
  public class MeasurementTests : ChipTestBase
  {
    private const double PeriodNs = 250;
    private const uint UltrasonicFlags = SimulatedAS6031.US_U_UPD | SimulatedAS6031.US_D_UPD | SimulatedAS6031.US_TOF_UPD | SimulatedAS6031.US_AM_UPD | SimulatedAS6031.US_AMC_UPD;
    private static uint Word(double periods)
    {
      return (uint) Math.Round(periods * 65536);
    }

    /// <summary>
    /// The amplitude in mV on the line through the calibration words: AMC_VL (100 periods) is
    /// 350 mV, AMC_VH (200 periods) 700 mV.
    /// </summary>
    private static double Amplitude(double periods)
    {
      return 350 + (periods - 100) * 350 / (200 - 100);
    }

    /// <summary>
    /// An ultrasonic cycle: first hits, sums of two equal hits, amplitudes and their calibration.
    /// </summary>
    private static void Ultrasonic(SimulatedAS6031 chip, double hitUp, double hitDown, double amUp, double amDown)
    {
      chip.Ram[0x80] = Word(2 * hitUp);
      chip.Ram[0x84] = Word(2 * hitDown);
      chip.Ram[0x88] = Word(hitUp);
      chip.Ram[0x92] = Word(hitDown);
      chip.Ram[0x82] = Word(amUp);
      chip.Ram[0x86] = Word(amDown);
      chip.Ram[0x83] = Word(200);
      chip.Ram[0x87] = Word(100);
      chip.FinishCycle(UltrasonicFlags);
    }

    [Fact]
    public void SetupMeasurementTellsValidFromInvalidAndForceMakesItValid()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip);
      // No task sequencer interrupt: invalid until forced, which enables it (no TOF, so no MCM).
      Assert.False(device.SetupMeasurement(false));
      Assert.Equal(0u, chip.Ram[0xC4]);
      Assert.True(device.SetupMeasurement(true));
      Assert.Equal((uint) AS6031.InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS, chip.Ram[0xC4]);
      Assert.Equal(0u, chip.Ram[0xC6]);
      Assert.True(device.SetupMeasurement(false));

      // With TOF on (SHR_TOF_RATE and the rate in CR_TPM) the interrupt alone is not enough.
      chip.Ram[0xD0] = 1;
      chip.Ram[0xC7] = 1;
      Assert.False(device.SetupMeasurement(false));
      Assert.True(device.SetupMeasurement(true));
      Assert.Equal((uint) AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_MCM, chip.Ram[0xC6]);
      Assert.True(device.SetupMeasurement(false));
      Assert.False(device.ConfigurationRegister.IsDirty);
    }

    [Fact]
    public void PolledMeasurementDecodesTheResultWordsWithAveragesAndDeviations()
    {
      var chip = new SimulatedAS6031();
      chip.Ram[0xC7] = 6 << 10 | 1; // TM_MODE 4-wire P1, TM_RATE 1
      chip.Ram[0xCA] = 2 << 8; // TOF_HIT_SUM_NO 2
      var device = Bind(chip);
      device.SetupMeasurement(true);
      Assert.Equal(-1, new AS6031(new PicoProgDummy()).StartMeasurement());
      Assert.Equal(1, device.StartMeasurement());
      Assert.Equal(-1, device.StartMeasurement());

      // Averages and deviations over the last two results.
      device.N_AVRG = device.N_DEV = 2;
      foreach (var hit in new[] {10, 16, 16.5})
      {
        Ultrasonic(chip, hit, 15.5, hit * 10 - 5, 120);
        Assert.True(device.MeasurementUpdate());
      }

      var tof = device.FrontendDataBufferTOF;
      Assert.Equal(16.5 * PeriodNs, tof.FDB_US_TOF_0_U, 6);
      Assert.Equal(16.25 * PeriodNs, tof.FDB_US_TOF_0_U_AVG, 6);
      Assert.Equal(0.5 * PeriodNs / Math.Sqrt(2), tof.FDB_US_TOF_0_U_DEV, 6);
      Assert.Equal(16.5 * PeriodNs, tof.FDB_US_TOF_SUM_OF_ALL_U, 6);
      Assert.Equal(1.0 * PeriodNs, tof.FDB_US_TOF_SUM_OF_ALL_DIFF, 6);
      var am = device.FrontendDataBufferAM;
      Assert.Equal(Amplitude(160), am.AM_U_V, 6);
      Assert.Equal((Amplitude(155) + Amplitude(160)) / 2, am.AM_U_V_AVG, 6);
      Assert.Equal(Amplitude(160) - Amplitude(120), am.AM_Diff_V, 6);

      // A temperature cycle on the same buffer: no Rds(on) share (RA = RAB) and no delay
      // (Mxx_RAB = M1A + RAB), so RC/RREF is M1A/RAB: a platinum sensor at 25 °C.
      double ratio = 1 + 3.9083E-3 * 25 - 5.775E-7 * 25 * 25;
      chip.Ram[0x81] = chip.Ram[0x84] = Word(1000);
      chip.Ram[0x82] = Word(1000 * ratio);
      chip.Ram[0x80] = chip.Ram[0x82] + chip.Ram[0x81];
      chip.Ram[0x9B] = 0xABCD;
      chip.FinishCycle(SimulatedAS6031.TM_UPD);
      Assert.True(device.MeasurementUpdate());
      Assert.Equal(ratio, device.FrontendDataBufferTM2W.TPM1_RC_RREF, 6);
      Assert.Equal(25, device.FrontendDataBufferTM2W.TPM1_TemperatureCold, 3);
      Assert.Equal(0xABCDu, device.FrontendDataBufferTM4W.FDB_T4W2_M2AB_G2);
      Assert.Equal(16.5 * PeriodNs, tof.FDB_US_TOF_0_U, 6);

      device.StopMeasurement();
      Assert.False(device.MeasurementIsRunning);
      Assert.Equal(0, chip.SystemStatus & 1 << 4);
    }

    [Fact]
    public void ThreadedMeasurementRaisesTsqFnsWithTheDecodedResults()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip, lite: true);
      var cycle = new AutoResetEvent(false);
      device.TSQ_FNS += () => cycle.Set();
      Assert.Equal(1, device.StartMeasurement(true));
      Assert.Throws<InvalidOperationException>(() => device.MeasurementUpdate());
      // A register read while the thread polls the stream gets its own reply.
      chip.Ram[0xC5] = 0x12345678;
      for (int i = 0; i < 3000; i++)
        Assert.Equal(0x12345678u, device.PicoProgInterface.Read(0x7A, (ushort) 0xC5, 4).ToUInt32());

      Ultrasonic(chip, 20, 19, 130, 110);
      Assert.True(cycle.WaitOne(5000));
      device.StopMeasurement();
      Assert.Equal(20 * PeriodNs, device.FrontendDataBufferTOF.FDB_US_TOF_0_U, 6);
      Assert.Equal(1 * PeriodNs, device.FrontendDataBufferTOF.FDB_US_TOF_0_DIFF, 6);
      Assert.Equal(Amplitude(110), device.FrontendDataBufferAM.AM_D_V, 6);
      Assert.Equal(0u, chip.Ram[0xE2]);
    }

    [Fact]
    public void LoggerWritesAHeadAndARowPerUpdate()
    {
      var chip = new SimulatedAS6031();
      var device = Bind(chip);
      var file = Path.GetTempFileName();
      device.Logger.Path = file;
      device.Logger.TOF = false;
      device.Logger.ERR = true;
      device.Logger.UseCommaAsDecimalSeparator = true;
      device.StartMeasurement();
      Ultrasonic(chip, 16, 15, 150.5, 120);
      device.MeasurementUpdate();
      chip.Ram[0xE1] = (uint) AS6031.ErrorFlags.EF_AM_TMO;
      Ultrasonic(chip, 16, 15, 150.5, 120);
      device.MeasurementUpdate();
      device.StopMeasurement();

      var lines = File.ReadAllLines(file);
      File.Delete(file);
      var head = lines.First(l => !l.StartsWith("#")).Split(';').ToList();
      var rows = lines.SkipWhile(l => l.StartsWith("#")).Skip(1).Select(l => l.Split(';')).ToList();
      Assert.Equal(2, rows.Count);
      Assert.DoesNotContain(head, c => c.StartsWith("TOF"));
      Assert.All(rows, r => Assert.Equal(head.Count, r.Length));
      Assert.Equal("526,75", rows[1][head.IndexOf("AM_U [mV]")]);
      Assert.Equal("00000004", rows[1][head.IndexOf("SRR_ERR_FLAG")]);
    }

    /// <summary>
    /// With MCM and TOF on, the logger writes a row per cycle of the more frequent task: TOF when
    /// the TOF rate is at most the temperature rate, else temperature.
    /// </summary>
    [Fact]
    public void LoggerFollowsTheMoreFrequentTask()
    {
      var chip = new SimulatedAS6031();
      chip.Ram[0xC7] = 2;
      chip.Ram[0xD0] = 1;
      var device = Bind(chip);
      var file = Path.GetTempFileName();
      device.Logger.Path = file;
      Func<int> run = () =>
      {
        device.StartMeasurement();
        chip.FinishCycle(SimulatedAS6031.TM_UPD);
        device.MeasurementUpdate();
        Ultrasonic(chip, 16, 15, 150, 120);
        device.MeasurementUpdate();
        Ultrasonic(chip, 16, 15, 150, 120);
        device.MeasurementUpdate();
        device.StopMeasurement();
        return File.ReadAllLines(file).Count(l => !l.StartsWith("#") && !l.StartsWith("Time"));
      };
      Assert.True(device.SetupMeasurement(true));
      Assert.Equal(2, run());
      chip.Ram[0xD0] = 3;
      Assert.True(device.SetupMeasurement(false));
      Assert.Equal(3, run());
      File.Delete(file);
    }
  }
}
