using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DortaTor.Csa.UI.Converters
{
    /// <summary>
    /// Shows a number as plain text, with the decimal places of the parameter (an int or a
    /// <see cref="NumericConverterParameter"/>, whose prefix and unit follow the number), and reads it back; text bound to a
    /// string goes back as typed.
    /// </summary>
    public class NumericConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var numeric = parameter as NumericConverterParameter;
            if (value == null || value is string)
            {
                return value;
            }

            if (numeric != null && (!string.IsNullOrEmpty(numeric.Prefix) || !string.IsNullOrEmpty(numeric.Suffix)))
            {
                return value.ToKmgString(numeric.Suffix ?? string.Empty, numeric.DecimalPlaces, numeric.Prefix, false);
            }

            var decimalPlaces = numeric?.DecimalPlaces ?? parameter as int?;
            return decimalPlaces.HasValue && value is IFormattable formattable
                ? formattable.ToString("F" + decimalPlaces.Value, culture)
                : System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A text value, e.g. a name setting, has no number to read and goes back as typed.
            if (targetType == typeof(string))
            {
                return value?.ToString();
            }

            var numeric = parameter as NumericConverterParameter;
            return (value?.ToString() ?? string.Empty).TryParseEngineeringNotation(numeric?.Suffix ?? string.Empty, numeric?.Prefix, targetType, out var result)
                ? result
                : DependencyProperty.UnsetValue;
        }
    }
}
