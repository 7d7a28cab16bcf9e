/*
 * Shows a histogram analysis as a chart, with amplitude on the X axis and the number of
 * occurrences on the Y axis, in either code or voltage units. GetGraphData reads the analyzer's XY
 * output for one source and converts X values to voltage if that unit is selected. It then fills a
 * new or reused series. CreateSeriesViewModel wraps that series in a column or mountain renderable
 * and recomputes the zoom ranges through UpdateZoomDefaults. UpdateAxisUnits raises a data update
 * for every allowed source so that all series are rebuilt in the newly selected units.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;

using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class HistogramViewModel : CustomAccumulatingAnalysisViewModel
    {
        #region Constructors
        public HistogramViewModel(
            AnalysisViewModel parent,
            EventMediator mediator,
            string analysisId,
            ISampleAnalyzer analyzer,
            IAnalyzerUISettings settings)
        : base(parent, mediator, analysisId, analyzer, settings)
        {
            // Only the X unit can be chosen, because Y is always a plain count; code units are the
            // initial choice.
            ShowYUnitSelection = false;
            ShowXUnitSelection = true;
            XAxisUnitOptions = new[] { CodeUnitOption, VoltageUnitOption };
            SelectedXAxisUnits = XAxisUnitOptions.First();

            // Both default ranges start with zero width.
            XDefaultRange = new DoubleRange(0.0, 0.0);
            YDefaultRange = new DoubleRange(0.0, 0.0);
        }
        #endregion

        #region Protected methods
        protected override void InitializeAxes()
        {
            base.InitializeAxes();

            // The title depends on the selected unit, so GetGraphData sets it again whenever
            // series are rebuilt.
            ActiveXAxis.AxisTitle = "Amplitude (" + SelectedXAxisUnits + ")";
            ActiveYAxis.AxisTitle = "Occurrences";
        }

        protected override void UpdateZoomDefaults(ISampleData sampleData)
        {
            // Scale, offset and format come only from the first history entry; an empty
            // DataHistory makes First throw.
            IDataMetaInformation metaInformation = sampleData.DataHistory.First();
            double             displayScale      = metaInformation.DisplayScale;
            double             displayOffset     = metaInformation.DisplayOffset;
            bool               isSigned          = (metaInformation.Format != BinaryNumberFormat.Unsigned);

            double max, min;
            // Data already in histogram format is treated as spanning -1 to 1 in code units.
            if (metaInformation.Format == BinaryNumberFormat.Histogram)
            {
                max =  1;
                min = -1;
            }
            else
            {
                // For a signed 12-bit Resolution, 1 << 11 gives 2048 and the range is -2048 to
                // 2048; for unsigned it is 1 << 12, giving 0 to 4096.
                max = 1 << (isSigned ? Resolution - 1 : Resolution);
                min = isSigned ? -max : 0;
            }

            if (SelectedXAxisUnits.EqualsOrdinal(VoltageUnitOption))
            {
                // Uses the same linear mapping as GetGraphData, so the axis range matches the
                // plotted points; with scale 0.001 and offset 0, 2048 becomes 2.048.
                max = max * displayScale + displayOffset;
                min = min * displayScale + displayOffset;
            }

            // Y runs from zero up to the tallest bin; Max throws if YData is empty.
            UpdateYAxisVisibleRange(new DoubleRange(0.0, sampleData.YData.Max()));
            UpdateXAxisVisibleRange(new DoubleRange(min, max));
        }

        protected override IEnumerable<IXyDataSeries> GetGraphData(string sourcePath, DataSet dataSet)
        {
            try
            {
                // Any exception thrown here or below, such as from reading the metadata, is caught
                // and yields no series.
                ISampleData samples = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
                var analyzer = dataSet.GetSeries<ISampleAnalyzer<IXyAnalysisData>>(sourcePath, AnalysisId);
                IDataMetaInformation metaInformation = samples.DataHistory.First();

                if (analyzer == null)
                {
                    TraceLogger.WriteLine("Histogram analysis GetGraphData exited early, data cannot be null! Analyzer may be disabled.");
                    return Enumerable.Empty<IXyDataSeries>();
                }

                IXyAnalysisData analysisData = analyzer.GetAnalyzedData();
                // Multi-analyzers are drawn by the base class instead of this single-series path.
                if (analyzer is IMultiAnalyzer)
                    return base.GetGraphData(sourcePath, dataSet);

                // A series that already exists for this source and name is reused and cleared, so
                // new data replaces old points instead of adding to them.
                var series = GetExistingGraphData(sourcePath, analysisData.Name) as IXyDataSeries<double, double>;
                if (series == null)
                {
                    series = GraphDataFactory.Create<double, double>(analysisData.Count);
                    series.SeriesName = analysisData.Name;
                }
                else
                    series.Clear();

                double scale  = metaInformation.DisplayScale;
                double offset = metaInformation.DisplayOffset;

                IEnumerable<double> xAxisData = analysisData.XData;
                if (SelectedXAxisUnits.EqualsOrdinal(VoltageUnitOption))
                    xAxisData = xAxisData.Select(x => scale * x + offset);

                series.Append(xAxisData, analysisData.YData);
                ActiveXAxis.AxisTitle = "Amplitude (" + SelectedXAxisUnits + ")";

                return new[] { series };
            }
            catch(Exception e)
            {
                TraceLogger.WriteLine("Error getting histogram graph data: " + e.Message);
                return Enumerable.Empty<IXyDataSeries>();
            }
        }

        protected override IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath,
                                                                            DataSet dataSet,
                                                                            IDataSeries graphData)
        {
            var samples = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
            samples.AssertNotNull("samples");

            // The legend name is the last dot-separated part of the path, so "a.b.Ch1" becomes
            // "Ch1".
            graphData.SeriesName = sourcePath.Split('.').LastOrDefault();
            // The zoom ranges are recomputed each time a series view model is built, so they
            // follow the current unit and metadata.
            UpdateZoomDefaults(samples);

            var settings = (IAnalyzerUISettings) Settings;
            // A series is hidden if it is filtered either in this view model's lookup or in the
            // data set.
            bool visible = !IsSeriesInFilteredLookup(sourcePath, AnalysisId) && !dataSet.IsFiltered(sourcePath, AnalysisId);

            IRenderableSeriesViewModel renderableSeriesViewModel;
            // Any style setting other than "BarSeriesStyle" falls through to the mountain style.
            if (settings.GraphSeriesStyle.EqualsOrdinal("BarSeriesStyle", true))
            {
                renderableSeriesViewModel = new ColumnRenderableSeriesViewModel
                {
                    DataSeries = graphData,
                    StyleKey   = "BarSeriesStyle",
                    Stroke     = GetSeriesColor(samples.DataHistory.First().SourceId),
                    Fill       = new System.Windows.Media.SolidColorBrush(
                                            GetSeriesColor(samples.DataHistory.First().SourceId)),
                    IsVisible  = visible,
                    AntiAliasing = false
                };
            }
            else
            {
                // Both branches use the same colour, taken from the first metadata entry's source
                // id, for the stroke and the fill.
                renderableSeriesViewModel = new MountainRenderableSeriesViewModel
                {
                    DataSeries    = graphData,
                    StyleKey      = "MountainSeriesStyle",
                    Stroke        = GetSeriesColor(samples.DataHistory.First().SourceId),
                    Fill          = new System.Windows.Media.SolidColorBrush(
                                        GetSeriesColor(samples.DataHistory.First().SourceId)),
                    IsVisible     = visible,
                    AntiAliasing  = false,
                    IsDigitalLine = true
                };
            }
            return renderableSeriesViewModel;
        }

        protected override void UpdateAxisUnits()
        {
            if (ActiveData != null)
            {
                // Builds one SeriesDataUpdate change on "RawSamples" for each allowed source path,
                // so every series is rebuilt in the new units.
                var allChanges = GetAllowedSourcePaths(ActiveData)
                                 .Select(path => new SeriesItemChangeEventArgs(path,
                                                                               "RawSamples",
                                                                               SeriesItemChangeKind.SeriesDataUpdate))
                                 .ToList();

                // All changes are handled as one batch, and then the view models are refreshed
                // from the active data.
                HandleSeriesItemsChanged(ActiveData, new MultiSeriesItemChangeEventArgs(allChanges));
                UpdateViewModelsFromAsync(ActiveData);
            }
        }
        #endregion
    }
}
