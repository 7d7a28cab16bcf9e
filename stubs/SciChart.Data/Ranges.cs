// Stand-in for SciChart WPF's SciChart.Data assembly (namespace SciChart.Data.Model): the value ranges that axes
// and view models hand around. Plain data, no drawing.
using System;
using System.ComponentModel;

namespace SciChart.Data.Model
{
    /// <summary>A range between two comparable values.</summary>
    public interface IRange : INotifyPropertyChanged
    {
        IComparable Min { get; set; }
        IComparable Max { get; set; }
        IComparable Diff { get; }
        bool IsDefined { get; }
        DoubleRange AsDoubleRange();
    }

    /// <summary>A typed range.</summary>
    public interface IRange<T> : IRange where T : IComparable
    {
        new T Min { get; set; }
        new T Max { get; set; }
        new T Diff { get; }
    }

    /// <summary>A range of doubles.</summary>
    public class DoubleRange : IRange<double>
    {
        private double min;
        private double max;

        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double Min
        {
            get => this.min;
            set { this.min = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Min))); }
        }

        public double Max
        {
            get => this.max;
            set { this.max = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Max))); }
        }

        public double Diff => this.max - this.min;

        public bool IsDefined => !double.IsNaN(this.min) && !double.IsNaN(this.max) && this.min <= this.max;

        IComparable IRange.Min { get => this.Min; set => this.Min = Convert.ToDouble(value); }

        IComparable IRange.Max { get => this.Max; set => this.Max = Convert.ToDouble(value); }

        IComparable IRange.Diff => this.Diff;

        public DoubleRange AsDoubleRange() => this;

        public override string ToString() => $"DoubleRange Min={this.min}, Max={this.max}";
    }

    /// <summary>Makes ranges from two values.</summary>
    public static class RangeFactory
    {
        public static IRange NewRange(IComparable min, IComparable max)
        {
            return new DoubleRange(Convert.ToDouble(min), Convert.ToDouble(max));
        }
    }
}
