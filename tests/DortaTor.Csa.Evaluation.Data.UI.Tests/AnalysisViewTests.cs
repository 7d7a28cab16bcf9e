using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Factories;
using Xunit;

namespace DortaTor.Csa.Evaluation.Data.UI.Tests
{
    public class AnalysisViewTests
    {
        private const int N = 8192;

        [Fact]
        public void ACaptureOfADataAnalysisNodeIsAnalyzedByTheAnalysesItNamesAndTheirResultsShown()
        {
            // The node of a capture chip with the analyses its plug-in names, as SampleAnalyzerExtensionPoint creates them.
            var node = new DataAnalysisNode(new DataAnalysisNodeDependencies(new SampleAnalyzerExtensionPoint(new Analyzers())));
            node.InitializeAnalyzers(new[] { "FFT", "Histogram", "INL", "DNL", "Waveform" }.Select(id => new AnalysisItem { Id = id, ExtensionId = id }));
            node.SetEnabled("DNL", false);
            var viewModel = new AnalysisViewModel(node, new DortaTor.Csa.Events.EventMediator());
            Assert.Empty(viewModel.Analyses);

            // A capture arrives: a 12-bit sine on channel 0.
            var capture = new DataSet { Name = "Capture 1" };
            var info = new DataMetaInformation { SourcePath = "Board.Adc.Ch0", SourceId = 0, Resolution = 12, Format = BinaryNumberFormat.TwosComplement, SampleCount = N };
            capture.StoreSeries("Board.Adc.Ch0", "RawSamples", new SampleData(info, Enumerable.Range(0, N).Select(i => Math.Round(2000 * Math.Sin(2 * Math.PI * 127 * i / N))).ToArray(), 100000000M));
            node.Add(capture);

            Assert.Same(capture, viewModel.ActiveData);
            Assert.Equal(new[] { "FFT", "Histogram", "INL", "Waveform" }, viewModel.Analyses.Select(a => a.AnalysisId));
            Assert.All(viewModel.Analyses, a => Assert.Equal("Board.Adc.Ch0", a.SourcePath));
            var fft = viewModel.Analyses.Single(a => a.AnalysisId == "FFT");
            Assert.IsAssignableFrom<IFFTAnalyzer>(fft.Analyzer);
            Assert.True(Convert.ToDouble(fft.Results.Single(r => r.Name == "SNR").Parameter.Data) > 60);
            var histogram = viewModel.Analyses.Single(a => a.AnalysisId == "Histogram");
            Assert.Equal(N, Convert.ToDouble(histogram.Results.Single(r => r.Name == "# of Hits").Parameter.Data));
            Assert.NotEmpty(viewModel.Analyses.Single(a => a.AnalysisId == "INL").Results);
        }

        /// <summary>The analyzers that the analyzer plug-in registers, by their extension ids.</summary>
        private sealed class Analyzers : IGenericFactory
        {
            private readonly Dictionary<string, Func<object>> makers = new Dictionary<string, Func<object>>
            {
                ["FFT"] = () => new CommonFFTAnalyzer(new FFTSettings()),
                ["Histogram"] = () => new HistogramAnalyzer(new HistogramSettings()),
                ["INL"] = () => new INLAnalyzer(new LinearAnalysisSettings()),
                ["DNL"] = () => new DNLAnalyzer(new LinearAnalysisSettings()),
                ["Waveform"] = () => new WaveformAnalyzer(new WaveformSettings()),
            };

            public TService Create<TService>() => throw new NotSupportedException();

            public TService GetById<TService>(string id) => (TService)makers[id]();

            public void Release<TService>(TService instance)
            {
            }
        }
    }
}
