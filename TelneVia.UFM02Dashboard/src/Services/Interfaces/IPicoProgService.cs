/*
 * Declares the contract for the adapter service that App registers as a singleton. Every view
 * model that takes it therefore shares one adapter, one chip interface and one measurement state.
 */
using System;
using System.Collections.Generic;
using TelneVia.UFM02Dashboard.Models;
using TelneVia.Usb;

namespace TelneVia.UFM02Dashboard.Services.Interfaces
{
    /// <summary>
    /// The single active adapter and chip connection, its state and the chip commands.
    /// </summary>
    public interface IPicoProgService
    {
        event EventHandler DeviceChanged;
        event EventHandler MeasurementStateChanged;

        void Initialize();
        /// <summary>
        /// picoProg defaults to null, so a caller can reinitialize without naming an adapter.
        /// </summary>
        void ReInitialize(PicoProgInterface picoProg = null);
        void SelectPicoProgDevice(PicoProgInterface picoProg);

        AS6031 GetDeviceInterface();
        PicoProgInfo GetPicoProgInfo();
        bool GetIsMeasuring();
        ICollection<PicoProgInterface> GetPicoProgDevices();

        void ResetDeviceSystem();
        void ClearResetFlag();
        void ClearErrorFlag();
        void ReloadSystemStatus();
        void ReloadErrorFlags();
        void ReloadSerialNumber();
        void StartMeasurement(MeasurementTimerMode timerMode);
        void StopMeasurement();
    }
}
