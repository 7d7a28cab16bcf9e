using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Data.Exceptions;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using IAnalysis = DortaTor.Csa.Evaluation.Data.Analysis.Interfaces.IAnalysis;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// Default implementation of the <see cref="IAnalysisNode"/>
    /// </summary>
    public class DataAnalysisNode : ObjectNode<IObjectNode, IObjectNode>, IComponentInfoProvider, IDataStore, IFilteringAnalysisNode, IAnalysisNode, IAnalysis, IDisposable, IXElementSerializable, IWizardDefinedNode
    {
        // A reference to the factory used to create analyzer instances
        private readonly IAnalyzerFactory factory;

        // A lookup of the analyzer IDs to their info
        private readonly StringKeyDictionary<AnalysisItem> analysisLookup = new();

        // Data analysis functionality (just the default right now)
        private readonly IAnalysisRunner analysisRunner = new StandardAnalysisRunner();

        // The data store
        private readonly DataStore store = new();

        private readonly string wizardIdBase;

        // Capture devices related to this analysis 
        private IEnumerable<IDataCaptureDevice> captureDevices;

        // The settings collection for this analysis 
        private IAnalysisSettingsSubDevice analysisSettingsSubDevice;

        private bool isDisposed;

        /// <summary>
        /// Instantiates a <see cref="DataAnalysisNode"/>
        /// </summary>
        /// <param name="factory">The workbench plug-in extension factory to use for resolving analyzer extensions defined by the plug-in</param>
        [Obsolete("Use the DataAnalysisNode constructor that accepts IDataAnalysisNodeDependencies instead.")]
        public DataAnalysisNode(IAnalyzerFactory factory)
            : this(new DataAnalysisNodeDependencies(factory))
        {
        }

        [Obsolete("Use the DataAnalysisNode constructor that accepts IDataAnalysisNodeDependencies instead.")]
        public DataAnalysisNode(IAnalyzerFactory factory, IEnumerable<IDataCaptureDevice> captureDevices)
            : this(new DataAnalysisNodeDependencies(factory, captureDevices))
        {
        }

        public DataAnalysisNode(IDataAnalysisNodeDependencies deps)
            : this(deps, "Analysis", 1)
        {
        }

        /// <summary>
        /// Instantiates a <see cref="DataAnalysisNode"/>
        /// </summary>
        public DataAnalysisNode(IDataAnalysisNodeDependencies deps, string nodeName, int nodeWeight)
        {
            // validate the inputs 
            deps.CaptureDevices.AssertNotNull(nameof(deps.CaptureDevices));
            // setup navigation control data 
            ModifiableNavigationControl.GenericViewName = nodeName;
            ModifiableNavigationControl.ViewWeight = nodeWeight;
            // set the internal properties
            factory = deps.AnalyzerFactory;
            captureDevices = deps.CaptureDevices;
            // setup the node name
            SetName(ModifiableNavigationControl.GenericViewName);
            IsDefault = deps.IsDefault;
            wizardIdBase = deps.WizardId;
            AnalysisWizardId = deps.AnalysisWizardId;
            MultiMode = deps.MultiMode;
            MultiModeOrientation = deps.MultiModeOrientation;
            ShowDefaultNavigationButton = deps.ShowDefaultNavigationButton;
            MultiModeAlwaysOn = deps.MultiModeAlwaysOn;
            HideCaptureWizard = deps.HideCaptureWizard;
            HideAnalysisWizard = deps.HideAnalysisWizard;
            ShowLegend = deps.ShowLegend;
            // apply the navigation group from the dependencies.
            NavigationControl.TreeGroupId = deps.TreeGroupId;
            // The store events are re-raised with this node as the sender, so subscribers never
            // see the inner DataStore.
            store.ActiveDataChanged += OnActiveDataChanged;
            store.HistoryChanged += OnHistoryChanged;
        }

        /// <inheritdoc />
        public event EventHandler<DataChangeEventArgs> ActiveDataChanged;

        /// <inheritdoc />
        public event EventHandler<DataChangeEventArgs> HistoryChanged;

        /// <inheritdoc />
        public DataSet ActiveData
        {
            get => store.ActiveData;
            set => store.ActiveData = value;
        }

        /// <inheritdoc />
        public IEnumerable<DataSet> History => store.History;

        /// <inheritdoc />
        public IComponentInfo Info
        {
            get
            {
                // Works only under a parent that provides component info. For example, parent ID
                // "X1" named "Foo" gives "X1.DataCapture" and "Foo Acquisition".
                if (Parent is IComponentInfoProvider provider)
                {
                    return new StandardChipInfo(
                        provider.Info.ComponentId + ".DataCapture",
                        provider.Info.Name + " Acquisition",
                        "Data Acquisition for the {0} chip".FormatCurrent(provider.Info.Name));
                }
                throw new InvalidOperationException("Cannot provide component info!");
            }
        }

        /// <inheritdoc />
        public IDataStore Store => this;

        /// <inheritdoc />
        public IAnalysisRunner Runner => analysisRunner;
                
        /// <inheritdoc />
        public IEnumerable<string> AnalyzerIds => analysisLookup.Keys;

        /// <inheritdoc />
        public IEnumerable<IDataCaptureDevice> CaptureDevices 
        {
            get
            {
                // A non-empty device list is returned as is. When it is empty, the getter still
                // returns nothing but, as a side effect, replaces Finder with a new DeviceFinder
                // on the parent each time it is read, unless the node has been disposed.
                if (captureDevices.Any())
                {
                    return captureDevices;
                }
                
                // After Dispose, captureDevices is null, so the Any() call above throws before
                // this guard is reached.
                if (!isDisposed)
                {
                    Finder?.Dispose();
                    Finder = new DeviceFinder(Parent, true);
                }

                // fall back on none..
                return Enumerable.Empty<IDataCaptureDevice>();
            }
        }

        /// <inheritdoc/>
        public IObjectNode SettingsSubDevice => analysisSettingsSubDevice;

        /// <inheritdoc />
        public string WizardId => string.IsNullOrEmpty(wizardIdBase) ? string.Empty : Name + wizardIdBase;

        /// <inheritdoc />
        public string AnalysisWizardId { get; }

        /// <inheritdoc />
        public bool IsDefault { get; }

        /// <inheritdoc />
        public bool MultiMode { get; }

        /// <inheritdoc />
        public string MultiModeOrientation { get; }
        
        /// <inheritdoc/>
        public bool MultiModeAlwaysOn { get; }

        /// <inheritdoc />
        public bool HideCaptureWizard { get; }

        /// <inheritdoc />
        public bool HideAnalysisWizard { get; }

        /// <inheritdoc />
        public DeviceFinder Finder { get; set; }

        /// <inheritdoc />
        public bool ShowLegend { get; set; }

        /// <inheritdoc />
        public virtual XElement SerializeNode()
        {
            var info = new XElement("SubDevice");
            info.SetAttributeValue("Name", Name);
            // Only children that are both IObjectNode and IXElementSerializable are written. This
            // includes the settings sub-device once it has been added.
            Children.OfType<IObjectNode>().OfType<IXElementSerializable>().ForEach(ch => { info.Add(ch.SerializeNode()); });
            return info;
        }

        /// <inheritdoc />
        public virtual void DeSerializeNode(XElement info)
        {
            if (info.Name == "SubDevice")
            {
                // Restoring only applies to an element whose Name matches this node's current name
                // exactly. An element with another tag name is ignored silently.
                if (Name.Equals(info.AttributeValue("Name", string.Empty), StringComparison.InvariantCulture))
                {
                    Children.OfType<IXElementSerializable>().ForEach(subChild =>
                    {
                        // Every XML child element is offered to every serializable child. Each
                        // child is expected to ignore elements meant for others.
                        foreach (var subDevice in info.Elements())
                        {
                            subChild.DeSerializeNode(subDevice);
                        }
                    });
                }
                else
                {
                    throw new InvalidOperationException(" Incorrect Element for Deserialization ");
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public ISampleAnalyzer GetAnalyzer(string analyzerId)
        {
            // find out the ID of the analysis to resolve
            if (!analysisLookup.TryGetValue(analyzerId, out var analysisResult))
            {
                // The lookup is keyed by the analysis ID, not by the extension ID. Two analyses
                // can share one extension with different settings.
                throw new ArgumentException("Analysis ID={0} not found in the list of available analyses for this plug-in.".FormatCurrent(analyzerId));
            }

            // step 1: get the analyzer from the extension factory given the analysis ID 
            ISampleAnalyzer analyzer = null;
            try
            {
                analyzer = factory.GetAnalyzer(analysisResult.ExtensionId);
            }
            catch (Exception e)
            {
                // If Throw does not throw, analyzer stays null and the next step fails with a null
                // reference, which is caught and reported as a configuration error.
                ResolveAnalyzerExceptionArgs.Throw("Error while factory attempted to create analyzer defined for the plug-in.", e);
            }

            // step 2: override the default settings of the analyzer with any extra modifications the plug-in needs them to be. This is optional.
            try
            {
                // The overrides are optional. With null or empty Settings the analyzer keeps its
                // factory defaults, and only the UI settings below are applied.
                if (analysisResult.Settings != null && analysisResult.Settings.Any())
                {
                    analyzer.Settings.Settings.RestoreSettings(analysisResult.Settings, analysisResult.ExtensionId + "Settings");
                    analyzer.Settings.RunIfType<IAnalyzerUISettings>(s =>
                    {
                        if (!string.IsNullOrWhiteSpace(s.IconOverride))
                        {
                            // A relative icon path is resolved against the plug-in folder of the
                            // first capture device that is also an IObjectNode. If that file is
                            // missing, the check below throws, and the catch turns it into a
                            // resolve-analyzer error.
                            s.IconOverride = Path.Combine(CaptureDevices.OfType<IObjectNode>().FirstOrDefault()?.GetPluginDir(""), s.IconOverride);
                            s.IconOverride.AssertFileExists(nameof(s.IconOverride), "The icon override file does not exist!");
                        }
                    });
                }                   
                                
                // This runs after the plug-in overrides, so the UI settings win wherever both set
                // a value.
                FastReconfigureAnalyzer(analyzerId, analyzer);
            }
            catch (Exception e)
            {
                ResolveAnalyzerExceptionArgs.Throw("Error when attempting to configure the analyzer settings defined for the plug-in.", e);
            }

            return analyzer;
        }

        public void UpdateNameFromParent()
        {
            if (Parent != null && !string.IsNullOrEmpty(Parent.Name))
            {
                // For example, parent name " Foo " gives "Foo Analysis". Unlike SetCustomNodeName,
                // this leaves the navigation view name unchanged.
                var newName = Parent.Name.Trim() + " Analysis";
                SetName(newName);
            }
        }

        public void SetCustomNodeName(string name)
        {
            ModifiableNavigationControl.GenericViewName = name;
            SetName(name);
        }

        /// <inheritdoc />
        public void ClearHistory()
        {
            store.ClearHistory();
        }

        /// <inheritdoc />
        public void Add(DataSet historyItem)
        {
            Add(historyItem, false);
        }

        /// <inheritdoc />
        public void Add(DataSet historyItem, bool replace)
        {
            store.Add(historyItem, replace);
        }

        /// <inheritdoc />
        public void Replace(DataSet oldItem, DataSet updated)
        {
            store.Replace(oldItem, updated);
        }

        /// <inheritdoc />
        public void Remove(DataSet historyItem)
        {
            store.Remove(historyItem);
        }

        /// <inheritdoc />
        public void InitializeAnalyzers(IEnumerable<AnalysisItem> analysisItems)
        {
            analysisItems.AssertNotNull(nameof(analysisItems));
            // add a new item for each analysis item 
            foreach (var analysisItem in analysisItems)
            {
                // if Id is null (no Id was defined), set an ID using the analyzer type.
                if (string.IsNullOrWhiteSpace(analysisItem.Id))
                {
                    // Without an explicit Id, the extension ID becomes the key, so two items with
                    // the same extension and no Id collide in the Add below.
                    analysisItem.Id = analysisItem.ExtensionId;
                }
                try
                {
                    // Add throws on a duplicate key. The error is wrapped with the extension ID
                    // and node name. Items added before the failing one stay in the lookup, and
                    // the settings are not initialised.
                    analysisLookup.Add(analysisItem.Id, analysisItem);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("Exception occurred adding analysis item extension ID " + analysisItem.ExtensionId + " to analysis node named " + Name + ".", e);
                }
            }
            InitializeAnalysisSettings();
        }

        /// <summary>
        /// Returns whether the given analysis is enabled or not
        /// </summary>
        /// <param name="analysisId">The unique ID (not the extension ID) of the analysis to check.</param>
        /// <returns>True if enabled, false otherwise</returns>
        public bool CheckEnabled(string analysisId)
        {
            var settings = GetSettingsFromSubDevice(analysisId);

            // A missing or unparsable "IsEnabled" value counts as enabled. Only a value that
            // parses to false, such as "False", disables the analysis.
            return !bool.TryParse(settings.Items.GetSetting("IsEnabled")?.Value, out var isEnabled) || isEnabled;
        }

        /// <summary>
        /// Sets whether the given analysis is enabled or not
        /// </summary>
        /// <param name="analysisId">The unique ID (not the extension ID) of the analysis to check.</param>
        /// <param name="isEnabled">True if enabled, false otherwise</param>
        public void SetEnabled(string analysisId, bool isEnabled)
        {
            var settings = GetSettingsFromSubDevice(analysisId);

            settings.Items.GetSetting("IsEnabled").Value = isEnabled.ToString();
        }

        /// <summary>
        /// Sets the current plot y-axis-units filter selection in the analysis' settings.
        /// </summary>
        /// <param name="analysisId">The unique ID (not the extension ID) of the analysis to check.</param>
        /// <param name="unitFilter">The filter string that will select units of interest, or an empty string to select no filter</param>
        public void SetSelectedUnitFilter(string analysisId, string unitFilter)
        {
            var settings = GetSettingsFromSubDevice(analysisId);

            settings.Items.GetSetting("YAxisSelectedUnitFilter").Value = unitFilter;
        }

        /// <summary>
        /// Recreates the settings for this analysis from the current UI settings (if available) without first comparing them
        /// with the analyzer's current settings. This method is preferred over <see cref="ReconfigureAnalyzer"/> when the UI
        /// has changed and the analysis will be invoked immediately.
        ///
        /// NOTE: this resolves the data in the current run of the application and makes no assumptions about past sessions
        /// as the UI of the analysis may have changed parameters from the XML file that initialized it.
        ///
        /// </summary>
        /// <param name="analysisId">The unique ID (not the extension ID) of the analysis to reconfigure.</param>
        /// <param name="analyzer">The analyzer object to update with the new settings.</param>
        public void FastReconfigureAnalyzer(string analysisId, ISampleAnalyzer analyzer)
        {
            analyzer.AssertNotNull(nameof(analyzer));
            if (analysisSettingsSubDevice == null)
            {
                return; // no UI so we just run whatever is in the config 
            }
            // GetSettings is assumed to return a value for this ID; an unknown ID fails at
            // SaveSettings.
            var newSettings = analysisSettingsSubDevice.GetSettings(analysisId).SaveSettings();
            analyzer.Settings.Settings.RestoreSettings(newSettings);

        }

        /// <summary>
        /// Recreates the settings for this analysis from the current UI settings (if available), but only when they differ
        /// from the analyzer's current settings.
        /// </summary>
        /// <param name="analysisId">The unique ID (not the extension ID) of the analysis to reconfigure.</param>
        /// <param name="analyzer">The analyzer object to update with the new settings.</param>
        /// <returns>True if the analyzer was reconfigured, false if the settings were the same and the analyzer did not need to be reconfigured.</returns>
        public bool ReconfigureAnalyzer(string analysisId, ISampleAnalyzer analyzer)
        {
            analyzer.AssertNotNull(nameof(analyzer));
            if (analysisSettingsSubDevice == null)
            {
                return false; // nothing done.. no UI and no required changes to configuration... 
            }

            // get the new settings for the analyzer 
            var analysisSettings = analysisSettingsSubDevice.GetSettings(analysisId);
            // This compares the analyzer settings object with the stored settings object. It only
            // skips the restore when that Equals override reports a match.
            if (analyzer.Settings.Settings.Equals(analysisSettings))
            {
                return false; // nothing needed to be done, nothing changed.. it is up to date 
            }
            // The settings are copied through Save/Restore rather than shared, so later UI edits
            // do not reach the analyzer until it is reconfigured again.
            var newSettings = analysisSettingsSubDevice.GetSettings(analysisId).SaveSettings();
            analyzer.Settings.Settings.RestoreSettings(newSettings);
            return true;

        }

        /// <summary>
        /// Retrieves the name of the .NET WorkbenchPlugin extension associated with 
        /// this analyzer ID, or null if this plug-in doesn't define any extension with 
        /// this ID.
        /// </summary>
        public string GetExtensionId(string analyzerId)
        {
            // Returns null for an unknown ID rather than throwing, unlike GetAnalyzer.
            return analysisLookup.Where(a => a.Key == analyzerId).Select(a => a.Value.ExtensionId).FirstOrDefault();
        }

        /// <summary>
        /// Code that determines whether the results wizards for the selected analysis should display.
        /// </summary>
        public bool HideResultsWizard(string analyzerId)
        {
            // An unknown ID gives false, so its results wizard is shown.
            return analysisLookup.Where(a => a.Key == analyzerId).Select(a => a.Value.HideResultsWizard).FirstOrDefault();
        }


        /// <summary>
        /// Implementation of dispose 
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose is idempotent. A finalizer-style call with disposing false only returns, and
            // does not mark the node as disposed.
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                store.Dispose();

                // dispose and unhook the settings sub-device too
                RemoveChild(analysisSettingsSubDevice);
                (analysisSettingsSubDevice as IDisposable).RunIfNotNull(s => s.Dispose());
                analysisSettingsSubDevice = null;

                // Nulling the device list makes later CaptureDevices reads throw rather than
                // return stale devices.
                captureDevices = null;
                Finder?.Dispose();
                Finder = null;
                isDisposed = true;
            }
        }
        
        private void InitializeAnalysisSettings()
        {
            // Runs once per node. A second InitializeAnalyzers call adds new lookup entries but
            // creates no settings for them, so GetSettings for those IDs comes from the old
            // sub-device.
            if (analysisSettingsSubDevice == null)
            {
                var subDeviceSettings = new AnalysisSettingsSubDevice(this);
                foreach (var analysisId in AnalyzerIds)
                {
                    // Each ID is resolved twice here; both calls build a fresh analyzer and apply
                    // the plug-in overrides. The sub-device is still null during this loop, so
                    // FastReconfigureAnalyzer returns early and the stored defaults are the
                    // factory settings plus the XML overrides, not any UI state.
                    GetAnalyzer(analysisId);
                    subDeviceSettings.AddNewSettings(analysisId, GetAnalyzer(analysisId).Settings.Settings);
                }
                // Assigned only after every analyzer has been built, so the loop above never reads
                // settings from a half-filled sub-device. Once this is set, every later
                // GetAnalyzer call pulls the UI settings in FastReconfigureAnalyzer.
                analysisSettingsSubDevice = subDeviceSettings;
                foreach (var analysisId in AnalyzerIds)
                {
                    analysisSettingsSubDevice.GetSettings(analysisId);
                }
                AddChild(analysisSettingsSubDevice);
            }
        }

        /// <summary>
        /// Gets the settings instance for analysis with ID of analysisId from the SettingsSubDevice instance. Throws if not found.
        /// </summary>
        /// <param name="analysisId">The unique ID of the analysis instance.</param>        
        private ConfigurationSettings GetSettingsFromSubDevice(string analysisId)
        {
            analysisId.AssertNotNullOrEmpty(nameof(analysisId));

            // This runs only after InitializeAnalyzers has built the sub-device; before that, or
            // after Dispose, this line throws a null reference rather than the ArgumentException
            // below.
            var settings = analysisSettingsSubDevice.GetSettings(analysisId);

            if (settings == null)
            {
                throw new ArgumentException("Could not find settings for the following analysis id: " + analysisId);
            }

            return settings;
        }

        private void OnActiveDataChanged(object s, DataChangeEventArgs e)
        {
            e.Raise(this, ref ActiveDataChanged);
        }

        private void OnHistoryChanged(object s, DataChangeEventArgs e)
        {
            e.Raise(this, ref HistoryChanged);
        }
    }
}
