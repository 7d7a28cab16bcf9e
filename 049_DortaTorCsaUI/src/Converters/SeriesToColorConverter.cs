using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DortaTor.Csa.UI.Converters
{
    /// <summary>
    /// Gives the brush of the n-th series of a graph from a fixed palette; the index wraps round the palette.
    /// </summary>
    public class SeriesToColorConverter : IValueConverter
    {
        /// <summary>
        /// The number of brushes in the palette.
        /// </summary>
        public const int MaxIndexBrushes = 10;

        private static readonly SolidColorBrush[] Brushes =
        {
            Frozen(Colors.RoyalBlue), Frozen(Colors.DarkOrange), Frozen(Colors.ForestGreen), Frozen(Colors.Crimson), Frozen(Colors.MediumPurple),
            Frozen(Colors.SaddleBrown), Frozen(Colors.HotPink), Frozen(Colors.Gray), Frozen(Colors.Olive), Frozen(Colors.DarkCyan),
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var index = System.Convert.ToInt32(value, culture) % MaxIndexBrushes;
            return Brushes[index < 0 ? index + MaxIndexBrushes : index];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static SolidColorBrush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
