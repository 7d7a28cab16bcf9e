// Stand-in for NationalInstruments.UI.NumericFormatMode (Measurement Studio): how a numeric control
// writes its value and reads back what the user types: engineering (SI prefix and unit, see
// NationalInstruments.Common.EngineeringNotation), hexadecimal, binary, a .NET numeric format, or
// plain decimals.
using System;
using System.Globalization;
using NationalInstruments.Common;

namespace NationalInstruments.UI
{
    public abstract class NumericFormatMode
    {
        public abstract string FormatDouble(double value);

        /// <summary>Reads the text back as a number; false when it is no number in this format.</summary>
        public abstract bool TryParse(string text, out double value);

        /// <param name="format">[S][decimals]['unit'], e.g. "S'Hz'" or "S6'Hz'".</param>
        /// <param name="useSIPrefix">Writes the value with an SI prefix (k, M, G...); false writes it plain with the unit.</param>
        public static NumericFormatMode CreateEngineeringMode(string format, bool useSIPrefix)
        {
            return new EngineeringMode(format, useSIPrefix);
        }

        /// <param name="digits">Least number of hexadecimal digits (0: as many as needed).</param>
        /// <param name="upperCase">Writes A-F rather than a-f.</param>
        public static NumericFormatMode CreateHexadecimalMode(int digits, bool upperCase)
        {
            return new RadixMode(16, digits, upperCase);
        }

        /// <param name="digits">Least number of binary digits.</param>
        public static NumericFormatMode CreateBinaryMode(int digits)
        {
            return new RadixMode(2, digits, false);
        }

        /// <param name="format">A .NET numeric format string, such as "F0" or "0.00 dB".</param>
        public static NumericFormatMode CreateGenericMode(string format)
        {
            return new GenericMode(format);
        }

        public static NumericFormatMode CreateSimpleDoubleMode()
        {
            return new GenericMode("0.###############");
        }

        public static NumericFormatMode CreateSimpleDoubleMode(int decimals)
        {
            return new GenericMode("F" + decimals.ToString(CultureInfo.InvariantCulture));
        }

        private sealed class EngineeringMode : NumericFormatMode
        {
            private readonly int decimals;
            private readonly string unit;
            private readonly bool useSIPrefix;

            public EngineeringMode(string format, bool useSIPrefix)
            {
                EngineeringNotation.ParseSpecifier(format, out decimals, out unit);
                this.useSIPrefix = useSIPrefix;
            }

            public override string FormatDouble(double value)
            {
                if (!useSIPrefix)
                    return (decimals >= 0 ? value.ToString("F" + decimals, CultureInfo.CurrentCulture) : value.ToString(CultureInfo.CurrentCulture)) + unit;
                return EngineeringNotation.Format(value, decimals, unit, CultureInfo.CurrentCulture);
            }

            public override bool TryParse(string text, out double value)
            {
                return EngineeringNotation.TryParse(text, unit, CultureInfo.CurrentCulture, out value);
            }
        }

        private sealed class RadixMode : NumericFormatMode
        {
            private readonly int radix;
            private readonly int digits;
            private readonly bool upperCase;

            public RadixMode(int radix, int digits, bool upperCase)
            {
                this.radix = radix;
                this.digits = Math.Max(0, digits);
                this.upperCase = upperCase;
            }

            public override string FormatDouble(double value)
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                    return value.ToString(CultureInfo.CurrentCulture);
                long whole = (long)Math.Round(value);
                string text = Convert.ToString(whole, radix);
                if (!upperCase) text = text.ToLowerInvariant();
                else text = text.ToUpperInvariant();
                return text.PadLeft(digits, '0');
            }

            public override bool TryParse(string text, out double value)
            {
                value = 0;
                if (text == null) return false;
                string s = text.Trim();
                if (radix == 16 && s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) s = s.Substring(2);
                if (radix == 2 && s.StartsWith("0b", StringComparison.OrdinalIgnoreCase)) s = s.Substring(2);
                if (s.Length == 0) return false;
                try
                {
                    value = Convert.ToInt64(s, radix);
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
        }

        private sealed class GenericMode : NumericFormatMode
        {
            private readonly string format;

            public GenericMode(string format)
            {
                this.format = format;
            }

            public override string FormatDouble(double value)
            {
                return value.ToString(format, CultureInfo.CurrentCulture);
            }

            public override bool TryParse(string text, out double value)
            {
                value = 0;
                if (text == null) return false;
                // Drop the literal text that the format adds ("dB", "'dB'") before reading the number.
                string s = text.Trim();
                int end = 0;
                while (end < s.Length && (char.IsDigit(s[end]) || "+-.,eE".IndexOf(s[end]) >= 0
                    || CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.IndexOf(s[end]) >= 0))
                    end++;
                while (end > 0 && (s[end - 1] == 'e' || s[end - 1] == 'E')) end--;
                return end > 0 && double.TryParse(s.Substring(0, end), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
            }
        }
    }
}
