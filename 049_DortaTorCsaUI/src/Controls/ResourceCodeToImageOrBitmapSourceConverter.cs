using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// Turns a resource path and a resource code (bound in that order) into an image: the image resource stored under
    /// the code when there is one, else a bitmap read from the path, else none.
    /// </summary>
    public class ResourceCodeToImageOrBitmapSourceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 1 && values[1] is string code && Application.Current?.TryFindResource(code) is ImageSource image)
            {
                return image;
            }

            return values.Length > 0 && values[0] is string path && path.Length > 0 ? new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)) : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
