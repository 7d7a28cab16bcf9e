/*
 * Converts a BalloonPlacement into the three points of the callout triangle drawn for it;
 * conversion is one-way and ConvertBack throws.
 */
namespace DortaTor.Csa.UI.Rad.Converters
{
    using UI.Controls;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    public class BalloonPlacementCalloutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws for a value that is not a BalloonPlacement, and the indexer
            // throws KeyNotFoundException for a placement with no entry; the same PointCollection
            // instance is returned on every call.
            var placement = (BalloonPlacement)value;
            return polygonLookup[placement];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// West and East entries hold identical points; PointingRight entries put the apex at (50,
        /// 0) above a base at y 25, while PointingLeft entries put it at (50, 25) below their base.
        /// </summary>
        private readonly Dictionary<BalloonPlacement, PointCollection> polygonLookup = new Dictionary<BalloonPlacement, PointCollection>
        {
            [BalloonPlacement.WestPointingRight] = new PointCollection
            {
                new Point(20, 25),
                new Point(80, 25),
                new Point(50, 0)
            },
            [BalloonPlacement.WestPointingLeft] = new PointCollection
            {
                new Point(20,-1),
                new Point(80,-1),
                new Point(50,25)
            },
            [BalloonPlacement.EastPointingRight] = new PointCollection
            {
                new Point(20, 25),
                new Point(80, 25),
                new Point(50, 0)
            },
            [BalloonPlacement.EastPointingLeft] = new PointCollection
            {
                new Point(20,-1),
                new Point(80,-1),
                new Point(50,25)
            }
        };
    }
}
