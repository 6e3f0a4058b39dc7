/*
 * Shows the about window with the injected view model as its DataContext, so the XAML bindings
 * reach its commands.
 */
using System.Windows;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;

namespace TelneVia.UFM02Dashboard.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// The getter casts DataContext, so it throws if DataContext holds another type.
        /// </summary>
        private IAboutWindowViewModel ViewModel { get => (IAboutWindowViewModel)DataContext; set => DataContext = value; }

        public AboutWindow(IAboutWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }
    }
}
