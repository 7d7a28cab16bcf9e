/*
 * Adds an integer Resolution dependency property, defaulting to 16, to the charting library's
 * numeric axis. Each change is announced through the axis's own property-changed notification.
 */
using System.Windows;
using SciChart.Charting.Visuals.Axes;

namespace DortaTor.Csa.Evaluation.Data.UI
{
    /// <summary>
    /// Numeric axis with an added Resolution dependency property.
    /// </summary>
    public class CustomNumericAxis : SciChart.Charting.Visuals.Axes.NumericAxis
    {
        public static readonly DependencyProperty ResolutionProperty = DependencyProperty.Register("Resolution", typeof(int), typeof(CustomNumericAxis), 
            new PropertyMetadata(16, OnResolutionChanged)); 

        public int Resolution
        {
            get { return (int)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        static void OnResolutionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var customAxis = d as CustomNumericAxis;
            // Forwards the dependency-property change as a named property-changed notification on
            // the axis that changed.
            customAxis.OnPropertyChanged("Resolution");
        }
    }
}
