namespace TelneVia.UFM02Dashboard.Services.Interfaces
{
    /// <summary>
    /// How a running measurement is updated: Internal polls from the host's timer, every other
    /// mode lets the chip object's own thread update it (InternalHighPerformance with the high
    /// performance timer).
    /// </summary>
    public enum MeasurementTimerMode
    {
        Internal,
        InternalHighPerformance,
        External
    }
}
