// Stand-in for SciChart WPF's SciChart.Charting assembly: the chart surface, axes, label and tick providers,
// annotations and modifiers. The controls derive from plain WPF controls; labels and ticks are worked out for
// real; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.Events;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace SciChart.Charting
{
    /// <summary>Settings of the hardware renderer, which the stand-in does not have: they are only kept.</summary>
    public static class VisualXcceleratorEngine
    {
        public static bool UseAlternativeFillSource { get; set; }
    }
}

namespace SciChart.Charting.Visuals
{
    /// <summary>A chart surface.</summary>
    public interface ISciChartSurface : ISuspendable
    {
        AnnotationCollection Annotations { get; }
        ObservableCollection<IRenderableSeries> RenderableSeries { get; }
        IEnumerable<IRenderableSeries> SelectedRenderableSeries { get; }
        void ZoomExtents();
    }

    /// <summary>A chart surface on a plain WPF control: holds its series and annotations, counts suspensions, draws nothing.</summary>
    public class SciChartSurface : Control, ISciChartSurface
    {
        private int suspendCount;

        public SciChartSurface()
        {
            this.Annotations = new AnnotationCollection();
            this.RenderableSeries = new ObservableCollection<IRenderableSeries>();
        }

        public AnnotationCollection Annotations { get; }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; }

        public IEnumerable<IRenderableSeries> SelectedRenderableSeries => this.RenderableSeries.Where(s => s.IsSelected);


        public IUpdateSuspender SuspendUpdates()
        {
            this.suspendCount++;
            return new UpdateSuspender(this);
        }

        public void ResumeUpdates(IUpdateSuspender suspender)
        {
            if (this.suspendCount > 0)
            {
                this.suspendCount--;
            }
        }

