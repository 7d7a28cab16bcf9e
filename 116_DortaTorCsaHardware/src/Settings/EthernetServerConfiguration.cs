using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.Settings
{
    /// <summary>
    /// Ethernet server configuration class.
    /// </summary>
    [GlobalSettings]
    public class EthernetServerConfiguration : ISettingsProviderDetails
    {
        /// <summary>
        /// Enabled or disabled settings name.
        /// </summary>
        private const string SettingNameEthernetEnabled = "EthernetEnabled";

        /// <summary>
        /// Servers collection setting name.
        /// </summary>
        private const string SettingNameServers = "Servers";

        /// <summary>
        /// Server collection item setting name.
        /// </summary>
        private const string SettingNameServer = "Server";

        /// <summary>
        /// Host IP setting name.
        /// </summary>
        private const string SettingNameHostIP = "HostIP";

        /// <summary>
        /// Port setting name.
        /// </summary>
        private const string SettingNamePort = "Port";

        /// <summary>
        /// Protocol setting name.
        /// </summary>
        private const string SettingNameProtocol = "Protocol";

        /// <summary>
        /// Platform setting name.
        /// </summary>
        private const string SettingNamePlatform = "Platform";

        /// <summary>
        /// Enabled setting name.
        /// </summary>
        private const string SettingNameEnabled = "Enabled";

        /// <summary>
        /// Provides available protocol validators for each controller type.
        /// </summary>
        private readonly IEnumerable<IPlatformValidatorProvider> platformValidatorProviders;

        /// <summary>
        /// Enable/disable settings.
        /// </summary>
        private ConfigurationSetting enabled;

        /// <summary>
        /// Ports 1 to 65535; Max also bounds the range searched for a free default port in
        /// AddRowFunction.
        /// </summary>
        private readonly VirtualRangeValidator<int> portNumberValidator = new VirtualRangeValidator<int>(1, 65535);        

        /// <summary>
        /// Stored protocol values are these integers as strings, and the first element, Device API
        /// with value 0, is the protocol of every new row.
        /// </summary>
        private readonly VirtualEnumerationValidator<int> protocolValidator = new VirtualEnumerationValidator<int>(new EnumerationElement<int>[]
        {            
            new EnumerationElement<int>(ControllerProtocolNames.DeviceApi, 0),
            new EnumerationElement<int>(ControllerProtocolNames.IIO, 1),            
            new EnumerationElement<int>(ControllerProtocolNames.Other, -1)
        });

        /// <summary>
        /// Server collection settings.
        /// </summary>
        private ConfigurationSetting servers = new ConfigurationSetting(SettingNameServers);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetServerConfiguration" /> class.
        /// </summary>
        /// <param name="platformValidatorProviders">Platform validator providers.</param>
        public EthernetServerConfiguration(IEnumerable<IPlatformValidatorProvider> platformValidatorProviders)
        {
            // Checked before subscribing to SettingsUpdated, because ConfigureSettings looks up
            // platform validators through this collection.
            platformValidatorProviders.AssertNotNull(nameof(platformValidatorProviders));            
            Settings = new ConfigurationSettings(this.SettingsName);
            Settings.SettingsUpdated += this.OnSettingsUpdated;
            this.platformValidatorProviders = platformValidatorProviders;
            // Runs with defaults once at construction so that a first run has a single default
            // server; later updates only reapply the widget and validator properties.
            this.ConfigureSettings(true);
        }
        
        /// <inheritdoc />
        public string SettingsName => "Ethernet Boards";

        /// <inheritdoc />
        public ConfigurationSettings Settings { get; private set; }
        
        /// <summary>
        /// Gets a value indicating whether to Enabled or disabled explicit server descriptors.
        /// </summary>
        public bool Enabled =>
            bool.TryParse(this.enabled.Value, out var enabled) && enabled;

        /// <summary>
        /// Gets the protocols.
        /// </summary>
        public IEnumerable<string> Protocols => this.protocolValidator.Elements.Select(e => e.DisplayName);

        /// <summary>
        /// Gets the servers with matching protocol.
        /// </summary>
        public IEnumerable<Uri> Servers => ServerEntries.Select(entry => entry.ServerUri);

        /// <summary>
        /// Gets the configured server entries
        /// </summary>
        public IEnumerable<EthernetServerEntry> ServerEntries
        {
            // Enumerates lazily, so each pass reads the servers collection as it is at that
            // moment.
            get
            {
                foreach (var server in servers.Items)
                {
                    var uri = GetServerUri(server);

                    // Rows that are disabled or have an unparsable port or enabled flag give a
                    // null URI and are skipped.
                    if (uri != null)
                    {
                        var platform = server.Items.GetSetting(SettingNamePlatform).Value;
                        yield return new EthernetServerEntry(uri, platform);
                    }
                }
            }
        }

        /// <inheritdoc/>
        /// <remarks>
        /// This item is stored in a sub branch since there may be other explicit settings groups to the Application Settings setting node branch.
        /// </remarks>
        public string SettingsHeader => "Ethernet Servers";
        
        /// <inheritdoc />
        public string SettingsDescription => "Configure ethernet server port details for servers compatible with ACE.";

        /// <summary>
        /// Gets a list of explicit server descriptors.
        /// </summary>
        /// <param name="protocol">
        /// Specify a protocol to get servers with the protocol. 
        /// Specify null to get all explicit server descriptors.
        /// </param>
        /// <returns>List of explicit server descriptors.</returns>
        public IEnumerable<Uri> GetExplicitServers(string protocol)
        {
            return GetExplicitServerEntries(protocol).Select(entry => entry.ServerUri);
        }

        /// <summary>
        /// Gets the configured explicit server entries.
        /// </summary>
        /// <param name="protocol">The optional protocol for filtering</param>
        /// <returns>The server entries.</returns>
        public IEnumerable<EthernetServerEntry> GetExplicitServerEntries(string protocol)
        {
            // Translates a display name such as "IIO" into the stored value "1" before comparing;
            // null or blank means no filtering.
            if (!string.IsNullOrWhiteSpace(protocol))
            {
                protocol = ControllerProtocolNames.GetProtocolValue(this.protocolValidator, protocol);
            }

            foreach (var server in servers.Items)
            {
                // Compares case-insensitively with the raw Protocol value of each row.
                if (string.IsNullOrWhiteSpace(protocol) || server.GetValue(SettingNameProtocol).EqualsOrdinal(protocol, true))
                {                    
                    var uri = GetServerUri(server);

                    if (uri != null)
                    {
                        var platform = server.Items.GetSetting(SettingNamePlatform).Value;
                        yield return new EthernetServerEntry(uri, platform);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a server setting as a URL.
        /// </summary>
        /// <param name="server">Server item.</param>
        /// <returns>Server URL.</returns>
        private static Uri GetServerUri(ConfigurationSetting server)
        {
            Uri uri = null;
            // A row whose Enabled value is not a valid boolean counts as disabled.
            if (bool.TryParse(server.GetValue(SettingNameEnabled), out var enabled))
            {
                if (enabled && int.TryParse(server.GetValue(SettingNamePort), out var port))
                {
                    try
                    {
                        var uriBuilder = new UriBuilder { Scheme = Uri.UriSchemeHttp, Host = server.GetValue(SettingNameHostIP), Port = port };
                        uri = uriBuilder.Uri;
                    }
                    catch (UriFormatException)
                    {
                        uri = null;
                    }
                }
            }

            return uri;
        }

        /// <summary>
        /// Called when [settings updated].
        /// </summary>
        /// <param name="sender">The object which raised the event.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            // Runs after every settings reload so that newly loaded items get their widgets and
            // validators again; defaults are not re-added, so a user who empties the list keeps it
            // empty.
            this.ConfigureSettings(false);
        }

        /// <summary>
        /// Configures the settings.
        /// </summary>
        /// <param name="applyDefaults">Enable to add the default settings (if not present).</param>
        private void ConfigureSettings(bool applyDefaults)
        {
            // Created as "True" when missing, so network access is on by default.
            this.enabled = this.Settings.Items.GetSetting(SettingNameEthernetEnabled) ?? this.Settings.AddItem(new ConfigurationSetting(SettingNameEthernetEnabled, true.ToString()));
            this.enabled.SetUnserializedProperties(Widgets.ToggleSwitch, new EmptyValidator<bool>());
            this.enabled.DisplayName = "Ethernet Server Settings Enabled";
            this.enabled.Instructions = "Server settings for any compatible servers available over Ethernet. " +
                                        "Select a platform to check, update, and start the server. " +
                                        "The auto detect setting assumes that the server is present and up-to-date. " +
                                        "Platform is only applicable to the device API protocols.";

            this.servers = this.Settings.Items.GetSetting(SettingNameServers) ?? this.Settings.AddItem(new ConfigurationSetting(SettingNameServers));
            // The validation callback always returns success, so rows are not checked as a whole
            // collection.
            this.servers.SetCollectionInformation(true, true, this.AddRowFunction, this.ServersCollectionValidationFunction);

            if (applyDefaults)
            {
                // Adds the single default row only when the list is empty, never beside existing
                // rows.
                if (!this.servers.Items.Any())
                {
                    this.servers.AddItem(this.AddRowFunction(Enumerable.Empty<ConfigurationSetting>()));
                }
            }

            foreach (var server in this.servers.Items)
            {
                // RunIfType lets rows with a missing field pass without an exception.
                server.Items.GetSetting(SettingNameHostIP).RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>()));
                server.Items.GetSetting(SettingNamePort).RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.TextBox, this.portNumberValidator));
                server.Items.GetSetting(SettingNameProtocol).RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.ComboBox, this.protocolValidator));

                // Platform choices always come from the Device API provider, whatever protocol the
                // row selects.
                var platformProtocol = ControllerProtocolNames.DeviceApi;

                var platformValidator = GetPlatformValidator(platformProtocol);

                var platformSetting = server.Items.GetSetting(SettingNamePlatform);
                if (platformSetting != null)
                {
                    platformSetting.RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.ComboBox, platformValidator));
                }
                else
                {
                    // Rows saved without a Platform get the provider's first platform, so older
                    // settings gain the field.
                    platformSetting = new ConfigurationSetting(SettingNamePlatform, platformValidator.Elements.First().Value.ToString());
                    platformSetting.SetUnserializedProperties(Widgets.ComboBox, platformValidator);
                    // Index 3 places Platform after HostIP, Port and Protocol, the same order
                    // AddRowFunction uses.
                    server.InsertItem(3, platformSetting);
                }

                server.Items.GetSetting(SettingNameEnabled).RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.Checkbox, new EmptyValidator<bool>()));
            }
        }

        /// <summary>
        /// Validation for the collection of configuration.
        /// </summary>
        /// <param name="setting">Template setting.</param>
        /// <param name="s">The string to validate.</param>
        /// <returns>Validation result.</returns>
        private ValidationResult ServersCollectionValidationFunction(ConfigurationSetting setting, string s)
        {
            return ValidationResult.Success;
        }

        /// <summary>
        /// Creates row item data for the collection.
        /// </summary>
        /// <param name="currentItems">Configuration settings.</param>
        /// <returns>Collection item (row data).</returns>
        private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
        {
            var next = 0;
            // Ports are sorted by numeric value in descending order; values that do not parse
            // sort last.
            var used = currentItems.Select(x => x.GetValue(SettingNamePort)).OrderByDescending(x => int.TryParse(x, out var p) ? p : int.MinValue).ToArray();
            // The first port that parses becomes the base and the new row gets that port plus one.
            // If none parses, the search runs from 1234 to the first number not in use; with an
            // empty list that is 1234.
            next = used.FirstOrDefault(x => int.TryParse(x, out next)) == null ? Enumerable.Range(1234, this.portNumberValidator.Max).First(x => !used.Contains(x.ToString())) : next + 1;
            var protocol = ControllerProtocolNames.DeviceApi;
            var platformValidator = GetPlatformValidator(protocol);

            var serverSetting = new ConfigurationSetting(SettingNameServer);
            serverSetting.AddItem(new ConfigurationSetting(SettingNameHostIP, "192.168.7.2")).SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<string>());
            serverSetting.AddItem(new ConfigurationSetting(SettingNamePort, next.ToString()).SetUnserializedProperties(Widgets.TextBox, this.portNumberValidator));
            // The first protocol element is Device API, so new rows are stored with protocol "0".
            serverSetting.AddItem(new ConfigurationSetting(SettingNameProtocol, this.protocolValidator.Elements.First().Value.ToString())).SetUnserializedProperties(Widgets.ComboBox, this.protocolValidator);
            serverSetting.AddItem(new ConfigurationSetting(SettingNamePlatform, platformValidator.Elements.First().Value)).SetUnserializedProperties(Widgets.ComboBox, platformValidator);
            serverSetting.AddItem(new ConfigurationSetting(SettingNameEnabled, true.ToString())).SetUnserializedProperties(Widgets.Checkbox, new EmptyValidator<bool>());
            return serverSetting;
        }

        /// <summary>
        /// Gets the platform validator for a protocol.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>The platform validator.</returns>
        private VirtualEnumerationValidator<string> GetPlatformValidator(string protocol)
        {
            VirtualEnumerationValidator<string> result;
            var controllerTypeProvider = this.platformValidatorProviders.FirstOrDefault(pvp => pvp.Protocol.EqualsOrdinal(protocol));
            if (controllerTypeProvider != null)
            {
                result = controllerTypeProvider.PlatformValidator;
            }
            else
            {
                // With no Device API provider, platform falls back to a single "N/A" choice stored
                // as "na".
                result = new VirtualEnumerationValidator<string>(new EnumerationElement<string>[] { new EnumerationElement<string>("N/A", "na") });
            }

            return result;
        }
    }
}
