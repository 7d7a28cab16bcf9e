/*
 * Tests the evaluation data layer end to end: sample data written and read back as CSV through the
 * exporters and importers of Container.Instance.Formatters, data store script transactions,
 * merging data sets and the comparison manager. It also covers a data set shared between threads,
 * sample containers, and the byte Deinterleaver and Splitter. Samples and Capture build the shared
 * fixtures: two eight-value channels stored as RawSamples series of Dev.ChA and Dev.ChB at
 * 250,000,000 Hz. Export tests write into a TempFolder that its using block removes. Exporter
 * settings outlive a test, so tests that change the mode or compression set them back in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Exceptions;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Evaluation.Data.Tests
{
    public class DataTests
    {
        private static readonly double[] ChannelA = { 0.5, -0.25, 1.0, 0.0, -1.0, 0.75, 0.125, -0.5 };
        private static readonly double[] ChannelB = { 3, 1, 4, 1, 5, 9, 2, 6 };

        /// <summary>
        /// Each sample set carries its source path and the tag Capture in its metadata; the decimal
        /// is the sample frequency in hertz, as SampleFrequencyHz reads it back.
        /// </summary>
        private static SampleData Samples(string sourcePath, double[] samples) =>
            new SampleData(new DataMetaInformation { SourcePath = sourcePath, Tag = "Capture" }, samples, 250000000M);

        /// <summary>
        /// Two series, one per source, both under the series type RawSamples; the caller chooses
        /// the data set name.
        /// </summary>
        private static DataSet Capture(string name)
        {
            var dataSet = new DataSet { Name = name };
            dataSet.StoreSeries("Dev.ChA", "RawSamples", Samples("Dev.ChA", ChannelA));
            dataSet.StoreSeries("Dev.ChB", "RawSamples", Samples("Dev.ChB", ChannelB));
            return dataSet;
        }

        [Fact]
        public void SampleDataExportedThroughTheFactoryImportsBackPerChannel()
        {
            var factory = Container.Instance.Formatters;
            using (var folder = new TempFolder())
            {
                // Cast to the aggregate exporter so several series go into one combined file and
                // its FileHistory can be read.
                var exporter = (IAggregateFileExporter<ISampleData>)factory.GetExporter<ISampleData>("ace-sampledata-csv");
                exporter.ExportSettings.Path = folder.Path;
                exporter.ExportSettings.FileNameOverride = "capture";
                exporter.ProcessMultiple(new ISampleData[] { Samples("Dev.ChA", ChannelA), Samples("Dev.ChB", ChannelB) });

                // One export entry with two files, the CSV and its metadata XML, both named from
                // FileNameOverride.
                Assert.Equal(new[] { "capture.csv", "capture_meta.xml" }, exporter.FileHistory.Single().Files.Select(Path.GetFileName));
                // The header names the columns ChA and ChB, not the full source paths, and those
                // names are what the importer is pulled by.
                Assert.Equal("ChA, ChB", File.ReadLines(Path.Combine(folder.Path, "capture.csv")).First());

                var importer = (IMultiDataSource<ISampleData>)factory.GetImporter<ISampleData>("ace-sampledata-csv");
                ((IFileImporter)importer).ImportSettings.Path = folder.Path;
                ((IFileImporter)importer).ImportSettings.FileName = "capture.csv";
                ((IFileImporter)importer).Load();

                var a = importer.PullData("ChA");
                Assert.Equal(ChannelA, a.YData);
                Assert.Equal(250000000M, a.SampleFrequencyHz);
                // The full source path Dev.ChA still comes back in the data history.
                Assert.Equal("Dev.ChA", a.DataHistory.First().SourcePath);
                // A partial pull leaves the rest of the series for the next one.
                Assert.Equal(ChannelB.Take(3), importer.PullData("ChB", 3).YData);
                // After a pull of 3 values, this pull returns the remaining 5.
                Assert.Equal(ChannelB.Skip(3), importer.PullData("ChB").YData);
            }
        }

        [Fact]
        public void ImportedSeriesTakeTheSampleFrequencyOverrideOverTheirMetadata()
        {
            var factory = Container.Instance.Formatters;
            using (var folder = new TempFolder())
            {
                var exporter = (IAggregateFileExporter<ISampleData>)factory.GetExporter<ISampleData>("ace-sampledata-csv");
                exporter.ExportSettings.Path = folder.Path;
                exporter.ExportSettings.FileNameOverride = "capture";
                exporter.ProcessMultiple(new ISampleData[] { Samples("Dev.ChA", ChannelA) });

                var importer = (IMultiDataSource<ISampleData>)factory.GetImporter<ISampleData>("ace-sampledata-csv");
                ((IFileImporter)importer).ImportSettings.Path = folder.Path;
                ((IFileImporter)importer).ImportSettings.FileName = "capture.csv";
                ((SampleDataImporterSettings)((IFileImporter)importer).ImportSettings).SampleFrequencyOverride = 125000000M;
                ((IFileImporter)importer).Load();

                // The override, 125,000,000 Hz, wins over the 250,000,000 Hz stored at export.
                Assert.Equal(125000000M, importer.PullData("ChA").SampleFrequencyHz);
            }
        }

        [Fact]
        public void FactoryRefusesAFormatNoFormatterWrites()
        {
            var factory = Container.Instance.Formatters;

            // No exporter writes this format, so the factory throws instead of returning one.
            Assert.Throws<NotSupportedException>(() => factory.GetExporter<ISampleData>("ace-sampledata-wav"));
            // The importers' formats are no export formats.
            Assert.Throws<NotSupportedException>(() => factory.GetExporter<ISampleData>("generic-sampledata-csv"));
        }

        [Fact]
        public void ExportWithoutOverwriteKeepsTheExistingFileAndMultiExportNeedsAName()
        {
            var factory = Container.Instance.Formatters;
            using (var folder = new TempFolder())
            {
                var exporter = factory.GetExporter<ISampleData>("ace-sampledata-csv");
                exporter.ExportSettings.Path = folder.Path;
                exporter.ExportSettings.FileNameOverride = "capture";
                exporter.ProcessData(Samples("Dev.ChA", ChannelA));

                // A second export to the same name throws IOException instead of overwriting; the
                // file is still there with eight lines.
                Assert.Throws<IOException>(() => exporter.ProcessData(Samples("Dev.ChA", ChannelB)));
                Assert.Equal(ChannelA.Length, File.ReadLines(Path.Combine(folder.Path, "capture.csv")).Count());

                exporter.ExportSettings.FileNameOverride = string.Empty;
                // An empty name is refused for a multi-series export with ArgumentException.
                Assert.Throws<ArgumentException>(() => ((IMultiDataTarget<ISampleData>)exporter).ProcessMultiple(new ISampleData[] { Samples("Dev.ChA", ChannelA), Samples("Dev.ChB", ChannelB) }));
            }
        }

        [Fact]
        public void DataStoreScriptCommandsExportImportListRemoveAndClear()
        {
            var store = new StoreNode();
            // The board node is built around the store and not kept; the exported XML is later
            // checked for the text EVAL-TEST-EBZ.
            new BoardNode(store);
            store.Add(Capture("Capture"));
            using (var folder = new TempFolder())
            {
                var export = Container.Transaction<ExportStoreDataToFileTransaction>();
                export.Context = store;
                export.ExportPath = folder.Path;
                TransactionManager.ExecuteTransaction(export);
                export.TryThrow();
                var files = export.Result.Select(Path.GetFileName).ToArray();
                // The first result is the store's XML file; the series files follow, named with
                // the suffix _RawSamples.csv.
                Assert.EndsWith(".xml", files[0]);
                Assert.Contains("EVAL-TEST-EBZ", File.ReadAllText(export.Result[0]));
                Assert.Contains(files, f => f.EndsWith("_RawSamples.csv"));

                var import = Container.Transaction<ImportSampleDataTransaction>();
                import.Context = store;
                import.ImportPath = folder.Path;
                import.FileFilter = "*_RawSamples.csv";
                import.DataSetName = "Reloaded";
                // Only the exported RawSamples CSV files are imported, into a new data set named
                // Reloaded.
                TransactionManager.ExecuteTransaction(import);
                import.TryThrow();
                // History lists the newest data set first, so the reloaded one leads.
                var reloaded = store.History.First();
                Assert.Equal("Reloaded", reloaded.Name);
                Assert.Equal(ChannelB, reloaded.GetSeries<ISampleData>("Dev.ChB", "RawSamples").YData);
            }

            var list = Container.Transaction<ListDataSetsTransaction>();
            list.Context = store;
            TransactionManager.ExecuteTransaction(list);
            // Names come newest first.
            Assert.Equal(new[] { "Reloaded", "Capture" }, list.Result);

            var remove = Container.Transaction<RemoveDataSetTransaction>();
            remove.Context = store;
            // Lower-case capture still removes Capture, so the name match ignores case.
            remove.DataSetName = "capture";
            TransactionManager.ExecuteTransaction(remove);
            Assert.Equal("Reloaded", store.History.Single().Name);

            var missing = Container.Transaction<RemoveDataSetTransaction>();
            missing.Context = store;
            missing.DataSetName = "Capture";
            // Nothing named Capture is left, so the removal fails with InvalidOperationException
            // in ErrorCause instead of throwing.
            TransactionManager.ExecuteTransaction(missing);
            Assert.IsType<InvalidOperationException>(missing.ErrorCause);

            var clear = Container.Transaction<ClearStoreTransaction>();
            clear.Context = store;
            TransactionManager.ExecuteTransaction(clear);
            Assert.Empty(store.History);
            // Clearing also drops the active data.
            Assert.Null(store.ActiveData);
        }

        [Fact]
        public void EachDataSetAddedToTheStoreBecomesTheActiveData()
        {
            var store = new StoreNode();
            var first = Capture("Capture");
            var second = Capture("Capture");
            store.Add(first);
            // Both share the name Capture; the one added later becomes active.
            store.Add(second);

            Assert.Same(second, store.ActiveData);
        }

        [Fact]
        public void DataSetsMergeAndTheComparisonManagerCollectsAndDropsSeries()
        {
            var first = Capture("Run A");
            var second = Capture("Run B");
            // Sources of second that already exist in first are added under a suffix made from
            // second's name in lower case, in parentheses.
            first.Merge(second, MergeOption.AppendOrRename);
            Assert.Equal(new[] { "Dev.ChA", "Dev.ChA(run b)", "Dev.ChB", "Dev.ChB(run b)" }, first.SeriesSources.OrderBy(s => s));
            // Rename refuses a data set whose name already tags a source.
            Assert.Throws<InvalidOperationException>(() => first.Merge(second, MergeOption.Rename));

            var comparison = new ComparisonManager();
            var events = new List<ComparisonEventType>();
            comparison.DataChanged += (s, e) => events.Add(((ComparisonDataChangedEventArgs)e).EventType);
            var capture = new DataSet { Name = "Cap1" };
            // One source, Cap1_ChA, with two series types: raw samples and a Waveform analysis.
            capture.StoreSeries("Cap1_ChA", "RawSamples", Samples("Dev.ChA", ChannelA));
            capture.StoreSeries("Cap1_ChA", "Waveform", new Waveform());
            comparison.DataStore.Add(capture);
            comparison.SetSeriesSourcePath();
            // Source paths are set before the data is added to the comparison; both series types
            // then land in GraphDataSet under the one source.
            comparison.AddDataToComparison();

            Assert.Equal(new[] { "RawSamples", "Waveform" }, comparison.GraphDataSet.SeriesTypeIds.OrderBy(s => s));
            Assert.Equal("Cap1_ChA", comparison.GraphDataSet.SeriesSources.Single());
            Assert.True(comparison.ContainsSeries("Cap1_ChA"));

            // Deleting the last analysis of a capture drops its raw samples too, and an empty tool starts over.
            comparison.DeleteSeries("Cap1_ChA", "Waveform");
            Assert.False(comparison.ContainsSeries("Cap1_ChA"));
            Assert.Equal("ComparisonDataSet", comparison.DataStore.History.Single().Name);
            // Exactly two events, Clear first and then Remove, and the data store is left with one
            // data set named ComparisonDataSet.
            Assert.Equal(new[] { ComparisonEventType.Clear, ComparisonEventType.Remove }, events.ToArray());
        }

        [Fact]
        public void ADataSetClearedAndReadWhileAnotherThreadStoresSeriesStaysWhole()
        {
            var dataSet = new DataSet();
            var storing = Task.Run(() =>
            {
                // 20,000 stores, so the clears and queries on this thread overlap them many times.
                for (var i = 0; i < 20000; i++)
                {
                    dataSet.StoreSeries("Dev.Ch" + i, "RawSamples", ChannelA);
                }
            });
            // Clear and the two source queries race the stores; the test fails if any of them
            // throws, and after the last clear no source may remain.
            while (!storing.IsCompleted)
            {
                dataSet.Clear();
                dataSet.GetFilteredSeriesTypeSources("RawSamples");
                dataSet.GetDisallowedSeriesTypeSources("RawSamples");
            }

            storing.Wait();
            dataSet.Clear();
            Assert.Empty(dataSet.SeriesSources);
        }

        /// <summary>
        /// A do-nothing IDataTarget, used only as a second series type for the comparison.
        /// </summary>
        private sealed class Waveform : IDataTarget
        {
            public event EventHandler<DataChangeEventArgs> DataProcessChange;

            public void ProcessData(object data)
            {
            }
        }

        [Fact]
        public void AWaitedPartialPullLeavesTheRestOfTheSeriesPullable()
        {
            var factory = Container.Instance.Formatters;
            using (var folder = new TempFolder())
            {
                var exporter = (IAggregateFileExporter<ISampleData>)factory.GetExporter<ISampleData>("ace-sampledata-csv");
                exporter.ExportSettings.Path = folder.Path;
                exporter.ExportSettings.FileNameOverride = "capture";
                exporter.ProcessMultiple(new ISampleData[] { Samples("Dev.ChA", ChannelA), Samples("Dev.ChB", ChannelB) });
                var importer = (IMultiDataSource<ISampleData>)factory.GetImporter<ISampleData>("ace-sampledata-csv");
                ((IFileImporter)importer).ImportSettings.Path = folder.Path;
                ((IFileImporter)importer).ImportSettings.FileName = "capture.csv";
                ((IFileImporter)importer).Load();

                // A waited pull of 3 values leaves the other 5 for a plain pull, as an unwaited
                // partial pull does.
                Assert.Equal(ChannelB.Take(3), importer.WaitForAndPullData("ChB", 3, 1000).YData);
                Assert.Equal(ChannelB.Skip(3), importer.PullData("ChB").YData);
            }
        }

        [Fact]
        public void IteratedGzipExportKeepsTheInnerExtension()
        {
            using (var folder = new TempFolder())
            {
                var exporter = Container.Instance.Formatters.GetExporter<ISampleData>("ace-sampledata-csv");
                exporter.ExportSettings.Path = folder.Path;
                exporter.ExportSettings.FileNameOverride = "capture";
                // The settings are shared by the exporters, so they are put back afterwards.
                exporter.ExportSettings.Compress = CompressionMode.GZip;
                // Iterate mode gives a second export to a taken name a new numbered name instead
                // of failing.
                exporter.ExportSettings.Mode = ExportMode.Iterate;
                try
                {
                    exporter.ProcessData(Samples("Dev.ChA", ChannelA));
                    exporter.ProcessData(Samples("Dev.ChA", ChannelB));
                }
                finally
                {
                    exporter.ExportSettings.Compress = CompressionMode.None;
                    exporter.ExportSettings.Mode = ExportMode.Create;
                }

                // GZip appends .gz after .csv. FileHistory lists the latest export first, so
                // Reverse gives creation order: capture.csv.gz, then capture_0.csv.gz.
                Assert.Equal(new[] { "capture.csv.gz", "capture_0.csv.gz" }, exporter.FileHistory.Select(h => Path.GetFileName(h.RootFile)).Reverse());
            }
        }

        [Fact]
        public void ExportToANamedFileOverwritesItOnTheNextExport()
        {
            var store = new StoreNode();
            new BoardNode(store);
            store.Add(Capture("Capture"));
            using (var folder = new TempFolder())
            {
                try
                {
                    for (var i = 0; i < 2; i++)
                    {
                        var export = Container.Transaction<ExportStoreDataToFileTransaction>();
                        export.Context = store;
                        // A path ending in a file name; both runs answer that same path as their
                        // first result, so the second run overwrites it instead of numbering a new
                        // file.
                        export.ExportPath = Path.Combine(folder.Path, "capture.xml");
                        TransactionManager.ExecuteTransaction(export);
                        export.TryThrow();
                        Assert.Equal(Path.Combine(folder.Path, "capture.xml"), export.Result[0]);
                    }
                }
                finally
                {
                    // The export passes its mode on to the series exporters' shared settings.
                    Container.Instance.Formatters.GetExporter<ISampleData>("ace-sampledata-csv").ExportSettings.Mode = ExportMode.Create;
                }
            }
        }

        [Fact]
        public void PullingIntoTheComparisonKeepsACaptureWithoutReadOnlySamples()
        {
            var comparison = new ComparisonManager();
            comparison.DataStore.Add(Capture("Pulled"));
            // Pulling keeps the capture's samples readable in the store's newest data set.
            comparison.AddPulledData();

            Assert.Equal(ChannelA, comparison.DataStore.History.First().GetSeries<ISampleData>("Dev.ChA", "RawSamples").YData);
        }

        [Fact]
        public void ASourceShorterThanTheSampleCountFailsInsteadOfPadding()
        {
            // Two values for a sample count of 3 at 1 Hz: enumerating YData throws rather than
            // padding a third value.
            var samples = new SampleData(new DataMetaInformation(), new List<double> { 1, 2 }, 3, 1M);
            Assert.Throws<Exception<ConvertSamplesExceptionArgs>>(() => samples.YData.ToArray());
        }

        [Fact]
        public void RealSamplesInAComplexContainerIndexEveryValueInPhase()
        {
            var real = new ComplexSampleData(new DataMetaInformation(), ChannelA, 1M, false);
            // Built from real values; reading each index's InPhase part returns them in order.
            Assert.Equal(ChannelA, Enumerable.Range(0, real.SampleCount).Select(i => real[i, ComplexSample.InPhase]));
        }

        [Fact]
        public void DeinterleaverAndSplitterPickChannelBytes()
        {
            // Two 2-byte channels interleaved: A0 A1 B0 B1 A2 A3 B2 B3 ...
            var muxed = Enumerable.Range(0, 12).Select(i => (byte)i).ToArray();

            // Starts at byte 2, takes 2 bytes and steps 4 from each start: 2,3 then 6,7 then
            // 10,11, six bytes in all, which ByteCount reports.
            var channelB = new Deinterleaver(2, new[] { 4 }, 2, muxed);
            var b = new byte[channelB.ByteCount];
            channelB.GetData(b);
            Assert.Equal(new byte[] { 2, 3, 6, 7, 10, 11 }, b);

            // Uneven strides: one byte, skip to the next block of three.
            var uneven = new Deinterleaver(0, new[] { 1, 3 }, 1, muxed);
            var stream = new MemoryStream();
            uneven.GetData(stream);
            Assert.Equal(new byte[] { 0, 1, 4, 5, 8, 9 }, stream.ToArray());

            // Four bytes from offset 5.
            var split = new Splitter(5, 4, muxed);
            var part = new byte[split.ByteCount];
            split.GetData(part);
            Assert.Equal(new byte[] { 5, 6, 7, 8 }, part);

            // A zero stride is refused with ArgumentOutOfRangeException when the Deinterleaver is
            // built.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Deinterleaver(0, new[] { 2, 0 }, 1, muxed));
        }
    }
}
