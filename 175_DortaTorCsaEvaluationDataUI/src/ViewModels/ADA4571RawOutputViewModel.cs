/*
 * Draws each active source's raw samples as its own line, plotted against a running sample index
 * that continues across analysis passes. DoAnalysis fetches the multi-analyzer once, reads every
 * source's "RawSamples" series and processes them all in one call. It then walks the sources by
 * position, creating or reusing one line series per source path in vmLookup. For each source it
 * appends the new samples, stores the analyzer output and results, and sets visibility. After the
 * loop the viewport zooms to fit. UpdateSeriesData and RemoveSeriesData change the same vmLookup
 * entries outside an analysis pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.ViewModels;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Events;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class ADA4571RawOutputViewModel : DataSetViewModelBase
    {
        /// <summary>
        /// Used to fetch the analyzer and key the stored series, results and events; it differs
        /// from the id passed to the base constructor.
        /// </summary>
        private static readonly string AnalyzerId = "Chip.ADA4571.ADA4571CosVsSin";
        private IMultiAnalyzer outputAnalyzer;
        /// <summary>
        /// One entry per source path, filled in DoAnalysis and read or removed by the helpers
        /// below.
        /// </summary>
        private Dictionary<string, IRenderableSeriesViewModel> vmLookup = 
                                            new Dictionary<string, IRenderableSeriesViewModel>();

        public ADA4571RawOutputViewModel(AnalysisViewModel parent, EventMediator mediator) : base(parent, mediator, "Chip.ADA4571.ADA4571RawOutput")
        {
            ResultsWizardVM = Parent.CreateResultsWizardVM(AnalysisId, DeviceParameterCollection.Empty);
            XAxisTitle = "Samples (N)";
            YAxisTitle = "Amplitude (Codes)";
        }

        public override string Name
        {
            get { return "Vsin, Vcos, Vtemp"; }
        }


        protected override void DoAnalysis()
        {
            var source = (IAnalysisNode)Parent.Device;
            // The analyzer is fetched on the first pass and cached for later ones.
            if (outputAnalyzer == null)
            {
                outputAnalyzer = (IMultiAnalyzer)source.GetAnalyzer(AnalyzerId);
            }

            var targets = ActiveData.SeriesSources.ToArray();
            var sampleSets = targets
                .Select(src => ActiveData.GetSeries<ISampleData>(src, "RawSamples")).ToArray();

            outputAnalyzer.ProcessMultiple(sampleSets);

            IRenderableSeriesViewModel vm;
            int i = 0;

            // The counter i walks sampleSets in step with targets, since sampleSets was built from
            // this same array.
            foreach (var s in targets)
            {
                if (!vmLookup.TryGetValue(s, out vm))
                {
                    // FifoCapacity 250 caps each line at its newest 250 points; the colour comes
                    // from the SourceId of the set's first history entry.
                    vm = new LineRenderableSeriesViewModel
                    {
                        DataSeries = new XyDataSeries<double, double>()
                        {
                            AcceptsUnsortedData = false,
                            FifoCapacity = 250
                        },
                        StyleKey = "LineSeriesStyle",
                        Stroke = GetSeriesColor(sampleSets[i].DataHistory.First().SourceId),
                        AntiAliasing = false
                    };
                    SeriesItems.Add(vm);
                    vmLookup[s] = vm;
                }
                AppendGraphData(sampleSets[i], (XyDataSeries<double, double>)vm.DataSeries);
                ActiveData.StoreSeries(s, AnalyzerId, outputAnalyzer);
                // Only the first source receives the analyzer's results; every other source stores
                // an empty collection.
                ActiveData.StoreResults(s, AnalyzerId, (i == 0) ? outputAnalyzer.GetAnalysisResults() : DeviceParameterCollection.Empty);
                vm.IsVisible = !ActiveData.IsFiltered(s);
                i++;
            }

            UpdateResultsWizardViewModel(AnalyzerId);
            // Zooming after the loop refits the axes once, after all lines have their new points.
            ViewportManager.ZoomExtents();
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
        /// Builds a new sorted series with x values 0 to SampleCount-1, replacing any earlier
        /// points rather than continuing them.
        /// </summary>
        private static XyDataSeries<double, double> GetGraphData(ISampleData data)
        {
            var series = new XyDataSeries<double, double>(data.SampleCount);
            var x = Enumerable.Range(0, data.SampleCount);
            series.AcceptsUnsortedData = false;
            series.Append(x.Select(i => (double)i), data.YData);
            return series;
        }

        private static void AppendGraphData(ISampleData data, XyDataSeries<double, double> dataSeries)
        {
            // Continues x from the last stored point: if the series ends at x = 249, 100 new
            // samples get x = 250 to 349; an empty series starts at 0.
            var offset = dataSeries.XValues.Any() ? dataSeries.XValues.Last() + 1 : 0;
            var x = Enumerable.Range(0, data.SampleCount);
            dataSeries.AcceptsUnsortedData = true;
            dataSeries.Append(x.Select(i => offset + i), data.YData);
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

        private void RemoveSeriesData(string sourcePath)
        {
            IRenderableSeriesViewModel vm;
            if (vmLookup.TryGetValue(sourcePath, out vm))
            {
                // Dropping the entry from both the chart and the lookup lets the next DoAnalysis
                // create a fresh series for that path.
                SeriesItems.Remove(vm);
                vmLookup.Remove(sourcePath);
                UpdateResultsWizardViewModel(AnalyzerId);
            }
        }

        private void AddSeriesData(string sourcePath)
        {
            
        }

        private void UpdateSeriesData(string sourcePath)
        {
            IRenderableSeriesViewModel vm;
            if (vmLookup.TryGetValue(sourcePath, out vm))
            {
                // The replacement series is built without a FifoCapacity, so it is not limited to
                // 250 points like those created in DoAnalysis.
                vm.DataSeries = GetGraphData(ActiveData.GetSeries<ISampleData>(sourcePath, AnalyzerId));
                // The series is named by the path's last dot-separated part, so "a.b.c" becomes
                // "c".
                vm.DataSeries.SeriesName = sourcePath.Split('.').LastOrDefault();
                UpdateResultsWizardViewModel(AnalyzerId);
            }
        }
    }
}
