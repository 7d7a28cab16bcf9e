using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data.Transactions;
using DortaTor.Csa.Evaluation.Chips.Channels;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Data.Extensions;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Parameters;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ChannelDef = DortaTor.Csa.Evaluation.Chips.Channels.ChannelDef;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// Capture-capable memory chip. It adds capture channels, a channel capture configuration,
    /// global capture settings and a byte buffer cache on top of the memory chip's registers and
    /// parameters.
    /// </summary>
    public class StandardCaptureChip : StandardMemoryChip, IDataCaptureDevice, IBigBufferCacheProvider<byte>
    {
        /// <summary>
        /// These serializers are static, so every instance shares them. The loader serializer is
        /// built once, on a background task started by the first constructed instance.
        /// </summary>
        private static XmlSerializer serializer;
        private static Task serializerTask;
        private static XmlSerializer channelSerializer;
        private readonly IAnalyzerFactory factory;

        /// <summary>
        /// The chip XML being loaded, whose analysis nodes the parameters' initialization makes.
        /// </summary>
        private StandardCaptureChipLoader xmlLoader;
        private List<DeviceDataSource> channels;
        private bool isDisposed;

        /// <summary>
        /// Gets the BigBufferCache instance we're using for this device/extension
        /// </summary>
        public BigBufferCache<byte> Cache { get; } = new BigBufferCache<byte>();

        /// <summary>
        /// Gets the base standard <see cref="StandardCaptureParameters" /> for this evaluation.
        /// </summary>
        public StandardCaptureParameters GlobalCaptureSettings { get; } = new StandardCaptureParameters();

        /// <summary>
        /// Gets the channel configuration for all data captures.
        /// </summary>
        /// <value>
        /// The channel configuration.
        /// </value>
        public ChannelCaptureConfiguration ChannelConfiguration { get; } = new ChannelCaptureConfiguration();

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCaptureChip" /> class.
        /// </summary>
        /// <param name="factory">The factory used to create analyzers.</param>
        /// <exception cref="System.ArgumentNullException">factory</exception>
        public StandardCaptureChip(IAnalyzerFactory factory)
        {
            // The base constructor has already run when this check happens, so a null factory
            // throws only after base initialization.
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
            InitializeCaptureChip();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCaptureChip"/> class.
        /// </summary>
        /// <param name="factory">The factory used to create analyzers.</param>
        /// <param name="memoryMap"></param>
        /// <exception cref="System.ArgumentNullException">factory</exception>
        public StandardCaptureChip(IAnalyzerFactory factory, IMemoryMap memoryMap)
            : base(memoryMap)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
            InitializeCaptureChip();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCaptureChip"/> class.
        /// </summary>
        /// <param name="factory">The factory used to create analyzers.</param>
        /// <param name="registerController"></param>
        /// <exception cref="System.ArgumentNullException">factory</exception>
        public StandardCaptureChip(IAnalyzerFactory factory, IRegisterController registerController)
            : base(registerController)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
            InitializeCaptureChip();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCaptureChip"/> class.
        /// </summary>
        /// <param name="factory">The factory used to create analyzers.</param>
        /// <param name="registerController"></param>
        /// <param name="memoryMap"></param>
        /// <exception cref="System.ArgumentNullException">factory</exception>
        public StandardCaptureChip(IAnalyzerFactory factory, IRegisterController registerController, IMemoryMap memoryMap)
            : base(registerController, memoryMap)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
            InitializeCaptureChip();
        }

        /// <summary>
        /// Gets the capture error.
        /// </summary>
        /// <value>The capture error.</value>
        public Exception CaptureError { get; set; }

        /// <summary>
        /// Gets the channels being captured from and processed
        /// </summary>
        /// <value>The channels.</value>
        public IEnumerable<DeviceDataSource> Channels => channels?.AsReadOnly();

        /// <summary>
        /// Gets the data capture controller used for this chip.
        /// </summary>
        /// <value>The data capture controller.</value>
        public IDataCaptureController CaptureController { get; private set; }

        /// <summary>
        /// Processes any settings configurations defined for the extension.
        /// </summary>
        /// <param name="configuration">The configuration to process.</param>
        public override void ProcessExtensionConfiguration(ExtensionConfiguration configuration)
        {
            // The extension's XML element is read through a reader, deserialized into a loader,
            // and handed to Initialize.
            using (var reader = configuration.Element.CreateReader())
            {
                var loader = MaterializeLoader(reader);
                xmlLoader = loader;
                Initialize(loader);
                reader.Close();

                // The capture parts of the XML: its channel definitions (its analysis nodes are made as the
                // parameters are initialized).
                if (loader.DeviceChannelDefinitions != null)
                {
                    InitializeChannelsDefinitions(loader.DeviceChannelDefinitions);
                }

            }
        }

        /// <summary>
        /// The default analysis node with the analyzers that the chip XML names, and its further analysis nodes;
        /// made before the capture parameters, which bind to the analysis settings.
        /// </summary>
        private void AddXmlAnalysisNodes(StandardCaptureChipLoader loader)
        {
            if (loader.Analyzers != null)
            {
                var analysis = new DataAnalysisNode(new DataAnalysisNodeDependencies(factory, true));
                analysis.InitializeAnalyzers(loader.Analyzers);
                AddChild(analysis);
                analysis.UpdateNameFromParent();
            }

            if (loader.AnalysisNodes != null)
            {
                this.AddAnalysisNodes(AddChild, factory, loader.AnalysisNodes);
            }
        }

        /// <summary>
        /// Sets the data capture controller used by the chip.
        /// </summary>
        /// <param name="dataCaptureController">The data capture controller.</param>
        /// <exception cref="System.ArgumentNullException">dataCaptureController</exception>
        public void InitializeCaptureController(IDataCaptureController dataCaptureController)
        {
            dataCaptureController.AssertParameterNotNull(nameof(dataCaptureController));
            // The first call always succeeds. A later call replaces the controller unless the
            // current one is WaitingOnTrigger or Armed; any other status allows the swap.
            if (CaptureController != null)
            {
                if (CaptureController.Status == CaptureStatus.WaitingOnTrigger ||
                    CaptureController.Status == CaptureStatus.Armed)
                {
                    throw new InvalidOperationException("Cannot change/initialize a new capture controller while a capture is in progress!");
                }
            }
            CaptureController = dataCaptureController;
        }

        /// <summary>
        /// Initializes the specified list of device capture channels for use by the <see cref="CaptureController" />.
        /// </summary>
        /// <param name="deviceDataSources">The list of data sources representing capture channels.</param>
        /// <exception cref="System.ArgumentNullException">deviceDataSources</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">deviceDataSources - You must supply at least 1 capture channel.</exception>
        /// <exception cref="System.InvalidOperationException">Channels were already initialized!</exception>
        public void InitializeChannels(params DeviceDataSource[] deviceDataSources)
        {
            // Channels can be set only once and must be non-empty. A second call throws even when
            // it passes the same sources.
            deviceDataSources.AssertParameterNotNull(nameof(deviceDataSources));
            deviceDataSources.Length.AssertParameterGreaterThan(0, nameof(deviceDataSources));
            if (channels != null)
            {
                throw new InvalidOperationException("Channels were already initialized!");
            }
            channels = deviceDataSources.ToList();

            // Each channel's capture settings join the chip's own parameters, after any already
            // present.
            channels.SelectMany(ch => ch.CaptureSettings).ToList().ForEach(p => InternalParameters.Add(p));
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            
            // Repeated Dispose calls return here, because the flag is set only after base disposal
            // completes.
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                // The controller is stopped before channel data is cleared, so no capture writes
                // into cleared channels. Only DataCaptureControllerBase controllers are stopped;
                // other controller types are just dropped.
                CaptureController?.RunIfType<DataCaptureControllerBase>(c => c.StopAll());
                CaptureController = null;
                Channels?.ForEach(c => c.ClearData());
                channels?.Clear();
                channels = null;
            }
            base.Dispose(disposing);

            isDisposed = true;
        }


        protected override void OnNameChanged(ValueChangedEventArgs<string> e)
        {
            // Only the first default analysis node child takes its name from this chip. It is
            // renamed before the base handling runs.
            var defaultSes = Children.OfType<DataAnalysisNode>().FirstOrDefault(node => node.IsDefault);
            defaultSes?.UpdateNameFromParent();

            base.OnNameChanged(e);
        }

        /// <summary>
        /// Sealed so that parameter order stays fixed: base parameters, then channel configuration,
        /// then global capture settings, then whatever the subclass adds in
        /// InitializeCaptureParameters.
        /// </summary>
        protected sealed override void InitializeParameters()
        {
            base.InitializeParameters();
            ChannelConfiguration.ToList().ForEach(p => InternalParameters.Add(p));
            GlobalCaptureSettings.ToList().ForEach(p => InternalParameters.Add(p));
            if (xmlLoader != null)
            {
                AddXmlAnalysisNodes(xmlLoader);
                xmlLoader = null;
            }

            InitializeCaptureParameters();
        }

        protected override XElement DoSerializeNode(XElement info)
        {
            info = base.DoSerializeNode(info);
            // Channel configuration is stored as a child element of the node. DoDeSerializeNode
            // reads it back by the name "ChannelCaptureConfiguration".
            info.Add(ChannelConfiguration.SerializeNode());
            return info;
        }

        protected override void DoDeSerializeNode(XElement info)
        {
            base.DoDeSerializeNode(info);
            var element = info.Elements("ChannelCaptureConfiguration").FirstOrDefault();
            // If the element is missing, the current channel configuration is left unchanged.
            if (element != null)
            {
                ChannelConfiguration.DeSerializeNode(element);
            }
        }

        /// <summary>
        /// Every subclass must override this. The base version throws, so a subclass that does not
        /// override fails when parameters are initialized.
        /// </summary>
        protected virtual void InitializeCaptureParameters()
        {
            throw new NotImplementedException("You must override and initialize the CaptureController!");
        }

        private static StandardCaptureChipLoader MaterializeLoader(XmlReader reader)
        {
            // Blocks until the background task has built the serializer. If that task faulted,
            // Wait rethrows its exception wrapped in an AggregateException.
            serializerTask.Wait(); // wait for our serializer to be created
            return serializer.Deserialize(reader) as StandardCaptureChipLoader;
        }

        private void InitializeCaptureChip()
        {
            // Only the first instance starts the task; later instances reuse the same static
            // serializer.
            if (serializerTask == null)
            {
                serializerTask = new Task(() => { serializer = new XmlSerializer(typeof(StandardCaptureChipLoader)); });
                serializerTask.Start();
            }

            // The channel configuration needs this chip as its parent before any of its parameters
            // are registered or serialized.
            ChannelConfiguration.Parent = this;
        }

        /// <summary>
        /// Parses the raw channel-definitions element. Failures are recorded as validation errors
        /// and traced instead of thrown, so loading carries on without channels.
        /// </summary>
        private void InitializeChannelsDefinitions(XElement element)
        {
            element.AssertParameterNotNull(nameof(element));
            if (channelSerializer == null)
            {
                // Created on first use and then cached for all instances.
                channelSerializer=new XmlSerializer(typeof(DeviceChannelDefinitions));
            }
            try
            {
                var channelsDef = (DeviceChannelDefinitions) channelSerializer.Deserialize(element.CreateReader());
                if (channelsDef != null)
                {
                    CreateChannelDefinitions(channelsDef);
                }
                else
                {
                    LoadPluginValidationProvider.AddMessage(this.GetPluginId(), ValidationMessageType.Error, ValidationMessageCode.InvalidSchema, "No device channels found in XML!");
                }
            }
            catch (Exception e)
            {
                // The validation message holds only the exception message; the full exception,
                // with its stack trace, goes to the trace output.
                LoadPluginValidationProvider.AddMessage(this.GetPluginId(), ValidationMessageType.Error, ValidationMessageCode.InvalidSchema, $"Error occurred while initializing channel definitions from XML (see AppTrace for more details): {e.Message}");
                Trace.WriteLine($"Error occurred while initializing channel definitions from XML: {e}");
            }
        }

        private void CreateChannelDefinitions(DeviceChannelDefinitions channelsDef)
        {
            // A definitions element without a channel list counts as having no channels.
            if (channelsDef.ChannelList == null)
            {
                LogChannelDeserializationError();
                return;
            }

            // This local list hides the channels field. The field is set only through
            // InitializeChannels below.
            var channels = new List<DeviceDataSource>();
            // Real channels come first, then dummy channels, each group in XML order. A missing
            // Channel or DummyChannel array counts as empty.
            channels.AddRange(channelsDef.ChannelList.Channel?.Select(channel => channelsDef.MaterializeChannel(channel.Id, this, InternalParameterBindings)) ?? new DeviceDataSource[] { });
            channels.AddRange(channelsDef.ChannelList.DummyChannel?.Select(channel => channelsDef.MaterializeDummyChannel(channel.Id, this, InternalParameterBindings)) ?? new NullDeviceDataSource[] { });

            if (channels.Count == 0)
            {
                LogChannelDeserializationError();
                return;
            }

            // Global capture settings are configured only when at least one channel exists, and
            // before the channels are registered.
            channelsDef.ConfigureGlobalCaptureSettings(this);

            // Throws if channels were already initialized. When called from
            // InitializeChannelsDefinitions, that exception is caught there and reported as a
            // validation error.
            InitializeChannels(channels.ToArray());
        }

        private void LogChannelDeserializationError()
        {
            var message = $"No device data sources found for current device {Name}. Did you forget to add capture channels?";
            LoadPluginValidationProvider.AddMessage(this.GetPluginId(), ValidationMessageType.Error, ValidationMessageCode.InvalidSchema, message);
            TraceLogger.WriteLine(message);
        }
    }

    /// <summary>
    /// Root element of the capture chip XML, in the memory chip schema namespace.
    /// </summary>
    [XmlRoot("CaptureChip", Namespace = "DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd", IsNullable = false)]
    public class StandardCaptureChipLoader : StandardMemoryChipLoader
    {
        [XmlArrayItem("AnalysisItem", typeof(AnalysisItem), IsNullable = false)]
        public AnalysisItem[] Analyzers { get; set; }

        [XmlArrayItem("AnalysisNode", typeof(AnalysisNode), IsNullable = false)]
        public AnalysisNode[] AnalysisNodes { get; set; }

        /// <summary>
        /// Channel definitions belong to a different namespace, so they are kept as a raw element
        /// and parsed separately with the channel serializer.
        /// </summary>
        [XmlAnyElement("DeviceChannelDefinitions", Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
        public XElement DeviceChannelDefinitions { get; set; }
    }

}
