// Part of the stand-in for National Instruments Measurement Studio (NationalInstruments.Common):
// the engineering notation that EngineeringFormatInfo, the numeric edit and the axis labels share.
// Format specifier: [S|s][decimals]['unit'], e.g. "S'Hz'" gives "1.5GHz", "S6'Hz'" gives
// "1.500000GHz"; without decimals up to three are shown and trailing zeros dropped.
using System;
using System.Globalization;

namespace NationalInstruments.Common
{
    public static class EngineeringNotation
    {
        private static readonly string[] Prefixes = { "y", "z", "a", "f", "p", "n", "µ", "m", "", "k", "M", "G", "T", "P", "E", "Z", "Y" };

        /// <summary>True when the specifier is an engineering one (starts with S or s).</summary>
        public static bool IsEngineeringFormat(string format)
        {
            return !string.IsNullOrEmpty(format) && (format[0] == 'S' || format[0] == 's');
        }

        /// <summary>Splits "S6'Hz'" into its decimals (-1 when not given) and unit.</summary>
        public static void ParseSpecifier(string format, out int decimals, out string unit)
        {
            decimals = -1;
            unit = string.Empty;
            if (string.IsNullOrEmpty(format)) return;
            int i = IsEngineeringFormat(format) ? 1 : 0;
            int start = i;
            while (i < format.Length && char.IsDigit(format[i])) i++;
            if (i > start) decimals = int.Parse(format.Substring(start, i - start), CultureInfo.InvariantCulture);
            string rest = format.Substring(i).Trim();
            if (rest.Length >= 2 && (rest[0] == '\'' || rest[0] == '"') && rest[rest.Length - 1] == rest[0])
                rest = rest.Substring(1, rest.Length - 2);
            unit = rest;
        }

        public static string Format(double value, string format, IFormatProvider provider)
        {
            int decimals;
            string unit;
            ParseSpecifier(format, out decimals, out unit);
            return Format(value, decimals, unit, provider);
        }

        public static string Format(double value, int decimals, string unit, IFormatProvider provider)
        {
            provider = provider ?? CultureInfo.CurrentCulture;
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(provider) + unit;
            int exponent = 0;
            if (value != 0.0)
            {
                exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3.0) * 3;
                exponent = Math.Max(-24, Math.Min(24, exponent));
            }
            double mantissa = value / Math.Pow(10, exponent);
            string number = decimals >= 0
                ? mantissa.ToString("F" + decimals, provider)
                : Math.Round(mantissa, 3).ToString("0.###", provider);
            // Rounding can carry the mantissa to 1000 (999.9996k -> 1000.000k): move up one prefix.
            double shown;
            if (double.TryParse(number, NumberStyles.Float, provider, out shown) && Math.Abs(shown) >= 1000.0 && exponent < 24)
                return Format(Math.Sign(value) * Math.Abs(shown) * Math.Pow(10, exponent), decimals, unit, provider);
            return number + Prefixes[exponent / 3 + 8] + unit;
        }

        /// <summary>
        /// Reads a number written with an optional SI prefix and unit, such as "1.5GHz", "1.5 G",
        /// "250m" or "1e9". Returns false when the text is no number.
        /// </summary>
        public static bool TryParse(string text, string unit, IFormatProvider provider, out double value)
        {
            value = 0;
            if (text == null) return false;
            provider = provider ?? CultureInfo.CurrentCulture;
            string s = text.Trim();
            if (!string.IsNullOrEmpty(unit) && s.EndsWith(unit, StringComparison.OrdinalIgnoreCase))
                s = s.Substring(0, s.Length - unit.Length).TrimEnd();
            if (double.TryParse(s, NumberStyles.Float, provider, out value))
                return true;
            if (s.Length < 2) return false;
            string prefix = s.Substring(s.Length - 1);
            if (prefix == "u") prefix = "µ";
            if (prefix == "K") prefix = "k";
            int index = Array.IndexOf(Prefixes, prefix);
            if (index < 0 || prefix.Length == 0) return false;
            double mantissa;
            if (!double.TryParse(s.Substring(0, s.Length - 1).TrimEnd(), NumberStyles.Float, provider, out mantissa))
                return false;
            value = mantissa * Math.Pow(10, (index - 8) * 3);
            return true;
        }
    }
}
