using System;
using System.Windows;

namespace TelneVia.Common.Converters
{
    /// <summary>
    /// Maps the base converter's true to Visible and false to Collapsed; base.Convert must return a
    /// bool or the cast throws.
    /// </summary>
    public class NullToVisibilityConverter : NullToBoolConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility = Visibility.Visible;
            var invertedVisibility = Visibility.Collapsed;

            return (bool)base.Convert(value, targetType, parameter, culture) ? visibility : invertedVisibility;
        }

        public override object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
