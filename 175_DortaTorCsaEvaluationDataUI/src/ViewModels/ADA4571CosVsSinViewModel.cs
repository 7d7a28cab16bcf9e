/*
 * Plots Vsin against Vcos as one scatter series that grows with each analysis pass. DoAnalysis
 * fetches the multi-analyzer once, reads the "RawSamples" series of every active source and runs
 * the analyzer over all of them in one call. It pairs the first source's samples (x) with the
 * third source's samples (y) into a single chart series, then stores the analyzer output and
 * results back per source. The vmLookup map holds the chart series between passes and is shared
 * with the filter and remove helpers.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.ViewModels;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Events;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Data.Model;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class ADA4571CosVsSinViewModel : DataSetViewModelBase
    {
        /// <summary>
        /// This one id picks the analyzer from the device, keys the stored series and results, and
        /// matches item-change events.
        /// </summary>
        private static readonly string AnalyzerId = "Chip.ADA4571.ADA4571CosVsSin";

        private IMultiAnalyzer outputAnalyzer;

        /// <summary>
        /// Maps a source path to its chart series so later passes reuse it instead of adding a
        /// duplicate; in this class only the third source's path is ever put here.
        /// </summary>
        private Dictionary<string, IRenderableSeriesViewModel> vmLookup =
            new Dictionary<string, IRenderableSeriesViewModel>();


        public ADA4571CosVsSinViewModel(AnalysisViewModel parent, EventMediator mediator)
            : base(parent, mediator, AnalyzerId)
        {
            ResultsWizardVM = Parent.CreateResultsWizardVM(AnalysisId, DeviceParameterCollection.Empty);

            XAxisTitle = "Vcos (codes)";
            YAxisTitle = "Vsin (Codes)";

            // Both axes start with the same symmetric span, so the cos/sin points are drawn at
            // equal scale on x and y.
            XDefaultRange = new DoubleRange(-2000.0, 2000.0);
            YDefaultRange = new DoubleRange(-2000.0, 2000.0);
        }

        public override string Name
        {
            get { return "Vsin vs Vcos"; }
        }


        protected override void DoAnalysis()
        {
            var source = (IAnalysisNode) Parent.Device;
            // The analyzer is fetched on the first pass and reused on later passes.
            if (outputAnalyzer == null)
            {
                outputAnalyzer = (IMultiAnalyzer) source.GetAnalyzer(AnalyzerId);
            }

            var targets = ActiveData.SeriesSources.ToArray();
            var sampleSets =
                ActiveData.SeriesSources.Select(src => ActiveData.GetSeries<ISampleData>(src, "RawSamples"))
                          .ToArray();


            // All sample sets go to the analyzer in one call, so it sees the channels together
            // rather than one at a time.
            outputAnalyzer.ProcessMultiple(sampleSets);

            IRenderableSeriesViewModel seriesVm;
            // The scatter series is keyed by the third source, and indexes 0 and 2 are read below,
            // so at least three sources are needed; with fewer, the array index throws
            // IndexOutOfRangeException.
            if (!vmLookup.TryGetValue(targets[2], out seriesVm))
            {
                // With FifoCapacity 250 the series keeps only the newest 250 points, dropping the
                // oldest as passes append more; its colour comes from the SourceId of the third
                // set's first history entry.
                seriesVm = new XyScatterRenderableSeriesViewModel
                {
                    DataSeries = new XyDataSeries<double, double>
                    {
                        AcceptsUnsortedData = true,
                        FifoCapacity = 250
                    },
                    StyleKey = "PlotterSeriesStyle",
                    Stroke = GetSeriesColor(sampleSets[2].DataHistory.First().SourceId),
                    IsVisible = true,
                    AntiAliasing = false,
                    PointMarker = new EllipsePointMarker
                    {
                        Width = 5,
                        Height = 5,
                        Stroke = GetSeriesColor(sampleSets[2].DataHistory.First().SourceId),
                    }
                };
                SeriesItems.Add(seriesVm);
                vmLookup[targets[2]] = seriesVm;
            }

            // The first source's YData becomes x and the third's becomes y, matched by position:
            // first [100, -50] with third [200, 30] gives points (100, 200) and (-50, 30).
            AppendGraphData(sampleSets[0], sampleSets[2], (XyDataSeries<double, double>) seriesVm.DataSeries);

            // Every source gets the analyzer output, but only index 0 gets the real results; the
            // rest get an empty collection.
            for (int ix = 0; ix < targets.Length; ix++)
            {
                ActiveData.StoreSeries(targets[ix], AnalyzerId, outputAnalyzer);

                if (ix == 0)
                {
                    ActiveData.StoreResults(targets[ix], AnalyzerId, outputAnalyzer.GetAnalysisResults());
                }
                else
                {
                    ActiveData.StoreResults(targets[ix], AnalyzerId, DeviceParameterCollection.Empty);
                }
            }
            // The single plot draws on more than one source, so it is hidden when any source is
            // filtered.
            seriesVm.IsVisible = !targets.Any(src => ActiveData.IsFiltered(src));

            UpdateResultsWizardViewModel(AnalyzerId);
        }


        protected override void InvalidateData()
        {
            OnPropertyChanged(() => SeriesItems);
        }

        protected override void HandleSeriesItemsChanged(object sender, SeriesItemChangeEventArgs e)
        {
            if (e.SeriesTypeId.EqualsOrdinal(AnalyzerId) || e.SeriesTypeId.EqualsOrdinal("All"))
            {
            }
        }

        /// <summary>
        /// Builds a fresh series sized to the first set's sample count, pairing the two YData
        /// sequences by position.
        /// </summary>
        private static XyDataSeries<double, double> GetGraphData(ISampleData data, ISampleData data2)
        {
            var series = new XyDataSeries<double, double>(data.SampleCount) {AcceptsUnsortedData = true};
            series.Append(data.YData, data2.YData);
            return series;
        }

        private static void AppendGraphData(ISampleData data, ISampleData data2, XyDataSeries<double, double> dataSeries)
        {
            dataSeries.Append(data.YData, data2.YData);
        }

        private void UpdateSeriesFilter(string sourcePath)
        {
            IRenderableSeriesViewModel vm;
            if (vmLookup.TryGetValue(sourcePath, out vm))
            {
                vm.IsVisible = !ActiveData.IsFiltered(sourcePath);
                UpdateResultsWizardViewModel(AnalyzerId);
            }
        }

        /// <summary>
        /// Removing from both the chart and the lookup means a later DoAnalysis creates a new
        /// series for that path.
        /// </summary>
        private void RemoveSeriesData(string sourcePath)
        {
            IRenderableSeriesViewModel vm;
            if (vmLookup.TryGetValue(sourcePath, out vm))
            {
                SeriesItems.Remove(vm);
                vmLookup.Remove(sourcePath);
                UpdateResultsWizardViewModel(AnalyzerId);
            }
        }

        private void UpdateSeriesData(string sourcePath)
        {
            IRenderableSeriesViewModel seriesVm;
            if (vmLookup.TryGetValue(sourcePath, out seriesVm))
            {
            }
        }
    }
}
