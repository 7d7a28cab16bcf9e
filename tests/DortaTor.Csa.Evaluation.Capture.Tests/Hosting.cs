/*
 * Sets up what capture tests need. One shared container and transaction broker create the standard
 * capture sequences. A virtual two-channel device binds those sequences to itself and sends each
 * capture through its controller to a delegate that returns raw bytes. A store node forwards every
 * data-set call to an inner store, and a temporary folder lasts as long as one test keeps it. The
 * controller is built over the finished device together with a multichannel demuxer made over the
 * same device, and it asks the device's Hardware delegate for the bytes of each capture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Capture.Tests
{
    /// <summary>
    /// The program's container with the capture services that the evaluation installer registers, and the standard
    /// capture sequences that a capture chip's manifest names; transactions come through a transaction broker over it,
    /// as scripts get them.
    /// </summary>
    internal static class Container
    {
        /// <summary>
        /// This runs once, when the class is first used, so every Transaction&lt;T&gt; call in a
        /// test run shares one container and one broker.
        /// </summary>
        private static readonly TransactionBroker Broker = CreateBroker();

        /// <summary>
        /// Asks the shared broker to create a transaction of type T; the device's constructor gets
        /// each of its sequences this way.
        /// </summary>
        public static T Transaction<T>() where T : Transaction => Broker.Create<T>();

        private static TransactionBroker CreateBroker()
        {
            // The broker below resolves IGenericFactory from this container.
            var container = new WindsorContainer().InitializeTypeFactory();
            // With empty collections allowed, a component that takes an array or list of a service
            // can be resolved even when none of that service is registered.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            EvaluationInstaller.InstallCapture(container);
            // The sequences are registered by their concrete types so the broker can create them
            // by type for the device.
            container.Register(
                Component.For<StandardConfigureChannelsSequence>(),
                Component.For<StandardDataCaptureSequence>(),
                Component.For<StandardWaitOnDataCaptureSequence>(),
                Component.For<StandardStopDataCaptureSequence>());
            var broker = new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser());
            // The manager is not kept; only what its constructor does with the broker matters
            // here.
            new TransactionManager(broker, new NoPolling());
            return broker;
        }
    }

    /// <summary>
    /// A capture device that stands for a converter board: two 16-bit channels, the standard capture sequences,
    /// and a controller whose "hardware" returns the raw buffer the test lays out.
    /// </summary>
    internal sealed class VirtualCaptureDevice : VirtualDevice, IDataCaptureDevice
    {
        /// <summary>
        /// Sequences are bound to this device first, then come the global settings and the two
        /// channels, and the controller comes last, built over the finished device.
        /// </summary>
        public VirtualCaptureDevice()
        {
            SetName("Adc");
            // The cast expects the base class's Sequences to be a ConfigurableSequenceCollection;
            // any other type throws InvalidCastException.
            var sequences = (ConfigurableSequenceCollection)Sequences;
            sequences.Add(DeviceSequenceId.ConfigureChannels, Container.Transaction<StandardConfigureChannelsSequence>(), this);
            sequences.Add(DeviceSequenceId.DataCapture, Container.Transaction<StandardDataCaptureSequence>(), this);
            sequences.Add(DeviceSequenceId.AsyncDataCapture, Container.Transaction<StandardAsyncDataCaptureSequence>(), this);
            sequences.Add(DeviceSequenceId.WaitOnDataCapture, Container.Transaction<StandardWaitOnDataCaptureSequence>(), this);
            sequences.Add(DeviceSequenceId.StopCapture, Container.Transaction<StandardStopDataCaptureSequence>(), this);

            ChannelConfiguration.Parent = this;
            // A resolution of 16 with 2 bytes per sample matches Raw, which lays out each code as
            // two bytes; for example, the codes 1 and -2 become 01 00 FE FF.
            GlobalCaptureSettings.Resolution = 16;
            GlobalCaptureSettings.BytesPerSample = 2;
            GlobalCaptureSettings.SampleFrequencyHz = 1000000M;
            // Indexes 0 and 1 are channels A and B, in the order the Channels property returns
            // them.
            InitializeChannels(new DeviceDataSource(this, new DataMetaInformation(), 0, "Channel A"),
                               new DeviceDataSource(this, new DataMetaInformation(), 1, "Channel B"));
            InitializeCaptureController(new VirtualCaptureController(this));
        }

        public Exception CaptureError { get; set; }

        /// <summary>
        /// Null until InitializeChannels runs; the constructor always sets channels A and B.
        /// </summary>
        public IEnumerable<DeviceDataSource> Channels { get; private set; }

        public StandardCaptureParameters GlobalCaptureSettings { get; } = new StandardCaptureParameters();

        public ChannelCaptureConfiguration ChannelConfiguration { get; } = new ChannelCaptureConfiguration();

        /// <summary>
        /// Set in the constructor through InitializeCaptureController.
        /// </summary>
        public IDataCaptureController CaptureController { get; private set; }

        /// <summary>Gets or sets what the hardware returns for a capture of the given channels.</summary>
        public Func<IReadOnlyList<DeviceDataSource>, CancellationToken, byte[]> Hardware { get; set; }

        public void InitializeCaptureController(IDataCaptureController dataCaptureController) => CaptureController = dataCaptureController;

        public void InitializeChannels(params DeviceDataSource[] deviceDataSources) => Channels = deviceDataSources;

        /// <summary>
        /// Attaches a child node to this device through the base class's AddChild.
        /// </summary>
        public void Add(IObjectNode child) => AddChild(child);

        /// <summary>Lays out 16-bit little-endian codes as the hardware sends them.</summary>
        public static byte[] Raw(IEnumerable<short> codes) => codes.SelectMany(BitConverter.GetBytes).ToArray();
    }

    /// <summary>
    /// Controller whose capture step hands the device's channel order to the test's Hardware
    /// delegate and returns the delegate's bytes unchanged.
    /// </summary>
    internal sealed class VirtualCaptureController : DataCaptureControllerBase
    {
        private readonly VirtualCaptureDevice device;

        public VirtualCaptureController(VirtualCaptureDevice device)
            : base(device, new StandardMultiChannelDemuxer(device))
        {
            this.device = device;
        }

        /// <summary>
        /// Hardware must be set before a capture runs. It gets a new list copied from the channel
        /// sequence, so it sees the channels in their configured order, along with the capture's
        /// cancellation token.
        /// </summary>
        protected override byte[] DoRunCapture(CancellationToken token) =>
            device.Hardware(device.ChannelConfiguration.ChannelSequence.ToList(), token);
    }

    /// <summary>A tree node that holds captured data sets, as the analysis node does in the program.</summary>
    internal sealed class StoreNode : ObjectNode<IObjectNode, IObjectNode>, IDataStore
    {
        /// <summary>
        /// Every data member of the node forwards to this store, so the node holds and reports data
        /// sets exactly as the store does.
        /// </summary>
        private readonly DataStore store = new DataStore();

        public StoreNode()
        {
            SetName("Analysis");
        }

        /// <summary>
        /// Subscribing and unsubscribing go straight to the inner store's event.
        /// </summary>
        public event EventHandler<DataChangeEventArgs> ActiveDataChanged
        {
            add => store.ActiveDataChanged += value;
            remove => store.ActiveDataChanged -= value;
        }

        public event EventHandler<DataChangeEventArgs> HistoryChanged
        {
            add => store.HistoryChanged += value;
            remove => store.HistoryChanged -= value;
        }

        public DataSet ActiveData { get => store.ActiveData; set => store.ActiveData = value; }

        public IEnumerable<DataSet> History => store.History;

        public void ClearHistory() => store.ClearHistory();

        public void Add(DataSet historyItem) => store.Add(historyItem);

        public void Add(DataSet historyItem, bool replace) => store.Add(historyItem, replace);

        public void Replace(DataSet oldItem, DataSet updated) => store.Replace(oldItem, updated);

        public void Remove(DataSet historyItem) => store.Remove(historyItem);
    }

    internal sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// The N format writes the Guid as 32 hex digits without hyphens, so each instance gets a
        /// new folder name under the temp path.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        /// <summary>
        /// Deletes the folder along with everything written into it.
        /// </summary>
        public void Dispose() => Directory.Delete(Path, true);
    }
}
