// Stand-in for NationalInstruments.EngineeringFormatInfo (Measurement Studio, NationalInstruments.Common):
// a format provider for string.Format that writes "{0:S'Hz'}" as an engineering number with an SI
// prefix and unit (see Common/EngineeringNotation.cs); other specifiers format as usual.
using System;
using System.Globalization;
using NationalInstruments.Common;

namespace NationalInstruments
{
    public sealed class EngineeringFormatInfo : IFormatProvider, ICustomFormatter
    {
        private static readonly EngineeringFormatInfo defaultInfo = new EngineeringFormatInfo();

        public static EngineeringFormatInfo Default
        {
            get { return defaultInfo; }
        }

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (EngineeringNotation.IsEngineeringFormat(format) && arg is IConvertible && !(arg is string))
                return EngineeringNotation.Format(Convert.ToDouble(arg, CultureInfo.CurrentCulture), format, CultureInfo.CurrentCulture);
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            return arg == null ? string.Empty : arg.ToString();
        }
    }
}
