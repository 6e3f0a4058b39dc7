/*
 * Finds and controls the application's windows by type, searching Application.Current.Windows on
 * each call instead of keeping references. A window counts as open only when its Visibility is
 * Visible, so IsOpen, CloseAll and HideAll skip hidden windows, while GetWindow and Show also find
 * hidden ones.
 */
using TelneVia.Common.Services.Interfaces;
using System.Linq;
using System.Windows;

namespace TelneVia.Common.Services
{
    public class WindowService : IWindowService
    {
        // Interface Methods
        public bool IsOpen<T>() where T : Window
        {
            return Application.Current.Windows
                .Cast<Window>()
                .Any(w => w is T && w.Visibility == Visibility.Visible);
        }

        public T GetWindow<T>() where T : Window
        {
            // Returns the first window of type T in collection order, hidden or not, or null when
            // none exists; other instances of T are ignored.
            return Application.Current.Windows
                .Cast<Window>()
                .Where(w => w is T)
                .FirstOrDefault() as T;
        }

        public bool Show<T>() where T : Window
        {
            var window = GetWindow<T>();

            if (window != null)
            {
                // Show brings back a hidden window, and setting Normal restores one that is
                // minimized or maximized.
                window.Show();
                window.WindowState = WindowState.Normal;

                return true;
            }

            return false;
        }

        public void CloseAll<T>() where T : Window
        {
            foreach (var window in Application.Current.Windows.Cast<Window>().Where(w => w is T && w.Visibility == Visibility.Visible))
            {
                window.Close();
            }
        }

        public void HideAll<T>() where T : Window
        {
            foreach (var window in Application.Current.Windows.Cast<Window>().Where(w => w is T && w.Visibility == Visibility.Visible))
            {
                window.Hide();
            }
        }
    }
}
