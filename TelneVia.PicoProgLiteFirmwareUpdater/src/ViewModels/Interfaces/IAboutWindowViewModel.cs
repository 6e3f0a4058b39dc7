/*
 * Commands for an about window: open the license agreement, or open a web link passed as string.
 */
using TelneVia.Common.Commands;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces
{
    public interface IAboutWindowViewModel
    {
        DelegateCommand OpenLicenseAgreementCommand { get; }
        DelegateCommand<string> OpenWebLinkCommand { get; }
    }
}
