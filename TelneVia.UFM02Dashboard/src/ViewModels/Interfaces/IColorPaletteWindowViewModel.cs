using System.Collections.ObjectModel;
using TelneVia.UFM02Dashboard.Models;

namespace TelneVia.UFM02Dashboard.ViewModels.Interfaces
{
    /// <summary>
    /// The colour palettes of the application's style for binding.
    /// </summary>
    public interface IColorPaletteWindowViewModel
    {
        ObservableCollection<ColorPalette> ColorPalettes { get; set; }
    }
}
