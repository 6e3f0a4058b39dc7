/*
 * Plain data types for a color palette: a named list of numbered color variants, each exposing its
 * color as a code string.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace TelneVia.UFM02Dashboard.Models
{
    public class ColorPalette
    {
        public string Name { get; set; }
        public List<ColorVariant> Variants { get; set; }
    }

    public class ColorVariant
    {
        public int Variant { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// Color.ToString gives the hex ARGB form, such as #FF102030.
        /// </summary>
        public string ColorCode => Color.ToString();

        public ColorVariant(int variant, Color color)
        {
            this.Variant = variant;
            this.Color = color;
        }

        /// <summary>
        /// When variantText is not an integer, such as "A100", nothing is assigned, leaving Variant
        /// at 0 and Color at its default.
        /// </summary>
        public ColorVariant(string variantText, Color color)
        {
            if (int.TryParse(variantText, out int variant))
            {
                this.Variant = variant;
                this.Color = color;
            }
        }
    }
}
