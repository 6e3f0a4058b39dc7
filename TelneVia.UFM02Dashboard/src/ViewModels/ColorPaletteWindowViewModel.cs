/*
 * Builds ColorPalettes at construction by loading the TelneViaColors.xaml resource dictionary and
 * grouping its Color entries by key. The last three characters of a key form the variant and the
 * rest form the palette name. Each palette's variants are then reordered, and the palettes are
 * added to the observable collection in the order they were first met.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using TelviTia.Common.Utilities;
using TelneVia.UFM02Dashboard.Models;
using TelneVia.UFM02Dashboard.Services.Interfaces;
using TelneVia.UFM02Dashboard.ViewModels.Interfaces;

namespace TelneVia.UFM02Dashboard.ViewModels
{
    public class ColorPaletteWindowViewModel : IColorPaletteWindowViewModel
    {
        #region Properties
        public ObservableCollection<ColorPalette> ColorPalettes { get; set; } = new ObservableCollection<ColorPalette>();
        #endregion

        #region Constructor
        public ColorPaletteWindowViewModel()
        {
            ResourceDictionary rd = new ResourceDictionary();
            rd.Source = Utils.getAbsoluteResourceUri("Styles/TelneViaColors.xaml");

            List<ColorPalette> colorPaletteList = new List<ColorPalette>();
            foreach (string key in rd.Keys)
            {
                // Keys of three characters or fewer are skipped because no name would remain, and
                // values that are not Color are skipped too; for example, "Red500" yields the name
                // "Red" and the variant "500".
                if (key.Length > 3)
                {
				    object val = rd[key];
                    if (val is Color)
                    {
					    Color col = (Color)val;
					    string name = key.Substring(0, key.Length - 3);
					    ColorVariant variant = new ColorVariant(key.Substring(key.Length - 3), col);
					    // Linear search by name over the palettes built so far, so a later key
					    // with the same name joins the first palette.
					    ColorPalette existingPalette = colorPaletteList.Where(p => p.Name == name).FirstOrDefault();

					    if (existingPalette == null)
					    {
						    //add new palette
						    colorPaletteList.Add(new ColorPalette() { Name = name, Variants = new List<ColorVariant>() { variant } });
					    }
					    else
					    {
						    //add color var to existing palette
						    existingPalette.Variants.Add(variant);
					    }
				    }
                }
            }

            foreach (ColorPalette cp in colorPaletteList)
            {
                // Variants sort descending by their number, so 900 comes before 100.
                cp.Variants = cp.Variants.OrderByDescending(v => v.Variant).ToList();
                ColorPalettes.Add(cp);
            }
        }
        #endregion
    }
}
