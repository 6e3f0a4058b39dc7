using System;
using System.Windows.Data;

namespace TelneVia.Common.Converters
{
    /// <summary>
    /// ValueConverter to enable a true or false return value by checking if an enum flag is on or off.
    /// 
    /// Example implementation: 
    ///     ComboBoxItem.IsChecked = "{Binding MyFlagsEnum.HasFlag, Converter={StaticResource EnumFlagToBoolConverter}, ConverterParameter={StaticResource Current.Value}}" WHERE
    ///     MyFlagsEnum = [Flags] enum
    ///     MyFlags = instance of MyFlagsEnum, describing selected flags.
    ///     Current = Variable currently binding
    ///     
    ///     note: MyFlags could also be a bool or other type that can be falsey; binding will always return false if MyFlags is NULL.
    /// </summary>
    public class EnumFlagToBoolConverter : IValueConverter
    {
        // Interface Methods
        public object Convert(object value, Type targetType, object flag, System.Globalization.CultureInfo culture)
        {
            // Both sides must be enums; any null or non-enum input is treated as unchecked instead
            // of throwing.
            if (flag != null && value != null && flag.GetType().IsEnum && value.GetType().IsEnum)
            {
                // if flag is an enum flag of MyFlagsEnum type, and value is a instance of MyFlagsEnum, we blindly cast and return a simple check for the flag.
                return ((Enum)value).HasFlag(flag as Enum);
            }
            else
            {
                // if the parameter passed is either not an enum or a flag, or the binding value passed is neither an enum, or is null, then we can presume that this is the parent object (not child variable) binding, so we return false.
                return false;
            }
        }

        /// <summary>
        /// One-way only; checkbox changes cannot be turned back into a flags value.
        /// </summary>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
