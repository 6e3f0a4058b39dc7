namespace TelviTia.Chips.AS6031
{
    /// <summary>
    /// Names of the chip status values a view can show; FDB_FLOW_LPH is the flow from the front-end
    /// data buffer in litres per hour.
    /// </summary>
    public enum DeviceStatus
    {
        FDB_FLOW_LPH
    }
}
