using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    ///     The scripting configuration settings.
    /// </summary>
    [GlobalSettings]
    public class ScriptingConfiguration : ISettingsProviderDetails
    {

        /// <summary>
        /// Languages validator
        /// </summary>
        private readonly VirtualEnumerationValidator<string> languageValidator = new VirtualEnumerationValidator<string>(
            new[]
            {
                new EnumerationElement<string>("None", "None"),
                new EnumerationElement<string>("Python", "Python"),
                new EnumerationElement<string>("Matlab", "Matlab")
            });

        /// <summary>
        /// The MessageBox service
        /// </summary>
        private IMessageBoxService messageBoxService;

        /// <summary>
        /// The list of script engines.
        /// </summary>
        private ConfigurationSetting scriptEngines = new ConfigurationSetting("Script Engines");

        /// <summary>
        /// List of active script engines.
        /// </summary>
        private IEnumerable<string> activeScriptEngines = new List<string>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="ScriptingConfiguration" /> class.
        /// </summary>
        public ScriptingConfiguration()
        {
            // The root node's name comes from SettingsName, so settings serialized under
            // "Scripting" bind back to this instance.
            this.Settings = new ConfigurationSettings { Name = SettingsName };

            // Subscribe to settings updates. This action will bind different settings to different viewmodels and serializers
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;

            // Runs once here for defaults and again from OnSettingsUpdated after every load, so it
            // must be safe to repeat: required entries are only added when their ID is missing.
            this.ConfigureSettings();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptingConfiguration"/> class.
        /// </summary>
        /// <param name="messageBoxService">The MessageBox service.</param>
        public ScriptingConfiguration(IMessageBoxService messageBoxService)
            : this()
        {
            this.messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Gets the settings name.
        /// </summary>
        public string SettingsName => "Scripting";

        /// <summary>
        /// The list of available languages.
        /// </summary>
        public IEnumerable<string> Languages
        {
            get
            {
                return this.languageValidator.Elements.Select(e => e.DisplayName);
            }
        }

        /// <summary>
        /// Gets the list of available script type IDs.
        /// </summary>
        public IEnumerable<string> ScriptTypeIds
        {
            get
            {
                return this.GetScriptTypeIds();
            }
        }

        /// <summary>
        /// The list of active script engines.
        /// </summary>
        public IEnumerable<string> ActiveScriptEngines
        {
            get
            {
                return this.activeScriptEngines;
            }

            set
            {
                // Reference comparison only; assigning a new sequence with the same contents still
                // re-applies the read-only flags below.
                if (!this.activeScriptEngines.Equals(value))
                {
                    this.activeScriptEngines = value;
                    this.scriptEngines.Items.ForEach(engine =>
                   {
                       var engineId = engine.Items.GetSetting("ID").Value;
                       // An engine used by an open script is locked, Enabled included, so it
                       // cannot be disabled or removed while in use.
                       if (this.ActiveScriptEngines.Contains(engineId))
                       {
                           engine.Readonly = true;
                           engine.Items.GetSetting("Enabled").Readonly = true;
                       }
                       else if (!RequiredEntries.Any(e => e.Item1.EqualsOrdinal(engineId, true)))
                       {
                           engine.Readonly = false;
                           engine.Items.GetSetting("Enabled").Readonly = false;
                       }
                   });
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="ConfigurationSetting"/> settings.
        /// </summary>
        public ConfigurationSettings Settings { get; }

        /// <summary>
        /// Gets the <see cref="ISettingsProviderDetails"/> header.
        /// </summary>
        public string SettingsHeader
        {
            get
            {
                return "ACE Scripting Settings";
            }
        }

        /// <summary>
        /// Gets the <see cref="ISettingsProviderDetails"/> description.
        /// </summary>
        public string SettingsDescription
        {
            get
            {
                return "Scripting options for the ACE application script manager tool. Configures installed scripting language support and script engine location.";
            }
        }

        /// <summary>
        /// Try to initialize a script runner from a matching config ID.
        /// </summary>
        /// <param name="runner">The <see cref="ScriptRunner"/> to initialize.</param>
        /// <param name="id">The ID of the config to attempt to initialize from.</param>
        /// <returns>True if script runner initialized from config; false otherwise.</returns>
        public bool TryInitFromConfig(IScriptRunner runner, string id)
        {
            // Only enabled engines have a non-empty ID from GetScriptTypeId, so a disabled engine
            // never matches and the method returns false.
            var config = this.scriptEngines.Items.FirstOrDefault(c => GetScriptTypeId(c).EqualsIgnoreCase(id));
            if (config == null)
            {
                return false;
            }

            // Failures from a bad URI or a failing Init are caught and turned into a false result,
            // reported under the given message.
            return ExceptionExtensions.TryExecute(
                () =>
                {
                    // An empty path becomes a null URI rather than a failure; environment
                    // variables such as %PROGRAMFILES% are expanded before the URI is built.
                    var runnerPath = config.GetValue("Path");
                    runner.Init(
                        id,
                        config.GetValue("Language"),
                        string.IsNullOrEmpty(runnerPath) ? null : new Uri(Environment.ExpandEnvironmentVariables(runnerPath)),
                        config.GetValue("Extensions").GetFlatCsvValues());
                },
                true,
                "Invalid config for script engine with ID=" + id);
        }

        /// <summary>
        /// Gets a list of configured script type IDs.
        /// </summary>
        /// <param name="scriptLanguage">The optional language of scripts to use. If null or empty all script types will be returned.</param>
        /// <returns>The list of configured script type IDs.</returns>
        public IEnumerable<string> GetScriptTypeIds(string scriptLanguage = null)
        {
            foreach (var scriptType in this.scriptEngines.Items)
            {
                var scriptTypeId = GetScriptTypeId(scriptType);
                if (!string.IsNullOrEmpty(scriptTypeId))
                {
                    // A null or empty language skips filtering; otherwise the language comparison
                    // ignores case.
                    if (!string.IsNullOrEmpty(scriptLanguage))
                    {
                        var lang = scriptType.GetValue("Language");
                        if (!scriptLanguage.EqualsIgnoreCase(lang))
                        {
                            continue;
                        }
                    }

                    yield return scriptTypeId;
                }
            }
        }

        /// <summary>
        /// Given a script type configuration return the value of the script type ID setting if the config item is enabled.
        /// </summary>
        /// <param name="scriptType">The script type config settings to parse.</param>
        /// <returns>The literal ID value of the script type config item; empty if not enabled or invalid.</returns>
        private static string GetScriptTypeId(ConfigurationSetting scriptType)
        {
            // A missing or unparsable Enabled value counts as disabled and yields an empty ID,
            // which callers treat as "no engine".
            if (bool.TryParse(scriptType.GetValue("Enabled"), out bool enabled))
            {
                if (enabled)
                {
                    return scriptType.GetValue("ID");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Find the executable path to the IronPython executable on local filesystem.
        /// </summary>
        /// <returns>The path or an empty string if the executable is not found on the local filesystem.</returns>
        private static string FindIronPythonPath()
        {
            ExceptionExtensions.TryExecute(
                () =>
                {
                    // The stored path keeps the unexpanded variable; only the existence check
                    // expands it.
                    var path = @"%PROGRAMFILES%\IronPython 2.7\ipy.exe";
                    if (File.Exists(Environment.ExpandEnvironmentVariables(path)))
                    {
                        return path;
                    }

                    // In a 32-bit process on a 64-bit machine, %PROGRAMFILES% points to the 32-bit
                    // folder, so the 64-bit folder is checked through %ProgramW6432%.
                    if (!RuntimeEnvironment.IsRunning64bit)
                    {
                        // this is a workaround because if we are running 32bit the
                        // Program Files env variable is not specific on a 64bit
                        // machine. So search for any alternate Program Files env variables.
                        path = @"%ProgramW6432%\IronPython 2.7\ipy.exe";
                        if (File.Exists(Environment.ExpandEnvironmentVariables(path)))
                        {
                            return path;
                        }
                    }

                    return string.Empty;
                },
                out string result);

            // If the lookup throws, result stays null, so the method still returns an empty
            // string.
            return result ?? string.Empty;
        }

        /// <summary>
        /// Find the executable path to the Python 3 executable on local filesystem.
        /// </summary>
        /// <returns>The path or an empty string if the executable is not found on the local filesystem.</returns>
        private static string FindPython3Path()
        {
            ExceptionExtensions.TryExecute(
                () =>
                {
                    // Any exception while reading the install folder or combining the path is
                    // absorbed, and the result is an empty path.
                    var installFolder = ApplicationDataPathSettings.PythonInstallFolder;
                    var path = Path.Combine(installFolder, "python.exe");
                    if (!File.Exists(Environment.ExpandEnvironmentVariables(path)))
                    {
                        return string.Empty;
                    }

                    return path;
                },
                out string result);

            return result ?? string.Empty;
        }

        /// <summary>
        ///     Callback method for when settings change (from serialization).
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            // Update setting metadata as defined in this class and perform validation on settings
            this.ConfigureSettings();
        }

        /// <summary>
        ///     Configures the settings metadata.
        /// </summary>
        private void ConfigureSettings()
        {
            // setup Script Engines
            this.scriptEngines = this.Settings.Items.GetSetting("Script Engines") ?? this.Settings.AddItem(new ConfigurationSetting("Script Engines"));
            // Rows are created by AddRowFunction, edits are checked for duplicate IDs, and failed
            // deletions are reported through RemoveRowFailedAction.
            this.scriptEngines.SetCollectionInformation(true, true, this.AddRowFunction, this.ScriptEnginesCollectionValidationFunction, false);
            this.scriptEngines.RemoveRowFailedAction = this.RemoveRowFailedAction;

            // The list holds the IDs of all engines, enabled or not, so a required engine is only
            // added when no row has its ID.
            var items = this.scriptEngines.Items.Select(x => x.GetValue("ID")).ToList();
            foreach (var requiredEntry in RequiredEntries)
            {
                if (!items.Contains(requiredEntry.Item1))
                {
                    this.scriptEngines.AddItem(this.AddRowFunction(string.Empty, requiredEntry.Item1, "Python", requiredEntry.Item2, true));
                }
            }

            foreach (var scriptEngine in this.scriptEngines.Items)
            {
                var engineId = scriptEngine.Items.GetSetting("ID");
                var path = scriptEngine.Items.GetSetting("Path");

                // The match is ordinal and case-sensitive here, unlike the case-insensitive checks
                // for path discovery below.
                if (RequiredEntries.Any(entry => entry.Item1.EqualsOrdinal(engineId.Value)))
                {
                    // Don't allow people to change IronPython or Python3 settings except the path
                    scriptEngine.Readonly = true;
                    scriptEngine.Items.ForEach(item =>
                    {
                        if (!item.Name.EqualsOrdinal("Path", true))
                        {
                            item.Readonly = true;
                        }
                    });
                }

                // A path is discovered only when the field is empty, so a path the user entered is
                // kept.
                if (engineId.Value.EqualsIgnoreCase("IronPython") && string.IsNullOrEmpty(path.Value))
                {
                    path.Value = FindIronPythonPath();
                }

                if (engineId.Value.EqualsIgnoreCase("Python3") && string.IsNullOrEmpty(path.Value))
                {
                    path.Value = FindPython3Path();
                }

                // Widget and validator metadata is not serialized, so it is attached again after
                // every load.
                path.RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<string>(Widgets.FileSelect, new FilePathValidator(true)).Instructions = "Choose the Script runner EXE or DLL");

                engineId.RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<string>(Widgets.TextBox, new EmptyValidator<string>()));

                scriptEngine.Items.GetSetting("Language").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<string>(Widgets.DropDownListBox, this.languageValidator));

                scriptEngine.Items.GetSetting("Extensions").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<string>(Widgets.TextBox, new EmptyValidator<string>()));

                scriptEngine.Items.GetSetting("Enabled").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>()));

                // An IronPython path that fails file validation is searched for again; if nothing
                // is found, the path becomes empty.
                if (engineId.Value.EqualsIgnoreCase("IronPython") && new FilePathValidator(false).Validate(path.Value) != ValidationResult.Success)
                {
                    path.Value = FindIronPythonPath();
                }
            }
        }

        /// <summary>
        /// The script engines collection validation function.
        /// </summary>
        /// <param name="setting">The modified collection setting item.</param>
        /// <param name="s">The value of the setting.</param>
        /// <returns>The Type of validation.</returns>
        private ValidationResult ScriptEnginesCollectionValidationFunction(ConfigurationSetting setting, string s)
        {
            // Only ID edits are checked; every other field passes collection validation.
            if (setting.Name.EqualsOrdinal("ID", true))
            {
                // The edited setting is excluded so that a row is not counted as a duplicate of
                // itself.
                var idSettings = this.scriptEngines.Items
                    .Select(x => x.Items.GetSetting("ID"))
                    .Where(x => !object.Equals(x, setting));

                // A duplicate is detected without regard to case, so "python3" conflicts with
                // "Python3".
                var match = idSettings.Any(x => s.EqualsOrdinal(x.Value, true));

                if (!match)
                {
                    return ValidationResult.Success;
                }

                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"There is already a Script Engine with ID {s}.");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        ///     The add row function.
        /// </summary>
        /// <param name="currentItems">The current items.</param>
        /// <returns>The new configuration setting item.</returns>
        // ReSharper disable once UnusedParameter.Local
        private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
        {
            // A new row starts with an empty ID and path and the first language ("None"), and is
            // enabled.
            return this.AddRowFunction(string.Empty, string.Empty, this.languageValidator.Elements.First().Value, string.Empty, true);
        }

        /// <summary>
        /// Add a new row to the settings.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="id">The script engine ID.</param>
        /// <param name="language">The language used by the script engine.</param>
        /// <param name="extensions">The extensions used by the scripts.</param>
        /// <param name="enabled">The state of enable.</param>
        /// <returns>The new setting.</returns>
        private ConfigurationSetting AddRowFunction(string path, string id, string language, string extensions, bool enabled)
        {
            var item = new ConfigurationSetting("Script Engine");

            item.AddItem(new ConfigurationSetting("Path", path)).SetUnserializedProperties<string>(Widgets.FileSelect, new FilePathValidator(true)).Instructions = "Choose the Script runner EXE or DLL";
            item.AddItem(new ConfigurationSetting("ID", id).SetUnserializedProperties<string>(Widgets.TextBox, new EmptyValidator<string>()));
            item.AddItem(new ConfigurationSetting("Language", language ?? this.languageValidator.Elements.First().Value)).SetUnserializedProperties<string>(Widgets.DropDownListBox, this.languageValidator);
            item.AddItem(new ConfigurationSetting("Extensions", extensions)).SetUnserializedProperties<string>(Widgets.TextBox, new EmptyValidator<string>());
            // Enabled is stored as bool.ToString() ("True"/"False") so that bool.TryParse in
            // GetScriptTypeId can read it back.
            item.AddItem(new ConfigurationSetting("Enabled", enabled.ToString())).SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

            return item;
        }

        /// <summary>
        ///     The remove row.
        /// </summary>
        /// <param name="setting">The setting.</param>
        private void RemoveRowFailedAction(ConfigurationSettingViewModel setting)
        {
            // If no ID field is found, the ID is null and the message text contains nothing where
            // the ID would be.
            var scriptEngineId = setting.SettingItems.FirstOrDefault(s => s.ParameterName.EqualsOrdinal("ID"))?.ParameterValue;

            var errorString = "Unable to delete script engine ID " + scriptEngineId + ".\n";

            if (RequiredEntries.Any(entry => entry.Item1.EqualsOrdinal(scriptEngineId)))
            {
                errorString += "This is  required script engine and cannot be removed.";
            }
            else if (this.ActiveScriptEngines.Contains(scriptEngineId))
            {
                errorString += "An active script is using this script engine. Either change the engine of the active script or close the script.";
            }

            var mboxparameters = new MessageBoxParameters(errorString, "Delete Error!", MessageBoxButton.Ok, MessageBoxImage.Error);
            // If the parameterless constructor was used, messageBoxService is null and this call
            // fails.
            this.messageBoxService.ShowMessageBox(mboxparameters);
        }

        /// <summary>
        /// List of required entries.
        /// </summary>
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private static List<Tuple<string, string>> RequiredEntries = new List<Tuple<string, string>>
        {
                new Tuple<string, string>("IronPython", "*.py, *.ipy"),
                new Tuple<string, string>("Python3", "*.py"),
        };
    }
}
