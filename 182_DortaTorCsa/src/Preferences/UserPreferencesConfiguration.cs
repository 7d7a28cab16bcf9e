/*
 * Three settings providers share one pattern. Each builds a named ConfigurationSettings,
 * subscribes to its SettingsUpdated event and then runs ConfigureSettings, which looks up each
 * item by its display name or adds it with a default string value, then attaches an editor widget
 * and a validator. Typed properties parse the stored string on every read and fall back to a
 * hard-coded default when parsing fails. Settings must be assigned before ConfigureSettings runs,
 * because ConfigureSettings reads Settings.Items and fills the fields that every property getter
 * dereferences.
 */
namespace DortaTor.Csa.Preferences
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using Settings;
    using UI;
    using Validation;

    /// <summary>
    /// Holds four settings: auto-save interval, default diagram folder, and two toolbar flags.
    /// </summary>
    [GlobalSettings]
    public class DvdUserPreferencesConfiguration : ISettingsProviderDetails
    {
        private const string SettingsProviderName = "DVD Preferences";
        private ConfigurationSetting autoSaveInterval;
        private ConfigurationSetting defaultFolder;
        private ConfigurationSetting toolbarSimplified;
        private ConfigurationSetting toolbarMinimized;

        public DvdUserPreferencesConfiguration()
        {
            // Name comes from SettingsName, so the constant SettingsProviderName names this
            // settings group.
            Settings = new ConfigurationSettings
            {
                Name = SettingsName
            };
            Settings.SettingsUpdated += OnSettingsUpdated;
            // Runs in the constructor so the four setting fields are non-null before any property
            // is read.
            ConfigureSettings();
        }

        public double AutoSaveInterval
        {
            get
            {
                // Parsing uses the current culture, matching value.ToString() in the setter. For
                // example, "45" reads as 45, while "abc" or an empty value reads as 30.
                if (double.TryParse(autoSaveInterval.Value, out var d))
                {
                    return d;
                }

                return 30;
            }
            // Only stores the string. The range validator is attached to the setting, not applied
            // here.
            set => autoSaveInterval.Value = value.ToString();
        }

        public string DefaultFolder
        {
            get => defaultFolder.Value;
            set => defaultFolder.Value = value;
        }

        public bool ToolbarSimplified
        {
            get
            {
                // bool.TryParse ignores case, so "true" and "True" both give true. Unparsable text
                // gives true, matching the "True" default added below.
                if (bool.TryParse(toolbarSimplified.Value, out var b))
                {
                    return b;
                }

                return true;
            }
            set => toolbarSimplified.Value = value.ToString();
        }

        public bool ToolbarMinimized
        {
            get
            {
                if (bool.TryParse(toolbarMinimized.Value, out var b))
                {
                    return b;
                }

                // The fallback equals the "False" default written in ConfigureSettings.
                return false;
            }
            set => toolbarMinimized.Value = value.ToString();
        }

        public string SettingsHeader => "Device View Designer Settings";
        public string SettingsDescription => "Configuration settings specific to the Device View Designer application. Settings may require a restart to take effect.";
        public string SettingsName => SettingsProviderName;

        [XmlIgnore]
        public ConfigurationSettings Settings { get; }

        /// <summary>
        /// Rebinds every field to the item currently held under its name, so the properties read
        /// and write the updated items.
        /// </summary>
        private void OnSettingsUpdated(Object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        private void ConfigureSettings()
        {
            // The display name is also the lookup key. Changing the string means an existing item
            // is not found, and a new one is added with the default "30".
            autoSaveInterval = Settings.Items.GetSetting("Auto Save Interval (in seconds)") ??
                               Settings.AddItem(new ConfigurationSetting("Auto Save Interval (in seconds)", "30"));
            autoSaveInterval.Instructions = "Set the interval (in seconds) to use when creating an auto save file.";
            // The lower bound double.Epsilon is the smallest positive double, so 0 and negative
            // intervals fall outside the range.
            autoSaveInterval.SetUnserializedProperties(Widgets.TextBox,
                new VirtualRangeValidator<double>(double.Epsilon, double.MaxValue, 1));

            // A missing item is created with
            // ApplicationDataPathSettings.DefaultDeviceViewDesignerFolder as its value.
            defaultFolder = Settings.Items.GetSetting("Default diagram file location") ??
                            Settings.AddItem(new ConfigurationSetting(
                                "Default diagram file location",
                                ApplicationDataPathSettings.DefaultDeviceViewDesignerFolder
                            ));
            // Folder values are checked by ValidateDirectory below.
            defaultFolder.SetUnserializedProperties(Widgets.FolderSelect,
                new ActionValidator<string>(ValidateDirectory));

            toolbarMinimized = Settings.Items.GetSetting("Is toolbar minimized by default?") ??
                               Settings.AddItem(new ConfigurationSetting("Is toolbar minimized by default?", "False"));
            // EmptyValidator is paired with the toggle widget, as for the other boolean settings.
            toolbarMinimized.SetUnserializedProperties(Widgets.ToggleSwitch,
                new EmptyValidator<bool>());

            toolbarSimplified = Settings.Items.GetSetting("Is toolbar simplified by default?") ??
                               Settings.AddItem(new ConfigurationSetting("Is toolbar simplified by default?", "True"));
            toolbarSimplified.SetUnserializedProperties(Widgets.ToggleSwitch,
                new EmptyValidator<bool>());
        }

        /// <summary>
        /// Environment variables are expanded before the check, so "%TEMP%" is tested as the real
        /// path. An empty string fails Directory.Exists and yields the error result. A null
        /// argument makes ExpandEnvironmentVariables throw ArgumentNullException.
        /// </summary>
        private ValidationResult ValidateDirectory(String s)
        {
            if (!Directory.Exists(Environment.ExpandEnvironmentVariables(s)))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, "Folder does not exist");
            }

            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Settings provider of the program's general preferences, e.g. the look of its windows, which the theme
    /// selector reads from Configuration.Settings.xml before the windows open.
    /// </summary>
    [GlobalSettings]
    public class UserPreferencesConfiguration : ISettingsProviderDetails
    {
        /// <summary>
        /// Becomes Settings.Name through SettingsName.
        /// </summary>
        private const string SettingsProviderName = "Preferences";
        private ConfigurationSetting useClassicUi;

        public UserPreferencesConfiguration()
        {
            Settings = new ConfigurationSettings
            {
                Name = SettingsName
            };
            Settings.SettingsUpdated += OnSettingsUpdated;
            // Same order as the other providers: the handler is hooked first, then useClassicUi is
            // bound.
            ConfigureSettings();
        }

        public string SettingsHeader => "Preferences";
        public string SettingsDescription => "General settings of the application. Settings may require a restart to take effect.";
        public string SettingsName => SettingsProviderName;

        [XmlIgnore]
        public ConfigurationSettings Settings { get; }

        private void OnSettingsUpdated(Object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        private void ConfigureSettings()
        {
            // The item name is the one ThemeSelector looks up; False keeps the Fluent theme.
            useClassicUi = Settings.Items.GetSetting("Use Classic ACE UI") ??
                           Settings.AddItem(new ConfigurationSetting("Use Classic ACE UI", "False"));
            // Instructions are reassigned on every ConfigureSettings run, overwriting any text the
            // loaded item carried.
            useClassicUi.Instructions = "Use the classic look instead of the Fluent look.";
            useClassicUi.SetUnserializedProperties(Widgets.ToggleSwitch,
                new EmptyValidator<bool>());
        }
    }

    /// <summary>
    /// Holds one flag for an experimental build-and-source saving feature.
    /// </summary>
    [GlobalSettings]
    public class ExperimentalUserPreferencesConfiguration : ISettingsProviderDetails
    {
        private const string SettingsProviderName = "Experimental Preferences";
        private ConfigurationSetting buildAndSourceSaving;

        public ExperimentalUserPreferencesConfiguration()
        {
            Settings = new ConfigurationSettings
            {
                Name = SettingsName
            };
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public bool BuildAndSourceSaving
        {
            get
            {
                // Any value that is not a case-insensitive "true" or "false" reads as false, the
                // same as the added default.
                if (bool.TryParse(buildAndSourceSaving.Value, out var b))
                {
                    return b;
                }

                return false;
            }
            // Writes "True" or "False", the strings bool.TryParse reads back.
            set => buildAndSourceSaving.Value = value.ToString();
        }

        public string SettingsHeader => "Experimental Settings";
        public string SettingsDescription => "Settings to enable and configure experimental features. Settings may require a restart to take effect.";
        public string SettingsName => SettingsProviderName;

        [XmlIgnore]
        public ConfigurationSettings Settings { get; }

        private void OnSettingsUpdated(Object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        private void ConfigureSettings()
        {
            // The lookup falls back to adding a "False" item, so the field is non-null after this
            // line.
            buildAndSourceSaving = Settings.Items.GetSetting("Enable Build and Source File Saving") ??
                          Settings.AddItem(new ConfigurationSetting("Enable Build and Source File Saving", "False"));
            buildAndSourceSaving.Instructions = "Enable edits made to Device View, Wizards and Parameters files to be saved to files in both the build and source directories. Note that this feature requires the plugin to have a .aceplugin file with a valid BuildDirectory element defined.";
            buildAndSourceSaving.SetUnserializedProperties(Widgets.ToggleSwitch,
                new EmptyValidator<bool>());
        }
    }
}
