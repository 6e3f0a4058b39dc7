/*
 * Turns the bool from NullToBoolConverter's Convert into Visible when true and Collapsed
 * otherwise; converting back is not supported.
 */
using System;
using System.Windows;

namespace TelneVia.Common.Converters
{
    public class NullToVisibilityConverter : NullToBoolConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast needs the base result to be a boxed bool; any other value throws
            // InvalidCastException.
            return (bool)base.Convert(value, targetType, parameter, culture) ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
