/*
 * One-way WPF converter that shows a dash for null values and for values whose text is empty, and
 * passes every other value through unchanged; ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DortaTor.Csa.UI.Converters
{
    public class EmptyStringToDashConverter : IValueConverter
    {
        private const string NoValue = "-";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In this scenario, DataGrid is calling the converter on "NewItemPlaceHolder", which we never see.  So
            // ignore that.
            if(value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // The null-conditional turns a null value into a null string, so null and empty text
            // both map to the dash, while whitespace text is kept.
            if(string.IsNullOrEmpty(value?.ToString()))
            {
                return NoValue;
            }
            
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
