using System;
using System.Collections.Generic;
using System.Linq;
using SimulatedHardware;
using TelneVia.Usb;
using Xunit;

namespace TelneVia.Tests
{
  /// <summary>
  /// Binds AS6031s to simulated adapters listed by the shared device manager, and removes the
  /// adapters again after each test.
  /// </summary>
  public abstract class ChipTestBase : IDisposable
  {
    private readonly List<object> attached = new List<object>();

    /// <summary>
    /// Attaches a simulated adapter carrying chip and binds an AS6031 to it, as the dashboard does.
    /// </summary>
    protected AS6031 Bind(SimulatedAS6031 chip, bool lite = false)
    {
      object adapter = lite ? (object) new SimulatedPicoProgLite(chip, "L" + attached.Count) : new SimulatedPicoProg(chip);
      string path = lite ? ((SimulatedPicoProgLite) adapter).DevicePath : ((SimulatedPicoProg) adapter).DevicePath;
      SimulatedBus.Attach(adapter);
      attached.Add(adapter);
      PicoProgInterface pp = PicoProgInterface.SharedDeviceManager.Devices.Single(d => d.Uuid == path);
      Assert.True(pp.Open());
      var device = new AS6031(pp);
      device.Init();
      return device;
    }

    public virtual void Dispose()
    {
      attached.ForEach(SimulatedBus.Remove);
    }
  }
}
