// Stands in for Telerik UI for WPF: the gauge's measure (a length that is absolute or a share of the
// gauge's size).
namespace Telerik.Windows.Controls.Gauge
{
    using System.Globalization;
    using System.Windows;

    public struct GaugeMeasure
    {
        public GaugeMeasure(double value, GridUnitType measurementType)
        {
            this.Value = value;
            this.MeasurementType = measurementType;
        }

        public double Value { get; }

        public GridUnitType MeasurementType { get; }

        public override string ToString()
        {
            return this.MeasurementType == GridUnitType.Star
                ? this.Value.ToString(CultureInfo.InvariantCulture) + "*"
                : this.Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
