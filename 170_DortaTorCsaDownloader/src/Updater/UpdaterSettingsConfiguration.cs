namespace DortaTor.Csa.Downloader.Updater
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    using DortaTor.Csa.ApplicationUpdates;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Application Updater settings configuration
    /// </summary>
    [GlobalSettings]
    public class UpdaterSettingsConfiguration : ISettingsProviderDetails, IUpdaterSettings
    {
        /// <summary>
        /// The settings provider name
        /// </summary>
        private const string SettingsProviderName = "Updater Settings";

        /// <summary>
        /// The do not check for update text
        /// </summary>
        private const string DoNotCheckForUpdateText = "Do Not Check For Update On StartUp";

        /// <summary>
        /// The do not check for hotfix text
        /// </summary>
        private const string DoNotCheckForHotfixText = "Do Not Check For Hotfix Updates";

        /// <summary>
        /// The do not check for rc text
        /// </summary>
        private const string DoNotCheckForRcText = "Do Not Check For Release Candidate Updates";

        /// <summary>
        /// The do not check for update at startup setting
        /// </summary>
        private ConfigurationSetting doNotCheckForUpdateAtStartup;

        /// <summary>
        /// The do not check for hotfix setting
        /// </summary>
        private ConfigurationSetting doNotCheckForHotfix;

        /// <summary>
        /// The do not check for release candidate setting
        /// </summary>
        private ConfigurationSetting doNotCheckForRc;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdaterSettingsConfiguration"/> class.
        /// </summary>
        public UpdaterSettingsConfiguration()
        {
            this.Settings = new ConfigurationSettings(SettingsProviderName);
            // Runs ConfigureSettings again whenever the settings are updated, so the cached fields
            // point at the current items and keep their widget, validator and instructions.
            this.Settings.SettingsUpdated += this.OnSettingsUpdated;
            // This must come after the handler is attached and the settings object exists, because
            // ConfigureSettings reads and adds items through this.Settings.
            this.ConfigureSettings();
        }

        /// <summary>
        /// Gets the name of the settings.
        /// </summary>
        /// <value>
        /// The name of the settings.
        /// </value>
        public string SettingsName => SettingsProviderName;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        [XmlIgnore]
        public ConfigurationSettings Settings { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [do not check for update at startup].
        /// </summary>
        /// <value>
        /// <c>true</c> if [do not check for update at startup]; otherwise, <c>false</c>.
        /// </value>
        public bool DoNotCheckForUpdateAtStartup
        {
            // A stored value that bool.TryParse cannot read, such as "yes", reads as false, so a
            // bad value turns the check back on instead of throwing.
            get => bool.TryParse(this.doNotCheckForUpdateAtStartup.Value, out var result) && result;
            // The value is stored as the text of bool.ToString ("True" or "False"), which
            // bool.TryParse reads back without regard to case.
            set => this.doNotCheckForUpdateAtStartup.Value = value.ToString();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [do not check for hotfix].
        /// </summary>
        /// <value>
        /// <c>true</c> if [do not check for hotfix]; otherwise, <c>false</c>.
        /// </value>
        public bool DoNotCheckForHotfix
        {
            get => bool.TryParse(this.doNotCheckForHotfix.Value, out var result) && result;
            set => this.doNotCheckForHotfix.Value = value.ToString();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [do not check for rc].
        /// </summary>
        /// <value>
        /// <c>true</c> if [do not check for rc]; otherwise, <c>false</c>.
        /// </value>
        public bool DoNotCheckForRc
        {
            get
            {
                // A null field means the RC option was never configured because RC updating is
                // unavailable. Returning true keeps RC checks switched off instead of throwing.
                if (this.doNotCheckForRc == null)
                {
                    return true;
                }

                return bool.TryParse(this.doNotCheckForRc.Value, out var result) && result;
            }

            set
            {
                // Writes are dropped while the RC option is not configured, so setting this
                // property then has no effect and the getter still returns true.
                if (this.doNotCheckForRc != null)
                {
                    this.doNotCheckForRc.Value = value.ToString();
                }
            }
        }

        /// <summary>
        /// Gets the settings header.
        /// </summary>
        /// <value>
        /// The settings header.
        /// </value>
        public string SettingsHeader => "Application Updates";

        /// <summary>
        /// Gets the settings description.
        /// </summary>
        /// <value>
        /// The settings description.
        /// </value>
        public string SettingsDescription => "Configuration settings for application updates. Configure frequency/priority of application update notification.";

        /// <summary>
        /// Called when [settings updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs) => this.ConfigureSettings();

        /// <summary>
        /// Configures the settings.
        /// </summary>
        private void ConfigureSettings()
        {
            // The display text doubles as the lookup key, so renaming DoNotCheckForUpdateText
            // orphans the stored value and a fresh "False" item is added under the new name.
            // Reusing an existing item keeps the saved choice.
            this.doNotCheckForUpdateAtStartup = this.Settings.Items.GetSetting(DoNotCheckForUpdateText) ?? this.Settings.AddItem(new ConfigurationSetting(DoNotCheckForUpdateText, false.ToString()));
            // The checkbox and validator are set again on every call, including found items, since
            // they are kept out of the serialized data.
            this.doNotCheckForUpdateAtStartup.SetUnserializedProperties(
                Widgets.CheckBox,
                new EmptyValidator<bool>());

            // Instructions are also set again on every call, so items loaded from storage show the
            // text too.
            this.doNotCheckForUpdateAtStartup.Instructions =
                "ACE will not to automatically check for available updates on startup when this is checked.";

            // Hotfix checking starts out enabled ("False") when no item is stored yet.
            this.doNotCheckForHotfix = this.Settings.Items.GetSetting(DoNotCheckForHotfixText) ?? this.Settings.AddItem(new ConfigurationSetting(DoNotCheckForHotfixText, false.ToString()));
            this.doNotCheckForHotfix.SetUnserializedProperties(
              Widgets.CheckBox,
              new EmptyValidator<bool>());

            this.doNotCheckForHotfix.Instructions =
                "ACE will not to automatically check for available hotfix updates on startup when this is checked.";

            // When release-candidate updating is unavailable, the RC setting is never looked up or
            // created, so doNotCheckForRc stays null and DoNotCheckForRc reports true. Any new
            // setting added below this check is skipped in the same way.
            if (RuntimeEnvironment.IsRcApplicationUpdatingAvailable == false)
            {
                return;
            }

            // Only reached when RC updating is available, so only then does an RC item get created
            // and saved.
            this.doNotCheckForRc = this.Settings.Items.GetSetting(DoNotCheckForRcText) ?? this.Settings.AddItem(new ConfigurationSetting(DoNotCheckForRcText, false.ToString()));
            this.doNotCheckForRc.SetUnserializedProperties(
              Widgets.CheckBox,
              new EmptyValidator<bool>());

            this.doNotCheckForRc.Instructions =
                "ACE will not to automatically check for available release candidate updates on startup when this is checked. Release candidates may contain untested functionality.";
        }
    }
}
