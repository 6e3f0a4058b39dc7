/*
 * Exposes only the title that a main window binds to.
 */
using TelneVia.Common.Commands;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces
{
    public interface IMainWindowViewModel
    {
        string Title { get; }
    }
}
