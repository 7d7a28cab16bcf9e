// Stand-in for NationalInstruments.UI.Range (Measurement Studio): a closed interval of doubles.
using System;

namespace NationalInstruments.UI
{
    [Serializable]
    public sealed class Range
    {
        public Range(double minimum, double maximum)
        {
            if (double.IsNaN(minimum) || double.IsNaN(maximum) || minimum > maximum)
                throw new ArgumentException("The minimum of a range must not exceed its maximum.");
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public bool Contains(double value)
        {
            return value >= Minimum && value <= Maximum;
        }

        public override bool Equals(object obj)
        {
            Range other = obj as Range;
            return other != null && other.Minimum.Equals(Minimum) && other.Maximum.Equals(Maximum);
        }

        public override int GetHashCode()
        {
            return Minimum.GetHashCode() ^ (Maximum.GetHashCode() * 31);
        }
    }
}
