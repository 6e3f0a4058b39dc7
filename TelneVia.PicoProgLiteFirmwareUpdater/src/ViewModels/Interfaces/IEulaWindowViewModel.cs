/*
 * A window title plus two commands: one accepts the license, the other opens the Stm license
 * agreement.
 */
using TelviTia.Shepherd.Logging;
using TelneVia.Common.Commands;
using System.Windows;

namespace TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces
{
    public interface IEulaWindowViewModel
    {
        string Title { get; }

        DelegateCommand AcceptLicenseCommand { get; }
        DelegateCommand OpenStmLicenseAgreementCommand { get; }
    }
}
