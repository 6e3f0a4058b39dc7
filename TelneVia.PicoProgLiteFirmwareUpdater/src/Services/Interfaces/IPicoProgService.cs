/*
 * Contract for the selected PicoProg device: read it and the device list, select or reinitialize
 * it, switch a Lite to bootloader mode, and get notified of changes.
 */
using TelneVia.Usb;
using System;
using System.Collections.Generic;

namespace TelneVia.PicoProgLiteFirmwareUpdater.Services.Interfaces
{
    public interface IPicoProgService
    {
        event EventHandler PicoProgDeviceChanged;

        PicoProgInterface GetPicoProgInterface();
        ICollection<PicoProgInterface> GetPicoProgDevices();
        void SelectPicoProgDevice(PicoProgInterface picoProg);
        void ReInitialize(PicoProgInterface picoProg = null);
        void EnablePicoProgLiteBootloader();
    }
}
