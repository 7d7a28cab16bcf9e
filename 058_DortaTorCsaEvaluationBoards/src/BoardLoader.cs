/*
 * Holds one board definition read from XML by XmlSerializer and turns it into a live BoardBase. A
 * BoardRepository registers itself through SetBoardRepository. Load then asks that repository to
 * create the board by ComponentId and feeds it the info, connectors, chips, sequences, protocol
 * configuration, device model and optional XML sections in a fixed order. Any state saved through
 * DeSerializeNode is applied near the end. Connectors are deep-copied and parented to the loader,
 * both in SetConnectors and in Clone, while the transaction resolver and plugin artefact members
 * offer nothing to resolve and no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.CustomNodes;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Schemas;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Enums;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Boards
{
    [XmlRoot(ElementName = "Board", DataType = "BoardLoader", Namespace = "DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd")]
    public class BoardLoader : ObjectNode<EvalSubsystem, IObjectNode>, ISafeEvalComponentLoader, IComponentInfoProvider, IContextTransactionResolver, IDeviceModelProvider, IXElementSerializable, IPluginArtefact
    {
        /// <summary>
        /// Set by SetBoardRepository; while it is null, Load returns null without building
        /// anything.
        /// </summary>
        BoardRepository boardRepo;
        BoardInfo infoField;
        DigitalConnector[] connectorsField;
        /// <summary>
        /// SourcePlugin returns null once the plugin has been collected, because this reference
        /// does not keep it alive.
        /// </summary>
        WeakReference weakSourcePlugin = new WeakReference(null); // don't create too many independent references to plugins

        ChipReference[] chipReferences;
        Configuration[] protocolConfig;
        XElement deviceModel;
        XElement enableHierarchy;
        /// <summary>
        /// Saved state from DeSerializeNode, held until the next Load applies it to the created
        /// board.
        /// </summary>
        XElement stateInformation;

        DeviceSequenceReference[] sequence;

        /// <summary>
        /// Created on first use in InitCustomNodesDefinitions and reused on later calls.
        /// </summary>
        XmlSerializer customNodeSerializer;
        CustomNodesDefinitions customNodesDef;


        [XmlElement("Info")]
        public BoardInfo Info
        {
            get { return infoField; }
            set { infoField = value; }
        }

        [XmlArrayItem("Connector", IsNullable = false), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reflects XML structure.")]
        public DigitalConnector[] Connectors
        {
            get { return connectorsField; }
            set { connectorsField = value; }
        }

        [XmlArrayItem("ChipReference", typeof(ChipReference)), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reflects XML structure.")]
        public ChipReference[] ChipReferences
        {
            get { return chipReferences; }
            set { chipReferences = value; }
        }

        [XmlElement("ProtocolConfig", typeof(Configuration)), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reflects XML structure.")]
        public Configuration[] ProtocolConfigs
        {
            get { return protocolConfig; }
            set { protocolConfig = value; }
        }

        [XmlElement("Sequence", typeof(DeviceSequenceReference)), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reflects XML structure.")]
        public DeviceSequenceReference[] Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        [XmlAnyElement("DeviceModel")]
        public XElement DeviceModelNoNamespace
        {
            get { return deviceModel; }
            // Both DeviceModel properties share one field. An element read without a namespace is
            // passed through SetNamespace with Namespaces.DeviceModelNamespace before it is
            // stored, and null clears the field.
            set { this.DeviceModel = value == null ? null : value.SetNamespace(Namespaces.DeviceModelNamespace); }
        }

        [XmlAnyElement("DeviceModel", "DortaTor/Csa/Evaluation/DeviceModel.xsd")]
        public XElement DeviceModel
        {
            get { return deviceModel; }
            set { deviceModel = value; }
        }

        [XmlAnyElement("EnableHierarchy")]
        public XElement EnableHierarchy
        {
            get { return enableHierarchy; }
            set
            {
                enableHierarchy = value;
                enableHierarchy.StripNamespace();
            }
        }

        [XmlAnyElement("Wizards", "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
        public XElement Wizards { get; set; }

        [XmlAnyElement("GpioPortDefinitions", "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
        public XElement GpioPortDefinitions { get; set; }

        [XmlAnyElement("VirtualParameterDefinitions", "DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
        public XElement VirtualParameterDefinitions { get; set; }

        [XmlAnyElement("SubDevices", "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public XElement SubDevices { get; set; }


        [XmlAnyElement("CustomNodes", "DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd")]
        public XElement CustomNodesDefinitions { get; set; }

        [XmlAnyElement("DeviceViewToolbarDefinition", "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd")]
        public XElement CustomToolbarDefinition { get; set; }

        [XmlIgnore]
        public IPlugin SourcePlugin
        {
            get { return weakSourcePlugin.Target as IPlugin; }
            set { weakSourcePlugin.Target = value; }
        }

        [XmlAttribute("HideToolbarContent")]
        public bool HideToolbarContent { get; set; }

        [XmlAttribute("TreeGroupId")]
        public string TreeGroupId { get; set; }

        public BoardLoader()
        {
            // These empty arrays remain when the XML has no Connectors or ChipReferences, so Clone
            // and the IEvalComponent.Connectors view get an array rather than null.
            AllowsRename = true;
            Name = "Board Loader";
            connectorsField = new DigitalConnector[0];
            chipReferences = new ChipReference[0];
        }

        IComponentInfo IComponentInfoProvider.Info
        {
            get
            {
                return infoField;
            }
        }


        IEnumerable<IEvalConnector> IEvalComponent.Connectors
        {
            get { return connectorsField; }
        }


        public XElement SerializeNode()
        {
            // Always throws; this loader only takes state in, through DeSerializeNode.
            throw new NotSupportedException("BoardLoader does not allow Serialization, this class should not be serialized.");
        }

        public void DeSerializeNode(XElement info)
        {
            // Nothing is applied here; Load later hands this element to the board's
            // DeSerializeNode.
            this.stateInformation = info;
        }


        public void Dispose()
        {
            // Subclasses release their own resources in Dispose(bool), which runs before the
            // references below are cleared.
            Dispose(true);
            boardRepo = null;
            infoField = null;
            chipReferences = null;
            connectorsField = null;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        public virtual BoardLoader Clone()
        {
            // MemberwiseClone leaves the arrays and XElements shared with the source; only Info
            // and the connectors are copied below.
            var boardLoader = (BoardLoader)this.MemberwiseClone();
            boardLoader.AllowsRename = this.AllowsRename;
            boardLoader.Name = this.Name;
            boardLoader.infoField = this.infoField.Clone();
            // Each connector is cloned and parented to the new loader rather than the source.
            boardLoader.SetConnectors(this.Connectors);
            // A new WeakReference is needed because the copied field would point at the same
            // WeakReference object, so setting SourcePlugin on the clone would also change the
            // source.
            boardLoader.weakSourcePlugin = new WeakReference(this.SourcePlugin);
            return boardLoader;
        }

        private void VerifyChipDependencies(BoardBase board)
        {
            var requiredDependencies = new List<string>();
            // Nothing is checked when the board has no plugin or its plugin is a core dependency.
            if (!board.TryGetPlugin(out IPlugin plugin) || PluginUtility.IsCoreDependency(plugin.PluginId))
                return;
            board.Children.OfType<ChipBase>().ForEach(chip =>
            {
                chip.TryGetPlugin(out IPlugin chipPlugin);
                // Collects each chip plugin id once and skips the board's own plugin and
                // Chip.Generic. For example, chips from A, A and B on a board from plugin B give
                // [A].
                if (!requiredDependencies.Any(d => d == chipPlugin.PluginId) && chipPlugin.PluginId != plugin.PluginId && chipPlugin.PluginId != "Chip.Generic")
                    requiredDependencies.Add(chipPlugin.PluginId);
            });
            FindMissingDependencies(requiredDependencies, plugin.Dependencies, plugin);
        }

        private void FindMissingDependencies(IEnumerable<string> requiredDependencies, IEnumerable<IPlugin> pluginDependencies, IPlugin plugin)
        {
            // With no declared dependencies, every required id counts as missing. Otherwise the
            // difference ignores case, so required [Chip.A, Chip.B] against declared [chip.a]
            // leaves [Chip.B].
            IEnumerable<string> missingDepenencies = pluginDependencies.Any() ? requiredDependencies.Except(pluginDependencies.Select(d => d.PluginId), StringComparer.OrdinalIgnoreCase) : requiredDependencies;
            if (missingDepenencies.Any())
            {
                // Adds one validation error per missing id, filed under this board's ComponentId.
                missingDepenencies.ForEach(dep => LoadPluginValidationProvider.AddMessage(Info.ComponentId, ValidationMessageType.Error, ValidationMessageCode.MissingDependency, $"Missing chip dependency for {dep} in {plugin.PluginId}.nuspec"));
            }
        }

        public virtual BoardBase Load()
        {
            // Without an access provider, access control is not initialized.
            return Load(null);
        }

        public virtual BoardBase Load(IAccessProvider access)
        {
            BoardBase board = null;

            // Returns null when no repository is set, when the board is not installed, or when the
            // created object is not a BoardBase.
            if (boardRepo != null && Info.IsInstalled)
            {
                board = boardRepo.CreateBoard(Info.ComponentId) as BoardBase;

                if (board != null)
                {
                    // Names the stage in progress so the error message shows where loading
                    // stopped. For example, a failure inside InitializeChips gives
                    // "BoardBase.Load.InitializeChips failed", then two newlines, then the inner
                    // message.
                    var step = string.Empty;
                    try
                    {
                        if (access != null)
                        {
                            step = "InitAccessControl";
                            board.InitAccessControl(access);
                        }

                        step = "SetInfo";
                        // Info and connectors are set first; the optional definitions, wizards,
                        // chips, sequences and configuration follow in this order.
                        board.SetInfo(Info);

                        step = "SetConnectors";
                        board.SetConnectors(Connectors);


                        board.NavigationControl.HideToolbarContent = HideToolbarContent;

                        // Initialize available GpioPortDefinitions if any
                        if (GpioPortDefinitions != null)
                        {
                            step = "GpioPortDefinitions.Init";
                            board.InitGpioPortDefinitions(GpioPortDefinitions);
                        }
                        // Initialize available Virtual Parameter Definitions if any
                        if (VirtualParameterDefinitions != null)
                        {
                            step = "VirtualParameterDefinitions.Init";
                            board.InitVirtualParameterDefinitions(VirtualParameterDefinitions);
                        }


                        if (Wizards != null)
                        {
                            step = "Wizards.Init";                       
                            board.Wizards.Init(Wizards);
                        }

                        step = "InitializeChips";
                        board.InitializeChips(chipReferences);

                        step = "InitSequences";
                        board.InitSequences(sequence);

                        step = "InitConfiguration";
                        board.InitConfiguration(protocolConfig);

                        step = "CreateDeviceBlock";
                        // The device block comes from the repository's factory and is built from
                        // whatever DeviceModel element was read.
                        board.DeviceBlock = boardRepo.DeviceBlockFactory.CreateDeviceBlock(DeviceModel);

                        if (EnableHierarchy != null)
                        {
                            step = "EnableHierarchy.Load";
                            board.EnableHierarchy.Load(EnableHierarchy);
                        }

                        if (CustomNodesDefinitions != null)
                        {
                            // Custom node XML is parsed here into the WizardNodeInfo array that
                            // the board receives.
                            board.InitializeCustomNodes(this.InitCustomNodesDefinitions(CustomNodesDefinitions));
                        }

                        if (this.CustomToolbarDefinition != null)
                            board.InitializeCustomToolbar(this.CustomToolbarDefinition);

                        if (stateInformation != null)
                        {
                            // Saved state is applied after chips, sequences, configuration, device
                            // block and custom nodes are in place on the board.
                            board.DeSerializeNode(stateInformation);
                            // Because it is cleared after use, a later Load on this loader builds
                            // a board without the saved state.
                            stateInformation = null;    // release memory
                        }

                        if (SubDevices != null)
                        {
                            // Sub-devices come last and use the same device block factory as the
                            // main device model.
                            board.DeserializeSubDevices(SubDevices, boardRepo.DeviceBlockFactory);
                        }
                    }
                    catch (Exception ex)
                    {
                        var message = "BoardBase.Load."+ step + " failed" + Environment.NewLine + Environment.NewLine +ex.Message;
                        // The failure is recorded as a validation error, then rethrown as an
                        // ApplicationException that wraps the original exception.
                        LoadPluginValidationProvider.AddMessage(Info.ComponentId, ValidationMessageType.Error, ValidationMessageCode.Error, message, ex);
                        throw new ApplicationException(message, ex);
                    }
                }
            }
            return board;
        }

        public ContextTransaction Resolve(string genericName)
        {
            // This context has no transactions, so Resolve always throws and TryResolve always
            // reports failure.
            throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), $"Could not resolve transaction {genericName} for context {this.Name}");
        }

        public bool TryResolve(string genericName, out Transaction transaction)
        {
            transaction = null;
            return false;
        }

        IEnumerable<string> IContextTransactionResolver.AvailableTransactions()
        {
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetPluginFiles(PluginFileType fileType)
        {
            return Enumerable.Empty<string>();
        }

        IEvalComponentLoader IEvalComponentLoader.Clone()
        {
            return this.Clone();
        }

        IEvalComponent IEvalComponentLoader.Load()
        {
            return Load();
        }

        IEvalComponent ISafeEvalComponentLoader.Load(IAccessProvider access)
        {
            return Load(access);
        }

        #region Internal methods

        internal void SetConnectors(DigitalConnector[] connectors)
        {
            // A null argument throws NullReferenceException here; an empty array leaves the loader
            // with no connectors.
            this.connectorsField = new DigitalConnector[connectors.Length];

            for (var c = 0; c < connectors.Length; c++)
            {
                this.connectorsField[c] = connectors[c].Clone();
                this.connectorsField[c].SetParent(this);
            }
        }
        internal void SetupConnectorInfo(ConnectorInfo[] connectorInfo)
        {
            foreach (DigitalConnector connector in connectorsField)
            {
                connector.SetParent(this);
                // Matches the connector type id against the connector's reference id and takes the
                // first hit.
                var localInfo = connectorInfo.FirstOrDefault(ci => ci.ConnectorTypeId.Equals(connector.ConnectorReferenceId));
                // The loop stops at the first connector with no match; connectors before it keep
                // their new parent and info.
                if (localInfo == null)
                    throw new InvalidDataException("Connection has missing ReferenceId");
                connector.SetConnectorInfo(localInfo);
            }
        }

       


        internal void SetBoardRepository(BoardRepository repo)
        {
            this.boardRepo = repo;
        }

        #endregion


        #region Validation helpers

        DortaTor.Csa.Evaluation.CustomNodes.WizardNodeInfo[] InitCustomNodesDefinitions(XElement element)
        {
            ExceptionHelpers.AssertParameterNotNull(element, nameof(element));

            if (customNodeSerializer == null)
            {
                // Built lazily and cached on this loader for later calls.
                customNodeSerializer = new XmlSerializer(typeof(CustomNodesDefinitions));
            }
            // The parsed result is also kept in customNodesDef, which CreateCustomNodesDefinitions
            // reads.
            this.customNodesDef = this.customNodeSerializer.Deserialize(element.CreateReader()) as CustomNodesDefinitions;

            return this.CreateCustomNodesDefinitions();
        }

        WizardNodeInfo[] CreateCustomNodesDefinitions()
        {
            // Keeps only WizardNodeInfo items, in document order, and drops any other item type.
            return this.customNodesDef.Items.OfType<WizardNodeInfo>().ToArray();
        }

        #endregion
    }
}
