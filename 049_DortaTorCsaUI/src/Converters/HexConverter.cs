using System;
using System.Globalization;

namespace DortaTor.Csa.UI.Converters
{
    /// <summary>
    /// Reads hexadecimal text (with or without "0x", e.g. "0xFF" or "ff") as a number, and writes a number back as
    /// "0x" hexadecimal text, e.g. 255 as "0xFF".
    /// </summary>
    public class HexConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hex = (value?.ToString() ?? string.Empty).Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }

            return long.Parse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Decimal text, e.g. a board's script output, is read as the number to show.
            return string.Format(CultureInfo.InvariantCulture, "0x{0:X}", System.Convert.ToInt64(value, culture));
        }
    }
}
