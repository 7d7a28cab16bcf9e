/*
 * Holds one category label with its Min–Max span and the WPF brush used to draw it.
 */
using System.Windows.Media;

namespace DortaTor.Csa.Evaluation.Model
{
    public class CategoricalRangeSeries
    {
        public string Category { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public SolidColorBrush Color { get; set; }
    }
}
