using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI.Converters;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// The chart of one analysis of a data set; custom annotations name it as their parent. It shows the analysis
    /// (<see cref="AnalysisId"/>) of each captured source of the analysis view's active data set as a series, and
    /// offers the axis units that the analysis allows.
    /// </summary>
    public abstract class DataSetViewModelBase : XyZoomableGraphViewModel
    {
        public const string CodeUnitOption = "Codes";
        public const string HexUnitOption = "Hex";
        public const string NoneUnitOption = "None";
        public const string VoltageUnitOption = "Volts";
        public const string TimeUnitOption = "Time (ms)";
        public const string SampleUnitOption = "Sample No.";

        private readonly Dictionary<string, IXyDataSeries> graphData = new Dictionary<string, IXyDataSeries>();
        private IEnumerable<string> xAxisUnitOptions = Enumerable.Empty<string>();
        private IEnumerable<string> yAxisUnitOptions = Enumerable.Empty<string>();
        private string selectedXAxisUnits = string.Empty;
        private string selectedYAxisUnits = string.Empty;

        protected DataSetViewModelBase(AnalysisViewModel parent, EventMediator mediator, string analysisId, ISettingsProvider settings)
        {
            Parent = parent;
            Mediator = mediator;
            AnalysisId = analysisId;
            Settings = settings;
            InitializeAxes();
        }

        public AnalysisViewModel Parent { get; }

        public EventMediator Mediator { get; }

        public string AnalysisId { get; }

        public ISettingsProvider Settings { get; }

        /// <summary>
        /// Gets the name of the chart: the display name of the analysis settings, or the analysis id.
        /// </summary>
        public virtual string Name => (Settings as IAnalyzerUISettings)?.DisplayName ?? AnalysisId;

        /// <summary>
        /// Gets the note shown instead of the chart while <see cref="IsGraphVisible"/> is false.
        /// </summary>
        public virtual string InfoMessage => string.Empty;

        public virtual bool IsGraphVisible => true;

        public bool IsEnabled => Parent?.Node.CheckEnabled(AnalysisId) ?? true;

        public DataSet ActiveData { get; private set; }

        /// <summary>
        /// Gets the resolution (bits) of the captured data shown.
        /// </summary>
        public int Resolution { get; private set; }

        public bool ShowXUnitSelection { get; set; }

        public bool ShowYUnitSelection { get; set; }

        public string XAxisDisplayUnits { get; set; }

        public string YAxisDisplayUnits { get; set; }

        /// <summary>
        /// Gets whether raw codes may be shown (the captured data is not normalized).
        /// </summary>
        public bool AllowRawCodes => !NormalizeAxisData;

        /// <summary>
        /// Gets whether the analysis normalizes the data (its "Normalize" setting).
        /// </summary>
        public bool NormalizeAxisData => bool.TryParse(Settings?.Settings.Items.GetSetting("Normalize")?.Value, out var normalize) && normalize;

        public IEnumerable<string> XAxisUnitOptions
        {
            get { return xAxisUnitOptions; }
            set { SetPropertyValue(ref xAxisUnitOptions, value); }
        }

        public IEnumerable<string> YAxisUnitOptions
        {
            get { return yAxisUnitOptions; }
            set { SetPropertyValue(ref yAxisUnitOptions, value); }
        }

        /// <summary>
        /// Gets or sets the unit of the x axis; a change redraws the series in it.
        /// </summary>
        public string SelectedXAxisUnits
        {
            get { return selectedXAxisUnits; }
            set
            {
                if (SetPropertyValue(ref selectedXAxisUnits, value))
                {
                    UpdateAxisUnits();
                }
            }
        }

        public string SelectedYAxisUnits
        {
            get { return selectedYAxisUnits; }
            set
            {
                if (SetPropertyValue(ref selectedYAxisUnits, value))
                {
                    (Parent?.Node as DortaTor.Csa.Evaluation.Chips.Data.Interfaces.IFilteringAnalysisNode)?.SetSelectedUnitFilter(AnalysisId, value);
                    UpdateAxisUnits();
                }
            }
        }

        /// <summary>
        /// Shows the analysis of each captured source of <paramref name="dataSet"/>.
        /// </summary>
        public void Update(DataSet dataSet)
        {
            ActiveData = dataSet;
            graphData.Clear();
            SeriesItems.Clear();
            if (dataSet == null || !IsEnabled)
            {
                return;
            }

            UpdateAxisOptions(dataSet);
            UpdateViewModelsFromAsync(dataSet);
        }

        /// <summary>
        /// Reads the analysis of the changed sources again (a unit change reads all of them).
        /// </summary>
        protected virtual void HandleSeriesItemsChanged(object sender, SeriesItemChangeEventArgs e)
        {
            var changes = e is MultiSeriesItemChangeEventArgs multi ? multi.Changes : new[] { e };
            foreach (var path in changes.Select(c => c.SourcePath).Distinct().ToList())
            {
                foreach (var key in graphData.Keys.Where(k => k.StartsWith(path + "|", StringComparison.Ordinal)).ToList())
                {
                    graphData.Remove(key);
                }
            }
        }

        /// <summary>
        /// Builds the series of every allowed source of the data set that has no series yet.
        /// </summary>
        protected void UpdateViewModelsFromAsync(DataSet dataSet)
        {
            SeriesItems.Clear();
            foreach (var sourcePath in GetAllowedSourcePaths(dataSet).ToList())
            {
                var samples = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
                Resolution = samples?.DataHistory.FirstOrDefault()?.Resolution ?? Resolution;
                foreach (var series in GetGraphData(sourcePath, dataSet).ToList())
                {
                    graphData[sourcePath + "|" + series.SeriesName] = series;
                    SeriesItems.Add(CreateSeriesViewModel(sourcePath, dataSet, series));
                }
            }

            OnPropertyChanged(nameof(InfoMessage));
            OnPropertyChanged(nameof(IsGraphVisible));
        }

        /// <summary>
        /// Gets the sources of the data set that hold this analysis and that the user did not filter out.
        /// </summary>
        protected IEnumerable<string> GetAllowedSourcePaths(DataSet dataSet)
        {
            return dataSet.SeriesSources.Where(s => dataSet.GetSeries<ISampleAnalyzer>(s, AnalysisId) != null);
        }

        protected bool IsSeriesInFilteredLookup(string sourcePath, string analysisId)
        {
            return ActiveData?.GetFilteredSeriesTypeSources(analysisId).Contains(sourcePath) ?? false;
        }

        /// <summary>
        /// Gets the series already drawn for a source under a series name, to be filled again.
        /// </summary>
        protected IXyDataSeries GetExistingGraphData(string sourcePath, string seriesName)
        {
            return graphData.TryGetValue(sourcePath + "|" + seriesName, out var series) ? series : null;
        }

        protected static Color GetSeriesColor(int sourceId)
        {
            return ((SolidColorBrush)new SeriesToColorConverter().Convert(sourceId, typeof(Brush), null, System.Globalization.CultureInfo.InvariantCulture)).Color;
        }

        protected virtual void UpdateAxisOptions(DataSet data)
        {
        }

        protected virtual void UpdateAxisUnits()
        {
            if (ActiveData != null)
            {
                Update(ActiveData);
            }
        }

        protected virtual void UpdateZoomDefaults(ISampleData sampleData)
        {
        }

        /// <summary>
        /// Gets the series of the analyzed data of one source: one series, or one a path of a multi-analyzer.
        /// </summary>
        protected virtual IEnumerable<IXyDataSeries> GetGraphData(string sourcePath, DataSet dataSet)
        {
            var analyzer = dataSet.GetSeries<ISampleAnalyzer>(sourcePath, AnalysisId);
            var data = analyzer is IMultiAnalyzer<IXyAnalysisData> multi
                ? multi.GetMultiAnalyzedData()
                : new[] { (analyzer as ISampleAnalyzer<IXyAnalysisData>)?.GetAnalyzedData() };
            var result = new List<IXyDataSeries>();
            foreach (var xy in data.Where(d => d != null))
            {
                var name = string.IsNullOrEmpty(xy.Name) ? sourcePath.Split('.').Last() : xy.Name;
                var series = GetExistingGraphData(sourcePath, name) as IXyDataSeries<double, double> ?? GraphDataFactory.Create<double, double>(xy.Count);
                series.Clear();
                series.SeriesName = name;
                AppendSeries(series, xy);
                result.Add(series);
            }

            return result;
        }

        /// <summary>
        /// Fills a series with the analyzed data.
        /// </summary>
        protected virtual void AppendSeries(IXyDataSeries<double, double> dataSeries, IXyAnalysisData sampleData)
        {
            dataSeries.Append(sampleData.XData, sampleData.YData);
        }

        /// <summary>
        /// Makes the line of a series, in the colour of its source.
        /// </summary>
        protected virtual IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath, DataSet dataSet, IDataSeries graphData)
        {
            var samples = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
            if (samples != null)
            {
                UpdateZoomDefaults(samples);
            }

            return new LineRenderableSeriesViewModel
            {
                DataSeries = graphData,
                StyleKey = "LineSeriesStyle",
                Stroke = GetSeriesColor(samples?.DataHistory.FirstOrDefault()?.SourceId ?? 0),
                IsVisible = !IsSeriesInFilteredLookup(sourcePath, AnalysisId) && !dataSet.IsFiltered(sourcePath, AnalysisId),
            };
        }
    }
}
