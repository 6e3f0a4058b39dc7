/*
 * Serves as the main window's data context and exposes only its title.
 */
namespace TelneVia.UFM02Dashboard.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        string Title { get; }
    }
}
