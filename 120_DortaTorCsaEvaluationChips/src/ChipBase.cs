using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation.CustomNodes;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.Gpio;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Chips.Extensions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.Toolbar;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Enums;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Wizard;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Chips
{
    /// <summary>
    /// Base class for representing a chips within the evaluation project.
    /// </summary>
    public abstract class ChipBase : ObjectNode<IEvalComponent, IObjectNode>, IComponentInfoProvider, IDevice,
        IObjectNode, INotifyCollectionChanged, IGpioPortProvider, IConfigurator, IContextTransactionResolver,
        IDisposable, IAccessControlledResource, IDirtyStateProvider, IBuildableDeviceV2, IBuildableDevice,
        IBuildableObject, IPluginArtefact, IDeviceParameterManagement, IWeightedObjectNode, ICustomToolbarProvider
    {
        private readonly IBindingsManager bindingsManager;

        private readonly WizardCollection wizards = new WizardCollection();
        private readonly List<IGpioPort> ports = new List<IGpioPort>();
        /// <summary>
        /// The plug-in is held weakly, so SourcePlugin returns null once the plug-in has been
        /// collected, and this chip does not keep it alive.
        /// </summary>
        private readonly WeakReference weakSourcePlugin = new WeakReference(null);

        private IDeviceParameterCollection parameters;
        private GpioPortDefinitions gpioPortDef;
        private CustomNodesDefinitions customNodesDef;
        private XmlSerializer portSerializer;
        private XmlSerializer customNodeSerializer;
        private VirtualParameterDefinitions virtualParams;
        private XmlSerializer paramSerializer;
        private bool isDirty;
        private bool latestIsSubclassDirty;
        private bool disposed;
        private XmlSerializer toolbarSerializer;
        private DeviceViewToolbarDefinition toolbarDef;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipBase" /> class.
        /// </summary>
        protected ChipBase()
        {
            AllowsRename = true;

            ValidationManager = new DeviceValidationManager();
            InternalParameterBindings = new DeviceParameterBindingCollection(this);
            // Each binding's validation mediator joins the validation manager when the binding is
            // added and leaves it when the binding is removed, keeping the two in step.
            InternalParameterBindings.BindingAdded += (sender, args) =>
                                                      ValidationManager.AddMediator(args.Data.ValidationMediator);
            InternalParameterBindings.BindingRemoved += (sender, args) =>
                                                        ValidationManager.RemoveMediator(args.Data.ValidationMediator);
            EnableHierarchy = new DeviceParameterEnableHierarchy(this);
            bindingsManager = new BindingsManager(InternalParameterBindings);
        }

        /// <summary>
        /// Occurs when the dirty state of the device changes.
        /// </summary>
        public event EventHandler IsDirtyChanged;

        /// <summary>
        /// Gets or sets the source plugin.
        /// </summary>
        /// <value>The source plugin.</value>
        public IPlugin SourcePlugin
        {
            get { return this.weakSourcePlugin.Target as IPlugin; }
            internal set { this.weakSourcePlugin.Target = value; }
        }

        /// <summary>
        /// Gets the access control.
        /// </summary>
        /// <value>
        /// The access control.
        /// </value>
        public IAccessProvider AccessControl { get; private set; }

        /// <summary>
        /// Gets the Component info.
        /// </summary>
        /// <value> The Component info. </value>
        public IComponentInfo Info { get; protected set; }

        /// <summary>
        /// Gets the validation manager for the device instance.
        /// </summary>
        /// <value>The <see cref="DeviceValidationManager"/> instance for this device.</value>
        public DeviceValidationManager ValidationManager { get; private set; }

        /// <summary>
        /// Gets the device block.
        /// </summary>
        /// <value>The device block.</value>
        public IDeviceBlock DeviceBlock { get; protected set; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IDeviceParameterCollection Parameters
        {
            get
            {
                if (this.parameters == null)
                {
                    // The collection is built once here and gets the dirty-state handler; every
                    // read returns this same cached instance.
                    this.parameters = this.GetParameterCollection();
                    this.parameters.IsDirtyChanged += this.ParametersOnIsDirtyChanged;
                }

                return this.parameters;
            }
        }

        /// <summary>
        /// Gets the enable parameter hierarchy for the device.
        /// </summary>
        /// <value>The <see cref="DeviceParameterEnableHierarchy"/> instance for this device.</value>
        public DeviceParameterEnableHierarchy EnableHierarchy { get; private set; }

        /// <summary>
        /// Gets the sequences for the device instance.
        /// </summary>
        /// <value> The sequences. </value>
        /// <devdoc>
        /// This property provides access to the <see cref="IDeviceSequenceCollection" /> instance.
        /// </devdoc>
        public IDeviceSequenceCollection Sequences { get { return this.InternalSequences; } }

        /// <summary>
        /// Gets the wizards for the device instance.
        /// </summary>
        /// <value> The wizards. </value>
        /// <devdoc>
        /// This property provides access to the <see cref="IWizardCollection" /> instance.
        /// </devdoc>
        public IWizardCollection Wizards { get { return this.wizards; } }

        /// <summary>
        /// Gets the GPIO ports for the device instance.
        /// </summary>
        /// <value>
        /// A read-only view of the GPIO ports.
        /// </value>
        public IEnumerable<IGpioPort> Ports { get { return this.ports.AsReadOnly(); } }

        /// <summary>
        /// Gets a collection of configuration target names associated with a configurator.
        /// </summary>
        IEnumerable<string> IConfigurator.ConfigTargetNames
        {
            get { return this.ConfigStore.ConfigTargetNames; }
        }

        /// <summary>
        /// Gets the child devices for the device instance.
        /// </summary>
        /// <value>
        /// The child devices.
        /// </value>
        public IEnumerable<IDevice> ChildDevices
        {
            get { return this.Children.OfType<IDevice>(); }
        }

        /// <inheritdoc />
        public int Weight { get; set; }

        public void RemoveFromInternalParameters(IDeviceParameter parameter)
        {
            var array = parameter as IArrayedParameter;

            // Arrayed parameters are removed by the UniqueId of the array, not of a single
            // element.
            if (array != null)
            {
                this.InternalParameters.Remove(array.UniqueId);
                return;
            }

            this.InternalParameters.Remove(parameter.UniqueId);
        }

        public List<ToolbarSequenceDefinition> ToolBarSequences { get; set; }

        /// <summary>
        /// Gets a value indicating whether the device instance is dirty.
        /// </summary>
        /// <value> The is dirty. </value>
        /// <devdoc>
        /// Changing this value raises <see cref="IsDirtyChanged" />.
        /// </devdoc>
        public bool IsDirty
        {
            get { return this.isDirty; }
            protected set
            {
                if (this.isDirty != value)
                {
                    this.isDirty = value;
                    EventArgs.Empty.Raise(this, ref this.IsDirtyChanged);
                }
            }
        }

        /// <summary>
        /// Gets the Chip configuration store.
        /// </summary>
        /// <value> The configuration store. </value>
        /// <devdoc>
        /// This property provides access to the <see cref="ConfigurationStore" /> instance.
        /// </devdoc>
        public ConfigurationStore ConfigStore { get; } = new ConfigurationStore();

        /// <summary>
        /// Gets the parameters associated with this architecture instance.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        /// <devdoc>
        /// This property provides access to the <see cref="IDeviceParameterCollection" /> for the device, manipulating
        /// the collection directly or adding items results in undefined behavior. Proper device implementation
        /// will naturally populate this backing store with the accessors, knowledge of this backing store
        /// is useful for developing to the UI.
        /// </devdoc>
        protected DeviceParameterCollection InternalParameters { get; } = new DeviceParameterCollection();

        /// <summary>
        /// Gets the sequences associated with this architecture instance.
        /// </summary>
        /// <value>
        /// The sequences.
        /// </value>
        /// <devdoc>
        /// This property provides access to the <see cref="IDeviceSequenceCollection" /> for the device, manipulating
        /// the collection directly or adding items results in undefined behavior. Proper device implementation
        /// will naturally populate this private store with the accessors, knowledge of this backing store
        /// is useful for developing to the UI.
        /// </devdoc>
        protected ConfigurableSequenceCollection InternalSequences { get; } = new ConfigurableSequenceCollection();

        IBindingsManager IDeviceParameterManagement.BindingsManager
        {
            get { return this.bindingsManager; }
        }

        /// <summary>
        /// Gets the internal parameter bindings for this device.
        /// </summary>
        /// <value>
        /// The parameter bindings.
        /// </value>
        /// <devdoc>
        /// This property provides access to the <see cref="DeviceParameterBindingCollection" /> for the device, manipulating
        /// the collection directly or adding items results in undefined behavior. Proper device implementation
        /// will naturally populate this private store with the accessors, knowledge of this backing store
        /// is useful for developing to the UI.
        /// </devdoc>
        protected DeviceParameterBindingCollection InternalParameterBindings { get; }

        protected string PluginDirectory
        {
            get
            {
                var pluginDir = this.GetPluginDir(this.Info.ComponentId);

                // Guarantees a trailing backslash, so callers can append a file name directly; for
                // example "C:\P" becomes "C:\P\" while "C:\P\" is left unchanged.
                return pluginDir.EndsWith("\\", StringComparison.InvariantCulture)
                    ? pluginDir
                    : pluginDir + "\\";
            }
        }

        /// <summary>
        /// Gets the plug-in files of the specified type.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <returns>The paths of the matching files.</returns>
        public IEnumerable<string> GetPluginFiles(PluginFileType fileType)
        {
            var plugin = this.SourcePlugin;
            if (plugin == null)
            {
                // Without a plug-in there is no path to search, so this throws instead of
                // returning an empty list.
                throw new NotSupportedException("Could not resolve a plug-in for the eval component: " + this.Name);
            }

            if (fileType == PluginFileType.CustomBlocks)
            {
                var customBlockFolder =
                    Directory.GetDirectories(plugin.PluginPath, "CustomBlock", SearchOption.AllDirectories)
                        .FirstOrDefault(folder => folder.EndsWithOrdinal("CustomBlock"));

                if (String.IsNullOrEmpty(customBlockFolder))
                {
                    // A missing folder is reported to the plug-in's validation messages and an
                    // empty list is returned, so loading continues without custom blocks.
                    LoadPluginValidationProvider.AddMessage(
                        plugin.PluginId,
                        ValidationMessageType.Error,
                        ValidationMessageCode.FileNotFound,
                        "Error initializing custom block views for " + this.Name +
                        ". Plug-in does not contain a CustomBlock sub folder!");
                    return Enumerable.Empty<string>();
                }

                return Directory.GetFiles(customBlockFolder);
            }

            // Only custom block files are supported; every other file type returns an empty list.
            return Enumerable.Empty<string>();
        }

        void IBuildableDevice.AddToInternalParameters(IDeviceParameter parameter)
        {
            var array = parameter as IArrayedParameter;

            if (array != null)
            {
                this.InternalParameters.Add(array);
            }
            else
            {
                this.InternalParameters.Add(parameter);
            }
        }

        DeviceParameterBindingCollection IBuildableDevice.GetInternalParameterBindingsCollection()
        {
            return this.InternalParameterBindings;
        }

        void IConfigurator.Configure(IConfigurable target)
        {
            foreach (var config in ConfigStore.Configurations)
            {
                // FirstOrDefault is used only to stop at the first source name listed in the
                // config's targets, so each configuration is applied to the target at most once
                // even when several of its source names match; the return value is discarded.
                target.ConfigSourceNames.FirstOrDefault((name) =>
                {
                    if (config.Targets.Contains(name))
                    {
                        target.Configure(config);
                        return true;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Returns the transactions that are available via the provider.
        /// </summary>
        /// <devdoc>
        /// This method will initialize the <see cref="ConfigurableSequenceCollection"/> on
        /// the device if it has not already been initialized (call to the virtual request
        /// occurs).
        /// </devdoc>
        IEnumerable<string> IContextTransactionResolver.AvailableTransactions()
        {
            if (this.Sequences != null)
            {
                return this.Sequences.Any()
                    ? this.Sequences.Select((s) => s.Name)
                    : Enumerable.Empty<string>();
            }

            return Enumerable.Empty<string>();
        }

        ContextTransaction IContextTransactionResolver.Resolve(string genericName)
        {
            DeviceSequenceTransaction sequence;
            // Sequences take precedence over protocol handlers of the same name; a leading '@' is
            // removed only for the handler lookup, not for the sequence lookup.
            if (this.Sequences.TryGetSequence(genericName, out sequence))
                return sequence;

            //just in case if it fails then provide a meaning full error message otherwise the app crashes
            try
            {
                return this.LookupHandler(genericName.TrimStart('@'));
            }
            catch (Exception ex)
            {
                // Any failure in LookupHandler is wrapped with the requested name and this
                // device's name, keeping the original as the inner exception.
                throw new Exceptions.Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve transaction {0} for context {1}".FormatInvariant(genericName, Name),
                    ex);
            }
        }

        bool IContextTransactionResolver.TryResolve(string genericName, out Transaction transaction)
        {
            transaction = null;
            DeviceSequenceTransaction sequence;
            ProtocolHandler result;
            if (this.Sequences.TryGetSequence(genericName, out sequence))
            {
                transaction = sequence;
            }
            else if (this.TryLookupHandler(genericName.TrimStart('@'), out result))
            {
                transaction = result;
            }

            // Returns false with transaction left null when neither a sequence nor a handler is
            // found; unlike Resolve, this path does not throw for a missing name.
            return transaction != null;
        }

        void IDeviceParameterManagement.RestoreParameterDefaults()
        {
            ((IDeviceParameterManagement)this).RestoreParameterDefaults((p) => true);
        }

        void IDeviceParameterManagement.RestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
        {
            // Port bindings are suspended first and released last, in the outer finally, so they
            // stay suspended while children, the device's own parameters and
            // DoRestoreParameterDefaults run; otherwise a port binding could fire on half-restored
            // values.
            var suspendPortBindings = this.Ports.OfType<IDeviceParameterManagement>()
                .Select(p => p.BindingsManager.SuspendBindings()).ToList();
            try
            {
                using (this.bindingsManager.SuspendBindings())
                {
                    // Child bindings are suspended only while ports and children restore, and are
                    // released before this device's own parameters are reset; the device's own
                    // bindings stay suspended until the using block ends.
                    var suspendBindings =
                        this.Children.OfType<IDeviceParameterManagement>()
                            .Select(c => c.BindingsManager.SuspendBindings()).ToList();

                    try
                    {
                        this.Ports.OfType<IDeviceParameterManagement>()
                            .ForEach(p => p.RestoreParameterDefaults(filter));
                        this.Children.OfType<IDeviceParameterManagement>()
                            .ForEach(c => c.RestoreParameterDefaults(filter));
                    }
                    finally
                    {
                        // Every suspension token is disposed even if a child's restore throws, so
                        // a failure never leaves a child with its bindings suspended.
                        suspendBindings.ForEach(t => t.Dispose());
                    }

                    // The filter passed in decides which parameters reset; the parameterless
                    // overload passes a filter that accepts every parameter.
                    Parameters.Where(filter)
                        .ForEach(
                            (p) =>
                            {
                                p.SetToDefault();
                            });

                    // Runs last, with the device's own and the ports' bindings still suspended, so
                    // the subclass sees every base parameter already at its default.
                    DoRestoreParameterDefaults(filter);
                }
            }
            finally
            {
                suspendPortBindings.ForEach((t) => t.Dispose());
            }
        }

        /// <summary>
        /// Resolves the service for the device instance.
        /// </summary>
        /// <typeparam name="TService"> The type of the service. </typeparam>
        /// <returns> An instance of the requested service. </returns>
        /// <devdoc>
        /// This method provides access to services that are exposed on the device instance (i.e., those interfaces
        /// inherited by the chip-level class). Services returned from this method inherit both device scope and
        /// hardware context, calls will affect the underlying device.
        /// </devdoc>
        public virtual TService GetDeviceService<TService>() where TService : class
        {
            // Returns null when this chip does not implement the requested service.
            return this as TService;
        }

        /// <summary>
        /// Disposes this object after cleanup of resources. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <devdoc>
        /// This method enables binding evaluation for the device instance.
        /// </devdoc>
        public void EnableBindings()
        {
            this.bindingsManager.EnableBindings();

            this.Ports.OfType<IDeviceParameterManagement>()
                .ForEach(p => p.BindingsManager.EnableBindings());
        }

        /// <devdoc>
        /// This method disables binding evaluation for the device instance.
        /// </devdoc>
        public void DisableBindings()
        {
            this.bindingsManager.DisableBindings();
            this.Ports.OfType<IDeviceParameterManagement>()
                .ForEach(p => p.BindingsManager.DisableBindings());
        }

        /// <inheritdoc />
        public virtual void InitAccessControl(IAccessProvider provider)
        {
            provider.AssertNotNull("provider");

            if (this.AccessControl != null)
            {
                // Access control can be set only once; a second call throws instead of replacing
                // the provider.
                throw new InvalidOperationException("AccessControl is already initialized!");
            }

            this.AccessControl = provider;

            // Only parameters present at this moment get the provider; parameters added later are
            // not initialized here.
            foreach (var parameter in this.InternalParameters)
            {
                parameter.InitAccessControl(provider);
            }
        }

        internal void InitializeInternalParameters()
        {
            this.InitializeParameters();
        }

        internal void GenerateChipWizards()
        {
            this.GenerateWizards();
        }

        protected abstract void DoRestoreParameterDefaults(Func<IDeviceParameter, bool> filter);

        /// <devdoc>
        /// This method initializes the parameters for the device instance.
        /// </devdoc>
        protected abstract void InitializeParameters();

        /// <devdoc>
        /// This method creates a new instance of the wizard collection for the device instance.
        /// <para />
        /// Devices are expected to initialize their wizard collection through this event.
        /// </devdoc>
        protected abstract void GenerateWizards();

        /// <devdoc>
        /// This method is responsible for providing the backing store for the device. If you do not override the behavior,
        /// the base class returns a read-only view of the internal parameters.
        /// </devdoc>
        /// <returns> A backing store to use for the device instance. </returns>
        protected virtual IDeviceParameterCollection GetParameterCollection()
        {
            return new ReadOnlyDeviceParameterCollection(this.InternalParameters);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag is set only inside the disposing branch, so a call with disposing
            // false does nothing and a later Dispose(true) still cleans up.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.parameters != null)
                    {
                        // Detaches the dirty-state handler from the cached collection.
                        this.parameters.IsDirtyChanged -= this.ParametersOnIsDirtyChanged;
                    }
                    // Dispose managed asset

                    foreach (var child in Children.OfType<ISubDeviceNode>().ToList())
                    {
                        this.RemoveChild(child);
                        child.RunIfType<IDisposable>((c) => c.Dispose());
                    }

                    foreach (var child in this.Children.ToList())
                    {
                        this.RemoveChild(child);
                        child.RunIfType<IDisposable>((d) => d.Dispose());
                    }

                    // DeviceBlock is disposed only when it implements IDisposable, then cleared; a
                    // null block must be handled by RunIfType.
                    this.DeviceBlock.RunIfType<IDisposable>((d) => d.Dispose());
                    this.DeviceBlock = null;

                    foreach (var port in this.ports)
                    {
                        // Pin bindings are cleared before the port list is emptied and before the
                        // parameters, which include the ports themselves, are disposed.
                        port.ClearPinBindings();
                    }

                    this.ports.Clear();

                    this.InternalParameterBindings.Dispose();
                    this.InternalParameters.Dispose();
                    this.InternalSequences.Dispose();
                    wizards.Dispose();

                    // Reached only on the disposing path, so any second Dispose call returns at
                    // once.
                    this.disposed = true;
                }
            }
        }

        /// <summary>
        /// Internal method to add a port to the collection.
        /// </summary>
        /// <param name="port">The port to add to  the collection.</param>
        protected void AddPort(IGpioPort port)
        {
            this.ports.Add(port);
            // A port is registered both as a port and as a parameter, along with each of its port
            // parameters, so restoring defaults and access control also reach it through
            // InternalParameters.
            this.InternalParameters.Add(port);
            port.PortParameters.ToList().ForEach(p => this.InternalParameters.Add(p));
        }

        protected void NotifyDirtyState(bool isSubclassDirty)
        {
            this.latestIsSubclassDirty = isSubclassDirty;
            // The subclass flag is kept so that later parameter dirty events combine with it;
            // IsDirty is true when either the subclass or the cached parameter collection reports
            // dirty.
            this.IsDirty = this.latestIsSubclassDirty ||
                           (this.parameters != null && this.parameters.IsDirty);
        }

        /// <summary>
        /// This method initializes the gpio port definitions
        /// </summary>
        /// <param name="element">The xml element</param>
        protected void InitGpioPortDefinitions(XElement element)
        {
            // Check Params
            ExceptionHelpers.AssertParameterNotNull(element, nameof(element));
            // The serializer is created on first use and then reused for later definitions of the
            // same type on this instance.
            if (this.portSerializer == null)
            {
                this.portSerializer = new XmlSerializer(typeof(GpioPortDefinitions));
            }

            // The "as" cast yields null when the XML deserializes to another type;
            // CreateGpioPortDefinitions then adds no ports.
            this.gpioPortDef = this.portSerializer.Deserialize(element.CreateReader()) as GpioPortDefinitions;

            this.CreateGpioPortDefinitions();
        }

        /// <summary>
        /// Initializes the virtual parameter definitions.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="element"/> is <see langword="null" />.</exception>
        protected void InitVirtualParameterDefinitions(XElement element)
        {
            // Check Params
            ExceptionHelpers.AssertParameterNotNull(element, nameof(element));
            if (this.paramSerializer == null)
            {
                this.paramSerializer = new XmlSerializer(typeof(VirtualParameterDefinitions));
            }

            this.virtualParams =
                this.paramSerializer.Deserialize(element.CreateReader()) as VirtualParameterDefinitions;
            // Unlike the port and toolbar paths, virtualParams is not checked for null before use,
            // so XML that yields no VirtualParameterDefinitions throws here.
            var vParams = virtualParams.CreateVirtualParameterDefinitions().ToList();

            if (vParams.AnyOrDefault())
            {
                this.InternalParameters.AddRange(vParams);
            }
        }

        /// <summary>
        /// Initializes the custom toolbar.
        /// </summary>
        /// <param name="customToolbarDefinition">The custom toolbar definition.</param>
        protected void InitializeCustomToolbar(XElement customToolbarDefinition)
        {
            ExceptionHelpers.AssertParameterNotNull(customToolbarDefinition, nameof(customToolbarDefinition));

            if (this.toolbarSerializer == null)
            {
                this.toolbarSerializer = new XmlSerializer(typeof(DeviceViewToolbarDefinition));
            }

            this.toolbarDef =
                this.toolbarSerializer.Deserialize(customToolbarDefinition.CreateReader()) as DeviceViewToolbarDefinition;

            this.CreateToolbarDefinition();
        }

        protected WizardNodeInfo[] InitCustomNodesDefinitions(XElement element)
        {
            // Check Params
            ExceptionHelpers.AssertParameterNotNull(element, nameof(element));

            if (this.customNodeSerializer == null)
            {
                this.customNodeSerializer = new XmlSerializer(typeof(CustomNodesDefinitions));
            }

            this.customNodesDef =
                this.customNodeSerializer.Deserialize(element.CreateReader()) as CustomNodesDefinitions;

            return CreateCustomNodesDefinitions();
        }

        private WizardNodeInfo[] CreateCustomNodesDefinitions()
        {
            // Only items of type WizardNodeInfo are returned; other item types in the definitions
            // are silently skipped.
            var customDefs = this.customNodesDef.Items.OfType<WizardNodeInfo>().ToArray();

            return customDefs;
        }

        /// <summary>
        /// Creates the gpio port definitions.
        /// </summary>
        private void CreateGpioPortDefinitions()
        {
            if (this.gpioPortDef == null)
            {
                return;
            }

            // Ports are materialized by index in definition order, and each is added through
            // AddPort, so its parameters land in InternalParameters in that same order.
            for (var i = 0; i < this.gpioPortDef.PortDefinition.Length; i++)
            {
                var curent = GpioExtensions.MaterializeGpioPort(this.gpioPortDef, i, this);
                this.AddPort(curent);
            }
        }


        private void ParametersOnIsDirtyChanged(object sender, EventArgs eventArgs)
        {
            // Same rule as NotifyDirtyState, using the last reported subclass flag, so a parameter
            // change never clears a dirty state the subclass still reports.
            this.IsDirty = this.latestIsSubclassDirty ||
                           (this.parameters != null && this.parameters.IsDirty);
        }

        /// <summary>
        /// Creates the toolbar Sequences
        /// </summary>
        private void CreateToolbarDefinition()
        {
            if (this.toolbarDef == null)
            {
                return;
            }

            var tmpSequences = this.toolbarDef.ToolbarSequences.ToolbarSequence;

            // ToolBarSequences is set only when the definition holds sequences; otherwise it keeps
            // its earlier value, which may be null.
            if (tmpSequences.AnyOrDefault())
            {
                this.ToolBarSequences = tmpSequences.ToList();
            }
        }
    }
}
