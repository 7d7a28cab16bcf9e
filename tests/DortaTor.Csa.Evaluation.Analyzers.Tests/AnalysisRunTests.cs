/*
 * Checks the analysis runner, the histogram and FFT CSV exporters, source path filtering and the
 * averaging FFT analyzer, mostly on synthetic captures built with the static Captures helpers. The
 * runner tests build an AnalysisContext whose own DataStore holds a DataSet of raw captures. They
 * start a Histogram analysis on that set, wait for it, and read the merged analyzer series and
 * results back from the data set. Exporter tests each write into a fresh temporary folder, which a
 * finally block deletes. xUnit builds a new instance for each test, so every test gets its own
 * AnalyzerContainer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Exporters;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Exporters;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Objects;
using Xunit;
using static DortaTor.Csa.Evaluation.Analyzers.Tests.Captures;

namespace DortaTor.Csa.Evaluation.Analyzers.Tests
{
    /// <summary>
    /// The analysis host's own jobs: the runner analyzes the captures of a stored data set and merges the analyzers and
    /// their results into it; an analyzer is exported to CSV through the file formatter factory.
    /// </summary>
    public class AnalysisRunTests
    {
        /// <summary>
        /// The hit count of a ramp with 8 hits per code over 1024 codes: 1024 × 8 = 8192. A ramp
        /// with 4 hits per code gives N / 2 = 4096.
        /// </summary>
        private const int N = 8192;

        private readonly AnalyzerContainer container = AnalyzerContainer.Create();

        [Fact]
        public void RunnerAnalyzesEachCaptureOfADataSetAndMergesTheResults()
        {
            // The context lists a single analysis id, "Histogram", which is also the extension id
            // the runner hands back to the factory.
            var context = new AnalysisContext(container.Factory, "Histogram");
            var dataSet = new DataSet { Name = "Capture 1" };
            // Two sources with ramps of different density, 8 and 4 hits per code, so the results
            // of the two channels can be told apart.
            dataSet.StoreSeries("Board.Chip.Ch0", "RawSamples", Real(Ramp(8), 10));
            dataSet.StoreSeries("Board.Chip.Ch1", "RawSamples", Real(Ramp(4), 10));
            context.Store.Add(dataSet);

            // The data set is named "Capture 1" but is asked for here as "capture 1". The test
            // passes only if the runner finds data sets without regard to case. The last argument
            // false marks a first run rather than a refresh.
            context.Runner.StartAnalysis(context, "capture 1", "Histogram", false);
            Assert.True(context.Runner.WaitOnAnalysis(context, "Capture 1", "Histogram", 10000));

            var ch0 = dataSet.GetSeries<IHistogramAnalyzer>("Board.Chip.Ch0", "Histogram");
            // Ch0's ramp puts 8 hits into every one of the 1024 bins.
            Assert.All(ch0.GetAnalyzedData(), h => Assert.Equal(8, h));
            // Ch1 held Ramp(4): 1024 × 4 = 4096 = N / 2 hits.
            Assert.Equal(N / 2, Convert.ToDouble(dataSet.GetResults("Board.Chip.Ch1", "Histogram").First(r => r.Name == "# of Hits").Data));

            // A refresh analyzes the stored analyzers again with the new captures and overwrites their results.
            dataSet.StoreSeries("Board.Chip.Ch1", "RawSamples", Real(Ramp(8), 10));
            // true asks for the refresh described above. Ch1 now holds Ramp(8), so its hit count
            // must rise from N / 2 to N.
            context.Runner.StartAnalysis(context, "Capture 1", "Histogram", true);
            Assert.True(context.Runner.WaitOnAnalysis(context, "Capture 1", "Histogram", 10000));
            Assert.Equal(N, Convert.ToDouble(dataSet.GetResults("Board.Chip.Ch1", "Histogram").First(r => r.Name == "# of Hits").Data));
        }

        [Fact]
        public void RunnerRefusesADataSetThatIsNotStored()
        {
            var context = new AnalysisContext(container.Factory, "Histogram");

            // No data set named "Missing" is in the store, so the runner throws as soon as the
            // analysis is started, before any wait.
            Assert.Throws<DortaTor.Csa.Exceptions.Exception<DortaTor.Csa.Evaluation.Data.Analysis.Exceptions.AnalysisExceptionArgs>>(() => context.Runner.StartAnalysis(context, "Missing", "Histogram", false));
        }

        [Fact]
        public void HistogramExporterWritesTheCodeCountsAndResultsToCsv()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hist-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var settings = new FileExporterSettings { Path = folder, FileNameOverride = "hist" };
                // The factory gets a container that makes a new HistogramExporter on each request,
                // and a list holding one more exporter with the same settings.
                var formatters = new FileFormatterFactory(new ExporterContainer(() => new HistogramExporter(settings)), new IFileFormatter[] { new HistogramExporter(settings) });
                var analyzer = (IHistogramAnalyzer)container.Factory.GetAnalyzer("Histogram");
                analyzer.ProcessData(Real(Ramp(8), 10));

                // The exporter is looked up by the format id "ace-hist-csv" and fed the analyzer
                // that has just processed the ramp.
                formatters.GetExporter<IHistogramAnalyzer>("ace-hist-csv").ProcessData(analyzer);

                var lines = File.ReadAllLines(Directory.GetFiles(folder, "hist*.csv").Single());
                // Results sit in extra columns of the code rows, not in rows of their own. The
                // file therefore has exactly one header row plus one row per code, 1 + 1024 lines.
                Assert.Equal(1 + 1024, lines.Length);
                // The first column is the bin index, 0 to 1023, not the signed code -512 to 511.
                // The second column is that bin's 8 hits.
                Assert.StartsWith("0, 8, ", lines[1]);
                Assert.StartsWith("1023, 8, ", lines[1024]);
                Assert.Contains(lines, l => l.Contains("# of Hits, " + N));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void HistogramExporterWritesTheResultsWithADecimalPointUnderACommaCulture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hist-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The thread's culture is saved so the finally block can restore it, and later tests
            // on this thread do not run under de-DE.
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes the decimal separator as a comma, so a culture-bound format would give
            // "-0,5" where "-0.5" is expected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var settings = new FileExporterSettings { Path = folder, FileNameOverride = "hist" };
                var analyzer = (IHistogramAnalyzer)container.Factory.GetAnalyzer("Histogram");
                analyzer.ProcessData(Real(Ramp(8), 10));

                new HistogramExporter(settings).ProcessData(analyzer);

                // The ramp's codes run from -512 to 511: their average is -0.5.
                var lines = File.ReadAllLines(Directory.GetFiles(folder, "hist*.csv").Single());
                Assert.Contains(lines, l => l.EndsWith(", Average, -0.5, "));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ChangedSourcePathListsDecideTheNextSourcesAnalyzed()
        {
            // With only Ch0 on the allowed list, any other path is refused.
            var settings = new HistogramSettings { AllowedSourcePaths = new[] { "Board.Chip.Ch0" } };
            Assert.False(settings.IsAllowed("Board.Chip.Ch1"));

            // The wildcard admits every channel of the chip, and Ch0 is then taken out again by
            // the disallowed list, so Ch1 passes.
            settings.AllowedSourcePaths = new[] { "Board.Chip.*" };
            settings.DisallowedSourcePaths = new[] { "Board.Chip.Ch0" };
            Assert.True(settings.IsAllowed("Board.Chip.Ch1"));

            // Swapping the disallowed list alone flips the answers for Ch0 and Ch1. IsAllowed
            // reads the lists as they stand at each call.
            settings.DisallowedSourcePaths = new[] { "Board.Chip.Ch1" };
            Assert.True(settings.IsAllowed("Board.Chip.Ch0"));
            Assert.False(settings.IsAllowed("Board.Chip.Ch1"));
        }

        [Fact]
        public void FftExporterWritesEveryAveragingAnalyzerOfACollection()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Two analyzers fed the same 331-cycle sine at amplitudes 100 and 200, so the
                // collection holds more than one analyzer.
                var analyzers = new[] { 100.0, 200.0 }.Select(amplitude =>
                {
                    var analyzer = new AveragingFFTAnalyzer(new AveragingFFTSettings());
                    analyzer.ProcessMultiple(new[] { Real(Sine(N, 331, amplitude), 12) });
                    return (IAveragingFFTAnalyzer)analyzer;
                }).ToList();

                ((IMultiDataTarget<IAveragingFFTAnalyzer>)new FFTExporter(new FileExporterSettings { Path = folder, FileNameOverride = "fft" })).ProcessMultiple(analyzers);

                // Both analyzers go into one file, whose header opens with one Frequency,Amplitude
                // pair per analyzer.
                var header = File.ReadLines(Directory.GetFiles(folder, "fft*.csv").Single()).First();
                Assert.StartsWith("Frequency,Amplitude,Frequency,Amplitude,", header);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AveragingFftOfTheSameCaptureFollowsAChangeOfScaledWindowing()
        {
            // One capture is processed twice by the same analyzer, once before and once after
            // UseScaledWindowing is flipped on its settings object.
            var capture = Real(Sine(N, 331, 100.0), 12);
            var settings = new AveragingFFTSettings();
            var analyzer = new AveragingFFTAnalyzer(settings);
            analyzer.ProcessMultiple(new[] { capture });
            settings.UseScaledWindowing = !settings.UseScaledWindowing;
            analyzer.ProcessMultiple(new[] { capture });

            // A new analyzer built with the flipped setting gives the reference. Equal maxima to
            // 12 decimals show the first analyzer used the changed setting on its second run.
            var fresh = new AveragingFFTAnalyzer(new AveragingFFTSettings { UseScaledWindowing = settings.UseScaledWindowing });
            fresh.ProcessMultiple(new[] { capture });
            Assert.Equal(fresh.GetMultiAnalyzedData().Single().YData.ToArray().Max(), analyzer.GetMultiAnalyzedData().Single().YData.ToArray().Max(), 12);
        }

        /// <summary>A 10-bit ramp through every code, each code the given number of times.</summary>
        private static double[] Ramp(int hitsPerCode) =>
            Enumerable.Range(0, 1024 * hitsPerCode).Select(i => (double)(i / hitsPerCode - 512)).ToArray();

        /// <summary>The analysis node that the chip plug-in hands the runner: its store, its analysis ids and their analyzers.</summary>
        private sealed class AnalysisContext : IAnalysis
        {
            /// <summary>
            /// Backs GetAnalyzer, so each call builds a new analyzer from the shared factory.
            /// </summary>
            private readonly IAnalyzerFactory factory;

            public AnalysisContext(IAnalyzerFactory factory, params string[] analyzerIds)
            {
                this.factory = factory;
                AnalyzerIds = analyzerIds;
            }

            public string Name => "Analysis";

            /// <summary>
            /// Every context has its own runner and store, so tests share no analysis state.
            /// </summary>
            public IAnalysisRunner Runner { get; } = new StandardAnalysisRunner();

            public IDataStore Store { get; } = new DataStore();

            public IEnumerable<string> AnalyzerIds { get; }

            /// <summary>
            /// No settings sub-device is offered, so the context gives the runner null here.
            /// </summary>
            public IObjectNode SettingsSubDevice => null;

            public ISampleAnalyzer GetAnalyzer(string analyzerId) => factory.GetAnalyzer(analyzerId);

            /// <summary>
            /// The extension id is the analysis id itself, so "Histogram" both names the analysis
            /// and picks the analyzer.
            /// </summary>
            public string GetExtensionId(string analyzerId) => analyzerId;

            /// <summary>
            /// Always false: an analyzer is never reconfigured through this context.
            /// </summary>
            public bool ReconfigureAnalyzer(string analysisId, ISampleAnalyzer analyzer) => false;

            public void FastReconfigureAnalyzer(string analysisId, ISampleAnalyzer analyzer)
            {
            }

            /// <summary>
            /// Every analysis counts as enabled, and SetEnabled below leaves that unchanged.
            /// </summary>
            public bool CheckEnabled(string analysisId) => true;

            public void SetEnabled(string analysisId, bool isEnabled)
            {
            }
        }

        /// <summary>Gives a new exporter for its component name, as the program's container does.</summary>
        private sealed class ExporterContainer : Factories.IGenericFactory
        {
            /// <summary>
            /// Called on every GetById, so each request receives a new exporter.
            /// </summary>
            private readonly Func<IFileFormatter> make;

            public ExporterContainer(Func<IFileFormatter> make) => this.make = make;

            /// <summary>
            /// Throws on every call, so only GetById can hand out exporters.
            /// </summary>
            public TService Create<TService>() => throw new NotSupportedException();

            public TService GetById<TService>(string id)
            {
                var exporter = make();
                // Fails the test unless the id asked for is the component name of the made
                // exporter's type.
                Assert.Equal(exporter.GetType().ComponentName(), id);
                return (TService)exporter;
            }

            /// <summary>
            /// Nothing is released, as each exporter is only used by the test that asked for it.
            /// </summary>
            public void Release<TService>(TService instance)
            {
            }
        }
    }
}
