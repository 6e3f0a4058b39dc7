using System;
using System.Windows;
using TelneVia.Common.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;

namespace TelneVia.UFM02Dashboard.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private IMainWindowViewModel ViewModel { get => (IMainWindowViewModel)DataContext; set => DataContext = value; }
        protected IWindowService WindowService { get; private set; }
        private Func<AboutWindow> aboutWindow;
        private Func<ColorPaletteWindow> colorPaletteWindow;

        public MainWindow(Func<AboutWindow> aboutWindow, Func<ColorPaletteWindow> colorPaletteWindow, IMainWindowViewModel viewModel, IWindowService windowService)
        {
            InitializeComponent();
            this.aboutWindow = aboutWindow;
            this.colorPaletteWindow = colorPaletteWindow;
            WindowService = windowService;
            ViewModel = viewModel;
        }

        private void OpenAboutWindow_Click(object sender, RoutedEventArgs e)
        {
            Open(aboutWindow);
        }

        private void OpenColorPaletteWindow_Click(object sender, RoutedEventArgs e)
        {
            Open(colorPaletteWindow);
        }

        /// <summary>
        /// Only one window of a kind is kept open: an existing one is brought to the front, else
        /// the factory builds a new one.
        /// </summary>
        private void Open<T>(Func<T> window) where T : Window
        {
            if (WindowService.IsOpen<T>())
            {
                WindowService.GetWindow<T>()?.Activate();
            }
            else
            {
                window?.Invoke().Show();
            }
        }
    }
}
