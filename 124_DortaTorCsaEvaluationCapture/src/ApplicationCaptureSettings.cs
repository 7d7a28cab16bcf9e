using System;
using System.IO;
using System.Xml.Serialization;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    ///  Provides application settings for capture and analysis
    ///  Configures user settings
    /// </summary>
    [GlobalSettings]
    public class ApplicationCaptureSettings : ISettingsProviderDetails
    {
        private ConfigurationSetting maxCaptureCacheBytes;
        private ConfigurationSetting tempLocation;
        private ConfigurationSetting maxFileBytes;
        private ConfigurationSetting maxTempBytes;

        /// <summary>
        /// 1024^3 * 2 = 2147483648 bytes, kept as a string because settings store their values as
        /// text.
        /// </summary>
        private static readonly String TwoGigaBytes = ((long)(Math.Pow(1024, 3) * 2)).ToString();


        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationCaptureSettings"/> class.
        /// </summary>
        public ApplicationCaptureSettings()
        {
            Settings = new ConfigurationSettings { Name = SettingsName };
            Settings.SettingsUpdated += OnSettingsUpdated;

            ConfigureSettings();
        }

        /// <summary>
        /// Gets the setting in the configuration files corresponding to these settings.
        /// </summary>
        public String SettingsName { get { return "Capture"; } }

        /// <summary>
        /// Gets the configuration object  associated ith this settings provider.
        /// </summary>
        [XmlIgnore]
        public ConfigurationSettings Settings { get; private set; }

        /// <summary>
        /// Gets the maximum size of the capture data cache (in bytes).
        /// </summary>
        public Int64 MaxCaptureCacheBytes
        {
            get
            {
                // An empty or non-numeric stored value falls back to 2 GiB rather than throwing.
                // The same rule applies to the other size limits.
                return Int64.TryParse(maxCaptureCacheBytes.Value, out Int64 val) ? val : Int64.Parse(TwoGigaBytes);
            }
            set
            {
                maxCaptureCacheBytes.Value = value.ToString();
            }
        }

        /// <summary>
        /// The maximum size of a file.
        /// </summary>
        /// <value> Size in Bytes </value>
        public Int64 MaxFileBytes
        {
            get
            {
                return Int64.TryParse(maxFileBytes.Value, out Int64 val) ? val : Int64.Parse(TwoGigaBytes);
            }
            set
            {
                maxFileBytes.Value = value.ToString();
            }
        }

        /// <summary>
        /// The path to the temporary files folder.
        /// </summary>
        /// <value> Path</value>
        public String TempLocation
        {
            get
            {
                return tempLocation.Value;
            }
            set
            {
                tempLocation.Value = value;
            }
        }

        /// <summary>
        /// The maximum size of a temporary file folder.
        /// </summary>
        /// <value> Size in Bytes </value>
        public Int64 MaxTempBytes
        {
            get
            {
                return Int64.TryParse(maxTempBytes.Value, out Int64 val) ? val : Int64.Parse(TwoGigaBytes);
            }
            set
            {
                maxTempBytes.Value = value.ToString();
            }
        }

        /// <summary>
        /// Gets the expanded (ie. environment vars are expanded) temporary location.
        /// </summary>
        public String ExpandedTempLocation
        {
            get
            {
                var loc = tempLocation.Value;
                // A blank location yields an empty string instead of a path. Callers must handle
                // the empty case.
                return !String.IsNullOrWhiteSpace(loc) ? Environment.ExpandEnvironmentVariables(loc) : String.Empty;
            }
        }

        /// <summary>
        /// Gets the settings header.
        /// </summary>
        public String SettingsHeader
        {
            get
            {
                return "Capture/Analysis Settings";
            }
        }

        /// <summary>
        /// Gets the settings description.
        /// </summary>
        public String SettingsDescription
        {
            get
            {
                return "Configure ACE application capture and analysis settings. Generally used to enable file back captures and configure capture size limitations.";
            }
        }


        /// <summary>
        /// Called when the settings have been updated.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            // Items are looked up again after every update, because an update can replace or drop
            // items and the cached references would go stale.
            ConfigureSettings();
        }

        /// <summary>
        /// Configures the settings.
        /// </summary>
        private void ConfigureSettings()
        {
            // Existing stored items are reused, and an item is added with its default only when it
            // is absent, so user values survive a reload.
            maxCaptureCacheBytes = Settings.Items.GetSetting("Max Capture Cache Bytes") ??
                               Settings.AddItem(new ConfigurationSetting("Max Capture Cache Bytes", ApplicationCaptureSettings.TwoGigaBytes));
            maxCaptureCacheBytes.Instructions =
                "When capture data exceeds this (in Bytes), ACE will begin using temporary files to store new capture data.";
            // Widget, validator and instructions are not serialized, so they are reapplied every
            // time this runs.
            maxCaptureCacheBytes.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<long>());

            tempLocation = Settings.Items.GetSetting("Temp Files Location") ??
                                    Settings.AddItem(new ConfigurationSetting("Temp Files Location",
                                        ApplicationDataPathSettings.DefaultTempCaptureFolder));
            // Environment variables are left unexpanded here and are only expanded through
            // ExpandedTempLocation.
            tempLocation.Instructions =
                "The location for ACE to store temporary files, supports use of environment variables.";
            tempLocation.SetUnserializedProperties(Widgets.FolderSelect, new EmptyValidator<string>());

            maxTempBytes = Settings.Items.GetSetting("Max Temp Folder Byte Size") ??
                                    Settings.AddItem(new ConfigurationSetting("Max Temp Folder Byte Size",
                                        ApplicationCaptureSettings.TwoGigaBytes));
            maxTempBytes.Instructions =
                "The maximum size a temporary folder can be (in Bytes).";
            maxTempBytes.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<long>());

            maxFileBytes = Settings.Items.GetSetting("Max File Byte Size") ??
                                    Settings.AddItem(new ConfigurationSetting("Max File Byte Size",
                                        ApplicationCaptureSettings.TwoGigaBytes));
            maxFileBytes.Instructions =
                "The max size (in Bytes) of an individual file ACE may create.";
            maxFileBytes.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<long>());
        }

    }
}
