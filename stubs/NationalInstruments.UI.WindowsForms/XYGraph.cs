// Stand-in for the graph controls of Measurement Studio (NationalInstruments.UI.WindowsForms):
// the common part of WaveformGraph and ScatterGraph. It lays out the caption, the visible X axes
// (below) and Y axes (left or right), draws divisions, grid lines, range annotations and every
// visible plot against its axes (linear or logarithmic), scales AutoScaleExact axes to their
// plots' data, and lets the user zoom and pan with the mouse (InteractionModeDefault) until
// ResetZoomPan.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NationalInstruments.UI.WindowsForms
{
    /// <summary>
    /// Several changes lead to Rescale: replaced plot data, a change to a plot's appearance, a
    /// change to an axis collection, and EndInit. Rescale does nothing while BeginInit calls
    /// outnumber EndInit calls. A change to an axis's own properties only repaints. Painting,
    /// zooming and panning all read each axis through ViewRange. Zooming and panning write only to
    /// the private zoomedRanges dictionary and never to Axis.Range, so ResetZoomPan only has to
    /// clear that dictionary.
    /// </summary>
    public abstract class XYGraph : Control, ISupportInitialize
    {
        private const int AxisWidth = 64;
        private const int AxisHeight = 38;
        private const int Gap = 8;

        private readonly Dictionary<Axis, Range> zoomedRanges = new Dictionary<Axis, Range>();
        private int initializing;
        private Color plotAreaColor = Color.Black;
        private Border border = Border.Default;
        private Point dragStart;
        private Point dragNow;
        private bool dragging;

        protected XYGraph()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            XAxes = new XAxisCollection();
            YAxes = new YAxisCollection();
            Annotations = new XYAnnotationCollection();
            XAxes.ItemAdded += (s, e) => e.Item.Changed += AxisChanged;
            XAxes.ItemRemoved += (s, e) => e.Item.Changed -= AxisChanged;
            YAxes.ItemAdded += (s, e) => e.Item.Changed += AxisChanged;
            YAxes.ItemRemoved += (s, e) => e.Item.Changed -= AxisChanged;
            XAxes.Changed += (s, e) => Rescale();
            YAxes.Changed += (s, e) => Rescale();
            Annotations.ItemAdded += (s, e) => e.Item.Changed += (o, a) => Invalidate();
            Annotations.Changed += (s, e) => Invalidate();
            InteractionMode = GraphInteractionModes.Default;
            ZoomAnimation = true;
            Size = new Size(300, 200);
        }

        /// <summary>Raised when the data of one of the plots is replaced.</summary>
        public event XYPlotDataChangedEventHandler PlotDataChanged;

        public XAxisCollection XAxes { get; private set; }

        public YAxisCollection YAxes { get; private set; }

        public XYAnnotationCollection Annotations { get; private set; }

        public string Caption
        {
            get { return Text; }
            set { Text = value; Invalidate(); }
        }

        public Color PlotAreaColor
        {
            get { return plotAreaColor; }
            set { plotAreaColor = value; Invalidate(); }
        }

        public Border Border
        {
            get { return border; }
            set { border = value; Invalidate(); }
        }

        /// <summary>The interactions the graph offers.</summary>
        public GraphInteractionModes InteractionMode { get; set; }

        /// <summary>What dragging the mouse over the plot area does.</summary>
        public GraphDefaultInteractionMode InteractionModeDefault { get; set; }

        /// <summary>
        /// This property is stored but never read, so zooming here takes effect at once. In the
        /// library, when it is true, zooming is animated.
        /// </summary>
        public bool ZoomAnimation { get; set; }

        /// <summary>Goes back to the axes' own ranges after zooming or panning.</summary>
        public void ResetZoomPan()
        {
            zoomedRanges.Clear();
            Invalidate();
        }

        public void BeginInit()
        {
            initializing++;
        }

        public void EndInit()
        {
            if (initializing > 0) initializing--;
            Rescale();
        }

        /// <summary>The plots of the graph, in drawing order.</summary>
        protected abstract IEnumerable<XYPlot> GetPlots();

        protected void AttachPlot(XYPlot plot)
        {
            plot.DataChanged += PlotDataReplaced;
            plot.AppearanceChanged += PlotAppearanceChanged;
        }

        protected void DetachPlot(XYPlot plot)
        {
            plot.DataChanged -= PlotDataReplaced;
            plot.AppearanceChanged -= PlotAppearanceChanged;
        }

        /// <summary>Scales the AutoScaleExact axes to the data of their visible plots and redraws.</summary>
        protected void Rescale()
        {
            if (initializing > 0) return;
            foreach (Axis axis in AllAxes())
            {
                // Only AutoScaleExact axes are rescaled in this stub. The library's other
                // autoscaling modes, such as AutoScaleLoose, leave the axis range unchanged here.
                if (axis.Mode != AxisMode.AutoScaleExact) continue;
                double min = double.PositiveInfinity, max = double.NegativeInfinity;
                bool log = axis.ScaleType == ScaleType.Logarithmic;
                foreach (XYPlot plot in GetPlots())
                {
                    bool isX = axis is XAxis;
                    if (!plot.Visible || (isX ? (Axis)XAxisOf(plot) : YAxisOf(plot)) != axis) continue;
                    for (int i = 0; i < plot.Count; i++)
                    {
                        double x, y;
                        plot.GetPoint(i, out x, out y);
                        double v = isX ? x : y;
                        if (double.IsNaN(v) || double.IsInfinity(v) || (log && v <= 0)) continue;
                        if (v < min) min = v;
                        if (v > max) max = v;
                    }
                }
                if (min > max) continue;
                if (min == max)
                {
                    double pad = log ? min * 0.5 : (min == 0 ? 1.0 : Math.Abs(min) * 0.1);
                    min -= pad;
                    max += log ? min : pad;
                }
                axis.Range = new Range(min, max);
            }
            Invalidate();
        }

        private IEnumerable<Axis> AllAxes()
        {
            foreach (XAxis x in XAxes) yield return x;
            foreach (YAxis y in YAxes) yield return y;
        }

        private XAxis XAxisOf(XYPlot plot)
        {
            return plot.XAxis ?? (XAxes.Count > 0 ? XAxes[0] : null);
        }

        private YAxis YAxisOf(XYPlot plot)
        {
            return plot.YAxis ?? (YAxes.Count > 0 ? YAxes[0] : null);
        }

        private void PlotDataReplaced(object sender, EventArgs e)
        {
            Rescale();
            XYPlotDataChangedEventHandler handler = PlotDataChanged;
            if (handler != null) handler(this, new XYPlotDataChangedEventArgs((XYPlot)sender));
        }

        private void PlotAppearanceChanged(object sender, EventArgs e)
        {
            Rescale();
        }

        private void AxisChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private Range ViewRange(Axis axis)
        {
            Range r;
            return zoomedRanges.TryGetValue(axis, out r) ? r : axis.Range;
        }

        // ----- layout and mapping -----------------------------------------------------------

        private Rectangle PlotArea()
        {
            int top = Gap + (string.IsNullOrEmpty(Caption) ? 0 : Font.Height + Gap);
            int left = Gap, right = Gap, bottom = Gap;
            foreach (YAxis y in YAxes)
            {
                if (!y.Visible) continue;
                if (y.Position == YAxisPosition.Right) right += AxisWidth; else left += AxisWidth;
            }
            foreach (XAxis x in XAxes)
                if (x.Visible) bottom += AxisHeight;
            return new Rectangle(left, top, Math.Max(1, Width - left - right), Math.Max(1, Height - top - bottom));
        }

        private static double Transform(Axis axis, double v)
        {
            return axis.ScaleType == ScaleType.Logarithmic ? (v > 0 ? Math.Log10(v) : double.NaN) : v;
        }

        private static double Untransform(Axis axis, double v)
        {
            return axis.ScaleType == ScaleType.Logarithmic ? Math.Pow(10, v) : v;
        }

        /// <summary>The position of v along an axis of the given pixel length, from its minimum end.</summary>
        private double ToPixels(Axis axis, double v, int length)
        {
            Range r = ViewRange(axis);
            double min = Transform(axis, r.Minimum), max = Transform(axis, r.Maximum);
            if (axis.ScaleType == ScaleType.Logarithmic && !(min > double.NegativeInfinity))
                min = max - 3;
            double span = max - min;
            if (!(span > 0) || double.IsInfinity(span)) return double.NaN;
            return (Transform(axis, v) - min) / span * length;
        }

        private double FromPixels(Axis axis, double pixels, int length)
        {
            Range r = ViewRange(axis);
            double min = Transform(axis, r.Minimum), max = Transform(axis, r.Maximum);
            return Untransform(axis, min + pixels / length * (max - min));
        }

        // ----- drawing ----------------------------------------------------------------------

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Rectangle area = PlotArea();
            using (Brush text = new SolidBrush(ForeColor))
            {
                if (!string.IsNullOrEmpty(Caption))
                {
                    SizeF size = g.MeasureString(Caption, Font);
                    g.DrawString(Caption, Font, text, (Width - size.Width) / 2, Gap / 2);
                }
                using (Brush fill = new SolidBrush(PlotAreaColor))
                    g.FillRectangle(fill, area);

                int xOffset = 0, leftOffset = 0, rightOffset = 0;
                foreach (XAxis x in XAxes)
                {
                    if (!x.Visible) continue;
                    DrawXAxis(g, text, x, area, area.Bottom + xOffset);
                    xOffset += AxisHeight;
                }
                foreach (YAxis y in YAxes)
                {
                    if (!y.Visible) continue;
                    bool right = y.Position == YAxisPosition.Right;
                    DrawYAxis(g, text, y, area, right ? area.Right + rightOffset : area.Left - leftOffset, right);
                    if (right) rightOffset += AxisWidth; else leftOffset += AxisWidth;
                }
            }

            GraphicsState state = g.Save();
            g.SetClip(area);
            foreach (XYAnnotation annotation in Annotations)
                DrawAnnotation(g, annotation as XYRangeAnnotation, area);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (XYPlot plot in GetPlots())
                DrawPlot(g, plot, area);
            g.Restore(state);

            if (dragging && InteractionModeDefault == GraphDefaultInteractionMode.ZoomXY)
                using (Pen pen = new Pen(Color.Gray) { DashStyle = DashStyle.Dash })
                    g.DrawRectangle(pen, Rectangle.FromLTRB(Math.Min(dragStart.X, dragNow.X), Math.Min(dragStart.Y, dragNow.Y), Math.Max(dragStart.X, dragNow.X), Math.Max(dragStart.Y, dragNow.Y)));
            if (border != Border.None)
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            base.OnPaint(e);
        }

        private void DrawXAxis(Graphics g, Brush text, XAxis axis, Rectangle area, int top)
        {
            using (Pen pen = new Pen(axis.BaseLineColor.IsEmpty ? ForeColor : axis.BaseLineColor))
            {
                g.DrawLine(pen, area.Left, top, area.Right, top);
                float lastLabelEnd = float.NegativeInfinity;
                foreach (double v in Divisions(axis, area.Width))
                {
                    double p = ToPixels(axis, v, area.Width);
                    if (double.IsNaN(p)) continue;
                    float px = (float)(area.Left + p);
                    if (axis.MajorDivisions.GridVisible) DrawGrid(g, axis, px, area.Top, px, area.Bottom);
                    if (axis.MajorDivisions.TickVisible) g.DrawLine(pen, px, top, px, top + 4);
                    if (axis.MajorDivisions.LabelVisible)
                    {
                        // A label that would overlap the one before it is left out.
                        string label = Label(axis, v);
                        SizeF size = g.MeasureString(label, Font);
                        if (px - size.Width / 2 < lastLabelEnd + 4) continue;
                        g.DrawString(label, Font, text, px - size.Width / 2, top + 5);
                        lastLabelEnd = px + size.Width / 2;
                    }
                }
                foreach (AxisCustomDivision division in axis.CustomDivisions)
                {
                    double p = ToPixels(axis, division.Value, area.Width);
                    if (double.IsNaN(p)) continue;
                    float px = (float)(area.Left + p);
                    SizeF size = g.MeasureString(division.Text, Font);
                    g.DrawString(division.Text, Font, text, px - size.Width / 2, top + 5);
                }
                if (!string.IsNullOrEmpty(axis.Caption))
                {
                    SizeF size = g.MeasureString(axis.Caption, Font);
                    g.DrawString(axis.Caption, Font, text, area.Left + (area.Width - size.Width) / 2, top + 6 + Font.Height);
                }
            }
        }

        private void DrawYAxis(Graphics g, Brush text, YAxis axis, Rectangle area, int x, bool right)
        {
            using (Pen pen = new Pen(axis.BaseLineColor.IsEmpty ? ForeColor : axis.BaseLineColor))
            {
                g.DrawLine(pen, x, area.Top, x, area.Bottom);
                int sign = right ? 1 : -1;
                float lastLabelTop = float.PositiveInfinity;
                foreach (double v in Divisions(axis, area.Height))
                {
                    double p = ToPixels(axis, v, area.Height);
                    if (double.IsNaN(p)) continue;
                    float py = (float)(area.Bottom - p);
                    if (axis.MajorDivisions.GridVisible) DrawGrid(g, axis, area.Left, py, area.Right, py);
                    if (axis.MajorDivisions.TickVisible) g.DrawLine(pen, x, py, x + sign * 4, py);
                    if (axis.MajorDivisions.LabelVisible && py + Font.Height / 2 < lastLabelTop)
                    {
                        DrawYLabel(g, text, Label(axis, v), x, py, right);
                        lastLabelTop = py - Font.Height / 2;
                    }
                }
                foreach (AxisCustomDivision division in axis.CustomDivisions)
                {
                    double p = ToPixels(axis, division.Value, area.Height);
                    if (double.IsNaN(p)) continue;
                    float py = (float)(area.Bottom - p);
                    using (Pen line = new Pen(ForeColor, division.LineWidth))
                        g.DrawLine(line, x, py, x + sign * 6, py);
                    DrawYLabel(g, text, division.Text, x, py, right);
                }
                if (!string.IsNullOrEmpty(axis.Caption))
                {
                    GraphicsState state = g.Save();
                    SizeF size = g.MeasureString(axis.Caption, Font);
                    float cx = right ? x + AxisWidth - Font.Height : x - AxisWidth + 2;
                    g.TranslateTransform(cx, area.Top + (area.Height + size.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(axis.Caption, Font, text, 0, 0);
                    g.Restore(state);
                }
            }
        }

        private void DrawYLabel(Graphics g, Brush text, string label, int x, float y, bool right)
        {
            SizeF size = g.MeasureString(label, Font);
            float lx = right ? x + 6 : x - 6 - size.Width;
            g.DrawString(label, Font, text, lx, y - size.Height / 2);
        }

        private static void DrawGrid(Graphics g, Axis axis, float x1, float y1, float x2, float y2)
        {
            using (Pen grid = new Pen(axis.MajorDivisions.GridColor))
            {
                if (axis.MajorDivisions.GridLineStyle == LineStyle.None) return;
                if (axis.MajorDivisions.GridLineStyle == LineStyle.Dot) grid.DashStyle = DashStyle.Dot;
                g.DrawLine(grid, x1, y1, x2, y2);
            }
        }

        private static string Label(Axis axis, double v)
        {
            FormatString format = axis.MajorDivisions.LabelFormat;
            if (format != null) return format.FormatDouble(v);
            return v.ToString("G5");
        }

        /// <summary>The values at which an axis of the given pixel length has its major divisions.</summary>
        private IEnumerable<double> Divisions(Axis axis, int length)
        {
            Range r = ViewRange(axis);
            double min = r.Minimum, max = r.Maximum;
            if (double.IsInfinity(min) || double.IsInfinity(max) || !(max > min)) yield break;
            if (axis.ScaleType == ScaleType.Logarithmic)
            {
                if (max <= 0) yield break;
                int first = (int)Math.Ceiling(Math.Log10(min > 0 ? min : max / 1000));
                int last = (int)Math.Floor(Math.Log10(max));
                for (int k = first; k <= last && k - first < 40; k++)
                    yield return Math.Pow(10, k);
                yield break;
            }
            double step, origin;
            if (!axis.AutoSpacing && axis.MajorDivisions.Interval > 0)
            {
                step = axis.MajorDivisions.Interval;
                origin = axis.MajorDivisions.Base;
            }
            else
            {
                step = NiceStep((max - min) / Math.Max(2, length / 80.0));
                origin = 0;
            }
            double startIndex = Math.Ceiling((min - origin) / step - 1e-9);
            for (int i = 0; i < 200; i++)
            {
                double v = origin + (startIndex + i) * step;
                if (v > max + step * 1e-9) yield break;
                // Rounding leaves values such as 1E-17 where the division is 0.
                yield return Math.Abs(v) < step * 1e-9 ? 0.0 : v;
            }
        }

        private static double NiceStep(double rough)
        {
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double f = rough / magnitude;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * magnitude;
        }

        private void DrawAnnotation(Graphics g, XYRangeAnnotation annotation, Rectangle area)
        {
            if (annotation == null || !annotation.Visible) return;
            XAxis xAxis = annotation.XAxis ?? (XAxes.Count > 0 ? XAxes[0] : null);
            YAxis yAxis = annotation.YAxis ?? (YAxes.Count > 0 ? YAxes[0] : null);
            if (xAxis == null || yAxis == null) return;
            double x1 = ToPixels(xAxis, annotation.XRange.Minimum, area.Width), x2 = ToPixels(xAxis, annotation.XRange.Maximum, area.Width);
            double y1 = ToPixels(yAxis, annotation.YRange.Minimum, area.Height), y2 = ToPixels(yAxis, annotation.YRange.Maximum, area.Height);
            if (double.IsNaN(x1) || double.IsNaN(x2) || double.IsNaN(y1) || double.IsNaN(y2)) return;
            RectangleF box = RectangleF.FromLTRB(
                (float)Clamp(area.Left + Math.Min(x1, x2)), (float)Clamp(area.Bottom - Math.Max(y1, y2)),
                (float)Clamp(area.Left + Math.Max(x1, x2)), (float)Clamp(area.Bottom - Math.Min(y1, y2)));
            if (box.Width <= 0 || box.Height <= 0) return;
            Brush fill = annotation.RangeFillStyle == FillStyle.VerticalGradient
                ? (Brush)new LinearGradientBrush(box, annotation.RangeFillColor, Color.FromArgb(40, annotation.RangeFillColor), LinearGradientMode.Vertical)
                : new SolidBrush(annotation.RangeFillColor);
            using (fill)
                g.FillRectangle(fill, box);
            if (annotation.RangeLineStyle != LineStyle.None)
                using (Pen pen = new Pen(annotation.RangeLineColor))
                {
                    if (annotation.RangeLineStyle == LineStyle.Dot) pen.DashStyle = DashStyle.Dot;
                    g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
                }
            if (!string.IsNullOrEmpty(annotation.Caption))
                using (Brush text = new SolidBrush(annotation.CaptionForeColor))
                    g.DrawString(annotation.Caption, Font, text,
                        Math.Max(area.Left, box.Left + annotation.CaptionAlignment.XOffset),
                        Math.Max(area.Top, box.Top + annotation.CaptionAlignment.YOffset));
        }

        private static double Clamp(double v)
        {
            return Math.Max(-1e6, Math.Min(1e6, v));
        }

        private void DrawPlot(Graphics g, XYPlot plot, Rectangle area)
        {
            XAxis xAxis = XAxisOf(plot);
            YAxis yAxis = YAxisOf(plot);
            if (!plot.Visible || plot.LineStyle == LineStyle.None || xAxis == null || yAxis == null || plot.Count == 0) return;
            using (Pen pen = new Pen(plot.LineColor, plot.LineWidth))
            {
                if (plot.LineStyle == LineStyle.Dot) pen.DashStyle = DashStyle.Dot;
                List<PointF> run = new List<PointF>();
                for (int i = 0; i < plot.Count; i++)
                {
                    double x, y;
                    plot.GetPoint(i, out x, out y);
                    double px = ToPixels(xAxis, x, area.Width), py = ToPixels(yAxis, y, area.Height);
                    if (double.IsNaN(px) || double.IsNaN(py) || double.IsInfinity(px) || double.IsInfinity(py))
                    {
                        DrawRun(g, pen, run);
                        continue;
                    }
                    PointF point = new PointF((float)Clamp(area.Left + px), (float)Clamp(area.Bottom - py));
                    // Points that fall on the same pixel column as the last two only widen that column.
                    if (run.Count >= 2 && (int)run[run.Count - 1].X == (int)point.X && (int)run[run.Count - 2].X == (int)point.X)
                    {
                        PointF a = run[run.Count - 2], b = run[run.Count - 1];
                        float low = Math.Min(Math.Min(a.Y, b.Y), point.Y), high = Math.Max(Math.Max(a.Y, b.Y), point.Y);
                        run[run.Count - 2] = new PointF(a.X, low);
                        run[run.Count - 1] = new PointF(b.X, high);
                        continue;
                    }
                    run.Add(point);
                }
                DrawRun(g, pen, run);
            }
        }

        private static void DrawRun(Graphics g, Pen pen, List<PointF> run)
        {
            if (run.Count == 1)
                g.DrawRectangle(pen, run[0].X, run[0].Y, 0.5F, 0.5F);
            else if (run.Count > 1)
                g.DrawLines(pen, run.ToArray());
            run.Clear();
        }

        // ----- zoom and pan -----------------------------------------------------------------

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || !PlotArea().Contains(e.Location)) return;
            if (InteractionModeDefault == GraphDefaultInteractionMode.ZoomAroundPoint)
            {
                ZoomAround(e.Location, (ModifierKeys & Keys.Shift) != 0 ? 2.0 : 0.5);
                return;
            }
            dragging = true;
            dragStart = dragNow = e.Location;
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!dragging) return;
            if (InteractionModeDefault == GraphDefaultInteractionMode.PanXY)
            {
                Pan(e.Location.X - dragNow.X, e.Location.Y - dragNow.Y);
            }
            dragNow = e.Location;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!dragging) return;
            dragging = false;
            Capture = false;
            if (InteractionModeDefault == GraphDefaultInteractionMode.ZoomXY
                && Math.Abs(e.X - dragStart.X) > 3 && Math.Abs(e.Y - dragStart.Y) > 3)
            {
                Rectangle area = PlotArea();
                foreach (XAxis x in XAxes)
                    SetZoom(x, FromPixels(x, Math.Min(e.X, dragStart.X) - area.Left, area.Width), FromPixels(x, Math.Max(e.X, dragStart.X) - area.Left, area.Width));
                foreach (YAxis y in YAxes)
                    SetZoom(y, FromPixels(y, area.Bottom - Math.Max(e.Y, dragStart.Y), area.Height), FromPixels(y, area.Bottom - Math.Min(e.Y, dragStart.Y), area.Height));
            }
            Invalidate();
        }

        private void ZoomAround(Point p, double factor)
        {
            Rectangle area = PlotArea();
            foreach (XAxis x in XAxes)
            {
                double c = p.X - area.Left;
                SetZoom(x, FromPixels(x, c - c * factor, area.Width), FromPixels(x, c + (area.Width - c) * factor, area.Width));
            }
            foreach (YAxis y in YAxes)
            {
                double c = area.Bottom - p.Y;
                SetZoom(y, FromPixels(y, c - c * factor, area.Height), FromPixels(y, c + (area.Height - c) * factor, area.Height));
            }
            Invalidate();
        }

        private void Pan(int dx, int dy)
        {
            Rectangle area = PlotArea();
            foreach (XAxis x in XAxes)
                SetZoom(x, FromPixels(x, -dx, area.Width), FromPixels(x, area.Width - dx, area.Width));
            foreach (YAxis y in YAxes)
                SetZoom(y, FromPixels(y, dy, area.Height), FromPixels(y, area.Height + dy, area.Height));
        }

        private void SetZoom(Axis axis, double a, double b)
        {
            if (axis.InteractionMode == ScaleInteractionMode.None) return;
            double min = Math.Min(a, b), max = Math.Max(a, b);
            if (double.IsNaN(min) || double.IsInfinity(min) || double.IsNaN(max) || double.IsInfinity(max) || !(max > min)) return;
            zoomedRanges[axis] = new Range(min, max);
        }
    }
}
