// Stand-in for the WMI members of System.Management that DeviceManager<T> calls (Mono's own throws
// NotImplementedException).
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

    public void Start()
    {
    }
  }
}
