/*
 * Keeps a private copy of configuration settings in sync with a flat collection of virtual device
 * parameters, in both directions. The constructor copies the settings tree and turns each node
 * into a VirtualParameter of the node's type, named by its dash-joined path from the root.
 * parameterLookup links each parameter to its setting. A parameter data change writes the
 * setting's value. A settings update pushes values into existing parameters, adds missing ones and
 * drops orphans. RestoreSettingsFromParameters rebuilds setting branches from a stored parameter
 * collection by growing them from the deepest setting that already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Adaptors
{
    public sealed class SettingsToParametersAdaptor : IDisposable
    {
        #region Fields

        /// <summary>
        /// Guards suspendParameterUpdate so the data-change handler cannot act while UpdateSetting
        /// is writing a parameter.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// Maps each parameter to the setting it mirrors; this is the only way a parameter change
        /// finds its setting.
        /// </summary>
        private Dictionary<IDeviceParameter, ConfigurationSetting> parameterLookup = new Dictionary<IDeviceParameter, ConfigurationSetting>();

        /// <summary>
        /// Set only while UpdateSetting pushes a setting value into a parameter, so the resulting
        /// DataChanged event is not written back into the setting.
        /// </summary>
        private bool suspendParameterUpdate;

        /// <summary>
        /// Non-null only during RestoreSettingsFromParameters, so that TryFindParameterFromSetting
        /// searches the incoming collection instead of Parameters.
        /// </summary>
        private DeviceParameterCollection parametersRestoring;

        #endregion

        #region Public Constructors

        public SettingsToParametersAdaptor(string id, ConfigurationSettings settings)
        {
            id.AssertNotNullOrEmpty(nameof(id));
            settings.AssertNotNull(nameof(settings));

            Id = id;

            // Copy provided data into a stand-alone config setting which represents all virtual parameters
            Settings = new ConfigurationSettings();
            settings.Items.ForEach(x => Settings.AddItem((ConfigurationSetting)x.Clone()));

            // Convert them to parameters
            Parameters = ConvertToParameters();

            // Make sure we watch for any changes
            Settings.SettingsUpdated += OnSettingsUpdated;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when parameters are added through a rebuild or removed because their setting is
        /// gone.
        /// </summary>
        public event EventHandler<EventArgs> ParameterListChanged;

        #endregion

        #region Public Properties

        public string Id { get; }

        public DeviceParameterCollection Parameters { get; private set; }

        public ConfigurationSettings Settings { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Calls AddTrailingSettings for each parameter in the collection, walked in reverse, that
        /// has no entry in parameterLookup.
        /// </summary>
        public void RestoreSettingsFromParameters(DeviceParameterCollection parameters)
        {
            parametersRestoring = parameters;
            foreach (var parameter in parameters.Reverse())
            {
                if (!parameterLookup.TryGetValue(parameter, out _))
                {
                    AddTrailingSettings(parameter);
                }
            }
            parametersRestoring = null;
        }

        /// <summary>
        /// Unhooks every event subscription before disposing the collection, then drops the lookup.
        /// </summary>
        public void Dispose()
        {
            Settings.SettingsUpdated -= OnSettingsUpdated;
            Parameters.ForEach(p => p.DataChanged -= OnParameterDataChanged);
            Parameters.Dispose();

            parameterLookup.Clear();
            parameterLookup = null;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Recursively prefixes each parent, so a setting b under a root a yields "-a-b", and null
        /// yields the empty string.
        /// </summary>
        internal static string ConvertSettingToParameterSuffix(ConfigurationSetting setting)
            => setting == null
                   ? string.Empty
                   : ConvertSettingToParameterSuffix(setting.Parent) + "-" + setting.Name;

        /// <summary>
        /// Yields every leading run of dash segments: "a-b-c" gives "a", "a-b", "a-b-c". An empty
        /// name yields a single empty string.
        /// </summary>
        internal static IEnumerable<string> ParameterParse(string name)
        {
            var segments = name.Split('-');

            for (var i = 1; i <= segments.Length; i++)
            {
                yield return string.Join("-", segments.Take(i));
            }
        }

        /// <summary>
        /// Checks each prefix from shortest to longest against the parameter Names in the lookup,
        /// so the longest prefix with a match decides the result; it returns null if no prefix
        /// matches.
        /// </summary>
        internal ConfigurationSetting FindRootSetting(string parameterName)
        {
            ConfigurationSetting result = null;

            foreach (var name in ParameterParse(parameterName))
            {
                var match = parameterLookup.Keys
                    .FirstOrDefault(parm => parm.Name == name);
                if (match != null)
                {
                    result = parameterLookup[match];
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the missing tail of the settings tree for a parameter, then sets the value on
        /// the deepest node.
        /// </summary>
        internal void AddTrailingSettings(IDeviceParameter parameter)
        {
            // Regex.Escape makes the Id match literally, and every occurrence of "Id-" is removed,
            // not just the first one.
            var name = Regex.Replace(parameter.Name, Regex.Escape(Id + "-"), string.Empty);
            var value = parameter.Data.ToString();
            var setting = FindRootSetting(name);
            if (setting == null)
            {
                TraceLogger.WriteLine("Setting Conversion Error: No root setting found for parameter " + name);
                return;
            }

            // Takes the text after the matched setting's name. For "a-b-c-d" with deepest setting
            // b, splitting on "(^|-)b-" gives "a", "-", "c-d", so the segments are c and d.
            var segments = Regex.Split(name, $"(^|-){Regex.Escape(setting.Name)}-").Last().Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var segment in segments)
            {
                // Each segment becomes a child of the previous one, and the walk moves down to it.
                setting = setting.AddItem(new ConfigurationSetting(segment));
                if (TryFindParameterFromSetting(setting, out var created))
                {
                    parameterLookup.Add(created, setting);
                }
            }
            setting.Value = value;
            // Called directly so the parameters are resynced from the grown tree, which can add
            // parameters and raise ParameterListChanged.
            OnSettingsUpdated(Settings, EventArgs.Empty);
        }

        /// <summary>
        /// Builds the same key form that AddToCollection checks, "virtual-parameter-" plus Id and
        /// the dash path.
        /// </summary>
        internal bool TryFindParameterFromSetting(ConfigurationSetting setting, out IDeviceParameter parameter)
            => (parametersRestoring ?? Parameters).TryGetParameter(
                   "virtual-parameter-" + Id + ConvertSettingToParameterSuffix(setting),
                   out parameter);

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks the tree depth first with an explicit stack and returns every node, roots
        /// included. Each node's Id is its names from the root joined by dashes.
        /// </summary>
        private IEnumerable<UniqueConfigurationSetting> FlattenSettings()
        {
            var settingsToProcess = new Stack<UniqueConfigurationSetting>();
            var settingsProcessed = new List<UniqueConfigurationSetting>();
            Settings.Items.ForEach(setting => settingsToProcess.Push(new UniqueConfigurationSetting
            {
                Id = setting.Name,
                Setting = setting
            }));

            while (settingsToProcess.Any())
            {
                var setting = settingsToProcess.Pop();
                settingsProcessed.Add(setting);
                setting.Setting.Items.ForEach(
                    child => settingsToProcess.Push(
                        new UniqueConfigurationSetting
                        {
                            Id = setting.Id + "-" + child.Name,
                            Setting = child
                        }));
            }

            return settingsProcessed;
        }

        private DeviceParameterCollection ConvertToParameters()
        {
            // Reuses the current collection when there is one, so a rebuild only adds parameters
            // that are missing.
            var parameters = Parameters ?? new DeviceParameterCollection();
            FlattenSettings().ForEach(setting => AddToCollection(parameters, setting.Setting, setting.Id));

            return parameters;
        }

        /// <summary>
        /// Skips settings that already have a parameter under the same key, so repeated rebuilds
        /// never create duplicates.
        /// </summary>
        private void AddToCollection(DeviceParameterCollection collection, ConfigurationSetting setting, string name)
        {
            var id = Id + "-" + name;

            if (collection.TryGetParameter("virtual-parameter-" + id, out var _))
            {
                return;
            }

            var parameterType = typeof(VirtualParameter<>);
            // A setting with no Type becomes a string parameter.
            Type[] typeArgs = { setting.Type ?? typeof(string) };
            var vParamGeneric = parameterType.MakeGenericType(typeArgs);

            // The validator overload is chosen only when a Validator exists. The stored value is
            // converted to the parameter's type first, and this conversion throws if the value
            // does not fit that type.
            object voidParameter = setting.Validator != null
                                       ? Activator.CreateInstance(vParamGeneric, name, Id + "-" + name, Convert.ChangeType(setting.Value, typeArgs.Single()), setting.Validator.Validator, setting.Widget)
                                       : Activator.CreateInstance(vParamGeneric, name, Id + "-" + name, Convert.ChangeType(setting.Value, typeArgs.Single()), setting.Widget);

            dynamic parameter = Convert.ChangeType(voidParameter, vParamGeneric);
            collection.Add(parameter);
            ((IDeviceParameter)parameter).DataChanged += OnParameterDataChanged;

            parameterLookup.Add(parameter, setting);
        }

        /// <summary>
        /// Copies the parameter's data, as a string, into its linked setting unless an update from
        /// the settings is in progress.
        /// </summary>
        private void OnParameterDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            lock (lockObject)
            {
                if (suspendParameterUpdate)
                {
                    return;
                }

                var parameter = sender as IDeviceParameter;
                if (parameterLookup.TryGetValue(parameter, out var setting))
                {
                    setting.Value = parameter.Data.ToString();
                }
            }
        }

        /// <summary>
        /// Syncs parameters from the whole settings tree. It updates or adds each node first, then
        /// removes parameters whose Name matches no flattened path.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs e)
        {
            var settings = FlattenSettings().ToList();
            settings.ForEach(UpdateSetting);

            var removal = new List<string>();
            foreach (var parameter in Parameters)
            {
                if (settings.All(s => s.Id != parameter.Name))
                    removal.Add(parameter.UniqueId);
            }
            removal.ForEach(x =>
            {
                if (Parameters.TryGetParameter(x, out var removed))
                {
                    removed.DataChanged -= OnParameterDataChanged;
                    parameterLookup.Remove(removed);
                }
                // Removal by UniqueId is attempted even when the parameter could not be fetched to
                // unhook it.
                Parameters.Remove(x);
            });

            if (removal.Any())
            {
                this.ParameterListChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// If a parameter exists for the node, it is rebound to the node and given the node's value
        /// converted to the parameter's DataType; for example "5" becomes 5 for an int parameter.
        /// Otherwise the collection is rebuilt.
        /// </summary>
        private void UpdateSetting(UniqueConfigurationSetting setting)
        {
            var uniqueId = "virtual-parameter-" + Id + "-" + setting.Id;
            dynamic existing = Parameters.FirstOrDefault(p => p.UniqueId == uniqueId);
            if (existing != null)
            {
                parameterLookup[existing] = setting.Setting;
                // Suspend parameter updating so we don't unecessarily update settings
                lock (lockObject)
                {
                    suspendParameterUpdate = true;
                    try
                    {
                        existing.Data = Convert.ChangeType(setting.Setting.Value, existing.DataType);
                    }
                    finally
                    {
                        suspendParameterUpdate = false;
                    }
                }
            }
            else
            {
                Parameters = ConvertToParameters();
                this.ParameterListChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Pairs a setting with its dash-joined path from the root, which FlattenSettings produces
        /// and UpdateSetting uses to form parameter keys.
        /// </summary>
        private class UniqueConfigurationSetting
        {
            public string Id { get; set; }

            public ConfigurationSetting Setting { get; set; }
        }
    }
}
