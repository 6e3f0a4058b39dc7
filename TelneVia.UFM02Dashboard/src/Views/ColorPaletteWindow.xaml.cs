/*
 * Shows the colour palette window; the injected view model becomes its DataContext, so the XAML
 * binds to ColorPalettes.
 */
using System.Windows;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;

namespace TelneVia.UFM02Dashboard.Views
{
    /// <summary>
    /// Interaction logic for ColorPaletteWindow.xaml
    /// </summary>
    public partial class ColorPaletteWindow : Window
    {
        /// <summary>
        /// Typed view over DataContext; the cast fails if DataContext holds another type.
        /// </summary>
        private IColorPaletteWindowViewModel ViewModel { get => (IColorPaletteWindowViewModel)DataContext; set => DataContext = value; }

        public ColorPaletteWindow(IColorPaletteWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }
    }
}
