using System;
using System.Windows.Data;

namespace TelneVia.Common.Converters
{
    /// <summary>
    /// ValueConverter that returns true when the bound value is set and false when it is null.
    /// </summary>
    public class NullToBoolConverter : IValueConverter
    {
        // Interface Methods
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null;
        }

        public virtual object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
