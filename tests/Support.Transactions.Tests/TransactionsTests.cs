/*
 * Sets up a hand-built service container and test devices, then checks the comparison-pull, import
 * and polling transactions against them. Container keeps one ComparisonManager, one
 * FileFormatterFactory and one RecordingPolling, creates transactions through a TransactionBroker
 * that fills their constructors from Create, and hands out named components by component name.
 * VirtualCaptureDevice and VirtualCaptureController produce a 1024-sample capture without
 * hardware, and RecordingPolling stores the polling tasks it is given so tests can inspect them.
 * The comparison tests share Container.Instance.Comparison: each one locks it, clears it,
 * subscribes a recorder and then counts the Add events caused by its transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Exporters;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Transactions;
using Support.Transactions.AnalysisComparisonTransactions;
using Support.Transactions.Transactions;
using Xunit;

namespace Support.Transactions.Tests
{
    /// <summary>
    /// The polling test refers to this sequence as "ReadStatus", and it is in Container's named
    /// list so it can be made by that name.
    /// </summary>
    [ContextName("ReadStatus")]
    public class ReadStatusSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// An empty body is enough, because the polling test only checks whether the sequence is
        /// being polled, never what it does.
        /// </summary>
        protected override void DoInvoke()
        {
        }
    }

    /// <summary>
    /// Stands for the program's container: one comparison manager and one formatter factory for all, transactions
    /// created with the services their constructors ask for, formatters and sequences found by component name.
    /// </summary>
    internal sealed class Container : IGenericFactory
    {
        /// <summary>
        /// There is a single instance for the whole test run, so every test and every
        /// VirtualCaptureDevice shares its comparison, formatters and polling record.
        /// </summary>
        public static readonly Container Instance = new Container();

        /// <summary>
        /// Each entry is a factory, not an object: every lookup calls all of them and so gets new
        /// instances.
        /// </summary>
        private readonly List<Func<object>> named = new List<Func<object>>
        {
            () => new SampleDataExporter(new FileExporterSettings()),
            () => new SampleDataImporter(new SampleDataImporterSettings()),
            () => new GenericSampleDataImporter(new SampleDataImporterSettings()),
            () => new ReadStatusSequence(),
        };

        private readonly TransactionBroker broker;

        private Container()
        {
            // Only the entries that implement IFileFormatter become formatters; passing this
            // container lets the factory create through it.
            Formatters = new FileFormatterFactory(this, named.Select(m => m()).OfType<IFileFormatter>().ToList());
            // The broker uses this container as its factory, so every transaction it makes gets
            // its constructor arguments from Create.
            broker = new TransactionBroker(this, null, new TransactionPropertyParser());
            // The manager is not stored here; it receives the broker and Polling, which is why the
            // polling transactions' tasks appear in RecordingPolling. Polling already exists at
            // this point because property initializers run before the constructor body.
            new TransactionManager(broker, Polling);
        }

        public ComparisonManager Comparison { get; } = new ComparisonManager();

        public FileFormatterFactory Formatters { get; }

        public RecordingPolling Polling { get; } = new RecordingPolling();

        public static T Transaction<T>() where T : Transaction => Instance.broker.Create<T>();

        /// <summary>
        /// Fills the one public constructor of TService by giving each parameter the first of
        /// Comparison and Formatters that fits its type. For example, a constructor
        /// (ComparisonManager, FileFormatterFactory) gets both. A type with more than one
        /// constructor, or a parameter neither service fits, makes Single or First throw
        /// InvalidOperationException.
        /// </summary>
        public TService Create<TService>()
        {
            var ctor = typeof(TService).GetConstructors().Single();
            var services = new object[] { Comparison, Formatters };
            return (TService)ctor.Invoke(ctor.GetParameters().Select(p => services.First(p.ParameterType.IsInstanceOfType)).ToArray());
        }

        /// <summary>
        /// The component name is matched ignoring case. An id that matches nothing makes First
        /// throw, and every call builds all of the named entries again.
        /// </summary>
        public TService GetById<TService>(string id) =>
            (TService)named.Select(m => m()).First(o => o.GetType().ComponentName().EqualsIgnoreCase(id));

        /// <summary>
        /// There is nothing to release, because the container keeps no reference to the objects it
        /// creates.
        /// </summary>
        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>
    /// A capture device that stands for a converter board: one 16-bit channel, the standard capture sequences and a
    /// controller whose "hardware" returns a sine.
    /// </summary>
    internal sealed class VirtualCaptureDevice : VirtualDevice, IDataCaptureDevice
    {
        /// <summary>
        /// Builds a single-channel converter device whose capture sequences come from the broker,
        /// so they get the container's services.
        /// </summary>
        public VirtualCaptureDevice()
        {
            SetName("Adc");
            // This cast relies on VirtualDevice exposing a ConfigurableSequenceCollection.
            var sequences = (ConfigurableSequenceCollection)Sequences;
            sequences.Add(DeviceSequenceId.ConfigureChannels, Container.Transaction<StandardConfigureChannelsSequence>(), this);
            sequences.Add(DeviceSequenceId.DataCapture, Container.Transaction<StandardDataCaptureSequence>(), this);
            sequences.Add(DeviceSequenceId.WaitOnDataCapture, Container.Transaction<StandardWaitOnDataCaptureSequence>(), this);
            ChannelConfiguration.Parent = this;
            // These settings match what DoRunCapture returns: 1024 samples of 2 bytes give 2048
            // bytes, and at 1.024 MHz the record spans 1 ms.
            GlobalCaptureSettings.Resolution = 16;
            GlobalCaptureSettings.BytesPerSample = 2;
            GlobalCaptureSettings.SampleFrequencyHz = 1024000M;
            GlobalCaptureSettings.SampleCount = 1024;
            GlobalCaptureSettings.Encoding = BinaryNumberFormat.TwosComplement;
            // This creates the one channel, with index 0, named "ChC".
            InitializeChannels(new DeviceDataSource(this, new DataMetaInformation(), 0, "ChC"));
            InitializeCaptureController(new VirtualCaptureController(this));
        }

        public Exception CaptureError { get; set; }

        public IEnumerable<DeviceDataSource> Channels { get; private set; }

        public StandardCaptureParameters GlobalCaptureSettings { get; } = new StandardCaptureParameters();

        public ChannelCaptureConfiguration ChannelConfiguration { get; } = new ChannelCaptureConfiguration();

        public IDataCaptureController CaptureController { get; private set; }

        public void InitializeCaptureController(IDataCaptureController dataCaptureController) => CaptureController = dataCaptureController;

        public void InitializeChannels(params DeviceDataSource[] deviceDataSources) => Channels = deviceDataSources;
    }

    internal sealed class VirtualCaptureController : DataCaptureControllerBase
    {
        public VirtualCaptureController(VirtualCaptureDevice device)
            : base(device, new StandardMultiChannelDemuxer(device))
        {
        }

        /// <summary>
        /// Returns 1024 two's-complement shorts of 8000·sin(2π·33·i/1024), which is 33 whole
        /// cycles, or 33 kHz at 1.024 MHz. BitConverter writes each value in the machine's byte
        /// order, two bytes apiece.
        /// </summary>
        protected override byte[] DoRunCapture(CancellationToken token) =>
            Enumerable.Range(0, 1024).SelectMany(i => BitConverter.GetBytes((short)(8000 * Math.Sin(2 * Math.PI * 33 * i / 1024)))).ToArray();
    }

    /// <summary>A tree node that is no device.</summary>
    internal sealed class StoreNode : DortaTor.Csa.Objects.ObjectNode<DortaTor.Csa.Objects.IObjectNode, DortaTor.Csa.Objects.IObjectNode>
    {
    }

    /// <summary>Records what the transactions ask of the host's polling engine.</summary>
    internal sealed class RecordingPolling : IPollingManager
    {
        /// <summary>
        /// This list is public so tests can find a task by its WorkLoad and read its MilliInterval.
        /// </summary>
        public readonly List<IPollingTask> Tasks = new List<IPollingTask>();

        public event EventHandler<PollingEventArgs> PollingStatusChanged;

        public int UIMilliInterval { get; set; }

        public int UILoadMillis => 0;

        public bool Enabled { get; set; }

        public int MaxLimitViolation { get; set; }

        public int StartUISafePolling(Transaction task, bool immediate) => throw new NotSupportedException();

        /// <summary>
        /// The returned id is the list's count after adding, so the first task gets 1.
        /// </summary>
        public int StartPolling(IPollingTask pollTask)
        {
            Tasks.Add(pollTask);
            return Tasks.Count;
        }

        /// <summary>
        /// This removes every task whose workload is the given transaction, so stopping one that is
        /// not polled does nothing.
        /// </summary>
        public void StopPolling(Transaction task) => Tasks.RemoveAll(t => t.WorkLoad == task);

        public void StopPolling(int taskId) => throw new NotSupportedException();

        public bool IsPolling(Transaction task) => Tasks.Any(t => t.WorkLoad == task);

        public bool IsPolling(int taskId) => throw new NotSupportedException();
    }

    public class TransactionsTests
    {
        private static readonly ComparisonManager Comparison = Container.Instance.Comparison;

        /// <summary>
        /// Returns 1024 samples with 33 cycles at 1.024 MHz, tagged as a capture from sourcePath.
        /// </summary>
        private static SampleData Sine(string sourcePath) =>
            new SampleData(new DataMetaInformation { SourcePath = sourcePath, Tag = "Capture" },
                Enumerable.Range(0, 1024).Select(i => Math.Sin(2 * Math.PI * 33 * i / 1024)).ToArray(), 1024000M);

        /// <summary>
        /// The returned list keeps filling for as long as the shared comparison raises DataChanged,
        /// and callers read it after their transaction runs. Each call adds one more handler.
        /// </summary>
        private static List<ComparisonDataChangedEventArgs> Record()
        {
            var events = new List<ComparisonDataChangedEventArgs>();
            Comparison.DataChanged += (s, e) => events.Add((ComparisonDataChangedEventArgs)e);
            return events;
        }

        [Fact]
        public void ImportedSampleDataIsAnalysedAndAddedToTheComparison()
        {
            // A fresh folder per run keeps the exported capture.csv apart from other runs.
            var folder = Path.Combine(Path.GetTempPath(), "comparison-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // "ace-sampledata-csv" picks the CSV sample-data exporter. Path and
                // FileNameOverride make it write folder/capture.csv, the file the import reads
                // below.
                var exporter = Container.Instance.Formatters.GetExporter<ISampleData>("ace-sampledata-csv");
                exporter.ExportSettings.Path = folder;
                exporter.ExportSettings.FileNameOverride = "capture";
                exporter.ProcessData(Sine("Dev.ChA"));
                lock (Comparison)
                {
                    Comparison.ClearAllData();
                    // The recorder is subscribed after ClearAllData, so only the import's own
                    // events are counted.
                    var events = Record();

                    // The file holds only raw samples, yet the asserts expect the import to add
                    // FFT and waveform analyses next to them.
                    var import = Container.Transaction<ImportSampleDataToComparisonTransaction>();
                    import.FilePath = Path.Combine(folder, "capture.csv");
                    import.DataSetName = "Cap1";
                    TransactionManager.ExecuteTransaction(import);
                    import.TryThrow();

                    // "Cap1" and the channel part of "Dev.ChA" give the source name "Cap1_ChA".
                    Assert.Equal("Cap1_ChA", Comparison.GraphDataSet.SeriesSources.Single());
                    Assert.Equal(new[] { "FFT", "RawSamples", "Waveform" }, Comparison.GraphDataSet.SeriesTypeIds.OrderBy(t => t));
                    Assert.Equal(1024, Comparison.GraphDataSet.GetSeries<ISampleData>("Cap1_ChA", "RawSamples").SampleCount);
                    Assert.NotNull(Comparison.GraphDataSet.GetSeries<IFFTAnalyzer>("Cap1_ChA", "FFT"));
                    var added = events.Single();
                    Assert.Equal(ComparisonEventType.Add, added.EventType);
                    Assert.Equal(1, added.Count);
                }
            }
            finally
            {
                // This runs even when an assert fails, so the temporary folder is always removed.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CapturedDataIsPulledAnalysedAndAddedToTheComparison()
        {
            // Each test uses its own device. Running its DataCapture sequence first gives the pull
            // transaction a capture to fetch.
            var device = new VirtualCaptureDevice();
            device.Sequences.TryGetSequence(DeviceSequenceId.DataCapture, out var capture);
            TransactionManager.ExecuteTransaction(capture);
            capture.TryThrow();
            lock (Comparison)
            {
                Comparison.ClearAllData();
                var events = Record();

                // The pull takes the device as its context and adds the capture with its analyses
                // as one source.
                var pull = Container.Transaction<PullCaptureDataToComparisonTransaction>();
                pull.Context = device;
                TransactionManager.ExecuteTransaction(pull);
                pull.TryThrow();

                // The source's name comes from the device and is not fixed here, so it is read
                // back and used for the lookup.
                var source = Comparison.GraphDataSet.SeriesSources.Single();
                Assert.Equal(new[] { "FFT", "RawSamples", "Waveform" }, Comparison.GraphDataSet.SeriesTypeIds.OrderBy(t => t));
                Assert.Equal(1024, Comparison.GraphDataSet.GetSeries<ISampleData>(source, "RawSamples").SampleCount);
                Assert.Equal(ComparisonEventType.Add, events.Single().EventType);
            }
        }

        [Fact]
        public void AFailedPullFailsTheComparisonPullAndAddsNothing()
        {
            lock (Comparison)
            {
                Comparison.ClearAllData();
                var events = Record();

                var pull = Container.Transaction<PullCaptureDataToComparisonTransaction>();
                // StoreNode is a tree node but not a capture device, so the pull has nothing to
                // pull from.
                pull.Context = new StoreNode();
                TransactionManager.ExecuteTransaction(pull);

                // The failure is stored on the transaction instead of thrown, and no DataChanged
                // event reaches the comparison.
                Assert.True(pull.HasException);
                Assert.Empty(events);
            }
        }

        [Fact]
        public void PollingOfADeviceSequenceStartsTogglesAndStops()
        {
            var device = new VirtualDevice();
            var sequences = (ConfigurableSequenceCollection)device.Sequences;
            // The reference names the sequence "ReadStatus", which is how the ReadStatusSequence
            // above gets into the device's collection.
            sequences.InitSequences(device, new[] { new DeviceSequenceReference { Name = "ReadStatus" } });
            sequences.TryGetSequence("ReadStatus", out var readStatus);
            var polling = Container.Instance.Polling;

            var start = Container.Transaction<StartPollingTransaction>();
            start.Context = device;
            start.TransactionName = "ReadStatus";
            start.PollingInterval = 25;
            TransactionManager.ExecuteTransaction(start);
            // Starting twice still leaves a single task for the sequence, so the Single calls
            // below pass.
            TransactionManager.ExecuteTransaction(start);
            Assert.Same(readStatus, polling.Tasks.Single(t => t.WorkLoad == readStatus).WorkLoad);
            Assert.Equal(25, polling.Tasks.Single(t => t.WorkLoad == readStatus).MilliInterval);

            var toggle = Container.Transaction<TogglePollingTransaction>();
            toggle.Context = device;
            toggle.TransactionName = "ReadStatus";
            // The first toggle stops the running poll and the second starts it again.
            TransactionManager.ExecuteTransaction(toggle);
            Assert.False(readStatus.IsPolling());
            TransactionManager.ExecuteTransaction(toggle);
            Assert.True(readStatus.IsPolling());

            var stop = Container.Transaction<StopPollingTransaction>();
            stop.Context = device;
            stop.TransactionName = "ReadStatus";
            TransactionManager.ExecuteTransaction(stop);
            Assert.False(readStatus.IsPolling());

            // Stopping an unknown sequence is no error; toggling one, or starting on no device, is.
            stop.TransactionName = "NoSuchSequence";
            // Stopping a name the device lacks finishes without an exception.
            TransactionManager.ExecuteTransaction(stop);
            Assert.False(stop.HasException);
            toggle.TransactionName = "NoSuchSequence";
            TransactionManager.ExecuteTransaction(toggle);
            // Toggling an unknown name fails with NotSupportedException, and so does starting on a
            // node that is not a device, as the lines below show.
            Assert.IsType<NotSupportedException>(toggle.ErrorCause);
            start.Context = new StoreNode();
            TransactionManager.ExecuteTransaction(start);
            Assert.IsType<NotSupportedException>(start.ErrorCause);
        }
    }
}
