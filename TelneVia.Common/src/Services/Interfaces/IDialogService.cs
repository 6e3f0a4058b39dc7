using System.Windows;

namespace TelneVia.Common.Services.Interfaces
{
    public interface IDialogService
    {
        /// <summary>
        /// Asks the user; true when the answer is confirmResult. defaultResult is the button
        /// preselected in the box.
        /// </summary>
        bool Confirm(string message, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult confirmResult, MessageBoxResult defaultResult);
        /// <summary>
        /// Returns the chosen file's full path, or "" when the user cancels.
        /// </summary>
        string OpenFile(string title, string filter, DialogService.FileTypes fileType = DialogService.FileTypes.Any, string initialPath = "");
    }
}
