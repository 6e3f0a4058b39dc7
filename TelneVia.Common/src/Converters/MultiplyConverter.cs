/*
 * A WPF value converter that multiplies the bound value by the converter parameter toward the
 * target and divides by it on the way back. NumericCheck picks between strict type matching and
 * parsing both inputs as invariant-culture text. Input that fails either path is returned
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace TelneVia.Common.Converters
{
    public class MultiplyConverter : IValueConverter
    {
        /// <summary>
        /// When true, only the exact numeric runtime types listed below are accepted; otherwise
        /// inputs are parsed from text.
        /// </summary>
        public bool NumericCheck { get; set; } = false;

        /// <summary>
        /// Lookup is by exact runtime type, so a numeric string or bool fails the strict path.
        /// </summary>
        private readonly HashSet<Type> validTypes = new HashSet<Type>
        {
            typeof(decimal), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort),
            typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double)
        };



        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (NumericCheck)
            {
                // The binding target type must also be numeric, so a string target receives the
                // original value.
                if (IsValidType(value.GetType()) && IsValidType(parameter.GetType()) && IsValidType(targetType))
                {
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                double val1 = 0;
                double val2 = 0;
                string val1Str = System.Convert.ToString(value, CultureInfo.InvariantCulture);
                string val2Str = System.Convert.ToString(parameter, CultureInfo.InvariantCulture);

                // Example: value "2.5" and parameter "4" give 10.0. With invariant culture,
                // "1,000" parses as 1000.
                if (Double.TryParse(val1Str, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out val1)
                    && Double.TryParse(val2Str, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out val2))
                {
                    return val1 * val2;
                }
            }
            // Successful paths always return a double, whatever targetType is.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (NumericCheck)
            {
                if (IsValidType(value.GetType()) && IsValidType(parameter.GetType()) && IsValidType(targetType))
                {
                    // Reverses Convert: 10 with parameter 4 gives 2.5.
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                double val1 = 0;
                double val2 = 0;

                if (Double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out val1)
                    && Double.TryParse(parameter.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out val2))
                {
                    return val1 / val2;
                }
            }
            return value;
        }

        private bool IsValidType(Type type)
        {
            return validTypes.Contains(type);
        }
    }
}
