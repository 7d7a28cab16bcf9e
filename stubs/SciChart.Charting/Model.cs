// Stand-in for SciChart WPF's SciChart.Charting assembly: the MVVM model of a chart (data series that hold and
// return their points, series, axis and annotation view models). Plain data, no drawing engine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace SciChart.Charting.Model
{
    /// <summary>Minor and major tick spacing of an axis.</summary>
    public interface IAxisDelta<T> where T : IComparable
    {
        T MinorDelta { get; set; }
        T MajorDelta { get; set; }
    }

    /// <summary>Tick spacing of a numeric axis.</summary>
    public class DoubleAxisDelta : IAxisDelta<double>
    {
        public DoubleAxisDelta()
        {
        }

        public DoubleAxisDelta(double minorDelta, double majorDelta)
        {
            this.MinorDelta = minorDelta;
            this.MajorDelta = majorDelta;
        }

        public double MinorDelta { get; set; }

        public double MajorDelta { get; set; }
    }
}

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>A named series of points.</summary>
    public interface IDataSeries
    {
        string SeriesName { get; set; }
        int Count { get; }
        bool AcceptsUnsortedData { get; set; }
        IRange XRange { get; }
        IRange YRange { get; }
        System.Collections.IList XValues { get; }
        void Clear();
    }

    /// <summary>A series of x/y points.</summary>
    public interface IXyDataSeries : IDataSeries
    {
    }

    /// <summary>A typed series of x/y points.</summary>
    public interface IXyDataSeries<TX, TY> : IXyDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        void Append(TX x, TY y);
        void Append(IEnumerable<TX> x, IEnumerable<TY> y);
    }

    /// <summary>Holds its points in appending order and returns them.</summary>
    public class XyDataSeries<TX, TY> : IXyDataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> xValues = new List<TX>();
        private readonly List<TY> yValues = new List<TY>();

        public string SeriesName { get; set; }

        public int Count => this.xValues.Count;

        public bool AcceptsUnsortedData { get; set; }

        public System.Collections.IList XValues => this.xValues;

        public IRange XRange => GetRange(this.xValues.Select(v => Convert.ToDouble(v)));

        public IRange YRange => GetRange(this.yValues.Select(v => Convert.ToDouble(v)).Where(v => !double.IsNaN(v)));

        /// <summary>Appends one point; unsorted x values are refused unless the series accepts them.</summary>
        public void Append(TX x, TY y)
        {
            if (!this.AcceptsUnsortedData && this.xValues.Count > 0 && x.CompareTo(this.xValues[this.xValues.Count - 1]) < 0)
            {
                throw new InvalidOperationException($"Data appended to the series '{this.SeriesName}' is unsorted in X; set AcceptsUnsortedData to allow it.");
            }

            // No change event is raised after appending in this stub, and no lock is taken;
            // SciChart's data series locks its SyncRoot and raises DataSeriesChanged, which a
            // bound chart redraws on.
            this.xValues.Add(x);
            this.yValues.Add(y);
        }

        /// <summary>Appends the points pairwise; both sequences must be as long.</summary>
        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            var xs = x.ToList();
            var ys = y.ToList();
            if (xs.Count != ys.Count)
            {
                throw new InvalidOperationException("X and Y values must have the same length.");
            }

            for (int i = 0; i < xs.Count; i++)
            {
                this.Append(xs[i], ys[i]);
            }
        }

        public void Clear()
        {
            this.xValues.Clear();
            this.yValues.Clear();
        }

        private static IRange GetRange(IEnumerable<double> values)
        {
            var list = values.ToList();
            return list.Count == 0 ? new DoubleRange(double.NaN, double.NaN) : new DoubleRange(list.Min(), list.Max());
        }
    }
}

namespace SciChart.Charting.Model.ChartData
{
    /// <summary>What a legend knows of one x/y series.</summary>
    public class XySeriesInfo
    {
        public XySeriesInfo(IRenderableSeries renderableSeries)
        {
            this.RenderableSeries = renderableSeries;
            this.Stroke = renderableSeries?.Stroke ?? default(Color);
            this.SeriesName = renderableSeries?.DataSeries?.SeriesName;
        }

        public IRenderableSeries RenderableSeries { get; }

        public Color Stroke { get; set; }

        public string SeriesName { get; set; }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    /// <summary>Base of the chart view models: raises PropertyChanged.</summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetValue<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>View model of one drawn series.</summary>
    public interface IRenderableSeriesViewModel : INotifyPropertyChanged
    {
        SciChart.Charting.Model.DataSeries.IDataSeries DataSeries { get; set; }
        Color? Stroke { get; set; }
        int StrokeThickness { get; set; }
        string StyleKey { get; set; }
        bool IsVisible { get; set; }
        bool AntiAliasing { get; set; }
        IPointMarker PointMarker { get; set; }
    }

    /// <summary>Base of the series view models.</summary>
    public abstract class BaseRenderableSeriesViewModel : BindableObject, IRenderableSeriesViewModel
    {
        private SciChart.Charting.Model.DataSeries.IDataSeries dataSeries;
        private Color? stroke;
        private int strokeThickness = 1;
        private bool isVisible = true;
        private string styleKey;

        public SciChart.Charting.Model.DataSeries.IDataSeries DataSeries { get => this.dataSeries; set => this.SetValue(ref this.dataSeries, value, nameof(this.DataSeries)); }

