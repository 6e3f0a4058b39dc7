using TelneVia.Common.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TelneVia.Common.Converters
{
    /// <summary>
    /// ValueConverter to pass to the ItemsSource of a control an enumerable value list of enum flag-display value pairs, to display flag values in, e.g., a combobox or listbox.
    /// 
    /// Example implementation: 
    ///     ListBox.ItemsSource = "{Binding MyFlagsEnum.HasFlag, Converter={StaticResource EnumFlagsToItemsSourceConverter}}" WHERE
    ///     MyFlagsEnum = [Flags] enum
    ///     MyFlags = instance of MyFlagsEnum, describing selected flags.
    /// </summary>
    public class EnumFlagsToItemsSourceConverter : IValueConverter
    {
        // Interface Methods
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns two entries for the same value, Off then On, which is what a two-item
            // flag choice list needs.
            if (value != null)
            {
                // if value is an enum flag of MyFlagsEnum type and is the parent object to which the ItemsSource belongs to, we take all the MyFlags enum flags and construct a list out of it
                return new List<object>
                {
                    new { Value = value, Flag = false, DisplayMember = getDisplayName(value, false) },
                    new { Value = value, Flag = true, DisplayMember = getDisplayName(value, true) }
                };
            }
            else
            {
                // if value is not bound, do nothing
                return Binding.DoNothing;
            }
        }

        // Private Methods
        private string getDisplayName(object obj, bool flagState)
        {
            // Looks up the field named by ToString; a combined flags value with no single field
            // has no description and falls through to the naming convention below.
            var field = obj.GetType().GetField(obj.ToString());
            var attributes = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));

            if (attributes != null && !string.IsNullOrWhiteSpace(attributes.Description))
            {
                // If the description is delimited by a character, then return a unique description based on the flag state
                var descs = attributes.Description.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                if (descs.Length == 2)
                {
                    return LocalizationProvider.Localize(flagState ? descs[1].Trim() : descs[0].Trim());
                }
            }

            // Nested types use '+' in their full name, so it is replaced to get dotted segments.
            var name = obj.GetType().ToString().Replace('+', '.');

            if (name.Contains("."))
            {
                var components = name.Split(new char[] { '.' });

                // Keeps only the last two segments; e.g. "App.Models.Options+Mode" becomes
                // "Options.Mode".
                if (components.Length > 2)
                    name = string.Format("{0}.{1}", components[components.Length - 2], components.Last());
            }

            var flagOption = flagState ? "On" : "Off";

            // Otherwise, return the description of the enum value based on localized naming convention
            return LocalizationProvider.Localize(string.Format("{0}.{1}.{2}", name, obj, flagOption));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
