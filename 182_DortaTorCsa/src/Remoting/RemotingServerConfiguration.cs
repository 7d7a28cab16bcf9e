/*
 * Exposes the remote-control server settings, an on/off toggle and a port, as a settings provider,
 * and turns their stored text into one RemotingServerPort. The constructor creates the settings,
 * subscribes to their update event and then creates or reattaches the two items. Each update
 * reattaches them again before raising SettingsUpdated, so listeners read the current items.
 */
namespace DortaTor.Csa.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Settings provider of the remote-control server (of the main program and of the partial-class generator):
    /// whether it serves and on which port. The server manager reconfigures its port whenever these settings are updated.
    /// </summary>
    [GlobalSettings]
    public class RemotingServerConfiguration : ISettingsProviderDetails, IRemotingServerConfiguration
    {
        private const string SettingsProviderName = "Remote Control";
        /// <summary>
        /// Written as the initial port text when the settings hold no port item.
        /// </summary>
        private const int DefaultPort = 2357;
        private ConfigurationSetting serverEnabled;
        private ConfigurationSetting serverPort;

        public RemotingServerConfiguration()
        {
            Settings = new ConfigurationSettings
            {
                Name = SettingsName
            };
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public event EventHandler SettingsUpdated;

        public string SettingsHeader => "Remote Control";
        public string SettingsDescription => "Settings of the remote-control server that scripts and other programs on this computer connect to.";
        public string SettingsName => SettingsProviderName;

        [XmlIgnore]
        public ConfigurationSettings Settings { get; }

        /// <summary>
        /// bool.TryParse ignores case, so "True" or "true" enables the server; any other or
        /// unparseable text gives false.
        /// </summary>
        public bool ServerEnabled => bool.TryParse(serverEnabled.Value, out var b) && b;

        public IEnumerable<RemotingServerPort> Ports
        {
            get
            {
                // An unparseable port falls back to the default stored by ConfigureSettings.
                int port = int.TryParse(serverPort.Value, out var p) ? p : DefaultPort;
                // There is a single entry, and its enabled flag follows ServerEnabled, so a
                // disabled server still reports its port.
                return new[] { new RemotingServerPort(port, ServerEnabled) };
            }
        }

        private void OnSettingsUpdated(Object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
            SettingsUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each item is looked up by name and added with its default only when missing, so stored
        /// values survive; the widget and validator are set on every call, whether the item was
        /// found or added.
        /// </summary>
        private void ConfigureSettings()
        {
            serverEnabled = Settings.Items.GetSetting("Enable Remote Control") ??
                            Settings.AddItem(new ConfigurationSetting("Enable Remote Control", "False"));
            serverEnabled.SetUnserializedProperties(Widgets.ToggleSwitch,
                new EmptyValidator<bool>());

            serverPort = Settings.Items.GetSetting("Remote Control Port") ??
                         Settings.AddItem(new ConfigurationSetting("Remote Control Port", DefaultPort.ToString()));
            // The port is bounded to 1 through 65535, the range of TCP port numbers.
            serverPort.SetUnserializedProperties(Widgets.TextBox,
                new VirtualRangeValidator<int>(1, 65535, 1));
        }
    }
}
