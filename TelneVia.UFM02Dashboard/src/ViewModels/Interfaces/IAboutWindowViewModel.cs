using TelneVia.Common.Commands;

namespace TelneVia.UFM02Dashboard.ViewModels.Interfaces
{
    /// <summary>
    /// Commands for opening the licence, the release notes and web links.
    /// </summary>
    public interface IAboutWindowViewModel
    {
        DelegateCommand OpenLicenseAgreementCommand { get; }
        DelegateCommand OpenReleaseNotesCommand { get; }
        DelegateCommand<string> OpenWebLinkCommand { get; }
    }
}
