// Stand-in for NationalInstruments.UI.FormatString and FormatStringMode (Measurement Studio): a
// number format for labels and text. Engineering formats take [S][decimals]['unit']; numeric
// formats are .NET format strings, except that one starting with S or s is written in
// engineering notation too.
using System.Globalization;
using NationalInstruments.Common;

namespace NationalInstruments.UI
{
    public enum FormatStringMode
    {
        Numeric,
        Engineering,
    }

    public class FormatString
    {
        public FormatString(FormatStringMode mode, string format)
        {
            Mode = mode;
            Format = format;
        }

        public FormatStringMode Mode { get; private set; }

        public string Format { get; private set; }

        public string FormatDouble(double value)
        {
            if (Mode == FormatStringMode.Engineering || EngineeringNotation.IsEngineeringFormat(Format))
                return EngineeringNotation.Format(value, Format, CultureInfo.CurrentCulture);
            return value.ToString(Format, CultureInfo.CurrentCulture);
        }
    }
}
