using TelneVia.Common.Commands;

namespace TelneVia.UFM02Dashboard.ViewModels.Interfaces
{
    /// <summary>
    /// Title and command for the license acceptance window.
    /// </summary>
    public interface IEulaWindowViewModel
    {
        string Title { get; }

        DelegateCommand AcceptLicenseCommand { get; }
    }
}
