/*
 * Builds an analysis node whose active data set holds a 1024-sample sine capture and the FFT and
 * waveform analyses of it, then runs the add-to-comparison transaction on that node and checks
 * what reaches the shared comparison. The comparison belongs to Container.Instance and other test
 * classes use it too, so the test holds its lock, clears it and records DataChanged events only
 * after the clear.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Transactions;
using Support.Transactions.AnalysisComparisonTransactions;
using Xunit;

namespace Support.Transactions.Tests
{
    public class AddAnalyzedDataTests
    {
        [Fact]
        public void AnalysisNodesActiveDataAndItsResultsAreAddedToTheComparison()
        {
            // The analysis node's active data as a capture leaves it: read-only raw samples and the results of its analyses.
            var raw = new ReadOnlySampleData(new SampleData(new DataMetaInformation { SourcePath = "Adc.ChA", Tag = "Capture" },
                Enumerable.Range(0, 1024).Select(i => Math.Sin(2 * Math.PI * 33 * i / 1024)).ToArray(), 1024000M));
            var active = new DataSet { Name = "Cap1" };
            active.StoreSeries("Adc.ChA", "RawSamples", raw);
            var fft = new CommonFFTAnalyzer(new FFTSettings(), false);
            var waveform = new WaveformAnalyzer(new WaveformSettings());
            // Both analyzers process the same raw samples and are stored as series under their
            // ids, next to their results, so the node's data set ends up with three series types
            // for the one source.
            foreach (var (id, analyzer) in new[] { ("FFT", (ISampleAnalyzer)fft), ("Waveform", waveform) })
            {
                analyzer.ProcessData(raw);
                active.StoreSeries("Adc.ChA", id, analyzer);
                active.StoreResults("Adc.ChA", id, analyzer.GetAnalysisResults());
            }
            var node = new DataAnalysisNode(new DataAnalysisNodeDependencies(new SampleAnalyzerExtensionPoint(Container.Instance))) { ActiveData = active };

            var comparison = Container.Instance.Comparison;
            // The lock serialises this test with TransactionsTests, which uses the same
            // ComparisonManager and may run in parallel under xUnit.
            lock (comparison)
            {
                comparison.ClearAllData();
                var events = new System.Collections.Generic.List<ComparisonDataChangedEventArgs>();
                comparison.DataChanged += (s, e) => events.Add((ComparisonDataChangedEventArgs)e);

                var add = Container.Transaction<AddAnalyzedDataToComparisonTransaction>();
                add.Context = node;
                // Only "FFT" is named here, yet the asserts below expect every series of the
                // source to be added.
                add.SeriesTypeId = "FFT";
                TransactionManager.ExecuteTransaction(add);
                // ExecuteTransaction keeps a failure on the transaction instead of throwing it, as
                // the failed-pull test shows, so this call is what makes a failure fail the test.
                add.TryThrow();

                // The source name joins the data set's name with the channel part of the source
                // path: "Cap1" and "Adc.ChA" give "Cap1_ChA".
                Assert.Equal("Cap1_ChA", comparison.GraphDataSet.SeriesSources.Single());
                Assert.Equal(new[] { "FFT", "RawSamples", "Waveform" }, comparison.GraphDataSet.SeriesTypeIds.OrderBy(t => t));
                // Same, not Equal: the comparison holds the analyzer object that was stored, not a
                // copy of it.
                Assert.Same(fft, comparison.GraphDataSet.GetSeries<IFFTAnalyzer>("Cap1_ChA", "FFT"));
                Assert.Equal(1024, comparison.GraphDataSet.GetSeries<ISampleData>("Cap1_ChA", "RawSamples").SampleCount);
                // Renaming the source in the comparison leaves the raw data's own history on
                // "Adc.ChA".
                Assert.Equal("Adc.ChA", raw.DataHistory.First().SourcePath);
                Assert.Equal(ComparisonEventType.Add, events.Single().EventType);
                // The three series arrive as one Add event with a count of 1.
                Assert.Equal(1, events.Single().Count);
            }
        }
    }
}
