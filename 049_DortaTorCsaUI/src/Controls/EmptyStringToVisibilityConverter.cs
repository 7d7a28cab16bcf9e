using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// Shows an element while the bound text is null or empty, and collapses it otherwise.
    /// </summary>
    public class EmptyStringToVisibilityConverter : IValueConverter
    {
        protected virtual bool IsVisibleWhenEmpty => true;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) == IsVisibleWhenEmpty ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
