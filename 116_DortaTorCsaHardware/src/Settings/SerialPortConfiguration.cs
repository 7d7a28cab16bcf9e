// ReSharper disable UnusedMember.Global

namespace DortaTor.Csa.Hardware.Settings
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.Xml.Serialization;
    using DortaTor.Csa.Settings;
    using Classes;
    using UI;
    using Validation;

    /// <summary>
    /// Registers the serial-port options as a global settings page, keeping a default baud rate, a
    /// default buffer size, a programmer path and a collection of per-port rows that the query
    /// methods below read.
    /// </summary>
    [GlobalSettings]
    public class SerialPortConfiguration : ISettingsProviderDetails
    {
        /// <summary>
        /// Used only as the initial value when no "AVR Dude Path" setting exists yet; the
        /// placeholder is stored as written.
        /// </summary>
        private const string DefaultAvrDudePath = @"%ProgramFiles(x86)%\Arduino\hardware\tools\avr\bin\avrdude.exe";

        /// <summary>
        /// Holds a fresh empty collection so the field is never null; ConfigureSettings replaces it
        /// with the stored "Ports" setting.
        /// </summary>
        private ConfigurationSetting ports = new ConfigurationSetting("Ports");

        private ConfigurationSetting defaultBaudrate;

        private ConfigurationSetting defaultBufferSize;

        private ConfigurationSetting avrDudePath;

        /// <summary>
        /// The Max of this range also bounds the fallback search for a free number when a new port
        /// row is added.
        /// </summary>
        private readonly VirtualRangeValidator<int> portNumberValidator = new VirtualRangeValidator<int>(0, 255, 1);
        
        private readonly VirtualRangeValidator<int> baudrateValidator = new VirtualRangeValidator<int>(1, 2147483647, 1);

        /// <summary>
        /// Maps protocol display names to stored integer values; 3 is not used and Other is -1, and
        /// the first element (value 0) becomes the protocol of every new row.
        /// </summary>
        private readonly VirtualEnumerationValidator<int> protocolValidator = new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>(ControllerProtocolNames.DC590B, 0),
                new EnumerationElement<int>(ControllerProtocolNames.DC590BEnhanced, 1),
                new EnumerationElement<int>(ControllerProtocolNames.SDP, 2),
                new EnumerationElement<int>(ControllerProtocolNames.M2M2, 4),
                new EnumerationElement<int>(ControllerProtocolNames.DeviceApi, 5),
                new EnumerationElement<int>(ControllerProtocolNames.IIO, 6),
                new EnumerationElement<int>(ControllerProtocolNames.Other, -1),
            });

        /// <summary>
        /// Subscribes before the first ConfigureSettings call so every later settings update
        /// rebinds the cached fields to the current items.
        /// </summary>
        public SerialPortConfiguration()
        {
            Settings = new ConfigurationSettings { Name = SettingsName };
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();
        }

        public string SettingsName => "Serial Ports";

        [XmlIgnore]
        public ConfigurationSettings Settings { get; private set; }

        #region convenience properties

        /// <summary>
        /// Display names are yielded in the validator's declaration order.
        /// </summary>
        public IEnumerable<string> Protocols => protocolValidator.Elements.Select(e => e.DisplayName);
        
        public string AvrDudePath
        {
            get => avrDudePath.Value;
            set => avrDudePath.Value = value;
        }

        /// <summary>
        /// A stored value that does not parse as an int falls back to 115200, so a value of "abc"
        /// reads as 115200.
        /// </summary>
        public int DefaultBaudrate
        {
            get
            {
                if (!int.TryParse(defaultBaudrate.Value, out int result))
                {
                    result = 115200;
                }

                return result;
            }

            set => defaultBaudrate.Value = value.ToString();
        }

        /// <summary>
        /// A stored value that does not parse as an int falls back to 64.
        /// </summary>
        public int DefaultBufferSize
        {
            get
            {
                if (!int.TryParse(defaultBufferSize.Value, out int result))
                {
                    result = 64;
                }

                return result;
            }

            set => defaultBufferSize.Value = value.ToString();
        }

        #endregion convenience properties

        public string SettingsHeader => SettingsName;

        public string SettingsDescription => "Configuration options to for serial port based controllers. Can be used to configure ports for ACE to listen on for compatible controllers.";

        /// <summary>
        /// The first row whose Number parses and forms a matching name (row "3" matches "com3",
        /// case-insensitive) decides: false if a protocol was given and differs from the row's, or
        /// if Enabled parses to false. An unparsable Enabled counts as enabled, and ports with no
        /// row are enabled.
        /// </summary>
        public bool IsPortEnabled(string portName, string protocol)
        {
            protocol = ControllerProtocolNames.GetProtocolValue(protocolValidator, protocol);

            foreach (var item in ports.Items)
            {
                string localPortName = string.Empty;

                if (int.TryParse(item.GetValue("Number"), out int portNumber))
                {
                    localPortName = "COM{0}".FormatInvariant(portNumber);
                }

                if (!string.IsNullOrWhiteSpace(localPortName) && portName.EqualsOrdinal(localPortName, true))
                {
                    if (!string.IsNullOrWhiteSpace(protocol) && !item.GetValue("Protocol").EqualsOrdinal(protocol, true))
                    {
                        return false;
                    }

                    if (bool.TryParse(item.GetValue("Enabled"), out bool enabled) && !enabled)
                    {
                        return false;
                    }

                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// bufferSize is set before the loop so the out parameter has a value on every path.
        /// </summary>
        public void UpdatePortSettings(SerialPort realPort, out int bufferSize)
        {
            realPort.AssertNotNull(nameof(realPort));
            bufferSize = DefaultBufferSize;

            foreach (var item in ports.Items)
            {
                string localPortName = string.Empty;

                if (int.TryParse(item.GetValue("Number"), out int portNumber))
                {
                    localPortName = "COM{0}".FormatInvariant(portNumber);
                }

                // Only the first matching row is applied, and the method returns right after
                // applying it, which skips the default baud rate at the end.
                if (!string.IsNullOrWhiteSpace(localPortName) && realPort.PortName.EqualsOrdinal(localPortName, true))
                {
                    // An unparsable or absent per-port value falls back to DefaultBaudrate, and
                    // the buffer size falls back the same way.
                    if (!int.TryParse(item.GetValue("BaudRate"), out int baudrate))
                    {
                        baudrate = DefaultBaudrate;
                    }

                    realPort.BaudRate = baudrate;

                    if (!int.TryParse(item.GetValue("Buffer Size"), out bufferSize))
                    {
                        bufferSize = DefaultBufferSize;
                    }

                    return;
                }
            }

            // Ports with no configured row use the default baud rate and keep DefaultBufferSize.
            realPort.BaudRate = DefaultBaudrate;
        }

        /// <summary>
        /// Runs lazily as an iterator, so the protocol is normalised only when enumeration starts.
        /// Rows are skipped when the protocol differs or when Number or Enabled fails to parse.
        /// </summary>
        public IEnumerable<SerialPort> GetExplicitPorts(string protocol)
        {
            protocol = ControllerProtocolNames.GetProtocolValue(protocolValidator, protocol);

            foreach (var port in ports.Items)
            {
                if (!string.IsNullOrWhiteSpace(protocol) && !port.GetValue("Protocol").EqualsOrdinal(protocol, true))
                {
                    continue;
                }

                if (int.TryParse(port.GetValue("Number"), out int portNumber) && bool.TryParse(port.GetValue("Enabled"), out bool enabled))
                {
                    if (!int.TryParse(port.GetValue("BaudRate"), out var baudrate))
                    {
                        baudrate = DefaultBaudrate;
                    }

                    // Each yielded port is a new, unopened SerialPort named "COM" plus the row
                    // number.
                    yield return new SerialPort("COM{0}".FormatInvariant(portNumber), baudrate);
                }
            }
        }

        /// <summary>
        /// The first row whose number matches the port name decides, by checking whether any given
        /// protocol equals the row's Protocol value; a port with no row is allowed.
        /// </summary>
        public bool IsAllowed(string portName, IEnumerable<string> protocols)
        {
            portName.AssertNotNullOrEmpty(nameof(portName));
            protocols.AssertNotNull(nameof(protocols));

            foreach (var port in ports.Items)
            {
                if (int.TryParse(port.GetValue("Number"), out var portNumber) && portName.EqualsOrdinal(string.Format("COM{0}", portNumber), true))
                {
                    return protocols.Any(p => p.EqualsIgnoreCase(port.GetValue("Protocol")));
                }
            }

            return true;
        }

        /// <summary>
        /// Rebinding after every update keeps the cached fields pointing at the items that are
        /// currently stored.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs) => ConfigureSettings();

        /// <summary>
        /// Each lookup adds the setting with its default value when it is absent, so all four
        /// fields are non-null afterwards. Widgets, validators and instructions are attached again
        /// on every call.
        /// </summary>
        private void ConfigureSettings()
        {
            defaultBaudrate = Settings.Items.GetSetting("Default Baudrate") ??
                              Settings.AddItem(new ConfigurationSetting("Default Baudrate", "115200"));

            defaultBaudrate.SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), baudrateValidator);

            defaultBaudrate.Instructions = "Set Linduino baud rate. Linduino can do 2MBaud. The sketch is must also be using this baudrate rate.";

            defaultBufferSize = Settings.Items.GetSetting("Default Buffer Size") ??
                                Settings.AddItem(new ConfigurationSetting("Default Buffer Size", "64"));

            defaultBufferSize.SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), new EmptyValidator<int>());

            defaultBufferSize.Instructions = "Set to the native buffer size of the target device, ACE uses this to break up transfers and avoid overflow.";

            avrDudePath = Settings.Items.GetSetting("AVR Dude Path") ?? Settings.AddItem(new ConfigurationSetting("AVR Dude Path", DefaultAvrDudePath));

            avrDudePath.SetUnserializedProperties<string>(Widgets.FileSelection, new EmptyValidator<string>());
            
            avrDudePath.Instructions = "If valid this will allow ACE load firmware, otherwise program with the Arduino IDE.";

            ports = Settings.Items.GetSetting("Ports") ?? Settings.AddItem(new ConfigurationSetting("Ports"));

            ports.SetCollectionInformation(true, true, AddRowFunction, PortsCollectionValidationFunction, false);

            // Reattaches validators to the child settings of existing port rows; RunIfType leaves
            // out children that are missing.
            foreach (var port in ports.Items)
            {
                port.Items.GetSetting("Number").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), portNumberValidator));

                port.Items.GetSetting("Baudrate").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), baudrateValidator));

                port.Items.GetSetting("Buffer Size").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), new EmptyValidator<int>()));

                port.Items.GetSetting("Protocol").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<int>(Widgets.Enumeration, protocolValidator));

                port.Items.GetSetting("Enabled").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>()));
            }
        }

        /// <summary>
        /// Checks only edits to a row's Number; every other child is accepted.
        /// </summary>
        private ValidationResult PortsCollectionValidationFunction(ConfigurationSetting setting, string s)
        {
            if (!setting.Name.EqualsOrdinal("Number"))
            {
                return ValidationResult.Success;
            }

            // A null value is compared as an empty string.
            s = s ?? string.Empty;

            // The edited setting is excluded by reference, so a row does not clash with itself.
            // With rows 3 and 5, setting the second row to "3" yields a duplicate error.
            var existingPort = ports.Items
                .Select(x => x.Items.GetSetting("Number"))
                .Where(x => !object.Equals(x, setting))
                .Any(x => s.EqualsOrdinal(x.Value, true));

            return existingPort ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueDuplicated, "There is already a port with number {0}.".FormatCurrent(s)) : ValidationResult.Success;
        }

        /// <summary>
        /// Builds a new port row whose number is one above the highest parsable number in use.
        /// </summary>
        private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
        {
            // kind of complicated because the user might delete out of sequence. So try and 
            // find the next available number.
            int nextNumber = 0;
            // Unparsable numbers sort last as int.MinValue, so the first string that parses is the
            // highest number; for example, {"2", "7", "x"} gives 7.
            var used = currentItems
                .Select(x => x.GetValue("Number"))
                .OrderByDescending(x => int.TryParse(x, out var value) ? value : int.MinValue)
                .ToArray();

            // FirstOrDefault stops at the first successful TryParse, so nextNumber keeps the value
            // from that parse.
            bool gotNumber = used.FirstOrDefault(x => int.TryParse(x, out nextNumber)) != null;

            // Reached when the list is empty or no number parses; the smallest integer below Max
            // that is not in use is taken, which is 0 for an empty list.
            if (!gotNumber)
            {
                // just use anything
                nextNumber = Enumerable.Range(0, this.portNumberValidator.Max).First(
                    x => !used.Contains(x.ToString()));
            }
            else
            {
                nextNumber++;
            }

            // The new row carries the same child names that ConfigureSettings reattaches
            // validators to.
            var container = new ConfigurationSetting("Port");

            container.AddItem(new ConfigurationSetting("Number", nextNumber.ToString()).SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), this.portNumberValidator));
            // The new row copies the current default strings, so later changes to the defaults do
            // not update existing rows.
            container.AddItem(new ConfigurationSetting("Baudrate", this.defaultBaudrate.Value).SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), this.baudrateValidator));
            container.AddItem(new ConfigurationSetting("Buffer Size", this.defaultBufferSize.Value).SetUnserializedProperties<int>((Widgets.Numeric | Widgets.NoNegativity), new EmptyValidator<int>()));
            container.AddItem(new ConfigurationSetting("Protocol", this.protocolValidator.Elements.First().Value.ToString())).SetUnserializedProperties<int>(Widgets.Enumeration, this.protocolValidator);
            container.AddItem(new ConfigurationSetting("Enabled", true.ToString())).SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

            return container;
        }
    }
}
