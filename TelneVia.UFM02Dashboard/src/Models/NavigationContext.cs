namespace TelneVia.UFM02Dashboard.Models
{
    /// <summary>
    /// The screens the main window can show; the dashboard is the only one.
    /// </summary>
    public enum NavigationContext
    {
        Dashboard
    }
}
