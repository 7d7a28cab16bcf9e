/*
 * Turns a hardware usage value into display text by putting a space before each uppercase letter
 * except the first. For example, a name such as PowerSupply becomes Power Supply.
 */
namespace DortaTor.Csa.Hardware.UI.DataConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using DortaTor.Csa.Hardware.Enumerations;

    [ValueConversion(typeof(HardwareUsage), typeof(string))]
    public class UsageToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string source = value.ToString();
            string newText = string.Empty;

            string sourceString = source.ToString();
            for (int i = 0; i < sourceString.Length; i++)
            {
                var c = sourceString[i];

                // The length check keeps a leading capital from getting a space. Consecutive
                // capitals each get one, so ABC becomes A B C.
                if (char.IsUpper(c) && newText.Length > 0)
                {
                    newText = newText + " " + c.ToString();
                }
                else
                {
                    newText = newText + c.ToString();
                }
            }

            return newText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