        public Color? Stroke { get => this.stroke; set => this.SetValue(ref this.stroke, value, nameof(this.Stroke)); }

        public int StrokeThickness { get => this.strokeThickness; set => this.SetValue(ref this.strokeThickness, value, nameof(this.StrokeThickness)); }

        public string StyleKey { get => this.styleKey; set => this.SetValue(ref this.styleKey, value, nameof(this.StyleKey)); }

        public bool IsVisible { get => this.isVisible; set => this.SetValue(ref this.isVisible, value, nameof(this.IsVisible)); }

        /// <summary>
        /// This property and PointMarker raise no PropertyChanged in this stub, unlike the
        /// properties above; SciChart's series view model notifies on each bindable property, so a
        /// bound series sees later changes.
        /// </summary>
        public bool AntiAliasing { get; set; }

        public IPointMarker PointMarker { get; set; }
    }

    /// <summary>View model of a line series.</summary>
    public class LineRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        public bool IsDigitalLine { get; set; }
    }

    /// <summary>View model of a scatter series.</summary>
    public class XyScatterRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
    }

    /// <summary>View model of a column series.</summary>
    public class ColumnRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        public Brush Fill { get; set; }
    }

    /// <summary>View model of a mountain (filled area) series.</summary>
    public class MountainRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        public Brush Fill { get; set; }

        public bool IsDigitalLine { get; set; }
    }

    /// <summary>View model of one axis.</summary>
    public interface IAxisViewModel : INotifyPropertyChanged
    {
        string Id { get; set; }
        string AxisTitle { get; set; }
        ILabelProvider LabelProvider { get; set; }
        string TextFormatting { get; set; }
        IRange VisibleRange { get; set; }
        IRange GrowBy { get; set; }
        IRange VisibleRangeLimit { get; set; }
        AxisAlignment AxisAlignment { get; set; }
        string StyleKey { get; set; }
        Type ViewType { get; }
    }

    /// <summary>Base of the axis view models.</summary>
    public abstract class AxisBaseViewModel : BindableObject, IAxisViewModel
    {
        private string axisTitle;
        private ILabelProvider labelProvider;
        private string textFormatting;
        private IRange visibleRange;

        public string Id { get; set; } = "DefaultAxisId";

        public string AxisTitle { get => this.axisTitle; set => this.SetValue(ref this.axisTitle, value, nameof(this.AxisTitle)); }

        public ILabelProvider LabelProvider { get => this.labelProvider; set => this.SetValue(ref this.labelProvider, value, nameof(this.LabelProvider)); }

        public string TextFormatting { get => this.textFormatting; set => this.SetValue(ref this.textFormatting, value, nameof(this.TextFormatting)); }

        public IRange VisibleRange { get => this.visibleRange; set => this.SetValue(ref this.visibleRange, value, nameof(this.VisibleRange)); }

        /// <summary>
        /// GrowBy, VisibleRangeLimit, AxisAlignment and StyleKey raise no PropertyChanged in this
        /// stub; SciChart's axis view model notifies on each of them, so changes made after binding
        /// reach the axis.
        /// </summary>
        public IRange GrowBy { get; set; }

        public IRange VisibleRangeLimit { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        public string StyleKey { get; set; }

        public Brush MajorGridLinesBrush { get; set; }

        public Brush TickTextBrush { get; set; }

        public abstract Type ViewType { get; }
    }

    /// <summary>View model of a numeric axis.</summary>
    public class NumericAxisViewModel : AxisBaseViewModel
    {
        public override Type ViewType => typeof(NumericAxis);
    }

    /// <summary>View model of one annotation.</summary>
    public interface IAnnotationViewModel : INotifyPropertyChanged
    {
        IComparable X1 { get; set; }
        IComparable X2 { get; set; }
        IComparable Y1 { get; set; }
        IComparable Y2 { get; set; }
        AnnotationCoordinateMode CoordinateMode { get; set; }
        Type ViewType { get; }
    }

    /// <summary>Base of the annotation view models.</summary>
    public abstract class BaseAnnotationViewModel : BindableObject, IAnnotationViewModel
    {
        private IComparable x1;
        private IComparable x2;
        private IComparable y1;
        private IComparable y2;

        public IComparable X1 { get => this.x1; set => this.SetValue(ref this.x1, value, nameof(this.X1)); }

        public IComparable X2 { get => this.x2; set => this.SetValue(ref this.x2, value, nameof(this.X2)); }

        public IComparable Y1 { get => this.y1; set => this.SetValue(ref this.y1, value, nameof(this.Y1)); }

        public IComparable Y2 { get => this.y2; set => this.SetValue(ref this.y2, value, nameof(this.Y2)); }

        /// <summary>
        /// CoordinateMode, Foreground, Background and StyleKey raise no PropertyChanged in this
        /// stub, unlike SciChart's annotation view model, so a bound annotation does not see later
        /// changes to them.
        /// </summary>
        public AnnotationCoordinateMode CoordinateMode { get; set; }

        public Brush Foreground { get; set; }

        public Brush Background { get; set; }

        public string StyleKey { get; set; }

        public abstract Type ViewType { get; }
    }

    /// <summary>Annotation view model whose view is any annotation type.</summary>
    public class CustomAnnotationViewModel : BaseAnnotationViewModel
    {
        public override Type ViewType => typeof(CustomAnnotation);
    }
}
