using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DortaTor.Csa.UI.Converters
{
    /// <summary>
    /// Shows a number with a k, M or G prefix before its unit, e.g. 1500000 with "bps" as "1.50 Mbps", and reads such
    /// text back. The parameter may give the decimal places (an int) or a <see cref="NumericConverterParameter"/>.
    /// </summary>
    public class KmgConverter : IValueConverter
    {
        private readonly string unit;

        public KmgConverter(string unit)
        {
            this.unit = unit;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var numeric = parameter as NumericConverterParameter;
            var decimalPlaces = numeric?.DecimalPlaces ?? (parameter as int? ?? 2);
            return value.ToKmgString(numeric?.Suffix ?? this.unit, decimalPlaces, numeric?.Prefix);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var numeric = parameter as NumericConverterParameter;
            return (value?.ToString() ?? string.Empty).TryParseEngineeringNotation(numeric?.Suffix ?? this.unit, numeric?.Prefix, targetType, out var result)
                ? result
                : DependencyProperty.UnsetValue;
        }
    }
}
