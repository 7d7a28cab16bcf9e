/*
 * Checks the path from a capture arriving at a data-analysis node to the results its view model
 * shows. The node is built from the analyzer factory that the evaluation installer registers and
 * is given five analyses, one of them disabled; it is then handed a data set holding one 12-bit
 * sine series. The view model starts with no analyses and, once the data set is added, lists each
 * enabled analysis against the series' source path with its results filled in.
 */
using System;
using System.Linq;
using Castle.Windsor;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using Xunit;

namespace DortaTor.Csa.Evaluation.Data.UI.Tests
{
    public class AnalysisViewTests
    {
        /// <summary>
        /// Sample count of the capture; the histogram result "# of Hits" is expected to equal it,
        /// one hit per sample.
        /// </summary>
        private const int N = 8192;

        [Fact]
        public void ACaptureOfADataAnalysisNodeIsAnalyzedByTheAnalysesItNamesAndTheirResultsShown()
        {
            // The node of a capture chip with the analyses its plug-in names, from the analyzer factory the program registers.
            var container = new WindsorContainer().InitializeTypeFactory();
            EvaluationInstaller.InstallCapture(container);
            var node = new DataAnalysisNode(new DataAnalysisNodeDependencies(container.Resolve<IAnalyzerFactory>()));
            // Each analysis item uses the same string for Id and ExtensionId; the order given here
            // is the order later expected in viewModel.Analyses.
            node.InitializeAnalyzers(new[] { "FFT", "Histogram", "INL", "DNL", "Waveform" }.Select(id => new AnalysisItem { Id = id, ExtensionId = id }));
            node.SetEnabled("DNL", false);
            var viewModel = new AnalysisViewModel(node, new DortaTor.Csa.Events.EventMediator());
            // Analyses are listed only once a data set is active, not when the node is configured.
            Assert.Empty(viewModel.Analyses);

            // A capture arrives: a 12-bit sine on channel 0.
            var capture = new DataSet { Name = "Capture 1" };
            var info = new DataMetaInformation { SourcePath = "Board.Adc.Ch0", SourceId = 0, Resolution = 12, Format = BinaryNumberFormat.TwosComplement, SampleCount = N };
            // Amplitude 2000 stays inside the ±2047 range of 12-bit two's complement; 127 whole
            // cycles in 8192 samples puts the tone exactly on an FFT bin, about 1.55 MHz at the
            // 100 MHz rate given here.
            capture.StoreSeries("Board.Adc.Ch0", "RawSamples", new SampleData(info, Enumerable.Range(0, N).Select(i => Math.Round(2000 * Math.Sin(2 * Math.PI * 127 * i / N))).ToArray(), 100000000M));
            node.Add(capture);

            // Adding a data set to the node makes it the data the view model shows.
            Assert.Same(capture, viewModel.ActiveData);
            // DNL is missing because it was disabled; the other four keep their initialization
            // order.
            Assert.Equal(new[] { "FFT", "Histogram", "INL", "Waveform" }, viewModel.Analyses.Select(a => a.AnalysisId));
            Assert.All(viewModel.Analyses, a => Assert.Equal("Board.Adc.Ch0", a.SourcePath));
            var fft = viewModel.Analyses.Single(a => a.AnalysisId == "FFT");
            Assert.IsAssignableFrom<IFFTAnalyzer>(fft.Analyzer);
            // A rounded sine with whole cycles in the record is expected to give an SNR above 60
            // dB.
            Assert.True(Convert.ToDouble(fft.Results.Single(r => r.Name == "SNR").Parameter.Data) > 60);
            var histogram = viewModel.Analyses.Single(a => a.AnalysisId == "Histogram");
            Assert.Equal(N, Convert.ToDouble(histogram.Results.Single(r => r.Name == "# of Hits").Parameter.Data));
            Assert.NotEmpty(viewModel.Analyses.Single(a => a.AnalysisId == "INL").Results);
        }
    }
}
