/*
 * Builds the chart data for an FFT analysis. If the source path's series yields x/y analysis data,
 * the base class draws it. Otherwise the analyzer's bare spectrum array is plotted against its bin
 * index, and the x axis is retitled "Bin". An existing chart series of the same name is cleared
 * and reused where one of the right type exists. The axes start out titled for frequency and power
 * in dBFS.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Events;
using SciChart.Charting.Model.DataSeries;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    /// <summary>
    /// The spectrum chart of an FFT analysis: power (dBFS) over frequency, or over the bin where the analyzer
    /// gives the spectrum alone.
    /// </summary>
    public class FFTViewModel : AsyncDataSetViewModelBase<IFFTAnalyzer>
    {
        /// <summary>
        /// The chart of the node's analysis <paramref name="analysisId"/>, with that analysis's settings.
        /// </summary>
        public FFTViewModel(AnalysisViewModel parent, EventMediator mediator, string analysisId)
            : this(parent, mediator, analysisId, null, parent?.Node.GetAnalyzer(analysisId)?.Settings as IAnalyzerUISettings)
        {
        }

        public FFTViewModel(AnalysisViewModel parent, EventMediator mediator, string analysisId, ISampleAnalyzer analyzer, IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, settings)
        {
            // The y axis is fixed to power in dBFS by InitializeAxes, so the y unit selection is
            // hidden.
            ShowYUnitSelection = false;
        }

        protected override void InitializeAxes()
        {
            // The titles are set after the base call so that they land on the axes it sets up.
            base.InitializeAxes();
            ActiveXAxis.AxisTitle = "Frequency (Hz)";
            ActiveYAxis.AxisTitle = "Power (dBFS)";
        }

        protected override IEnumerable<IXyDataSeries> GetGraphData(string sourcePath, DataSet dataSet)
        {
            // A null series fails this type test, so it falls through to the bare-spectrum path.
            if (dataSet.GetSeries<ISampleAnalyzer>(sourcePath, AnalysisId) is ISampleAnalyzer<IXyAnalysisData>)
            {
                return base.GetGraphData(sourcePath, dataSet);
            }

            var spectrum = dataSet.GetSeries<IFFTAnalyzer>(sourcePath, AnalysisId)?.GetAnalyzedData();
            // No analyzer, or no analyzed data, gives an empty chart rather than a series.
            if (spectrum == null)
            {
                return Enumerable.Empty<IXyDataSeries>();
            }

            // The series is named after the last dot-separated part of the path, so a path a.b.c
            // gives the name c.
            var name = sourcePath.Split('.').Last();
            // An existing series of another type is not reused; a new one is sized to the spectrum
            // length.
            var series = GetExistingGraphData(sourcePath, name) as IXyDataSeries<double, double> ?? GraphDataFactory.Create<double, double>(spectrum.Length);
            // Clearing keeps a reused series from holding the points of an earlier spectrum.
            series.Clear();
            series.SeriesName = name;
            // Each value is paired with its index, so a spectrum of four values is drawn at x = 0,
            // 1, 2, 3.
            series.Append(Enumerable.Range(0, spectrum.Length).Select(i => (double)i), spectrum);
            // The x values here are bin indices, not frequencies, so the title set in
            // InitializeAxes is replaced.
            ActiveXAxis.AxisTitle = "Bin";
            return new[] { series };
        }
    }
}
