using TelneVia.UFM02Dashboard.Models;

namespace TelneVia.UFM02Dashboard.Services.Interfaces
{
    /// <summary>
    /// Hands out the help text and visibility that the view models show in the help panel.
    /// </summary>
    public interface IHelpService
    {
        HelpInfo GetHelpInfo();
    }
}
