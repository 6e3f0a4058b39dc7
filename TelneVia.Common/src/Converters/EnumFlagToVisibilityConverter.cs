using System;
using System.Windows;
using System.Windows.Data;

namespace TelneVia.Common.Converters
{
    /// <summary>
    /// ValueConverter to enable visibility changes by checking if an enum flag is on or off.
    /// 
    /// Example implementation: 
    ///     StackPanel.Visibility = "{Binding MyFlagsEnum.HasFlag, Converter={StaticResource EnumFlagToVisibilityConverter}, ConverterParameter={StaticResource EnumInstance.FlagOn}}" WHERE
    ///     MyFlagsEnum = [Flags] enum
    ///     MyFlags = instance of MyFlagsEnum, describing selected flags.
    ///     EnumInstance = Value of MyFlagsEnum
    ///     FlagOn = Enum value that should return visibility for.
    /// </summary>
    // http://stackoverflow.com/questions/7190795
    public class EnumFlagToVisibilityConverter : IValueConverter
    {
        // Public properties
        public bool Invert { get; set; }

        // Interface Methods
        public object Convert(object value, Type targetType, object flag, System.Globalization.CultureInfo culture)
        {
            // Invert swaps the two results, so the collapsed result also applies to null or
            // non-enum input.
            var visibility = Invert ? Visibility.Collapsed : Visibility.Visible;
            var invertedVisibility = Invert ? Visibility.Visible : Visibility.Collapsed;

            if (flag != null && value != null && flag.GetType().IsEnum && value.GetType().IsEnum)
            {
                // As with EnumFlagToBoolConverter, mixed enum types make HasFlag throw, and a zero
                // flag always counts as set.
                return ((Enum)value).HasFlag(flag as Enum) ? visibility : invertedVisibility;
            }

            // Unbound or non-enum input takes the "flag off" result, which is Visible when Invert
            // is set.
            return invertedVisibility;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
