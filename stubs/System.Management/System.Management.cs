// Stand-in for the WMI members of System.Management that DeviceManager<T> calls (Mono's own throws
// NotImplementedException): Win32_DeviceChangeEvent arrives when a simulated adapter is attached
// to or removed from SimulatedBus (simulated hardware).
using System.Text.RegularExpressions;
using SimulatedHardware;

namespace System.Management
{
  public class WqlEventQuery
  {
    public string QueryString { get; }

    public WqlEventQuery(string queryString)
    {
      QueryString = queryString;
    }
  }

  public class EventArrivedEventArgs : EventArgs
  {
  }

  public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

  public class ManagementEventWatcher
  {
    public WqlEventQuery Query { get; set; }

    public event EventArrivedEventHandler EventArrived;

    /// <summary>
    /// Raises EventArrived, on the thread that changed the bus, for each device change whose
    /// EventType the query's "EventType = n" selects.
    /// </summary>
    public void Start()
    {
      var eventType = int.Parse(Regex.Match(Query.QueryString, @"EventType\s*=\s*(\d+)").Groups[1].Value);
      SimulatedBus.DeviceChanged += type =>
      {
        if (type == eventType)
        {
          EventArrived?.Invoke(this, new EventArrivedEventArgs());
        }
      };
    }
  }
}