        public void ZoomExtents()
        {
        }
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    public enum AxisAlignment
    {
        Default,
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>What a tick provider reads of an axis.</summary>
    public interface IAxisParams
    {
        IRange VisibleRange { get; set; }
        IComparable MinorDelta { get; set; }
        IComparable MajorDelta { get; set; }
        IRange GetMaximumRange();
    }

    /// <summary>An axis.</summary>
    public interface IAxis : IAxisParams
    {
        ILabelProvider LabelProvider { get; set; }
        string TextFormatting { get; set; }
        object AxisTitle { get; set; }
    }

    /// <summary>An axis on a plain WPF control; it keeps its ranges and label provider, draws nothing.</summary>
    public abstract class AxisBase : ContentControl, IAxis, System.ComponentModel.INotifyPropertyChanged
    {
        private ILabelProvider labelProvider;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public IRange VisibleRange { get; set; }

        public IComparable MinorDelta { get; set; }

        public IComparable MajorDelta { get; set; }

        public IRange DataRange { get; set; }

        public ILabelProvider LabelProvider
        {
            get => this.labelProvider ?? this.DefaultLabelProvider;
            set
            {
                this.labelProvider = value;
                value?.Init(this);
            }
        }

        public string TextFormatting { get; set; }

        public object AxisTitle { get; set; }

        public AxisAlignment AxisAlignment { get; set; }

        protected ILabelProvider DefaultLabelProvider { get; set; }

        public virtual IRange GetMaximumRange()
        {
            return this.DataRange ?? this.VisibleRange;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A numeric axis.</summary>
    public class NumericAxis : AxisBase
    {
        public NumericAxis()
        {
            this.DefaultLabelProvider = new NumericLabelProvider();
            this.DefaultLabelProvider.Init(this);
        }
    }

    /// <summary>A numeric axis made from an axis view model.</summary>
    public class NumericAxisForMvvm : NumericAxis
    {
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    /// <summary>Formats the values of an axis.</summary>
    public interface ILabelProvider
    {
        IAxis ParentAxis { get; }
        void Init(IAxis parentAxis);
        string FormatLabel(IComparable dataValue);
        string FormatCursorLabel(IComparable dataValue);
    }

    /// <summary>Base of the label providers.</summary>
    public abstract class LabelProviderBase : ILabelProvider
    {
        public IAxis ParentAxis { get; private set; }

        public virtual void Init(IAxis parentAxis)
        {
            this.ParentAxis = parentAxis;
        }

        public abstract string FormatLabel(IComparable dataValue);

        public abstract string FormatCursorLabel(IComparable dataValue);
    }

    /// <summary>Formats numbers with the axis' TextFormatting.</summary>
    public class NumericLabelProvider : LabelProviderBase
    {
        public override string FormatLabel(IComparable dataValue)
        {
            return Format(dataValue, this.ParentAxis?.TextFormatting);
        }

        public override string FormatCursorLabel(IComparable dataValue)
        {
            return Format(dataValue, this.ParentAxis?.TextFormatting);
        }

        private static string Format(IComparable dataValue, string format)
        {
            if (dataValue == null)
            {
                return string.Empty;
            }

            return string.IsNullOrEmpty(format)
                ? Convert.ToDouble(dataValue).ToString("0.###", System.Globalization.CultureInfo.CurrentCulture)
                : Convert.ToDouble(dataValue).ToString(format, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}

namespace SciChart.Charting.Numerics.CoordinateCalculators
{
    /// <summary>Turns data values into pixel coordinates and back.</summary>
    public interface ICoordinateCalculator<T> where T : IComparable
    {
        double GetCoordinate(T dataValue);
        T GetDataValue(double pixelCoordinate);
    }
}

namespace SciChart.Charting.Numerics.TickProviders
{
    /// <summary>Works out where the ticks of an axis go.</summary>
    public interface ITickProvider
    {
        IList<double> GetMajorTicks(IAxisParams axis);
    }

    /// <summary>Ticks of a numeric axis: multiples of the delta inside the visible range.</summary>
    public class NumericTickProvider : ITickProvider
    {
        public virtual IList<double> GetMajorTicks(IAxisParams axis)
        {
            return this.CalculateMajorTicks(axis.VisibleRange.AsDoubleRange(), new DoubleAxisDelta(Convert.ToDouble(axis.MinorDelta), Convert.ToDouble(axis.MajorDelta)));
        }

        protected virtual IList<double> CalculateMajorTicks(IRange<double> tickRange, IAxisDelta<double> tickDelta)
        {
            return this.CalculateTicks(tickRange, tickDelta.MajorDelta, tickDelta.MajorDelta, new List<double>());
        }

        /// <summary>Adds each multiple of tickDelta that lies in the range to results (none for a delta that is not positive).</summary>
        protected IList<double> CalculateTicks(IRange<double> tickRange, double tickDelta, double majorDelta, IList<double> results)
        {
            if (!(tickDelta > 0) || double.IsInfinity(tickDelta) || tickRange.Diff < 0)
            {
                return results;
            }

            double first = Math.Ceiling(tickRange.Min / tickDelta) * tickDelta;
            for (double tick = first; tick <= tickRange.Max + (tickDelta * 1e-9); tick += tickDelta)
            {
                results.Add(Math.Abs(tick) < tickDelta * 1e-9 ? 0 : tick);
            }

            return results;
        }
    }
}

namespace SciChart.Charting.Visuals.Events
{
    /// <summary>Arguments of an annotation drag.</summary>
    public class AnnotationDragDeltaEventArgs : EventArgs
    {
        public AnnotationDragDeltaEventArgs(double horizontalChange, double verticalChange)
        {
            this.HorizontalChange = horizontalChange;
            this.VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; }

        public double VerticalChange { get; }
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    /// <summary>A marker drawn at each point.</summary>
    public interface IPointMarker
    {
        double Width { get; set; }
        double Height { get; set; }
    }

    /// <summary>A round point marker.</summary>
    public class EllipsePointMarker : Control, IPointMarker
    {
        public Color Stroke { get; set; }

        public Color Fill { get; set; }

        public double StrokeThickness { get; set; }
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    /// <summary>A drawn series.</summary>
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        Color Stroke { get; set; }
        bool IsSelected { get; set; }
        bool IsVisible { get; set; }
    }

}

namespace SciChart.Charting.ChartModifiers
{
    public enum LegendPlacement
    {
        Inside,
        Outside,
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>Base of the chart modifiers: a plain WPF element that receives the surface's mouse events.</summary>
    public abstract class ChartModifierBase : ContentControl
    {
        public Visuals.ISciChartSurface ParentSurface { get; set; }

        public IInputElement ModifierSurface { get; set; }

        public bool IsEnabled { get; set; } = true;

        public virtual void OnModifierMouseMove(ModifierMouseArgs e)
        {
        }

        /// <summary>Turns a point of the root element into one relative to the given element.</summary>
        public Point GetPointRelativeTo(Point point, IInputElement element)
        {
            if (element is UIElement target && this.ParentSurface is UIElement root && PresentationSource.FromVisual(root) != null && PresentationSource.FromVisual(target) != null)
            {
                return root.TranslatePoint(point, target);
            }

            return point;
        }

        protected virtual void OnSelectedSeriesChanged(IEnumerable<IRenderableSeries> oldSeries, IEnumerable<IRenderableSeries> newSeries)
        {
        }
    }
}

namespace SciChart.Charting.Visuals.Annotations
{
    public enum AnnotationCoordinateMode
    {
        Absolute,
        Relative,
        RelativeX,
        RelativeY
    }

    public enum LabelPlacement
    {
        Auto,
        Axis,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public enum HorizontalAnchorPoint
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAnchorPoint
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>An annotation.</summary>
    public interface IAnnotation
    {
        object DataContext { get; set; }
        IComparable X1 { get; set; }
        IComparable X2 { get; set; }
        IComparable Y1 { get; set; }
        IComparable Y2 { get; set; }
        Rect GetBoundsRelativeTo(IInputElement element);
        void Refresh();
    }

    /// <summary>The annotations of a surface.</summary>
    public class AnnotationCollection : ObservableCollection<IAnnotation>
    {
    }

    /// <summary>Base of the annotations: a plain WPF control that keeps its data coordinates.</summary>
    public abstract class AnnotationBase : ContentControl, IAnnotation
    {
        private readonly Canvas adornerLayer = new Canvas();

        public event EventHandler<AnnotationDragDeltaEventArgs> DragDelta;

        public IComparable X1 { get; set; }

        public IComparable X2 { get; set; }

        public IComparable Y1 { get; set; }

        public IComparable Y2 { get; set; }

        public AnnotationCoordinateMode CoordinateMode { get; set; }

        public bool IsEditable { get; set; }

        public IAxis XAxis { get; set; }

        public IAxis YAxis { get; set; }

        public Style ResizingGripsStyle { get; set; }

        /// <summary>Places the annotation from its data coordinates; the stand-in draws nothing.</summary>
        public virtual void Update(ICoordinateCalculator<double> xCoordinateCalculator, ICoordinateCalculator<double> yCoordinateCalculator)
        {
        }

        public virtual Rect GetBoundsRelativeTo(IInputElement element)
        {
            return new Rect(0, 0, this.ActualWidth, this.ActualHeight);
        }

        public void Refresh()
        {
            this.InvalidateVisual();
        }

        protected Canvas GetAdornerLayer()
        {
            return this.adornerLayer;
        }

        protected void OnDragDelta(AnnotationDragDeltaEventArgs e)
        {
            this.DragDelta?.Invoke(this, e);
        }
    }

    /// <summary>An annotation whose content is any xaml.</summary>
    public class CustomAnnotation : AnnotationBase
    {
    }

    /// <summary>A box between X1/Y1 and X2/Y2.</summary>
    public class BoxAnnotation : AnnotationBase
    {
    }

    /// <summary>Base of the line annotations, with a label for their value.</summary>
    public abstract class LineAnnotationWithLabelsBase : AnnotationBase
    {
        public Brush Stroke { get; set; }

        public bool ShowLabel { get; set; }

        public LabelPlacement LabelPlacement { get; set; }

        public IComparable LabelValue { get; set; }
    }

    /// <summary>A vertical line at X1.</summary>
    public class VerticalLineAnnotation : LineAnnotationWithLabelsBase
    {
    }

    /// <summary>A horizontal line at Y1.</summary>
    public class HorizontalLineAnnotation : LineAnnotationWithLabelsBase
    {
    }

    /// <summary>A text at X1/Y1.</summary>
    public class TextAnnotation : AnnotationBase
    {
        public string Text { get; set; }

        public HorizontalAnchorPoint HorizontalAnchorPoint { get; set; }

        public VerticalAnchorPoint VerticalAnchorPoint { get; set; }
    }

    /// <summary>An annotation made of several others, which it lays out together.</summary>
    [System.Windows.Markup.ContentProperty("Annotations")]
    public class CompositeAnnotation : AnnotationBase
    {
        public CompositeAnnotation()
        {
            this.Annotations = new AnnotationCollection();
        }

        public AnnotationCollection Annotations { get; }

        public override void Update(ICoordinateCalculator<double> xCoordinateCalculator, ICoordinateCalculator<double> yCoordinateCalculator)
        {
            base.Update(xCoordinateCalculator, yCoordinateCalculator);
            foreach (var annotation in this.Annotations.OfType<AnnotationBase>())
            {
                annotation.XAxis = this.XAxis;
                annotation.YAxis = this.YAxis;
                annotation.Update(xCoordinateCalculator, yCoordinateCalculator);
            }
        }
    }
}
