/*
 * Models an evaluation board that owns chips, GPIO ports, parameters, sequences, configurations
 * and wizards, and exposes them through many device interfaces. Setup runs through the internal
 * Init and Set methods: port definitions and virtual parameters are read from XML, then
 * InitializeChips creates chips from references and builds one dropdown parameter per selection
 * group. The value of that dropdown decides which chip of the group is attached as a child. The
 * chips list keeps every loaded chip while Children holds only the attached ones, so suspend,
 * resume and selection changes move chips between the two and switch their bindings. Pin mappings
 * kept in portMappings are applied when chips are added or a source connector connects.
 * Serialization writes parameters, chips with their group and selection, sub devices and the
 * polling flag into a "Board" element, and deserialization reads them back under write access with
 * bindings disabled.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Extensions;
using DortaTor.Csa.Evaluation.CustomNodes;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.Toolbar;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Gpio;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    ///     A base implementation for an evaluation board.
    /// </summary>
    public class BoardBase : EvalComponentBase, IContextTransactionResolver, IConfigurator, IDevice, IGpioPortProvider, IHardwareStateControllable, IXElementSerializable, IAccessControlledResource, IIndexingObjectNode, IBuildableDeviceV2, IBuildableDevice, IDeviceParameterManagement, ICustomToolbarProvider
    {
        /// <summary>
        /// The single "None" entry, value -1, that heads every selector dropdown;
        /// ChipSelectionChanged skips it, so a selector holding -1 leaves every chip of its group
        /// detached.
        /// </summary>
        private static readonly IEnumerable<EnumerationElement<int>> ChipNoneOption = new[] { new EnumerationElement<int>("None", -1) };
        /// <summary>
        /// Splits a name ending in an underscore and digits into base and number, e.g. "adc_12"
        /// gives "adc" and "12"; the greedy first group makes "a_1_2" give "a_1" and "2".
        /// </summary>
        private readonly Regex endNameMatch = new Regex("(.+)_(\\d+)$");
        private readonly ConfigurationStore configurations = new ConfigurationStore();
        /// <summary>
        /// One dropdown parameter per selection group, named after the group id; each is also held
        /// in InternalParameters so it is serialized and access controlled with the rest.
        /// </summary>
        private readonly DeviceParameterCollection chipSelectorParameters = new DeviceParameterCollection();
        private readonly WizardCollection wizards = new WizardCollection();
        private readonly List<IGpioPort> ports = new List<IGpioPort>();
        /// <summary>
        /// Pin mappings keyed by source and target port id, reapplied in AddChip, InitializeChips
        /// and OnConnectionChanged whenever both sides have ports.
        /// </summary>
        private readonly List<GpioPortMapping> portMappings = new List<GpioPortMapping>();
        private readonly ConfigurableSequenceCollection sequences;
        private readonly BindingsManager bindingsManager;
        /// <summary>
        /// Every chip loaded onto the board, including chips currently detached from Children
        /// because their group selects another chip or because they were suspended.
        /// </summary>
        private readonly List<IObjectNode> chips = new List<IObjectNode>();
        private readonly BoardStateControl stateControl;
        /// <summary>
        /// Maps each name handed out by GenerateChildName to the highest numeric suffix issued for
        /// it; 0 means the name is taken but no suffixed copy has been made yet.
        /// </summary>
        private readonly Dictionary<string, int> childNames = new Dictionary<string, int>();
        /// <summary>
        /// The writable parameter store; Parameters and ChipSelectorParameters only hand out
        /// read-only wrappers.
        /// </summary>
        protected DeviceParameterCollection InternalParameters { get; } = new DeviceParameterCollection();
        private IChipFactory chipFactory;
        private GpioPortDefinitions gpioPortDef;
        /// <summary>
        /// The XML serializers are created on first use and reused if the matching Init method is
        /// called again.
        /// </summary>
        private XmlSerializer portSerializer;
        private VirtualParameterDefinitions virtualParams;
        private XmlSerializer paramSerializer;
        private XmlSerializer toolbarSerializer;
        private DeviceViewToolbarDefinition toolbarDef;
        /// <summary>
        /// Opened on the first version-mismatch warning during deserialization and cleared at the
        /// start of every later deserialization and on dispose.
        /// </summary>
        private ValidationMessageProvider sessionValidation;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BoardBase"/> class.
        /// </summary>
        /// <param name="chipFactory">
        ///     A factory which allows chips to be created to connect to the board.
        /// </param>
        public BoardBase(IChipFactory chipFactory)
            : base(BoardInfo.Empty)
        {
            // Checked before any field is set, so a null factory leaves no half-built board.
            chipFactory.AssertNotNull(nameof(chipFactory));

            // Allow rename is set to on by default for all evalboards.
            this.AllowsRename = true;

            // The factory is kept for the board's lifetime: LoadChip and the chip initializers
            // create chips through it and Dispose releases chips back to it.
            this.chipFactory = chipFactory;
            this.ValidationManager = new DeviceValidationManager();
            this.sequences = new ConfigurableSequenceCollection();
            this.InternalParameterBindings = new DeviceParameterBindingCollection(this);
            this.stateControl = new BoardStateControl(this);
            this.EnableHierarchy = new DeviceParameterEnableHierarchy(this);
            // The bindings manager is built on InternalParameterBindings, so that collection has
            // to exist first.
            this.bindingsManager = new BindingsManager(this.InternalParameterBindings);
        }

        /// <inheritdoc/>
        public IAccessProvider AccessControl { get; private set; }

        /// <inheritdoc/>
        public IHardwareStateControl StateControl => this.stateControl;

        /// <summary>
        /// Returns the validation manager reference associated with the Device
        /// </summary>
        public DeviceValidationManager ValidationManager { get; private set; }

        /// <inheritdoc/>
        public IDeviceBlock DeviceBlock { get; set; }

        /// <inheritdoc/>
        public IDeviceParameterCollection Parameters => new ReadOnlyDeviceParameterCollection(this.InternalParameters);

        /// <inheritdoc/>
        public IDeviceParameterCollection ChipSelectorParameters => new ReadOnlyDeviceParameterCollection(this.chipSelectorParameters);

        /// <inheritdoc/>
        public DeviceParameterEnableHierarchy EnableHierarchy { get; private set; }

        /// <inheritdoc/>
        public IDeviceSequenceCollection Sequences => this.sequences;

        /// <inheritdoc/>
        public IWizardCollection Wizards
        {
            get
            {
                return this.wizards;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IGpioPort> Ports
        {
            get
            {
                // Rebuilt on every access: ports of connectors that provide GPIO ports come first,
                // then ports added through AddPort without a connector.
                return this.Connectors.OfType<IGpioPortProvider>().SelectMany(c => c.Ports).Concat(this.ports.AsReadOnly());
            }
        }

        /// <inheritdoc />
        IEnumerable<string> IConfigurator.ConfigTargetNames
        {
            get { return this.ConfigStore.ConfigTargetNames; }
        }

        /// <inheritdoc />
        public IEnumerable<IDevice> ChildDevices
        {
            get
            {
                // Only attached children count, so unselected group members and suspended chips
                // are not reported.
                return this.Children.OfType<IDevice>();
            }
        }

        /// <summary>
        /// List for toolbar sequences, initialized from xml
        /// </summary>
        public List<ToolbarSequenceDefinition> ToolBarSequences { get; set; }

        /// <inheritdoc/>
        IBindingsManager IDeviceParameterManagement.BindingsManager
        {
            get { return this.bindingsManager; }
        }

        internal BoardStateControl InternalStateControl
        {
            get { return this.stateControl; }
        }

        protected DeviceParameterBindingCollection InternalParameterBindings { get; }

        protected ConfigurationStore ConfigStore
        {
            get { return this.configurations; }
        }

        /// <summary>
        /// The node index accessor
        /// </summary>
        /// <param name="index">
        /// The requested node index
        /// </param>
        /// <returns>
        /// The node at the specified PathIndex
        /// </returns>
        public IObjectNode this[int index]
        {
            get
            {
                // Indexes the current Children order through ElementAt, which throws
                // ArgumentOutOfRangeException for an index outside that range.
                return this.Children.ElementAt(index);
            }
        }

        /// <inheritdoc/>
        void IBuildableDevice.AddToInternalParameters(IDeviceParameter parameter)
        {
            // The cast only chooses the IArrayedParameter overload of Add at compile time; both
            // branches store the same object.
            var arrayed = parameter as IArrayedParameter;
            if (arrayed != null)
            {
                this.InternalParameters.Add(arrayed);
            }
            else
            {
                this.InternalParameters.Add(parameter);
            }
        }

        /// <inheritdoc/>
        public void RemoveFromInternalParameters(IDeviceParameter parameter)
        {
            // Both branches remove by UniqueId; the cast again only selects the overload.
            var arrayed = parameter as IArrayedParameter;
            if (arrayed != null)
            {
                this.InternalParameters.Remove(arrayed.UniqueId);
            }
            else
            {
                this.InternalParameters.Remove(parameter.UniqueId);
            }
        }

        /// <inheritdoc/>
        DeviceParameterBindingCollection IBuildableDevice.GetInternalParameterBindingsCollection()
        {
            return this.InternalParameterBindings;
        }

        /// <inheritdoc />
        void IConfigurator.Configure(IConfigurable target)
        {
            ExceptionHelpers.AssertParameterNotNull(target, nameof(target), "The configurable target must not be null!");
            // Each stored configuration is applied once, in store order, when any of the target's
            // source names appears in its target list; a target matching no configuration is left
            // untouched.
            using (var enumerator = this.ConfigStore.Configurations.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var config = enumerator.Current;
                    if (target.ConfigSourceNames.Any(name => config.Targets.Contains(name)))
                    {
                        target.Configure(config);
                    }
                }
            }
        }

        /// <inheritdoc/>
        IEnumerable<string> IContextTransactionResolver.AvailableTransactions()
        {
            // Lists the names of the board's sequences; with no sequences the result is empty.
            if (this.Sequences != null)
            {
                return !this.Sequences.Any() ? Enumerable.Empty<string>() : this.Sequences.Select(s => s.Name);
            }

            return Enumerable.Empty<string>();
        }

        /// <inheritdoc/>
        ContextTransaction IContextTransactionResolver.Resolve(string genericName)
        {
            // Sequences win over handlers of the same name; the sequence lookup uses the name as
            // given, while the handler lookup strips leading '@' characters, so "@reset" is looked
            // up as "reset".
            if (this.Sequences.TryGetSequence(genericName, out var sequence))
            {
                return sequence;
            }

            // A failed handler lookup is rethrown with the requested name and this board's name,
            // keeping the original exception as the inner one.
            try
            {
                return this.LookupHandler(genericName.TrimStart('@'));
            }
            catch (Exception ex)
            {
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve transaction {0} for context {1}".FormatInvariant(genericName, this.Name), ex);
            }
        }

        /// <inheritdoc/>
        bool IContextTransactionResolver.TryResolve(string genericName, out Transaction transaction)
        {
            // Same order as Resolve but without exceptions: false is returned when neither a
            // sequence nor a handler matches.
            transaction = null;
            if (this.Sequences.TryGetSequence(genericName, out var sequence))
            {
                transaction = sequence;
            }
            else if (this.TryLookupHandler(genericName.TrimStart('@'), out var handler))
            {
                transaction = handler;
            }

            return transaction != null;
        }

        /// <inheritdoc/>
        void IDeviceParameterManagement.RestoreParameterDefaults()
        {
            (this as IDeviceParameterManagement).RestoreParameterDefaults(p => true);
        }

        /// <inheritdoc/>
        void IDeviceParameterManagement.RestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
        {
            // Saving the disposable objects is necessary as we need to retrieve
            // the underlying collections that need disposal and Dispose will throw
            // an exception if the collection to be returned is null.
            var disposables = this.Ports.OfType<IDeviceParameterManagement>().Select(p => p.BindingsManager.SuspendBindings()).ToList();
            // Suspensions are nested: port bindings outermost, then the board's own, then each
            // child's around the child resets; every finally releases its suspensions even when a
            // reset throws.
            try
            {
                using (this.bindingsManager.SuspendBindings())
                {
                    // ToList makes SuspendBindings run for every child now; a lazy Select would
                    // never call it before the resets.
                    var childDisposables = this.Children.OfType<IDeviceParameterManagement>().Select(c => c.BindingsManager.SuspendBindings()).ToList();
                    try
                    {
                        // Reset on children then parent's own params.
                        this.Children.OfType<IDeviceParameterManagement>().ForEach(c => c.RestoreParameterDefaults(filter));
                    }
                    finally
                    {
                        // Child bindings resume before the board's own parameters are reset, while
                        // the board's own bindings are still suspended.
                        childDisposables.ForEach(t => t.Dispose());
                    }

                    // The same filter chosen by the caller is handed to children and ports, so one
                    // predicate decides which parameters return to default everywhere.
                    this.Parameters.Where(filter).ForEach(p => p.SetToDefault());

                    this.Ports.OfType<IDeviceParameterManagement>().ForEach(p => p.RestoreParameterDefaults(filter));
                }
            }
            finally
            {
                disposables.ForEach(t => t.Dispose());
            }
        }

        /// <summary>
        /// Serialized the board and all relevant child components.
        /// </summary>
        /// <returns>
        /// An <see cref="XElement"/> that represents the current board.
        /// </returns>
        public XElement SerializeNode()
        {
            // Delegates to the virtual DoSerializeNode so derived boards can change the format.
            return this.DoSerializeNode();
        }

        /// <summary>
        /// Deserializes the board and all of it's child components.
        /// </summary>
        /// <param name="info">
        /// An <see cref="XElement"/> that represents the current board that needs
        /// to be deserialized.
        /// </param>
        public void DeSerializeNode(XElement info)
        {
            // With access control, write access is held for the whole deserialization; without it
            // the work runs with no access scope.
            IDisposable disposable = null;
            if (this.AccessControl != null)
            {
                disposable = this.AccessControl.GetAccess(AccessLevel.Write, -1);
            }

            try
            {
                // state control checks session access; deserialize happens
                // under session access; let's make sure nobody kicks-off a
                // polling thus disabling GPIO reads during deserialize:
                this.DisableBindings();

                this.DoDeSerializeNode(info);
                // The deserialized indicator parameter is added only when DoDeSerializeNode
                // returns without throwing.
                this.InternalParameters.AddDeserializedIndicatorParameter();
            }
            finally
            {
                disposable?.RunIfNotNull(a => a.Dispose());
                // Board and port bindings are re-enabled even if deserialization threw, whatever
                // their state was before the call.
                this.EnableBindings();
            }
        }

        public void SuspendChip(string chipName)
        {
            // Looks through attached Children rather than the chips list, so any child node with
            // that name can be detached; the chip stays in chips and ResumeChip can attach it
            // again.
            var child = Children.FirstOrDefault(c => c.Name.EqualsOrdinal(chipName, true));
            if (child != null)
            {
                child.RunIfType<IDeviceParameterManagement>(d => d.BindingsManager.DisableBindings());
                this.RemoveChild(child);
            }
        }

        public void ResumeChip(string chipName)
        {
            // Searches the chips list, so only chips loaded onto the board can be resumed, and a
            // chip that is already attached is left alone.
            var chip = chips.FirstOrDefault(c => c.Name.EqualsOrdinal(chipName, true));

            if (chip != null && !Children.Contains(chip))
            {
                this.AddChild(chip);
                // Bindings are enabled only after the chip is attached again, reversing the order
                // used by SuspendChip.
                chip.RunIfType<IDeviceParameterManagement>(d => d.BindingsManager.EnableBindings());
            }
        }

        public void ResumeAllChips()
        {
            // Attaches every detached chip in chips, including group members the selector
            // currently leaves detached.
            foreach (var chip in chips)
            {
                if (!Children.Contains(chip))
                {
                    this.AddChild(chip);
                    chip.RunIfType<IDeviceParameterManagement>(d => d.BindingsManager.EnableBindings());
                }
            }
        }

        public void SuspendAllChips()
        {
            // Detaches every attached chip; sub devices and other child nodes remain.
            foreach (var chip in chips)
            {
                if (Children.Contains(chip))
                {
                    chip.RunIfType<IDeviceParameterManagement>(d => d.BindingsManager.DisableBindings());
                    this.RemoveChild(chip);
                }
            }
        }

        /// <summary>
        /// One-time setup: a second call throws, and the provider is pushed to every parameter
        /// present now and to every loaded chip, attached or not.
        /// </summary>
        public void InitAccessControl(IAccessProvider provider)
        {
            provider.AssertNotNull(nameof(provider));
            if (this.AccessControl != null)
            {
                throw new InvalidOperationException("AccessControl is already initialized!");
            }

            this.AccessControl = provider;

            foreach (var param in this.InternalParameters)
            {
                param.InitAccessControl(provider);
            }

            // Chips loaded later receive the provider in AddChip or in the chip initializers
            // instead.
            this.chips.OfType<IAccessControlledResource>().ForEach(c => c.InitAccessControl(provider));
        }

        public void EnableBindings()
        {
            // Covers the board's own bindings and its ports' bindings; chips' bindings are not
            // touched here.
            this.bindingsManager.EnableBindings();
            this.Ports.OfType<IDeviceParameterManagement>().ForEach(p => p.BindingsManager.EnableBindings());
        }

        public void DisableBindings()
        {
            this.bindingsManager.DisableBindings();
            this.Ports.OfType<IDeviceParameterManagement>().ForEach(p => p.BindingsManager.DisableBindings());
        }

        internal void InitializeCustomNodes(WizardNodeInfo[] wizardNodes)
        {
            // Wizard nodes are attached directly as children through the AddChild callback.
            this.AddWizardNodes(this.AddChild, wizardNodes);
        }

        public void InitializeCustomToolbar(XElement customToolbarDefinition)
        {
            customToolbarDefinition.AssertParameterNotNull(nameof(customToolbarDefinition));

            if (this.toolbarSerializer == null)
            {
                this.toolbarSerializer = new XmlSerializer(typeof(DeviceViewToolbarDefinition));
            }

            // ToolBarSequences is replaced only when the parsed definition holds at least one
            // sequence; otherwise it keeps its earlier value.
            this.toolbarDef = this.toolbarSerializer.Deserialize(customToolbarDefinition.CreateReader()) as DeviceViewToolbarDefinition;

            this.CreateToolbarDefinition();
        }

        internal void InitGpioPortDefinitions(XElement element)
        {
            element.AssertParameterNotNull(nameof(element));

            if (this.portSerializer == null)
            {
                this.portSerializer = new XmlSerializer(typeof(GpioPortDefinitions));
            }

            // Ports are materialized and attached to their connectors before the pin mappings in
            // the same definition are recorded.
            this.gpioPortDef = this.portSerializer.Deserialize(element.CreateReader()) as GpioPortDefinitions;

            this.CreateGpioPortDefinitions();
        }

        internal void InitVirtualParameterDefinitions(XElement element)
        {
            element.AssertParameterNotNull(nameof(element));

            if (this.paramSerializer == null)
            {
                this.paramSerializer = new XmlSerializer(typeof(VirtualParameterDefinitions));
            }

            this.virtualParams = this.paramSerializer.Deserialize(element.CreateReader()) as VirtualParameterDefinitions;

            // The virtual parameters are added to InternalParameters only when the guard reports
            // entries.
            var virtualParams = this.virtualParams.CreateVirtualParameterDefinitions().ToList();

            // Code Analysis tool doesn't think the linq query in AnyOrDefault() is
            // enumerated, but it is due to this guard clause.
            if (virtualParams.AnyOrDefault())
            {
                // Adding definitions that exist. Can't properly unit test this.
                this.InternalParameters.AddRange(virtualParams);
            }
        }

        internal void SetConnectors(DigitalConnector[] connectors)
        {
            var connectorCopies = new DigitalConnector[connectors.Length];

            for (var i = 0; i < connectors.Length; i++)
            {
                // Each connector is cloned before being parented to this board, so the connectors
                // in the passed array are not reparented.
                connectorCopies[i] = connectors[i].Clone();
                connectorCopies[i].SetParent(this);
            }

            base.SetConnectors(connectorCopies.AsEnumerable());
        }

        internal void SetInfo(BoardInfo info)
        {
            info.AssertParameterNotNull(nameof(info));
            // Rejects only the combination of Unknown usage and a blank hardware id; either a
            // known usage or a non-blank id passes.
            if (info.Usage == HardwareUsage.Unknown && string.IsNullOrWhiteSpace(info.HardwareId))
            {
                throw new ArgumentException("In most cases a board must have a hardware ID or IDs to allow detection, no ID was specified", nameof(info));
            }

            base.SetInfo(info);
        }

        internal void InitializeChips(IEnumerable<ChipReference> chipReferences)
        {
            // Setting up existing chips in board, creating first and adding children after
            // to allow for serialization to happen in order.
            if (chipReferences != null)
            {
                // Groups are ordered by key, so null and "" keys sort before named groups;
                // ungrouped chips are created first, which the weight counting in
                // DoInitializeChipsInSelectionGroup relies on.
                var groupByFilter = from chipRef in chipReferences
                                    group chipRef by chipRef.SelectionGroupId;
                var results = from g in groupByFilter
                              orderby g.Key
                              select g;
                if (results.Count() != 0)
                {
                    // Need to initialize all non-selection groups first, makes it easier to
                    // manage chip selection for chips within a selection group.
                    // Arguably worth only sorting by SelectionGroupId inside the results query
                    // but keeping the current implementation for readability.
                    results.ForEach(group =>
                    {
                        // Null and "" form separate groups but both take the ungrouped path; a
                        // whitespace-only key takes the group path, where it is normalized to ""
                        // and then gets no selector, so those chips stay attached.
                        if (string.IsNullOrEmpty(group.Key))
                        {
                            this.DoInitializeChipsNoSelectionGroup(group);
                        }
                        else
                        {
                            this.DoInitializeChipsInSelectionGroup(group);
                        }
                    });
                }
            }

            // These hooks run after all chips exist and also when chipReferences is null, so
            // derived boards can override chips, then add parameters and wizards.
            this.ApplyChipOverrides();

            this.InitializeParameters();

            this.GenerateWizards();

            // Mappings are applied to every loaded chip that provides ports, including group
            // members currently detached; a board or chip without ports is skipped.
            foreach (var chip in this.chips.OfType<IGpioPortProvider>())
            {
                if (!this.Ports.Any() || !chip.Ports.Any())
                {
                    continue;
                }

                foreach (var mapping in this.portMappings)
                {
                    mapping.CheckAndCreatePortBindings(this, chip);
                }
            }
        }

        internal void InitSequences(DeviceSequenceReference[] references)
        {
            // Sequences are built against this board, so board-level handlers and parameters are
            // visible to them.
            this.sequences.InitSequences(this, references);
        }

        internal void InitConfiguration(Config.Configuration[] configs)
        {
            // Configuration paths are resolved against the plugin directory before they go into
            // the store used by IConfigurator.Configure.
            CommonExtensions.CheckPathsAndAddConfigs(this.ConfigStore, configs, this.PluginDirectory);
        }

        /// <summary>
        /// Currently used by plugin loading to sub devices, this is needed because
        /// all devices must be loaded before we can determine names.
        /// </summary>
        internal void DeserializeSubDevices(XElement element, IDeviceBlockFactory deviceBlockFactory)
        {
            // A missing element means no sub devices and is not an error.
            if (element == null)
            {
                return;
            }

            var xSerializer = new XmlSerializer(typeof(DefaultSubDevice));
            foreach (var child in element.Elements())
            {
                try
                {
                    // Each child element is deserialized on its own; a failure is recorded as an
                    // error message naming the element and the loop goes on with the next one.
                    var subDevice = (DefaultSubDevice)xSerializer.Deserialize(child.CreateReader());
                    // The toolbar settings are copied onto the navigation control before the sub
                    // device is named and attached.
                    subDevice.NavigationControl.HideToolbarContent = subDevice.HideToolbarContent;
                    subDevice.NavigationControl.TreeGroupId = subDevice.TreeGroupId;

                    this.GenerateChildName(subDevice);

                    this.AddChild(subDevice);
                    // The device block is created only after the sub device is attached to this
                    // board.
                    subDevice.CreateDeviceBlock(this, deviceBlockFactory);
                }
                catch (Exception e)
                {
                    LoadPluginValidationProvider.AddMessage(this.Info.ComponentId, ValidationMessageType.Error, ValidationMessageCode.Unspecified, $"Invalid subdevice {child.Name.LocalName}", e);
                }
            }
        }

        /// <summary>
        /// Passing an empty name keeps the name the factory gives the chip.
        /// </summary>
        internal ChipBase LoadChip(string componentId, string selectionGroupId, bool force) => this.LoadChip(string.Empty, componentId, selectionGroupId, force);

        internal ChipBase LoadChipByName(string name, string componentId, string selectionGroupId, bool force)
        {
            return this.LoadChip(name, componentId, selectionGroupId, force);
        }

        internal ChipBase LoadChip(string name, string componentId, string selectionGroupId, bool force)
        {
            // Without force, an existing chip with the same component id is reused; when a group
            // is given it must also sit in that group, as reported by LookupSelectionGroupId.
            componentId.AssertNotNullOrEmpty(nameof(componentId));

            // Search in existing chips, unless forced to create a new one
            ChipBase cb = null;

            if (!force)
            {
                if (string.IsNullOrWhiteSpace(selectionGroupId))
                {
                    cb = this.chips.OfType<ChipBase>().FirstOrDefault(c => c.Info.ComponentId.EqualsOrdinal(componentId, true));
                }
                else
                {
                    cb = this.chips.OfType<ChipBase>().FirstOrDefault(c => c.Info.ComponentId.EqualsOrdinal(componentId, true) && this.LookupSelectionGroupId(c) == selectionGroupId);
                }
                if (cb != null)
                {
                    return cb;
                }
            }

            // Not found currently exists, creating new
            cb = this.chipFactory.GetChip(componentId);

            // A given name is applied before AddChip so GenerateChildName makes that name unique
            // instead of the factory's.
            if (!string.IsNullOrWhiteSpace(name))
            {
                cb.Name = name;
            }

            // AddChip also decides whether the chip is attached now or only listed in its group's
            // dropdown.
            this.AddChip(cb, selectionGroupId);
            return cb;
        }

        /// <summary>
        /// Before the chip is removed, it is dropped from every dropdown that lists it. If the chip
        /// was the selected one, the selector falls back to "None" (-1). That change runs under
        /// session access, when the board has access control, because selector changes are access
        /// controlled.
        /// </summary>
        internal void UnloadChip(ChipBase chipToUnload)
        {
            foreach (var selector in this.ChipSelectorParameters.OfType<IDeviceParameter<int>>())
            {
                var vev = (VirtualEnumerationValidator<int>)selector.Validator;
                var element = vev.Elements.FirstOrDefault(e => e.DisplayName.EqualsOrdinal(chipToUnload.Name));

                if (element != null)
                {
                    // The selector falls back to None before its element is removed, so its value
                    // never refers to an entry that no longer exists.
                    if (selector.Data == element.Value)
                    {
                        // When AccessControl is null the using statement gets a null resource,
                        // which C# accepts and simply skips disposing.
                        using (this.AccessControl?.GetAccess(AccessLevel.Write, 0))
                        {
                            selector.Data = ChipNoneOption.First().Value;
                        }
                    }

                    vev.RemoveElement(element.DisplayName);
                }
            }

            // The chip leaves chips, is detached and then disposed directly, not released through
            // the factory as Dispose does.
            this.chips.Remove(chipToUnload);

            this.RemoveChild(chipToUnload);
            chipToUnload.Dispose();
        }

        internal void LoadParameters()
        {
            // Lets callers outside the class rerun the parameter hook after chips change.
            this.InitializeParameters();
        }

        internal void GenerateBoardWizards()
        {
            this.GenerateWizards();
        }

        protected void AddChip<T>(T chip, string selectionGroupId)
            where T : IObjectNode, IDevice, IGpioPortProvider, IAccessControlledResource
        {
            // The name is made unique before the chip is listed, so selector entries and lookups
            // by name see the final name.
            chip.AssertNotNull(nameof(chip));

            this.GenerateChildName(chip);

            this.chips.Add(chip);
            // Ungrouped chip: it gets access control, is attached, then gets port bindings.
            if (string.IsNullOrWhiteSpace(selectionGroupId))
            {
                if (this.AccessControl != null)
                {
                    chip.InitAccessControl(this.AccessControl);
                }

                this.AddChild(chip);

                if (this.Ports.Any() && chip.Ports.Any())
                {
                    foreach (var mapping in this.portMappings)
                    {
                        mapping.CheckAndCreatePortBindings(this, chip);
                    }
                }
            }
            else
            {
                // An existing selector is found by its name ending with the group id.
                var chipParam = this.chipSelectorParameters.FirstOrDefault(p => p.Name.EndsWithOrdinal(selectionGroupId, true));
                var chipCount = 0;

                // First chip of a group: it is attached and becomes the selected entry of a new
                // dropdown holding None (-1) and this chip (0), starting at 0.
                if (chipParam == null)
                {
                    this.AddChild(chip);
                    var newValidator = new VirtualEnumerationValidator<int>(ChipNoneOption.Concat(Enumerable.Repeat(new EnumerationElement<int>(chip.Name, 0), 1)));

                    chipParam = new VirtualParameter<int>(selectionGroupId, selectionGroupId, 0, newValidator, Widgets.DropDownListBox);
                    // The handler is subscribed after the parameter is built with value 0, so the
                    // initial value does not trigger it.
                    chipParam.DataChanged += this.ChipSelectionChanged;

                    this.InternalParameters.Add(chipParam);
                    this.chipSelectorParameters.Add(chipParam);
                }
                else
                {
                    // grab the next number
                    var v = (VirtualEnumerationValidator<int>)chipParam.Validator;
                    // A later chip takes the largest value plus one, e.g. entries -1, 0 and 1 give
                    // 2; it is not attached and its bindings are disabled until the dropdown
                    // selects it.
                    chipCount = v.Elements.Max(e => e.Value) + 1;
                    v.AddElement(chip.Name, chipCount);

                    chip.RunIfType<IDeviceParameterManagement>(c => c.BindingsManager.DisableBindings());
                }

                if (this.AccessControl != null)
                {
                    chip.InitAccessControl(this.AccessControl);
                }

                if (this.Ports.Any() && chip.Ports.Any())
                {
                    foreach (var mapping in this.portMappings)
                    {
                        mapping.CheckAndCreatePortBindings(this, chip);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the version warning this board may have added to the session validation
                // provider.
                this.sessionValidation?.ClearMessages(this, "Session");

                this.ports.ForEach(p => p.ClearPinBindings());
                this.ports.Clear();

                this.stateControl.Dispose();

                // ToList takes a snapshot because RemoveChild changes Children during the loop.
                foreach (var child in this.Children.OfType<ISubDeviceNode>().ToList())
                {
                    this.RemoveChild(child);
                    child.RunIfType<IDisposable>(c => c.Dispose());
                }

                // Every loaded chip, attached or not, is removed and each ChipBase is handed back
                // to the factory that created it.
                foreach (var chip in this.chips)
                {
                    this.RemoveChild(chip);
                    chip.RunIfType<ChipBase>(c => this.chipFactory.Release(c));
                }

                this.chips.Clear();

                this.sequences.Dispose();

                this.DeviceBlock?.RunIfType<IDisposable>(d => d.Dispose());
                this.DeviceBlock = null;

                this.InternalParameterBindings.Dispose();
                this.InternalParameters.Dispose();
                this.wizards.Dispose();

                // The factory is dropped last, after every chip has been released through it.
                this.chipFactory = null;
            }

            base.Dispose(disposing);
        }

        protected override void InitializeParameters()
        {
            // Empty, for now.
        }

        protected override void GenerateWizards()
        {
            // Empty, for now.
        }

        /// <summary>
        /// Called by InitializeChips after all referenced chips are created and before
        /// InitializeParameters and GenerateWizards.
        /// </summary>
        protected virtual void ApplyChipOverrides()
        {
            // Empty, by default.
        }

        /// <summary>
        /// Called when the board's controller becomes attached.
        /// </summary>
        protected internal virtual void OnHardwareAdded()
        {
            // Empty, by default.
        }

        protected void AddPort(IGpioPort port, IEvalConnector connector = null)
        {
            // Without a connector the port goes into the board's own list; otherwise it joins the
            // connector and reaches Ports through it.
            if (connector == null)
            {
                this.ports.Add(port);
            }
            else
            {
                ((DigitalConnector)connector).AddPort(port);
            }

            // The port and its parameters go into InternalParameters so they are serialized and
            // access controlled with the board's own.
            this.InternalParameters.Add(port);
            if (!port.IsPassthrough)
            {
                port.PortParameters.ToList().ForEach(p => this.InternalParameters.Add(p));
                return;
            }

            // Passthrough ports leave out parameters whose UniqueId contains "direction", a
            // case-sensitive match.
            port.PortParameters.Where(p => !p.UniqueId.Contains("direction")).ToList().ForEach(p => this.InternalParameters.Add(p));
        }

        protected void AddPortMapping(string sourcePortUniqueId, string targetPortUniqueId, params string[][] mappings)
        {
            sourcePortUniqueId.AssertNotNullOrEmpty(nameof(sourcePortUniqueId));
            targetPortUniqueId.AssertNotNullOrEmpty(nameof(targetPortUniqueId));
            mappings.AssertParameterNotNull(nameof(mappings));

            // Repeated calls for the same source and target ids extend one mapping, ids being
            // compared with ==.
            var mapping = this.portMappings.FirstOrDefault(m => m.SourcePortUniqueId == sourcePortUniqueId && m.TargetPortUniqueId == targetPortUniqueId);

            if (mapping == null)
            {
                mapping = new GpioPortMapping(sourcePortUniqueId, targetPortUniqueId);
                this.portMappings.Add(mapping);
            }

            // Each entry must be a pair [sourcePin, targetPin]; e.g. ["a","b"], ["c","d"] maps a
            // to b and c to d, and a bad entry throws after earlier pairs were already added.
            for (var i = 0; i < mappings.Length; i++)
            {
                if (mappings[i].Length != 2)
                {
                    throw new ArgumentException("Expected mappings array to contain paired pin names.");
                }

                mapping.AddMapping(mappings[i][0], mappings[i][1]);
            }
        }

        /// <summary>
        /// Called when a connection is made between two connectors, wherever the local
        /// connector is any type of digital connector that can communicate with a downstream
        /// component which is also a GPIO port provider.
        /// </summary>
        /// <param name="local">
        /// Local connector that the event occured to.
        /// </param>
        /// <param name="connected">
        /// Connected connector, passed for type checking; may be null.
        /// </param>
        protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
        {
            // The state control is told of every connection change before any filtering below.
            this.stateControl.NotifyCheckController();

            // Check for isolation atm. Not neccesarily useful, but for future proofing
            // and type safety we will check for connection direction as well as type.
            if (connected.Direction != ConnectorDirection.Source)
            {
                return;
            }

            if (!(connected is IGpioPortProvider gpioPort && gpioPort.Ports.Any()))
            {
                // If the connected component doesn't have any ports, skip, we cannot map to
                // what it does not have.
                return;
            }

            // The connected provider acts as the mapping source, with the board and then each chip
            // that has ports as the target.
            foreach (var mapping in this.portMappings)
            {
                // Map everything for local connector
                mapping.CheckAndCreatePortBindings(gpioPort, this);

                // Check everything for local chips
                foreach (var chip in this.chips.OfType<IGpioPortProvider>())
                {
                    if (!chip.Ports.Any())
                    {
                        continue;
                    }

                    mapping.CheckAndCreatePortBindings(gpioPort, chip);
                }
            }
        }

        protected virtual XElement DoSerializeNode()
        {
            // Layout: board parameters, then Id and Version attributes, data analysis nodes, sub
            // devices, then Chips and finally StateControls.
            var boardElement = new XElement("Board");
            var controlElement = new XElement("StateControls");
            controlElement.SetAttributeValue("AllowStatePolling", this.stateControl.AllowStatePolling);

            this.Parameters.Serialize(boardElement);

            boardElement.SetAttributeValue("Id", this.Info.ComponentId);
            // Version is empty when the board has no source plugin; DoDeSerializeNode compares it
            // to warn about sessions saved with another version.
            boardElement.SetAttributeValue("Version", this.SourcePlugin?.SemanticPackageVersion ?? string.Empty);

            var chipsElement = new XElement("Chips");
            // All loaded chips are written, attached or not, so detached group members keep their
            // settings; chips that cannot serialize are skipped.
            foreach (var chip in this.chips)
            {
                if (!(chip is IXElementSerializable chipSerial))
                {
                    continue;
                }

                var node = chipSerial.SerializeNode();
                var groupId = this.LookupSelectionGroupId(chip);
                if (!string.IsNullOrWhiteSpace(groupId))
                {
                    node = node.AddAttribute("SelectionGroupId", groupId);
                    // IsSelected is written as bool.ToString, i.e. "True" or "False", and read
                    // back by DoDeSerializeNode to restore the dropdown.
                    node = node.AddAttribute("IsSelected", this.IsSelected(chip).ToString());
                }

                chipsElement.Add(node);
            }

            // Only data analysis nodes and sub devices are written from Children; chips are
            // written from the chips list instead.
            var children = this.Children.OfType<IObjectNode>();
            children.OfType<DataAnalysisNode>().ForEach(ch => boardElement.Add(ch.SerializeNode()));
            children.OfType<SubDeviceBase>().ForEach(ch => boardElement.Add(ch.SerializeNode()));

            boardElement.Add(chipsElement);

            boardElement.Add(controlElement);

            return boardElement;
        }

        /// <summary>
        /// Attempts to deserialize the information provided in the given <see cref="XElement"/>.
        /// </summary>
        /// <param name="info">
        /// An <see cref="XElement"/> that represents the current board that needs to be
        /// deserialized.
        /// </param>
        protected virtual void DoDeSerializeNode(XElement info)
        {
            // If we have created validation entries in previous deserialization, clear them.
            this.sessionValidation?.ClearMessages(this, "Session");

            // Anything other than a "Board" element with a Chips child and this board's component
            // id is ignored without an error.
            var chipsElement = info.Element("Chips");

            if (chipsElement == null || info.Name != "Board" || info.AttributeValue("Id", string.Empty) != this.Info.ComponentId)
            {
                // this does not appear to be an expected serialized element for this plugin
                return;
            }

            var savedVersion = info.AttributeValue("Version", string.Empty);
            var currentVersion = this.SourcePlugin?.SemanticPackageVersion ?? string.Empty;

            // Controller boards never get the version warning; others do when saved and current
            // versions differ, compared ignoring case.
            if (!(this is ControllerBoardBase) && !savedVersion.EqualsIgnoreCase(currentVersion))
            {
                if (this.sessionValidation == null)
                {
                    this.sessionValidation = ValidationMessageService.OpenProvider(this.GetPath());
                }

                this.sessionValidation.AddMessage(this, "Session", ValidationMessageType.Warning, ValidationMessageCode.Unspecified, "Please make sure your parameters were loaded correctly. This session file was saved with a different version of this plug-in." + Environment.NewLine + "Session file was saved with version " + savedVersion + ", loaded with version " + currentVersion);
            }

            // Parameters are read from the Chips element and then from the board element, the
            // board element being read last.
            this.Parameters.Deserialize(this.Info.ComponentId, chipsElement);
            this.Parameters.Deserialize(this.Info.ComponentId, info);
            foreach (var chipInfo in chipsElement.Elements("Chip"))
            {
                var toMatchName = chipInfo.AttributeValue("InstanceName", string.Empty);
                var toMatchId = chipInfo.AttributeValue("Id", string.Empty);
                // A chip is matched by its saved instance name when one exists, otherwise by the
                // first chip with the saved component id.
                var chip = !string.IsNullOrWhiteSpace(toMatchName) ? this.chips.OfType<ChipBase>().FirstOrDefault(c => c.Name == toMatchName) : this.chips.OfType<ChipBase>().FirstOrDefault(c => c.Info.ComponentId == toMatchId);
                var groupId = chipInfo.AttributeValue("SelectionGroupId", string.Empty);
                if (chip == null)
                {
                    // An unmatched chip is loaded without force, so a loaded chip with the same
                    // component id and group can be handed back instead of a new one.
                    chip = this.LoadChip(toMatchName, toMatchId, groupId, false);
                }

                if (!string.IsNullOrWhiteSpace(groupId)
                    && chipInfo.AttributeValue("IsSelected", false))
                {
                    // A saved selection is restored before the chip's own node is read, setting
                    // the group's dropdown to this chip under write access.
                    this.SelectChipInGroup(chip);
                }

                // technically control is only deserialized from non-selection group chips, but
                // it saves the check if the implementation always tries to pull back control info.
                (chip as IXElementSerializable)?.DeSerializeNode(chipInfo);
            }

            var controlElement = info.Element("StateControls");

            if (controlElement != null)
            {
                // The saved polling flag replaces the current one and polling is started or
                // stopped to match it.
                this.stateControl.AllowStatePolling = bool.Parse(controlElement.AttributeValue("AllowStatePolling", string.Empty));

                if (this.stateControl.AllowStatePolling)
                {
                    this.stateControl.StartPollingState();
                }
                else
                {
                    this.stateControl.StopPollingState();
                }
            }

            var children = this.Children.OfType<IXElementSerializable>();
            // Sub devices are matched by their saved Name among attached serializable children; an
            // element without a name is skipped.
            foreach (var element in info.Elements())
            {
                if (element.Name == "SubDevice")
                {
                    var subDeviceName = element.AttributeValue("Name", string.Empty);
                    var child = !string.IsNullOrWhiteSpace(subDeviceName) ? children.OfType<IObjectNode>().FirstOrDefault(c => c.Name == subDeviceName) : null;
                    child?.RunIfType<IXElementSerializable>(d => d.DeSerializeNode(element));
                }
            }
        }

        private void CreateGpioPortDefinitions()
        {
            if (this.gpioPortDef != null)
            {
                if (this.gpioPortDef.PortDefinition != null)
                {
                    // Each port definition is materialized by index; the connector is found by
                    // InstanceName, and no match leaves connector null so the port goes into the
                    // board's own list.
                    for (var i = 0; i < this.gpioPortDef.PortDefinition.Length; i++)
                    {
                        var port = this.gpioPortDef.MaterializeGpioPort(i, this);
                        var connector = this.Connectors.FirstOrDefault(c => c.InstanceName.EqualsOrdinal(this.gpioPortDef.PortDefinition[i].Connector));
                        this.AddPort(port, connector);
                    }
                }

                // Mappings are created after every port exists, which lets them name any port from
                // this definition.
                if (this.gpioPortDef.PortMapping != null)
                {
                    this.CreatePortMappings();
                }
            }
        }

        private void CreatePortMappings()
        {
            for (var i = 0; i < this.gpioPortDef.PortMapping.Length; i++)
            {
                var portSource = this.gpioPortDef.PortMapping[i].SourceRef;
                var portTarget = this.gpioPortDef.PortMapping[i].TargetRef;
                // Each pin pair is added in its own call; pairs for the same source and target all
                // land in one GpioPortMapping.
                foreach (var item in this.gpioPortDef.PortMapping[i].PinMapping)
                {
                    this.AddPortMapping(portSource, portTarget, new string[][] { new string[2] { item.SourcePin, item.TargetPin } });
                }
            }
        }

        private void CreateToolbarDefinition()
        {
            if (this.toolbarDef != null)
            {
                // Only the sequence list of the toolbar definition is kept.
                var seq = this.toolbarDef.ToolbarSequences.ToolbarSequence;
                if (seq.AnyOrDefault())
                {
                    this.ToolBarSequences = seq.ToList();
                }
            }
        }

        /// <summary>
        /// Initializes all selection groups via virtual enumeration parameters.
        /// </summary>
        private void InitializeSelectionGroups(Dictionary<string, List<ChipBase>> selectionGroups)
        {
            foreach (var grp in selectionGroups)
            {
                // Groups with a blank key or no chips get no selector, so their chips stay
                // attached.
                if (!string.IsNullOrWhiteSpace(grp.Key) && grp.Value.Any())
                {
                    // Selection group with at least one legitimate chip.
                    var index = 0;
                    // Will be overwritten if serialized from session. Usernames may be persisted
                    // for selection group.
                    IValidator<int> virtEnumVal = new VirtualEnumerationValidator<int>(ChipNoneOption.Concat(grp.Value.Select(c =>
                    {
                        var element = new EnumerationElement<int>(c.Name, index);
                        index++;
                        return element;
                    })));

                    // The selector is named after the group key and starts at 0, the first chip of
                    // the group.
                    var selParam = new VirtualParameter<int>(grp.Key, grp.Key, 0, virtEnumVal, Widgets.DropDownListBox);

                    selParam.DataChanged += this.ChipSelectionChanged;
                    this.InternalParameters.Add(selParam);
                    this.chipSelectorParameters.Add(selParam);

                    // Explicitly initialize for startup
                    this.ChipSelectionChanged(selParam, null);
                }
            }
        }

        private string LookupSelectionGroupId(IObjectNode chip)
        {
            // Returns the name of the first selector whose dropdown lists the chip's name, which
            // is the group id, or null for an ungrouped chip.
            return this.chipSelectorParameters.Where(sel =>
               {
                   var ven = sel.Validator as VirtualEnumerationValidator<int>;
                   return ven.Elements.Any(e => e.DisplayName.EqualsOrdinal(chip.Name));
               })
               .Select(sel => sel.Name)
               .FirstOrDefault();
        }

        private bool IsSelected(IObjectNode chip)
        {
            // True when a selector's current value equals the value of the chip's entry; ungrouped
            // chips always give false.
            return this.chipSelectorParameters.OfType<IDeviceParameter<int>>().Any(sel =>
            {
                var ven = sel.Validator as VirtualEnumerationValidator<int>;
                var el = ven.Elements.FirstOrDefault(e => e.DisplayName.EqualsOrdinal(chip.Name));
                return el != null && sel.Data == el.Value;
            });
        }

        private void SelectChipInGroup(IObjectNode chip)
        {
            // Every selector that lists the chip is set to its entry, under write access when the
            // board has access control.
            foreach (var selParam in this.chipSelectorParameters.OfType<IDeviceParameter<int>>())
            {
                var ven = selParam.Validator as VirtualEnumerationValidator<int>;
                var el = ven.Elements.FirstOrDefault(e => e.DisplayName.EqualsOrdinal(chip.Name));

                if (el != null)
                {
                    using (this.AccessControl?.GetAccess(AccessLevel.Write, 0))
                    {
                        selParam.Data = el.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Example: the first "adc" is stored with 0, the next two become "adc_1" and "adc_2"; a
        /// chip named "adc_5" while "adc" is at 2 raises that counter to 5, so the next "adc"
        /// becomes "adc_6".
        /// </summary>
        private void GenerateChildName(IObjectNode child)
        {
            var name = child.Name;

            // This will track how many chips use the same Id without setting names specifically
            var count = 0;

            var match = this.endNameMatch.Match(name);

            // The name is already taken.
            if (this.childNames.TryGetValue(name, out count))
            {
                // A taken suffixed name such as "adc_1" falls back to its base "adc" and is
                // numbered again from that base's counter.
                if (match.Success)
                {
                    child.Name = match.Groups[1].Value;
                    this.GenerateChildName(child);
                    return;
                }

                this.childNames[name] = ++count;

                child.Name = $"{name}_{count}";
            }
            else
            {
                // A free suffixed name is kept as it is, but pushes its base's counter up to the
                // suffix when the base is known and lower, so later copies do not reuse it.
                if (match.Success)
                {
                    var newName = match.Groups[1].Value;
                    var match2 = int.Parse(match.Groups[2].Value);

                    if (this.childNames.TryGetValue(newName, out count) && count < match2)
                    {
                        this.childNames[newName] = match2;
                    }
                }
            }

            // The final name is recorded as taken with no copies yet.
            this.childNames[child.Name] = 0;
        }

        private void ChipSelectionChanged(object sender, DeviceDataChangedEventArgs e)
        {
            // The event arguments are not read, which lets InitializeSelectionGroups call this
            // with null.
            var param = (IDeviceParameter<int>)sender;
            IObjectNode child;
            // Example with None=-1, X=0, Y=1 and value 1: an attached X has its bindings disabled
            // and is detached, a detached Y is attached and its bindings enabled; value -1
            // detaches both.
            foreach (var element in ((EnumerationValidator<int>)param.Validator).Elements)
            {
                if (element.Value != ChipNoneOption.First().Value)
                {
                    child = this.Children.FirstOrDefault(c => c.Name == element.DisplayName);
                    if (element.Value == param.Data && child == null)
                    {
                        // The chip to attach is taken from chips by exact name, the list that
                        // holds detached group members.
                        var newChild = this.chips.First(c => c.Name == element.DisplayName);
                        this.AddChild(newChild);
                        newChild.RunIfType<IDeviceParameterManagement>(d => d.BindingsManager.EnableBindings());
                    }
                    else if (element.Value != param.Data && child != null)
                    {
                        var nChild = this.chips.First(c => c.Name == element.DisplayName);
                        nChild.RunIfType<IDeviceParameterManagement>(d => d.BindingsManager.DisableBindings());
                        this.RemoveChild(nChild);
                    }
                }
            }
        }

        private void DoInitializeChipsInSelectionGroup(IGrouping<string, ChipReference> group)
        {
            // All chips of the group share one weight, one above the last attached chip, or 0 if
            // none; ungrouped chips use -1 and are created first, so each later group sits one
            // above the group before.
            var groupWeight = 0;
            var lastChip = this.Children.OfType<ChipBase>().LastOrDefault();
            if (lastChip != null)
            {
                groupWeight = lastChip.Weight + 1;
            }

            List<ChipBase> selectionGroupItems = null;
            var selectionGroups = new Dictionary<string, List<ChipBase>>();

            group.ForEach(chipRef =>
            {
                var chip = this.chipFactory.GetChip(chipRef.ComponentId);

                if (chip == null)
                {
                    // One bad component id stops the whole initialization with an
                    // ArgumentException naming chipReferences.
                    throw new ArgumentException("Invalid chip reference, could not find chip with id=" + chipRef.ComponentId, "chipReferences");
                }

                // The chip's protocol configurations are stored before any register controller is
                // set up.
                CommonExtensions.CheckPathsAndAddConfigs(chip.ConfigStore, chipRef.ProtocolConfigs, this.PluginDirectory);

                // Setting Weight Here so we can rebuild the list and keep the calling of the config after the components are
                // added to the chip. The weight will need to be gathered from somewhere that can be passed by the caller, choosing
                // to leave the method prototype in it's current state for the time being since there's no time to test / verify
                // an overload.
                chip.Weight = groupWeight;

                // If it is a Standard Memory Chip, then generate it's register controller if it exists
                if (chip is RegisterChipBase && chipRef.RegisterControllerReference != null)
                {
                    chip = this.UpdateRegisterController(chip, chipRef.RegisterControllerReference);
                }

                this.GenerateChildName(chip);

                if (this.AccessControl != null)
                {
                    chip.InitAccessControl(this.AccessControl);
                }

                // Every chip of the group is attached here; InitializeSelectionGroups then
                // detaches those not selected.
                this.AddChild(chip);
                this.chips.Add(chip);
                // The group id is lowercased and written back into the reference, so the
                // dictionary key and the selector name are lowercase, e.g. "Mux" gives a selector
                // named "mux".
                chipRef.SelectionGroupId = string.IsNullOrWhiteSpace(chipRef.SelectionGroupId) ? string.Empty : chipRef.SelectionGroupId.ToLowerInvariant();
                if (!selectionGroups.TryGetValue(chipRef.SelectionGroupId, out selectionGroupItems))
                {
                    selectionGroupItems = new List<ChipBase>();
                    selectionGroups[chipRef.SelectionGroupId] = selectionGroupItems;
                }

                selectionGroupItems.Add(chip);
            });

            this.InitializeSelectionGroups(selectionGroups);
        }

        private void DoInitializeChipsNoSelectionGroup(IGrouping<string, ChipReference> group)
        {
            group.ForEach(chipRef =>
            {
                var chip = this.chipFactory.GetChip(chipRef.ComponentId);

                if (chip == null)
                {
                    throw new ArgumentException("Invalid chip reference, could not find chip with id=" + chipRef.ComponentId, "chipReferences");
                }

                CommonExtensions.CheckPathsAndAddConfigs(chip.ConfigStore, chipRef.ProtocolConfigs, this.PluginDirectory);

                // Ungrouped chips all get weight -1, below any group's weight.
                chip.Weight = -1;

                // If it is a Standard Memory Chip, then generate it's register controller if it exists
                if (chip is RegisterChipBase && chipRef.RegisterControllerReference != null)
                {
                    chip = this.UpdateRegisterController(chip, chipRef.RegisterControllerReference);
                }

                this.GenerateChildName(chip);

                if (this.AccessControl != null)
                {
                    chip.InitAccessControl(this.AccessControl);
                }

                // Ungrouped chips are attached straight away and get no selector parameter.
                this.AddChild(chip);
                this.chips.Add(chip);
            });
        }

        private RegisterChipBase UpdateRegisterController(ChipBase chip, RegisterControllerReference registerCtrlElement)
        {
            // Load the register controller using the configuration sections.
            var chipreg = chip as StandardMemoryChip;

            var regCtrlId = registerCtrlElement.RegisterControllerId;
            // The controller is built from the id in the reference, filled from the reference's
            // XML and then given to the chip, which is returned as the same object.
            chipreg.RegisterControllerFactory.TryCreate(regCtrlId, out var ctrl);

            ctrl.RunIfType<RegisterControllerBase>(regCtrl =>
            {
                regCtrl.DeSerializeNode(registerCtrlElement.ControllerReferenceAsElement());
                chipreg.InitializeRegisterController(ctrl);
            });

            return chipreg;
        }
    }
}
