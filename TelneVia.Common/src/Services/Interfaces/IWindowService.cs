/*
 * Declares window operations keyed by a type parameter constrained to Window: checking whether one
 * is open, showing, fetching, closing and hiding.
 */
using System.Windows;

namespace TelneVia.Common.Services.Interfaces
{
    public interface IWindowService
    {
        bool IsOpen<T>() where T : Window;
        bool Show<T>() where T : Window;
        T GetWindow<T>() where T : Window;
        void CloseAll<T>() where T : Window;
        void HideAll<T>() where T : Window;
    }
}
