using System.Linq;
using SimulatedHardware;
using TelneVia.PicoProgLiteFirmwareUpdater.Services;
using TelneVia.Usb;
using Xunit;

namespace TelneVia.Tests
{
    /// <summary>
    /// The Firmware Updater's PicoProgService on simulated PicoProg Lite adapters. Services stay
    /// subscribed to the shared device list, so only the headless one below is created here.
    /// </summary>
    [Collection("SharedDeviceManager")]
    public class FirmwareUpdaterTests
    {
        /// <summary>
        /// The program runs ReInitialize through the WPF application's dispatcher, which Mono does not
        /// have; here it runs on the calling thread, the rest is the program's own code.
        /// </summary>
        private class HeadlessPicoProgService : PicoProgService
        {
            public override void ReInitialize(PicoProgInterface picoProg = null)
            {
                InitializePicoProg(picoProg);
            }
        }

        [Fact]
        public void LiteAttachedBeforeTheServiceIsSelected()
        {
            var lite = new SimulatedPicoProgLite(new SimulatedAS6031(), "U1");
            SimulatedBus.Attach(lite);
            try
            {
                var selected = new HeadlessPicoProgService().GetPicoProgInterface();
                Assert.IsType<PicoProgLite>(selected);
                Assert.Equal(lite.DevicePath, selected.Uuid);
            }
            finally
            {
                SimulatedBus.Remove(lite);
            }
        }

        [Fact]
        public void PluggedInLiteIsSentIntoItsBootloaderAndTheServiceFallsBackToTheDummy()
        {
            var service = new HeadlessPicoProgService();
            var lite = new SimulatedPicoProgLite(new SimulatedAS6031(), "U2");
            SimulatedBus.Attach(lite);
            try
            {
                Assert.Equal(lite.DevicePath, service.GetPicoProgInterface().Uuid);

                service.EnablePicoProgLiteBootloader();

                Assert.Empty(SimulatedBus.Attached<SimulatedPicoProgLite>());
                Assert.DoesNotContain(service.GetPicoProgDevices(), d => d.Uuid == lite.DevicePath);
                Assert.Equal(PicoProgInterface.PicoProgInterfaceType.PicoProgDummy, service.GetPicoProgInterface().Type);
            }
            finally
            {
                SimulatedBus.Remove(lite);
            }
        }
    }
}
