/*
 * Code-behind for the About window that takes its view model from the constructor and stores it as
 * the DataContext. The typed ViewModel property reads it back through a cast.
 */
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using System.Windows;

namespace TelneVia.PicoProgLiteFirmwareUpdater.Views.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        private IAboutWindowViewModel ViewModel { get => (IAboutWindowViewModel)DataContext; set => DataContext = value; }


        public AboutWindow(IAboutWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }
    }
}
