/*
 * Exercises the data set comparison tool without its WPF views. The add-data wizard view model
 * loads files into the comparison manager, and the results view model turns the stored FFT series
 * into table rows, one per series name. The tests cover comparing two generic files and clearing
 * them, a missing file, the separate row an averaging FFT gets, and turning the shown list of
 * sample files back into paths. Adding generic data is awaited by polling for its outcome for up
 * to 20 seconds, not by asserting right after the command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using Xunit;

namespace DortaTor.Csa.Evaluation.Data.UI.Tests
{
    public class ComparisonToolTests
    {
        [Fact]
        public void TwoGenericDataSetsAddedThroughTheWizardAreComparedInTheResultsTable()
        {
            // A unique folder name for each run keeps runs from clashing; the finally block
            // deletes it.
            var folder = Path.Combine(Path.GetTempPath(), "datasetcomparison-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Host.Instance is static, so every test in this class that uses it shares one
            // comparison manager.
            var host = Host.Instance;
            var dialogs = new NoDialogs();
            // As the tool makes them (its graphs are WPF charts, which do not load here).
            var results = new ComparisonResultsViewModel(host.Comparison, dialogs, new Collection<string> { "FFT", "AveragingFFT" });
            // The same NoDialogs object is passed in both service positions, so any message the
            // wizard shows ends up in dialogs.Messages.
            var wizard = new AddDataWizardViewModel(dialogs, host.Comparison, null, dialogs);
            try
            {
                // Two tones of 1024 samples at 1.024 MHz: 101 and 203 cycles, so 101 kHz and 203 kHz.
                Add(wizard, results, folder, "ToneA", 101, 1);
                // expectedRows rises to 2 because each generic file adds one row and the first
                // file's row stays.
                Add(wizard, results, folder, "ToneB", 203, 2);

                Assert.Empty(dialogs.Messages);
                var table = results.ColumnCollection.Table;
                // Rows are keyed by series name, which joins the data set name and the CSV column
                // header: ToneA and ChA give ToneA_ChA.
                var rows = table.Rows.Cast<DataRow>().ToDictionary(r => (string)r["Series Name"]);
                Assert.Equal(new[] { "ToneA_ChA", "ToneB_ChA" }, rows.Keys.OrderBy(n => n));
                // Each row holds its own data set's FFT results, side by side.
                Assert.StartsWith("101000 ", (string)rows["ToneA_ChA"]["Fund Frequency"]);
                Assert.StartsWith("203000 ", (string)rows["ToneB_ChA"]["Fund Frequency"]);

                // Clearing through the wizard empties the comparison manager, and the results
                // table then holds no rows.
                wizard.ClearDataCommand.Execute(null);
                Assert.Equal(0, results.ColumnCollection.Table.Rows.Count);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AGenericFileThatDoesNotExistIsReportedAndAddsNothing()
        {
            var dialogs = new NoDialogs();
            var comparison = Host.Instance.Comparison;
            var wizard = new AddDataWizardViewModel(dialogs, comparison, null, dialogs);
            var events = new List<ComparisonDataChangedEventArgs>();
            // The handler is subscribed before the command runs, so the DataChanged event raised
            // by the failed add is caught.
            comparison.DataChanged += (s, e) => events.Add((ComparisonDataChangedEventArgs)e);
            // A random file name in the temp folder that nothing has created.
            wizard.GenericFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            wizard.AddDataCommand.Execute("AddGenericData");
            var watch = Stopwatch.StartNew();
            // Waits for the first DataChanged event or 20 seconds; if no event came, the Single
            // assertion below fails.
            while (events.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }

            Assert.True(wizard.HasGenericAddError);
            Assert.Equal("Enter a valid file path.", wizard.GenericErrorText);
            // The single event reports a count of zero: the failed add brought in nothing.
            Assert.Equal(0, events.Single().Count);
        }

        [Fact]
        public void AnAveragingFftOfASourceThatHasAnFftGetsItsOwnRow()
        {
            // A fresh manager, not the shared host one, so only this test's series are in it.
            var comparison = new ComparisonManager();
            var raw = new SampleData(new DataMetaInformation { SourcePath = "Cap1_ChA" },
                Enumerable.Range(0, 1024).Select(i => Math.Sin(2 * Math.PI * 33 * i / 1024)).ToArray(), 1024000M);
            comparison.GraphDataSet.StoreSeries("Cap1_ChA", "RawSamples", raw);
            // Stores one analyzer result under FFT and another under AveragingFFT for the same
            // source, both computed the same way from the raw samples.
            foreach (var type in new[] { "FFT", "AveragingFFT" })
            {
                var fft = new CommonFFTAnalyzer(new FFTSettings(), false);
                fft.ProcessData(raw);
                comparison.GraphDataSet.StoreSeries("Cap1_ChA", type, fft);
            }

            var results = new ComparisonResultsViewModel(comparison, new NoDialogs(), new Collection<string> { "FFT", "AveragingFFT" });

            // The averaging FFT's row takes the source name with _AVG appended, so the two types
            // give two distinct rows.
            Assert.Equal(new[] { "Cap1_ChA", "Cap1_ChA_AVG" }, results.ColumnCollection.Table.Rows.Cast<DataRow>().Select(r => (string)r["Series Name"]));
        }

        [Fact]
        public void EveryFileOfTheShownListIsKept()
        {
            var folder = Path.Combine(Path.GetTempPath(), "datasetcomparison-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The files exist but are empty; only their paths are checked.
                var files = new[] { Path.Combine(folder, "a.acesamples"), Path.Combine(folder, "b.acesamples") };
                files.ToList().ForEach(f => File.WriteAllText(f, string.Empty));
                var dialogs = new NoDialogs();
                var wizard = new AddDataWizardViewModel(dialogs, Host.Instance.Comparison, null, dialogs);

                // The shown list is the paths joined by comma and space; setting it must give back
                // both paths, in order.
                wizard.AceDisplayFilePaths = string.Join(", ", files);

                Assert.Equal(files, wizard.AceFilePaths);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Writes a one-column CSV (header ChA, then 1024 sine samples of amplitude 1000) named
        /// after the data set, adds it through the wizard at 1.024 MHz, and waits until the results
        /// table holds expectedRows rows.
        /// </summary>
        private static void Add(AddDataWizardViewModel wizard, ComparisonResultsViewModel results, string folder, string name, int cycles, int expectedRows)
        {
            var file = Path.Combine(folder, name + ".csv");
            // "R" formatting writes each double so that it parses back to the same value.
            File.WriteAllLines(file, new[] { "ChA" }.Concat(Enumerable.Range(0, 1024).Select(i => (1000 * Math.Sin(2 * Math.PI * cycles * i / 1024)).ToString("R"))));
            wizard.GenericFilePath = file;
            wizard.GenericDataSetName = name;
            wizard.SampleFrequency = 1024000m;
            wizard.AddDataCommand.Execute("AddGenericData");
            var watch = Stopwatch.StartNew();
            // ColumnCollection can be null before the first result arrives, so a missing
            // collection counts as zero rows.
            while ((results.ColumnCollection?.Count ?? 0) < expectedRows && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }

            // If adding failed, the wizard's error text becomes the assertion message.
            Assert.False(wizard.HasGenericAddError, wizard.GenericErrorText);
            Assert.Equal(expectedRows, results.ColumnCollection?.Count ?? 0);
        }
    }
}
