using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;
using DortaTor.Csa.UI.Controls;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// An x/y chart that zooms: its first x and y axes are the active ones, and the default zoom shows the
    /// default ranges, or the extent of the data where no default range is set.
    /// </summary>
    public class XyZoomableGraphViewModel : GraphObjectViewModelBase
    {
        private DoubleRange xDefaultRange;
        private DoubleRange yDefaultRange;
        private bool autoZoomEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="XyZoomableGraphViewModel"/> class with the shared preferences.
        /// </summary>
        public XyZoomableGraphViewModel()
        {
            this.ZoomDefaultCommand = new Command(this, o => true, o => this.ZoomDefault());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XyZoomableGraphViewModel"/> class.
        /// </summary>
        public XyZoomableGraphViewModel(IGraphPreferences graphPreferences)
            : base(graphPreferences)
        {
            this.ZoomDefaultCommand = new Command(this, o => true, o => this.ZoomDefault());
        }

        /// <summary>
        /// Gets the command that zooms both axes to their default ranges.
        /// </summary>
        public Command ZoomDefaultCommand { get; }

        public VerticalAlignment LegendVerticalAlignment { get; set; }

        public HorizontalAlignment LegendHorizontalAlignment { get; set; }

        public Orientation LegendOrientation { get; set; }

        public LegendPlacement LegendPlacement { get; set; }

        /// <summary>
        /// Gets or sets whether new data zooms the chart to its default ranges.
        /// </summary>
        public bool AutoZoomEnabled
        {
            get { return this.autoZoomEnabled; }
            set { this.SetPropertyValue(ref this.autoZoomEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the x range of the default zoom; an empty range zooms to the data.
        /// </summary>
        public DoubleRange XDefaultRange
        {
            get { return this.xDefaultRange; }
            set { this.SetPropertyValue(ref this.xDefaultRange, value); }
        }

        /// <summary>
        /// Gets or sets the y range of the default zoom; an empty range zooms to the data.
        /// </summary>
        public DoubleRange YDefaultRange
        {
            get { return this.yDefaultRange; }
            set { this.SetPropertyValue(ref this.yDefaultRange, value); }
        }

        /// <summary>
        /// Gets the first x axis.
        /// </summary>
        public IAxisViewModel ActiveXAxis => this.XAxes?.FirstOrDefault();

        /// <summary>
        /// Gets the first y axis.
        /// </summary>
        public IAxisViewModel ActiveYAxis => this.YAxes?.FirstOrDefault();

        /// <summary>
        /// Builds the axes; a chart made outside a data set view calls this once after construction.
        /// </summary>
        public void InternalInitializeAxis()
        {
            this.InitializeAxes();
        }

        /// <summary>
        /// Sets the visible range of the active x axis.
        /// </summary>
        public void UpdateXAxisVisibleRange(DoubleRange range)
        {
            this.ActiveXAxis.RunIfNotNull(a => a.VisibleRange = range);
        }

        /// <summary>
        /// Sets the visible range of the active y axis.
        /// </summary>
        public void UpdateYAxisVisibleRange(DoubleRange range)
        {
            this.ActiveYAxis.RunIfNotNull(a => a.VisibleRange = range);
        }

        protected virtual void InitializeAxes()
        {
            this.InitializeXAxes();
            this.InitializeYAxes();
        }

        protected virtual void InitializeXAxes()
        {
            this.XAxes.Add(new NumericAxisViewModel { AxisAlignment = AxisAlignment.Bottom, StyleKey = "XAxisStyle" });
        }

        protected virtual void InitializeYAxes()
        {
            this.YAxes.Add(new NumericAxisViewModel { AxisAlignment = AxisAlignment.Left, StyleKey = "YAxisStyle" });
        }

        private void ZoomDefault()
        {
            this.UpdateXAxisVisibleRange(IsEmpty(this.XDefaultRange) ? this.GetDataRange(true) : this.XDefaultRange);
            this.UpdateYAxisVisibleRange(IsEmpty(this.YDefaultRange) ? this.GetDataRange(false) : this.YDefaultRange);
        }

        private static bool IsEmpty(DoubleRange range)
        {
            return range == null || !range.IsDefined || range.Diff == 0;
        }

        /// <summary>
        /// The extent of the visible series' data in x or y; null when no series holds a point.
        /// </summary>
        private DoubleRange GetDataRange(bool x)
        {
            var ranges = (this.SeriesItems ?? Enumerable.Empty<IRenderableSeriesViewModel>())
                .Where(s => s.IsVisible && s.DataSeries != null && s.DataSeries.Count > 0)
                .Select(s => (x ? s.DataSeries.XRange : s.DataSeries.YRange).AsDoubleRange())
                .Where(r => r.IsDefined)
                .ToList();

            return ranges.Any() ? new DoubleRange(ranges.Min(r => r.Min), ranges.Max(r => r.Max)) : null;
        }
    }
}
