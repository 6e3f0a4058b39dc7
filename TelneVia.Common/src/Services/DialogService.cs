/*
 * Puts the MessageBox and the Win32 open-file dialog behind IDialogService. Each call blocks until
 * its dialog closes and returns either a bool or a path.
 */
using TelneVia.Common.Services.Interfaces;
using Microsoft.Win32;
using System.Windows;

namespace TelneVia.Common.Services
{
    /// <summary>
    /// Wraps MessageBox questions and the open-file dialog.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Any: the dialog offers every file the filter lets through.
        /// </summary>
        public enum FileTypes
        {
            Any
        }

        // Interface Methods
        public bool Confirm(string message, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult confirmResult, MessageBoxResult defaultResult)
        {
            // Only an exact match counts: with YesNoCancel and confirmResult Yes, both No and
            // Cancel give false.
            return MessageBox.Show(message, caption, button, icon, defaultResult) == confirmResult;
        }

        public string OpenFile(string title, string filter, FileTypes fileType = FileTypes.Any, string initialPath = "")
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                Filter = filter,
                CheckFileExists = true
            };

            // A blank or whitespace path leaves InitialDirectory unset, so the dialog chooses its
            // own start folder.
            if (!string.IsNullOrWhiteSpace(initialPath))
            {
                dialog.InitialDirectory = initialPath;
            }

            // ShowDialog returns bool?, and both false and null give the empty string.
            return dialog.ShowDialog() == true ? dialog.FileName : "";
        }
    }
}
