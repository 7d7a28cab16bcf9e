// Stand-in for NationalInstruments.UI.XYPlot, WaveformPlot and ScatterPlot (Measurement Studio):
// the data of one trace and how it is drawn (color, width, style), against one X and one Y axis.
// A waveform plot holds equally spaced samples (start, increment); a scatter plot holds X/Y pairs.
using System;
using System.ComponentModel;
using System.Drawing;

namespace NationalInstruments.UI
{
    public abstract class XYPlot : Component
    {
        private Color lineColor = Color.Red;
        private float lineWidth = 1F;
        private LineStyle lineStyle = LineStyle.Solid;
        private bool visible = true;
        private XAxis xAxis;
        private YAxis yAxis;

        protected XYPlot()
        {
        }

        protected XYPlot(XAxis xAxis, YAxis yAxis)
        {
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }

        /// <summary>Raised when the data is replaced.</summary>
        public event EventHandler DataChanged;

        /// <summary>Raised when the look of the plot changes.</summary>
        public event EventHandler AppearanceChanged;

        public XAxis XAxis
        {
            get { return xAxis; }
            set { xAxis = value; OnAppearanceChanged(); }
        }

        public YAxis YAxis
        {
            get { return yAxis; }
            set { yAxis = value; OnAppearanceChanged(); }
        }

        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; OnAppearanceChanged(); }
        }

        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; OnAppearanceChanged(); }
        }

        public LineStyle LineStyle
        {
            get { return lineStyle; }
            set { lineStyle = value; OnAppearanceChanged(); }
        }

        public ColorPrecedence LineColorPrecedence { get; set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnAppearanceChanged(); }
        }

        /// <summary>Number of points held.</summary>
        public abstract int Count { get; }

        /// <summary>The X and Y value of point i.</summary>
        public abstract void GetPoint(int index, out double x, out double y);

        protected void OnDataChanged()
        {
            EventHandler handler = DataChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected void OnAppearanceChanged()
        {
            EventHandler handler = AppearanceChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class WaveformPlot : XYPlot
    {
        private double[] data = new double[0];
        private double start;
        private double increment = 1.0;

        public WaveformPlot()
        {
        }

        public WaveformPlot(XAxis xAxis, YAxis yAxis)
            : base(xAxis, yAxis)
        {
        }

        public override int Count
        {
            get { return data.Length; }
        }

        /// <summary>Plots the samples at X = 0, 1, 2...</summary>
        public void PlotY(double[] yData)
        {
            // Start 0 and increment 1 are fixed in this stub; Measurement Studio's PlotY without
            // timing arguments takes the plot's DefaultStart and DefaultIncrement instead.
            PlotY(yData, 0.0, 1.0);
        }

        /// <summary>Plots the samples at X = start, start + increment, ...</summary>
        public void PlotY(double[] yData, double start, double increment)
        {
            if (yData == null) throw new ArgumentNullException("yData");
            data = (double[])yData.Clone();
            this.start = start;
            this.increment = increment;
            OnDataChanged();
        }

        public override void GetPoint(int index, out double x, out double y)
        {
            x = start + index * increment;
            y = data[index];
        }
    }

    public class ScatterPlot : XYPlot
    {
        private double[] xData = new double[0];
        private double[] yData = new double[0];

        public ScatterPlot()
        {
        }

        public ScatterPlot(XAxis xAxis, YAxis yAxis)
            : base(xAxis, yAxis)
        {
        }

        public override int Count
        {
            get { return xData.Length; }
        }

        public void PlotXY(double[] xData, double[] yData)
        {
            if (xData == null) throw new ArgumentNullException("xData");
            if (yData == null) throw new ArgumentNullException("yData");
            int n = Math.Min(xData.Length, yData.Length);
            this.xData = new double[n];
            this.yData = new double[n];
            Array.Copy(xData, this.xData, n);
            Array.Copy(yData, this.yData, n);
            OnDataChanged();
        }

        public override void GetPoint(int index, out double x, out double y)
        {
            x = xData[index];
            y = yData[index];
        }
    }
}
