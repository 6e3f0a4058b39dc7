/*
 * Main window code-behind that keeps only one About window. Clicking the About item brings an open
 * About window to the front. Otherwise it asks the injected factory for a window and shows it
 * without blocking the main window.
 */
using System;
using System.Windows;
using TelneVia.PicoProgLiteFirmwareUpdater.ViewModels.Interfaces;
using TelneVia.PicoProgLiteFirmwareUpdater.Views.Windows;
using TelneVia.Common.Services.Interfaces;

namespace TelneVia.PicoProgLiteFirmwareUpdater.Views.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private IMainWindowViewModel ViewModel { get => (IMainWindowViewModel)DataContext; set => DataContext = value; }
        protected IWindowService WindowService { get; private set; }
        /// <summary>
        /// The caller supplies this factory, and each Invoke yields the window to show. If the
        /// factory is null and no About window is open, the click does nothing.
        /// </summary>
        private Func<AboutWindow> aboutWindow;

        public MainWindow(Func<AboutWindow> aboutWindow, IMainWindowViewModel viewModel, IWindowService windowService)
        {
            InitializeComponent();
            this.aboutWindow = aboutWindow;
            WindowService = windowService;
            ViewModel = viewModel;
        }

        private void OpenAboutWindow_Click(object sender, RoutedEventArgs e)
        {
            if (WindowService.IsOpen<AboutWindow>())
            {
                WindowService.GetWindow<AboutWindow>()?.Activate();
            }
            else
            {
                aboutWindow?.Invoke().Show();
            }
        }
    }
}
