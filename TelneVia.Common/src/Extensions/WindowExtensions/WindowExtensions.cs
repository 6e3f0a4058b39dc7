/*
 * Reports whether a given window is open: it must be one of the application's windows and be
 * Visible, so a hidden window counts as closed.
 */
using System.Linq;
using System.Windows;

namespace TelneVia.Common.Extensions.WindowExtensions
{
    // Class
    public static class WindowExtensions
    {
        // Extension Methods
        public static bool IsOpen(this Window window)
        {
            return Application.Current.Windows
                .Cast<Window>()
                .Any(w => w == window && w.Visibility == Visibility.Visible);
        }
    }
}
