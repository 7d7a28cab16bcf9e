/*
 * Extends the standard capture chip so that its channels, parameters and wizards are built from an
 * IIO context. The context is narrowed to one device by matching BoardName against the context's
 * device names. RecreateAttributeWizard stores the context, builds an attribute controller and
 * rebuilds the initialization wizard. When that wizard is populated, an event runs
 * CreateAttributeBindings, which ties device attributes such as sampling frequency, scale and
 * offset to the capture settings. SetUpChannels turns buffered device channels into data sources
 * once, then reapplies capture defaults and the channel-enable checkboxes.
 * CreateVectorGenParameters links output channels to vector-generator data sets and fills the
 * transmit wizard.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.PluginSupport;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Hardware.IIOSupport;
using Hardware.IIOSupport.InfoClasses;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Controllers;
using Support.IIO.Models;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Parameters;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using Transaction = DortaTor.Csa.Transactions.Transaction;
using SetStringEnumParameterTransaction = DortaTor.Csa.Evaluation.Control.SetStringEnumParameterTransaction;
using SetDoubleParameterTransaction = DortaTor.Csa.Evaluation.Control.SetDoubleParameterTransaction;
using SetIntEnumParameterTransaction = DortaTor.Csa.Evaluation.Control.SetIntEnumParameterTransaction;

namespace Support.IIO.Chips
{
    public class IIOCaptureChip : StandardCaptureChip
    {
        /// <summary>
        /// Creates the chip's virtual parameters. Wizard step parameters refer to ones made here,
        /// such as "showattributestep", by ids like "virtual-parameter-showattributestep".
        /// </summary>
        private VirtualParameterSupport parameterSupport;
        private BindingSupport bindingSupport;
        /// <summary>
        /// Set by SetUpChannels after its first call and never reset in this class, so data sources
        /// are created at most once while defaults and checkboxes are reapplied on every call.
        /// </summary>
        private bool haveChannelsBeenInitialized;
        /// <summary>
        /// Assigned only by the constructor that takes a store. CreateDefaultVector reads the
        /// store's root node, and the data set finder searches beneath it.
        /// </summary>
        private ObjectStore store;
        private DataSetFinder dataSetFinder;
        /// <summary>
        /// Maps each buffered output channel's data source to the selector that picks its generated
        /// vector. CreateVectorGenParameters fills it before PopulateWaveformGenWizard and
        /// ApplyVectorGeneratorOverrides read it.
        /// </summary>
        private Dictionary<DeviceDataSource, SeriesItemSelectorParameter> vectorSelectorLookup;
        /// <summary>
        /// Optional. When it is null, the missing-device warning appears only as a wizard step and
        /// no dialog is shown.
        /// </summary>
        private IMessageBoxService messageBox;
        /// <summary>
        /// Created on the first wizard build that has channel select enabled. Later builds see it
        /// is set and only refresh the bindings.
        /// </summary>
        private DeviceParameterBinding attributeWizardChannelStepVisibleBinding;
        /// <summary>
        /// Keyed by channel index and kept across wizard rebuilds, so each channel's visibility
        /// flag is created once and reused.
        /// </summary>
        private Dictionary<int, IDeviceParameter<bool>> wizardStepIsVisibleParameters = new Dictionary<int, IDeviceParameter<bool>>();
        /// <summary>
        /// Holds the bindings made by CreateAttributeBindings and CreateTimeoutBinding. Each
        /// CreateAttributeBindings call releases and clears them first, so rebuilds do not stack
        /// duplicate bindings.
        /// </summary>
        private List<DeviceParameterBinding> attributeBindingList = new List<DeviceParameterBinding>();
        /// <summary>
        /// Holds the global-to-channel bindings made by SetCaptureDefaults. That method releases
        /// and clears them at its start on every call.
        /// </summary>
        private List<DeviceParameterBinding> captureBindingList = new List<DeviceParameterBinding>();

        /// <summary>
        /// The subscription makes every population raised through PopulateInitializationWizardAsync
        /// re-create the attribute bindings. Dispose removes it again.
        /// </summary>
        public IIOCaptureChip(IAnalyzerFactory factory, IRegisterController registerController) : base(factory, registerController)
        {
            parameterSupport = PluginSupport.GetParameterSupport(this);
            bindingSupport = PluginSupport.GetBindingSupport(this);
            this.InitializationWizardPopulated += OnInitializationWizardPopulated;
        }

        public IIOCaptureChip(IAnalyzerFactory factory, IRegisterController registerController, IMemoryMap memoryMap) : base(factory, registerController, memoryMap)
        {
            parameterSupport = PluginSupport.GetParameterSupport(this);
            bindingSupport = PluginSupport.GetBindingSupport(this);
            this.InitializationWizardPopulated += OnInitializationWizardPopulated;
        }

        /// <summary>
        /// Supplies a new IIORegisterController and chains to the first constructor, so parameter
        /// support, binding support and the event subscription are still set up.
        /// </summary>
        public IIOCaptureChip(IAnalyzerFactory factory) : this(factory, new IIORegisterController()) { }

        public IIOCaptureChip(IAnalyzerFactory factory, IRegisterController registerController, string boardName) : this(factory, registerController)
        {
            // An empty name could never select a device, because DeviceInfo looks the device up by
            // comparing its name with BoardName.
            boardName.AssertNotNullOrEmpty(nameof(boardName));

            this.BoardName = boardName;
        }

        public IIOCaptureChip(IAnalyzerFactory factory, IRegisterController registerController, string boardName, IMessageBoxService msgBox) : this(factory, registerController, boardName)
        {
            this.messageBox = msgBox;
        }

        public IIOCaptureChip(IAnalyzerFactory factory, IRegisterController registerController, IMemoryMap memoryMap, string boardName) : this(factory, registerController, memoryMap)
        {
            boardName.AssertNotNullOrEmpty(nameof(boardName));

            this.BoardName = boardName;
        }

        /// <summary>
        /// The vector-generator code depends on this constructor, because only here are the store
        /// and its "*VectorGenerator*" data set finder set.
        /// </summary>
        public IIOCaptureChip(IAnalyzerFactory factory, IRegisterController registerController, string boardName, ObjectStore store) : this(factory, registerController, boardName)
        {
            this.store = store;
            this.dataSetFinder = new DataSetFinder(store.RootNode, "*VectorGenerator*", "*");
        }


        /// <summary>
        /// Raised by PopulateInitializationWizardAsync once the wizard steps are rebuilt. The
        /// chip's own handler responds by creating attribute bindings.
        /// </summary>
        public event EventHandler InitializationWizardPopulated;
        public string BoardName { get; set; } = string.Empty;
        public List<IIOAttributeParameter> AttributesInfo { get; set; } = new List<IIOAttributeParameter>();
        /// <summary>
        /// Keys may be attribute parameter ids without the "virtual-parameter-" prefix, or
        /// parameter names. GetAttributeFriendlyName tries the ids first, then the names.
        /// </summary>
        public virtual Dictionary<string, string> AttributeFriendlyNames { get; } = new Dictionary<string, string>();
        public virtual Dictionary<string, string[]> AttributeEnumerationElements { get; } = new Dictionary<string, string[]>();

        public virtual Dictionary<string, string[]> DeviceAttributeEnumerationElements { get; } = new Dictionary<string, string[]>();
        /// <summary>
        /// The default accepts every attribute. Overrides can narrow which attributes
        /// CreateAttributeParameters turns into wizard parameters.
        /// </summary>
        public virtual Func<IIOAttribute, bool> AttributeFilter { get; } = attr => true;
        /// <summary>
        /// Attribute ids listed here keep a normal editor even when their string enumeration has
        /// exactly one element, instead of becoming a button.
        /// </summary>
        public virtual List<string> ButtonAttributeFilterList { get; set; } = new List<string>();
        /// <summary>
        /// Names of the capture settings whose global value SetCaptureDefaults binds into each
        /// channel's own setting of the same name.
        /// </summary>
        public virtual List<string> ParametersToBindToGlobal { get; set; } = new List<string>() { "resolution", "bytespersample", "samplecount", "samplefreq", "displayunits", "updatemode" };
        public bool ShowChannelEnableCheckboxesInCapture { get; set; } = true;
        public string MissingIIODeviceWarning { get; set; } = "No IIO device found. Please ensure that the target device is connected and powered on. " +
                                "Refer to the plug-in documentation for further troubleshooting steps or report the issue to Contoso Instruments using " +
                                "the 'Report Issue' feature.";
        public ObjectStore Store { get { return this.store; } }
        public DataSetFinder DataSetFinder { get { return this.dataSetFinder; } }
        public virtual Dictionary<DeviceDataSource, SeriesItemSelectorParameter> VectorSelectorLookup { get => vectorSelectorLookup; set => vectorSelectorLookup = value; }
        /// <summary>
        /// Null until RecreateAttributeWizard assigns ContextInformation.
        /// </summary>
        public Dictionary<string, string> ContextAttributes => this.ContextInformation?.Attributes;
        public IIOContext ContextInformation { get; set; }
        public bool AttributeWizardChannelSelectEnabled { get; set; }
        /// <summary>
        /// Null when no context is set or when no device name matches BoardName.
        /// PopulateInitializationWizard then shows the missing-device step, while GetChannel and
        /// CreateVectorGenParameters need a matched device.
        /// </summary>
        public IIODevice DeviceInfo => this.ContextInformation?.Devices.FirstOrDefault(d => d.Name.EqualsOrdinal(this.BoardName, true));
        public AttributeController AttributeController { get; set; }
        /// <summary>
        /// Created only when the device exposes a "direct_reg_access" debug attribute.
        /// ResetIIOParameters removes its four parameters before the next build.
        /// </summary>
        public IIORegisterDebugger RegisterDebugger { get; private set; }
        public bool DoFullInitWizardRefresh { get; set; }

        /// <summary>
        /// Re-runs the initialization wizard controller's action against its current view model, so
        /// the shown attribute values are refreshed. It throws when there is no initialization
        /// wizard, and it only logs when the view model has not been created yet.
        /// </summary>
        public virtual void RefreshInitializationWizardParameters()
        {
            Wizard initWiz = Wizards.FirstOrDefault(wiz => wiz.IsInitializationWizard) ?? throw new InvalidOperationException("Could not find the Attribute Wizard");
            WizardViewModel vm = (initWiz.Controller as IHasWizardViewModel)?.WizardViewModel;

            if (vm != null)
            {
                initWiz.Controller.ExecuteWizardAction(vm);
            }
            else
            {
                TraceLogger.WriteLine("Failed to refresh wizard attributes. WizardViewModel for the attributes wizard was not initialized.");
            }
        }

        public virtual void SetUpChannels()
        {
            if (!this.haveChannelsBeenInitialized)
            {
                // Only buffered channels become data sources, and a null or empty channel name
                // falls back to the channel ID. For example, Name "" with ID "voltage0" and Index
                // 0 gives a source named "voltage0" with index 0. A null DeviceInfo yields no
                // sources.
                DeviceDataSource[] channels = CreateChannelDataSources(this.DeviceInfo?.Channels.Where(ch => ch.IsBuffered).Select(ch => ((ch.Name ?? string.Empty).Length > 0 ? ch.Name : ch.ID, ch.Index)) ?? Enumerable.Empty<(string Name, int Index)>())?.ToArray() ?? new DeviceDataSource[0];

                if (channels.Any())
                {
                    this.InitializeChannels(channels);
                }

                // The flag is set even when no channels were found, so later calls skip creation
                // whatever DeviceInfo then holds.
                this.haveChannelsBeenInitialized = true;
            }
            // Runs on every call. It rebuilds the global-to-channel bindings and adds
            // channel-enable steps to any capture wizard that lacks them.
            this.SetCaptureDefaults();
            this.TryAddChannelEnableToCaptureWizard();
        }

        public IIOChannel GetChannel(string deviceDataSourceName)
        {
            // Uses the same name-or-ID rule as SetUpChannels, so a data source name maps back to
            // its IIO channel. It returns null when nothing matches and needs DeviceInfo to be
            // non-null.
            return this.DeviceInfo.Channels.FirstOrDefault(ch => string.IsNullOrEmpty(ch.Name) ? ch.ID.EqualsOrdinal(deviceDataSourceName) : ch.Name.EqualsOrdinal(deviceDataSourceName));
        }

        internal void PopulateInitializationWizardAsync()
        {
            // Runs on the calling thread. The event is raised only after the attribute parameters
            // exist, so the bindings created by the handler can find them.
            this.PopulateInitializationWizard();
            new EventArgs().Raise(this, ref this.InitializationWizardPopulated);
        }

        public virtual void PopulateInitializationWizard()
        {
            // Removing the previous build's parameters and clearing the wizard's steps makes
            // repeated calls rebuild from scratch rather than append.
            this.ResetIIOParameters();

            Wizard wizard = GetInitWizard();

            // Without a matching device, the wizard gets one read-only text step holding the
            // warning, plus an optional message box, and the method returns before any attribute
            // steps are made.
            if (this.DeviceInfo == null)
            {
                this.parameterSupport.CreateStringParameter("missing_iio_device", this.MissingIIODeviceWarning);

                WizardStepParameter missingParameterStepParam = new WizardStepParameter(this.Parameters.FindVirtualParameter<string>("missing_iio_device").UniqueId, -1, false, true, string.Empty, "Missing Device", Widgets.TextBox.ToString(), string.Empty, Units.None.ToString(), Prefixes.None.ToString(), false);

                wizard.Steps.Add(new WizardStep("Device Status", StepExpandedPreference.Expanded, string.Empty, missingParameterStepParam));
                if (this.messageBox != null)
                {
                    MessageBoxParameters mbp = new MessageBoxParameters(this.MissingIIODeviceWarning, "IIO Device Not Found", MessageBoxButton.Ok, MessageBoxImage.Warning);

                    this.messageBox.ShowMessageBox(mbp);
                }
                // The view models are updated and the controller is reinitialized only when a view
                // model already exists.
                if ((wizard.Controller as IHasWizardViewModel)?.WizardViewModel != null)
                {
                    wizard.UpdateWizardViewModels();
                    wizard.GetWizardController().Initialize(wizard.GetWizardViewModel());
                }
                return;
            }
            else
            {
                // Device, channel and debug attributes all go through CreateAttributeParameters,
                // which also records each one in AttributesInfo and InternalParameters.
                IEnumerable<WizardStepParameter> deviceAttributeParameters = this.CreateAttributeParameters(this.DeviceInfo.Attributes);
                // Channels with no usable attributes are dropped here. They therefore get neither
                // a wizard step nor an entry in the channel select list.
                List<(string ChannelName, int ChannelIndex, IEnumerable<WizardStepParameter> ChannelAttributeParameters)> channelAttributeParameters = this.DeviceInfo.Channels.Select(ch =>
                  {
                      var channelName = (!string.IsNullOrEmpty(ch.Name) ? ch.Name : ch.ID);
                      return (ChannelName: channelName, ChannelIndex: ch.Index, ChannelAttributeParameters: CreateAttributeParameters(ch.Attributes));
                  })
                                                                                                            .Where(ch => ch.ChannelAttributeParameters.Any())
                                                                                                            .ToList();
                // "direct_reg_access" is left out here because it is handled by the register
                // debugger step further down.
                IEnumerable<WizardStepParameter> debugAttributeParameters = this.CreateAttributeParameters(this.DeviceInfo.DebugAttributes.Where(a => !a.Name.EqualsOrdinal("direct_reg_access")));
                // Falls back to BoardName for the step title when the device has no label.
                string deviceLabel = (!string.IsNullOrEmpty(this.DeviceInfo.Label)) ? this.DeviceInfo.Label : this.BoardName;

                wizard.Steps.Add(new WizardStep($"Device {deviceLabel} Attributes", StepExpandedPreference.Expanded, string.Empty, deviceAttributeParameters.ToArray()));

                IEnumerable<WizardStep> channelWizSteps = Enumerable.Empty<WizardStep>();
                // When enabled, one combo box picks a channel and only that channel's attribute
                // step is visible. Otherwise every channel step is shown at once.
                if (AttributeWizardChannelSelectEnabled)
                {
                    var channelSelectParameter = this.Parameters.FindVirtualParameter<int>("attributeWizardChannelSelect");
                    if (channelSelectParameter == null)
                    {
                        // Each enumeration element pairs a channel name with its channel index, so
                        // the parameter's Data holds the selected channel index.
                        this.parameterSupport.CreateIntegerParameter("attributeWizardChannelSelect", 0, new VirtualEnumerationValidator<int>(channelAttributeParameters.Select(c => new EnumerationElement<int>(c.ChannelName, c.ChannelIndex))), Widgets.ComboBox);
                        channelSelectParameter = this.Parameters.FindVirtualParameter<int>("attributeWizardChannelSelect");
                    }
                    WizardStepParameter chanelSelectStepParameter = new WizardStepParameter(channelSelectParameter.UniqueId, -1, false, true, string.Empty, "Channel Select", string.Empty, ((int)Widgets.ComboBox).ToString(), string.Empty, string.Empty, true);
                    wizard.Steps.Add(new WizardStep("Channel Select", StepExpandedPreference.Expanded, string.Empty, new[] { chanelSelectStepParameter }));

                    List<WizardStep> steps = new List<WizardStep>();

                    channelAttributeParameters.ForEach(ch =>
                    {
                        // A visibility parameter is created for each channel index that has none
                        // yet. They are keyed by channel index, so a later rebuild of
                        // the wizard reuses them instead of adding duplicate keys.
                        if (!this.wizardStepIsVisibleParameters.ContainsKey(ch.ChannelIndex))
                        {
                            // The flag's id is built from the channel name, while the dictionary
                            // is keyed by channel index.
                            var wizardStepIsVisibleParameterId = $"wizardStepIsVisible_{ch.ChannelName}";
                            if (this.Parameters.FindVirtualParameter<bool>(wizardStepIsVisibleParameterId) == null)
                            {
                                this.parameterSupport.CreateBooleanParameter(wizardStepIsVisibleParameterId, false);
                            }
                            this.wizardStepIsVisibleParameters.Add(ch.ChannelIndex, this.Parameters.FindVirtualParameter<bool>(wizardStepIsVisibleParameterId));
                        }
                        // This lookup always succeeds, because the block above has just ensured
                        // the key exists.
                        this.wizardStepIsVisibleParameters.TryGetValue(ch.ChannelIndex, out var wizardStepIsVisibleParameter);


                        // Passing the flag's UniqueId as the step's visibility id ties the step to
                        // that channel's boolean.
                        var channelWizStep = new WizardStep($"Channel {ch.ChannelName} Attributes", StepExpandedPreference.Expanded, wizardStepIsVisibleParameter.UniqueId, ch.ChannelAttributeParameters.ToArray());
                        steps.Add(channelWizStep);
                    });
                    channelWizSteps = steps;

                    if (this.attributeWizardChannelStepVisibleBinding is null)
                    {
                        // The binding's source is the channel select parameter and its targets are
                        // all the visibility flags. For example, with channels 0, 1 and 2 and
                        // selection 1, only flag 1 becomes true.
                        this.attributeWizardChannelStepVisibleBinding = this.InternalParameterBindings.CreateBinding(
                            this.wizardStepIsVisibleParameters.Values,
                            new IDeviceParameter[] { channelSelectParameter },
                            new ActionConverter((p, c) =>
                            {
                                int selectedChannel = channelSelectParameter.Data;
                                foreach (var kvp in this.wizardStepIsVisibleParameters)
                                {
                                    kvp.Value.Data = kvp.Key == selectedChannel;
                                }
                            }));
                    }
                    // Refreshing applies the converter right away, so the step visibility matches
                    // the current selection.
                    this.InternalParameterBindings.RefreshBindings();
                }
                else
                {
                    channelWizSteps = channelAttributeParameters.Select(ch =>
                    {
                        return new WizardStep($"Channel {ch.ChannelName} Attributes", StepExpandedPreference.Expanded, string.Empty, ch.ChannelAttributeParameters.ToArray());
                    }).ToList();
                }


                wizard.Steps.AddRange(channelWizSteps);



                // The debug step is added only when at least one debug attribute produced a
                // parameter.
                if (debugAttributeParameters.Any())
                {
                    wizard.Steps.Add(new WizardStep("Debug Attributes", StepExpandedPreference.Expanded, string.Empty, debugAttributeParameters.ToArray()));
                }

                // The register debugger step is added last and is kept in RegisterDebugger so its
                // parameters can be removed on the next rebuild.
                if (this.DeviceInfo.DebugAttributes.Any(d => d.Name.EqualsOrdinal("direct_reg_access")))
                {
                    this.RegisterDebugger = new IIORegisterDebugger(this, this.parameterSupport);
                    wizard.Steps.Add(this.RegisterDebugger.CreateWizardStep());
                }
            }

            if ((wizard.Controller as IHasWizardViewModel)?.WizardViewModel != null)
            {
                wizard.UpdateWizardViewModels();
                wizard.GetWizardController().Initialize(wizard.GetWizardViewModel());
            }
        }

        /// <summary>
        /// Recreates every attribute-driven binding from scratch. It releases the previous ones,
        /// links sampling_frequency to samplefreq and per-channel scale and offset to display
        /// settings, adds the timeout binding, then refreshes all bindings.
        /// </summary>
        public virtual void CreateAttributeBindings()
        {
            //Bind sampling_frequency to samplefreq if available.
            if (this.attributeBindingList.Any())
            {
                foreach (var attrBind in this.attributeBindingList)
                {
                    this.InternalParameterBindings.ReleaseBinding(attrBind);
                }
                this.attributeBindingList.Clear();
            }
            if (base.Parameters.TryGetParameter($"virtual-parameter-sampling_frequency", out IDeviceParameter samplefreqParameter))
            {
                // The attribute's string value is parsed as a decimal into samplefreq. For
                // example, "1000000" becomes 1000000M.
                DeviceParameterBinding binding = this.InternalParameterBindings.CreateBinding(base.Parameters[$"virtual-parameter-samplefreq"], samplefreqParameter, new ActionConverter((p, c) =>
                {
                    c.SetData("virtual-parameter-samplefreq", decimal.Parse(p.GetData<string>(samplefreqParameter.UniqueId)));
                }));
                this.attributeBindingList.Add(binding);

                //Hide Sample Frequency from Stream Wizard as it is IIO Managed.
                this.Wizards.OfType<DataCaptureWizard>().SelectMany(w => w.Steps.SelectMany(s => s.Parameters.Where(p => p.Id.EqualsOrdinal($"virtual-parameter-samplefreq")))).ForEach(p => p.IsEnabled = false);

                // Seeds the global sample frequency from the attribute's current value. A value
                // that does not parse as a decimal leaves the setting unchanged.
                if (decimal.TryParse(samplefreqParameter.Data.ToString(), out decimal freq))
                {
                    this.GlobalCaptureSettings.SampleFrequencyHz = freq;
                }
            }

            if (this.Channels?.Any() == true)
            {
                foreach (var channel in this.Channels)
                {
                    // A channel's "<name>_scale" attribute is read as a string and divided by 1000
                    // into DisplayScale. For example, "0.5" becomes 0.0005.
                    if (base.Parameters.TryGetParameter($"virtual-parameter-{channel.Name}_scale", out IDeviceParameter voltage_scale))
                    {
                        DeviceParameterBinding binding = this.InternalParameterBindings.CreateBinding(voltage_scale, voltage_scale, new ActionConverter((p, c) =>
                        {
                            channel.CaptureSettings.DisplayScale = (double.Parse((string)voltage_scale.Data) / 1000d);
                        }));
                        this.attributeBindingList.Add(binding);
                    }

                    if (base.Parameters.TryGetParameter($"virtual-parameter-{channel.Name}_offset", out IDeviceParameter voltage_offset))
                    {
                        // The binding listens to both offset and scale, so DisplayOffset is
                        // recomputed when either changes. For example, offset "100" with
                        // DisplayScale 0.0005 gives 0.05.
                        DeviceParameterBinding binding = this.InternalParameterBindings.CreateBinding(voltage_offset, new IDeviceParameter[] { voltage_offset, voltage_scale }, new ActionConverter((p, c) =>
                        {
                            channel.CaptureSettings.DisplayOffset = double.Parse((string)voltage_offset.Data) * channel.CaptureSettings.DisplayScale;
                        }));
                        this.attributeBindingList.Add(binding);
                    }
                }
            }

            // The timeout binding goes into the same list, so it is released together with the
            // attribute bindings on the next call.
            this.CreateTimeoutBinding();

            this.InternalParameterBindings.RefreshBindings();
        }

        public void SetTimeout(uint timeout)
        {
            // Looks up the SetTimeout protocol handler, sets its TimeoutMs, executes it through
            // the transaction manager, then calls TryThrow on it. It throws
            // InvalidOperationException when the handler is not registered.
            if (this.TryLookupHandler(SupportedIIOHandlers.SetTimeout, out ProtocolHandler handler))
            {
                handler.TryConfigure<SetTimeoutHandler>(h =>
                {
                    h.TimeoutMs = timeout;
                });

                TransactionManager.ExecuteTransaction(handler);
                handler.TryThrow();
            }
            else
            {
                throw new InvalidOperationException("Could not resolve the IIOSetContextTimeout handler");
            }
        }

        public virtual void CreateVectorGenParameters()
        {
            // All vector-generator setup is skipped when the host application's product name
            // matches this fixed name, compared with the ignore-case flag set.
            if (RuntimeEnvironment.ApplicationProductName.EqualsOrdinal("DeviceViewDesigner", true))
            {
                return;
            }

            // Buffered output channels are matched to data sources whose ChannelId equals the IIO
            // channel index.
            var vectorChannels = this.DeviceInfo.Channels.Where(ch => ch.IsBuffered && ch.IsOutput).Select(ch =>
            {
                return this.Channels.FirstOrDefault(c => c.ChannelId == ch.Index);
            });

            // Each selector looks for "RawSamples" series through dataSetFinder. This requires the
            // store constructor, since the finder is set only there.
            this.vectorSelectorLookup = vectorChannels.ToDictionary(ch => ch, ch => new SeriesItemSelectorParameter($"{ch.Name} Data", ch.Name ?? string.Empty, string.Empty, "RawSamples", dataSetFinder));
            this.InternalParameters.AddRange(this.vectorSelectorLookup.Values);

            this.vectorSelectorLookup.ForEach(item =>
            {
                var isEnabledParameter = item.Key.ActiveCaptureSettings.FindVirtualParameter<bool>($"ch{item.Key.ChannelId}-isenabled", true);
                // A channel counts as enabled exactly while its selector holds a non-empty value.
                // Clearing the selection disables the channel.
                this.bindingSupport.CreateActionBinding(isEnabledParameter, item.Value, () =>
                {
                    isEnabledParameter.Data = !string.IsNullOrEmpty(item.Value.Data);
                }, null);
            });

            // The order is needed: the wizard and the overrides both read vectorSelectorLookup,
            // and the default vector is created last.
            this.PopulateWaveformGenWizard();
            this.ApplyVectorGeneratorOverrides();
            this.CreateDefaultVector();
        }

        public virtual void PopulateWaveformGenWizard()
        {
            var wiz = GetTxWizard();
            // Removing the wizard before AddWizard at the end means it is registered once, whether
            // it was found or newly created.
            this.RemoveWizard(wiz.Id);

            // Each vector selector becomes a SeriesItemSelector entry whose visibility follows the
            // showattributestep parameter.
            IEnumerable<WizardStepParameter> stepParams = this.vectorSelectorLookup.Values.Select(s => new WizardStepParameter(s.UniqueId, -1, false, true, "virtual-parameter-showattributestep", string.Empty, "SeriesItemSelector", string.Empty, string.Empty, string.Empty, true));
            wiz.Steps.Add(new WizardStep("Channels", StepExpandedPreference.Expanded, string.Empty, stepParams.ToArray()));

            CustomWizardButton previewButton = new CustomWizardButton("Preview", string.Empty, false, false) { ActionSequenceName = "@PreviewVectorsSequence" };
            CustomWizardButton generateButton = new CustomWizardButton("Generate", string.Empty, false, false) { ActionSequenceName = "@RunWaveformGenSequence" };

            // The primary buttons run the preview and generate action sequences, and the secondary
            // button runs the vectors sequence.
            wiz.PrimaryWizardButtons = new List<CustomWizardButton>() { previewButton, generateButton };

            CustomWizardButton vectorButton = new CustomWizardButton("Generate Vectors...", string.Empty, false, false) { ActionSequenceName = "@GoToVectorsSequence" };
            wiz.SecondaryWizardButtons = new List<CustomWizardButton>() { vectorButton };

            if ((wiz.Controller as IHasWizardViewModel)?.WizardViewModel != null)
            {
                wiz.UpdateWizardViewModels();
                wiz.GetWizardController().Initialize(wiz.GetWizardViewModel());
            }

            this.AddWizard(wiz);
        }

        protected override void InitializeCaptureParameters()
        {
            // The fixed virtual parameters are created before the capture controller, and the
            // bindings are refreshed so they take effect.
            this.parameterSupport.CreateBooleanParameter("showattributestep", true);
            this.parameterSupport.CreateBooleanParameter("datacaptureavailable", false);
            this.parameterSupport.CreateBooleanParameter("registercontrolavailable", true);
            // The register value parameters accept 0 to int.MaxValue in steps of 1.
            this.parameterSupport.CreateIntegerParameter("registervalueread", 0, new VirtualRangeValidator<int>(0, int.MaxValue, 1), Widgets.TextBlock);
            this.parameterSupport.CreateIntegerParameter("registeraddresswrite", 0, new VirtualRangeValidator<int>(0, int.MaxValue, 1), Widgets.NumericUpDown);
            this.parameterSupport.CreateIntegerParameter("registervaluewrite", 0, new VirtualRangeValidator<int>(0, int.MaxValue, 1), Widgets.NumericUpDown);
            this.parameterSupport.CreateIntegerParameter("maxbuffersize", 500000);


            this.InternalParameterBindings.RefreshBindings();

            // The IIO capture controller is given a multi-channel demuxer over this chip.
            var controller = new IIODataCaptureController(this, new StandardMultiChannelDemuxer(this));
            InitializeCaptureController(controller);
        }


        private void OnInitializationWizardPopulated(object sender, EventArgs e)
        {
            this.CreateAttributeBindings();
        }

        private Wizard GetInitWizard()
        {
            // An existing initialization wizard is reused with its steps cleared. Otherwise a new
            // one is created with an InitializationWizardController and registered.
            Wizard guru = Wizards.FirstOrDefault(wiz => wiz.IsInitializationWizard);

            if (guru != null)
            {
                guru.Steps.Clear();
                return guru;
            }
            else
            {
                guru = new Wizard("initwizard", "Initial Configuration", 432, WizardNavigationSequence.Random, true, Enumerable.Empty<WizardStep>().ToArray())
                {
                    Controller = new InitializationWizardController()
                };
                this.AddWizard(guru);
                return guru;
            }
        }

        protected virtual IEnumerable<WizardStepParameter> CreateAttributeParameters(IEnumerable<IIOAttribute> attributes)
        {
            // Attributes rejected by AttributeFilter, names ending in "_available", and "label"
            // never become parameters.
            var filteredAttributes = attributes.Where(attr => this.AttributeFilter(attr) && !attr.Name.EndsWithOrdinal("_available") && !attr.Name.EqualsOrdinal("label"));
            List<WizardStepParameter> parameters = new List<WizardStepParameter>();

            foreach (var attr in filteredAttributes)
            {
                IIOAttributeParameter parameter;
                // An attribute whose info generation throws is logged and skipped, so one bad
                // attribute does not stop the rest.
                try
                {
                    parameter = this.AttributeController.GenerateAttributeInfo(attr);
                }
                catch
                {
                    TraceLogger.WriteLine("Failed to create Attribute Info for " + attr.Name);
                    continue;
                }

                // Attributes whose generated Data is null are dropped. The rest are recorded in
                // AttributesInfo so ResetIIOParameters can remove them later.
                if (parameter.Data != null)
                {
                    this.AttributesInfo.Add(parameter);
                    this.InternalParameters.Add(parameter);
                    parameters.Add(this.GenerateWizardStepParameter(parameter));
                }

            }

            return parameters;
        }

        protected virtual WizardStepParameter GenerateWizardStepParameter(IIOAttributeParameter parameter)
        {
            var friendlyName = this.GetAttributeFriendlyName(parameter);
            // A string enumeration with exactly one element becomes a button, unless
            // ButtonAttributeFilterList lists its id. Underscores in the button label become
            // hyphens, so "calib_mode" shows as "calib-mode".
            if (parameter.Validator is VirtualEnumerationValidator<string> validator && validator.Elements.Count() == 1 && !ButtonAttributeFilterList.Contains(parameter.UniqueId))
            {
                IIOAttributeButtonParameter buttonParam = new IIOAttributeButtonParameter(parameter);
                this.InternalParameters.Add(buttonParam);
                return new WizardStepParameter(buttonParam.UniqueId, -1, false, true, "virtual-parameter-showattributestep", friendlyName.Replace('_', '-'), nameof(Widgets.Button), string.Empty, Units.None.ToString(), Prefixes.None.ToString(), false);
            }
            else
            {
                // All other attributes use the attribute parameter itself, with a null widget
                // string.
                return new WizardStepParameter(parameter.UniqueId, -1, false, true, "virtual-parameter-showattributestep", friendlyName, null, string.Empty, Units.None.ToString(), Prefixes.None.ToString(), true);
            }
        }

        protected virtual IEnumerable<DeviceDataSource> CreateChannelDataSources(IEnumerable<(string Name, int Index)> channelNameIndexKvp)
        {
            // Each name and index pair becomes a DeviceDataSource with fresh, empty meta
            // information.
            return channelNameIndexKvp.Select(ch => new DeviceDataSource(this, new DataMetaInformation(), ch.Index, ch.Name));
        }

        protected virtual void SetCaptureDefaults()
        {
            if (this.captureBindingList.Any())
            {
                foreach (var binding in this.captureBindingList)
                {
                    this.InternalParameterBindings.ReleaseBinding(binding);
                }
                this.captureBindingList.Clear();
            }

            // Channels use their own capture settings. Global values reach them only through the
            // bindings made below.
            this.ChannelConfiguration.UseGlobalCaptureParameters = false;
            this.ChannelConfiguration.SetDefaultValue("virtual-parameter-useglobalcaptureparameters", false);

            // Resolution defaults to the widest channel's bit count, and bytes per sample to the
            // largest storage length divided by 8. For example, lengths 16 and 32 give 4. Without
            // device info the defaults are 16 and 4.
            var maxResolution = (int)(this.DeviceInfo?.Channels?.Select(c => c?.DataFormat.Bits).Max() ?? 16);
            var maxBytesPerSample = (int)((this.DeviceInfo?.Channels?.Select(c => c?.DataFormat.Length).Max() / 8) ?? 4);

            if (this.Channels.AnyOrDefault())
            {
                foreach (var ch in this.Channels)
                {
                    foreach (var parameter in this.ParametersToBindToGlobal)
                    {
                        var global = this.GlobalCaptureSettings[parameter];
                        // For each name in ParametersToBindToGlobal, a binding copies the global
                        // value into the channel parameter on change. SetParameterValue ignores
                        // values whose type does not match.
                        if (base.Parameters.TryGetParameter(ch.CaptureSettings[parameter].UniqueId, out IDeviceParameter channelParameter))
                        {
                            DeviceParameterBinding binding = this.InternalParameterBindings.CreateBinding(channelParameter, global, new ActionConverter((p, c) =>
                            {
                                this.SetParameterValue(channelParameter, global.Data);
                            }));
                            this.captureBindingList.Add(binding);
                        }
                    }

                    var channelInfo = this.GetChannel(ch.Name);
                    // The device's scale becomes the default display scale only when it is
                    // positive.
                    var scale = channelInfo?.DataFormat.Scale ?? 0;
                    if (scale > 0)
                    {
                        ch.CaptureSettings.SetDefaultValue("displayscale", scale);
                    }

                    // Signed channels, and channels with no IIO info, get encoding 2. Unsigned
                    // channels get 0.
                    var encoding = (channelInfo?.DataFormat.IsSigned ?? true) ? 2 : 0;
                    ch.CaptureSettings.SetDefaultValue("encoding", encoding);
                    //Disable offsets
                    ch.CaptureSettings.SetDefaultValue("displayoffset", 0.0d);
                }
            }


            if (maxResolution > 0)
            {
                this.GlobalCaptureSettings.SetDefaultValue("resolution", maxResolution);
            }

            if (maxBytesPerSample > 0)
            {
                this.GlobalCaptureSettings.SetDefaultValue("bytespersample", maxBytesPerSample);
            }
            // The remaining global defaults are fixed: disabled, 65536 samples, 5000 Hz, volts,
            // refresh mode.
            this.GlobalCaptureSettings.SetDefaultValue("isenabled", false);
            this.GlobalCaptureSettings.SetDefaultValue("samplecount", 65536);
            this.GlobalCaptureSettings.SetDefaultValue("samplefreq", 5000M);
            this.GlobalCaptureSettings.SetDefaultValue("displayunits", Units.Volts);
            this.GlobalCaptureSettings.SetDefaultValue("updatemode", CaptureUpdateMode.Refresh);
        }

        protected virtual void CreateTimeoutBinding()
        {
            var sampleFreqParameter = this.Parameters.FindVirtualParameter<decimal>("samplefreq", false);
            var sampleCountParameter = this.Parameters.FindVirtualParameter<System.Numerics.BigInteger>("samplecount", false);

            var binding = this.InternalParameterBindings.CreateBinding(sampleFreqParameter, new IDeviceParameter[] { sampleFreqParameter, sampleCountParameter }, new ActionConverter((p, c) =>
            {
                // Computes (samplecount / samplefreq) × channel count + 0.1, then multiplies by
                // 1000 and truncates. For example, 65536 samples at 5000 with 2 channels gives
                // 13.1072 × 2 + 0.1 = 26.3144, sent as 26314.
                decimal sampleRateMs = (((uint)sampleCountParameter.Data / sampleFreqParameter.Data) * this.ChannelConfiguration.Count()) + 0.1M;

                SetTimeout((uint)(sampleRateMs * 1000));
            }));
            this.attributeBindingList.Add(binding);
        }

        protected void ResetIIOParameters()
        {
            // Each attribute's parameter and any "_button" twin made by
            // GenerateWizardStepParameter are removed before AttributesInfo is cleared.
            this.AttributesInfo.ForEach(a =>
            {
                this.InternalParameters.Remove(a.UniqueId);
                this.InternalParameters.Remove(a.UniqueId + "_button");
            });
            this.AttributesInfo.Clear();

            if (this.RegisterDebugger != null)
            {
                // The register debugger's four parameters are removed, but the RegisterDebugger
                // reference itself is kept.
                this.InternalParameters.Remove(RegisterDebugger.DebugReadActionParameter?.UniqueId);
                this.InternalParameters.Remove(RegisterDebugger.DebugWriteActionParameter?.UniqueId);
                this.InternalParameters.Remove(RegisterDebugger.DebugRegisterAddressParameter?.UniqueId);
                this.InternalParameters.Remove(RegisterDebugger.DebugRegisterValueParameter?.UniqueId);
            }
        }

        protected virtual void ApplyVectorGeneratorOverrides()
        {
            // One transaction object is reused: its properties are reset before each execution to
            // add one override at a time, and the overrides are applied together afterwards.
            var addVectorParameterOverride = TransactionManager.TransactionBroker.Create<Transaction>("VectorGenerator.AddVectorParameterOverride");
            addVectorParameterOverride.SetScriptableProperties($"ParameterName=Amplitude Control, ParameterValue=V");
            TransactionManager.ExecuteTransaction(addVectorParameterOverride);
            addVectorParameterOverride.SetScriptableProperties($"ParameterName=Minimize Record Length, ParameterValue=True");
            TransactionManager.ExecuteTransaction(addVectorParameterOverride);
            addVectorParameterOverride.SetScriptableProperties($"ParameterName=Quantize Data, ParameterValue=False");
            TransactionManager.ExecuteTransaction(addVectorParameterOverride);
            addVectorParameterOverride.SetScriptableProperties($"ParameterName=Allow even cycle count, ParameterValue=False");
            TransactionManager.ExecuteTransaction(addVectorParameterOverride);
            addVectorParameterOverride.SetScriptableProperties($"ParameterName=Generate Complex Data, ParameterValue=False");
            TransactionManager.ExecuteTransaction(addVectorParameterOverride);

            if (base.Parameters.TryGetParameter($"virtual-parameter-resolution", out IDeviceParameter resolutionParameter))
            {
                // The chip's resolution is passed to the vector generator as a double.
                var resolution = Convert.ToInt32(resolutionParameter.Data);
                addVectorParameterOverride.SetScriptableProperties($"ParameterName=Resolution, ParameterValue={Convert.ToDouble(resolution)}");
                TransactionManager.ExecuteTransaction(addVectorParameterOverride);
            }

            var applyVectorParameterOverrides = TransactionManager.TransactionBroker.Create<Transaction>("VectorGenerator.ApplyVectorParameterOverrides");
            TransactionManager.ExecuteTransaction(applyVectorParameterOverrides);


            if (base.Parameters.TryGetParameter($"virtual-parameter-sampling_frequency", out IDeviceParameter samplefreqParameter))
            {
                // Reads the "ch<ChannelId>-isenabled" flag of every output channel in the vector
                // lookup.
                var enabledParameters = this.vectorSelectorLookup.Keys.Select(ch => this.Parameters.FindVirtualParameter<bool>($"ch{ch.ChannelId}-isenabled", false));

                var bindingParams = Enumerable.Append(enabledParameters, samplefreqParameter);

                // Frequency and enabled flags serve as both sources and targets, so a change to
                // any of them reruns the converter.
                this.bindingSupport.CreateBinding(bindingParams, bindingParams, new ActionConverter((p, c) =>
                {
                    int enabledChannelCount = enabledParameters.Where(en => en.Data).Count();

                    // The data rate is the frequency divided by the number of enabled channels, or
                    // the full frequency when none are enabled. For example, "1000000" with 2
                    // enabled channels gives 500000.
                    var dataRate = Convert.ToDouble(p.GetData<string>(samplefreqParameter.UniqueId)) / (enabledChannelCount == 0 ? 1 : enabledChannelCount);
                    addVectorParameterOverride.SetScriptableProperties($"ParameterName=Data Rate, ParameterValue=" + dataRate.ToString());
                    TransactionManager.ExecuteTransaction(addVectorParameterOverride);

                    TransactionManager.ExecuteTransaction(applyVectorParameterOverrides);
                }));
            }
            this.InternalParameterBindings.RefreshBindings();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removes the handler added in the constructors.
            this.InitializationWizardPopulated -= this.OnInitializationWizardPopulated;
        }

        protected virtual void CreateDefaultVector()
        {
            var vectorExtensionIdsTransaction = TransactionManager.TransactionBroker.Create<Transaction>("VectorGenerator.ListVectorExtensionIds") as ITransactionResult<IEnumerable<string>>;
            var availableVectorExtensionIds = vectorExtensionIdsTransaction?.Result;

            // Adds a single-tone vector named DefaultSingleTone. The parameters below are then set
            // on the store node VectorGenerator/DefaultSingleTone, which requires the store
            // constructor.
            var addVectorTransaction = TransactionManager.TransactionBroker.Create<Transaction>("VectorGenerator.AddVector");
            addVectorTransaction.SetScriptableProperties("VectorExtensionId=Common.SingleToneVector, VectorName=DefaultSingleTone");
            TransactionManager.ExecuteTransaction(addVectorTransaction);

            var setStringEnumTransaction = TransactionManager.TransactionBroker.Create<SetStringEnumParameterTransaction>();
            var setParameterTransaction = TransactionManager.TransactionBroker.Create<SetDoubleParameterTransaction>();
            var setIntEnumTransaction = TransactionManager.TransactionBroker.Create<SetIntEnumParameterTransaction>();
            var setBoolTransaction = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();

            var vectorContext = this.store.RootNode.GetChild("VectorGenerator").GetChild("DefaultSingleTone");

            // The same double-parameter transaction is reused for frequency 500, peak-to-peak 2.5
            // and offset 1.25, with ParameterId and Data changed before each execution.
            setParameterTransaction.Context = vectorContext;
            setParameterTransaction.ParameterId = "Desired Frequency";
            setParameterTransaction.Data = 500; //Hz
            TransactionManager.ExecuteTransaction(setParameterTransaction);

            setParameterTransaction.ParameterId = "Peak To Peak Amplitude";
            setParameterTransaction.Data = 2.5;
            TransactionManager.ExecuteTransaction(setParameterTransaction);

            setParameterTransaction.ParameterId = "Offset";
            setParameterTransaction.Data = 1.25;
            TransactionManager.ExecuteTransaction(setParameterTransaction);

            vectorContext = this.store.RootNode.GetChild("VectorGenerator").GetChild("DefaultSingleTone");


            setBoolTransaction.Context = vectorContext;
        }


        /// <summary>
        /// Adds one "Channel Enable" step, with a checkbox per channel bound to
        /// "ch&lt;ChannelId&gt;-isenabled", to each capture wizard that has no parameter ending in
        /// "isenabled". It returns true if any wizard gained the step, so repeated calls add
        /// nothing and return false.
        /// </summary>
        protected virtual bool TryAddChannelEnableToCaptureWizard()
        {
            bool retVal = false;
            if (this.ShowChannelEnableCheckboxesInCapture)
            {
                if (this.Wizards.OfType<DataCaptureWizard>().Any())
                {
                    foreach (var wiz in this.Wizards.OfType<DataCaptureWizard>())
                    {
                        if (!wiz.Steps.SelectMany(s => s.Parameters).Where(p => p.Id.EndsWith("isenabled")).Any())
                        {
                            var enableStepParams = this.Channels.Select(ch =>
                            {
                                return new WizardStepParameter($"ch{ch.ChannelId}-isenabled", ch.Name, Widgets.CheckBox.ToString(), false, "0");
                            });

                            wiz.Steps.Add(new WizardStep("Channel Enable", StepExpandedPreference.Expanded, string.Empty, enableStepParams.ToArray()));

                            if ((wiz.Controller as IHasWizardViewModel)?.WizardViewModel != null)
                            {
                                wiz.UpdateWizardViewModels();
                                wiz.GetWizardController().Initialize(wiz.GetWizardViewModel());
                            }
                            retVal = true;
                        }
                    }
                }
            }

            return retVal;
        }

        public virtual void RecreateAttributeWizard(IIOContext context)
        {
            // The context must be set first, because the attribute controller is built from the
            // DeviceInfo resolved from it.
            this.ContextInformation = context;
            this.AttributeController = new AttributeController(this, this.DeviceInfo);
            this.PopulateInitializationWizardAsync();
        }

        private CustomizableWizard GetTxWizard()
        {
            // Returns the existing "txWizard" with its steps cleared, or a new one that is not yet
            // registered. PopulateWaveformGenWizard registers it.
            CustomizableWizard wiz = (this.Wizards.FirstOrDefault(w => w.Id == "txWizard") as CustomizableWizard);

            if (wiz != null)
            {
                wiz.Steps.Clear();
                return wiz;
            }

            return new CustomizableWizard("txWizard", "Vector Select", 432, WizardNavigationSequence.Random, Enumerable.Empty<WizardStep>().ToArray()) { Controller = new WaveformGenWizardController() };
        }

        private string GetAttributeFriendlyName(IDeviceParameter parameter)
        {
            // The first lookup tries the unique id with "virtual-parameter-" removed, the second
            // tries the parameter name, and the last step falls back to the name itself. For
            // example, id "virtual-parameter-raw" matches key "raw".
            var friendlyName = this.AttributeFriendlyNames.FirstOrDefault(n => parameter.UniqueId.Replace("virtual-parameter-", string.Empty).EqualsOrdinal(n.Key)).Value;

            if (!string.IsNullOrEmpty(friendlyName))
            {
                return friendlyName;
            }

            friendlyName = this.AttributeFriendlyNames.FirstOrDefault(n => parameter.Name.EqualsOrdinal(n.Key)).Value;

            if (!string.IsNullOrEmpty(friendlyName))
            {
                return friendlyName;
            }

            return parameter.Name;
        }

        private void SetParameterValue(IDeviceParameter parameter, object value)
        {
            // Assigns the value only when the parameter's type and the value's runtime type form
            // one of the pairs below. Null and any other combination are ignored, so an int value
            // for a decimal parameter changes nothing.
            if (value is null)
            {
                return;
            }

            if (parameter is IDeviceParameter<decimal> decimalParameter && value is decimal dec)
            {
                decimalParameter.Data = dec;
            }
            else if (parameter is IDeviceParameter<int> intParameter && value is int num)
            {
                intParameter.Data = num;
            }
            else if (parameter is IDeviceParameter<System.Numerics.BigInteger> bigIntParameter && value is System.Numerics.BigInteger bigNum)
            {
                bigIntParameter.Data = bigNum;
            }
            else if (parameter is IDeviceParameter<bool> boolParameter && value is bool Bool)
            {
                boolParameter.Data = Bool;
            }
            else if (parameter is IDeviceParameter<string> strParameter && value is string str)
            {
                strParameter.Data = str;
            }
            else if (parameter is IDeviceParameter<Units> unitsParameter && value is Units unit)
            {
                unitsParameter.Data = unit;
            }
            else if (parameter is IDeviceParameter<CaptureUpdateMode> captureModeParameter && value is CaptureUpdateMode mode)
            {
                captureModeParameter.Data = mode;
            }
        }
    }
}
