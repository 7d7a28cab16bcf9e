/*
 * Keeps global serial-port settings: a default baud rate, a default transfer buffer size, an
 * avrdude path and a "Ports" collection whose rows hold Number, Baudrate, Buffer Size, Protocol
 * and Enabled values. The constructor builds the settings container, and ConfigureSettings finds
 * or adds each item and attaches widgets and validators to it. ConfigureSettings runs again on
 * every SettingsUpdated, so the cached fields follow the current items. Lookups turn a row's
 * Number into "COM{n}" and match it against a port name: IsPortEnabled filters ports,
 * UpdatePortSettings applies a baud rate and returns a buffer size, and GetExplicitPorts builds
 * new SerialPort objects. Protocol display names are converted to their numeric values before they
 * are compared with a row's stored Protocol.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Classes;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Settings
{
    [GlobalSettings]
    public class SerialPortConfiguration : ISettingsProvider
    {
        #region Fields
        /// <summary>
        /// The %ProgramFiles(x86)% variable is kept unexpanded in this default.
        /// </summary>
        private const string DefaultAvrDudePath = @"%ProgramFiles(x86)%\Arduino\hardware\tools\avr\bin\avrdude.exe";
        /// <summary>
        /// This field, the next two and ports are reassigned by ConfigureSettings to items found
        /// in, or added to, Settings.
        /// </summary>
        private ConfigurationSetting defaultBaudrate;
        private ConfigurationSetting defaultBufferSize;
        private ConfigurationSetting avrDudePath;

        /// <summary>
        /// Maps protocol display names to the numeric values stored in port rows. The first element
        /// supplies the default for new rows, and -1 ("Other") is also the value that unknown names
        /// map to.
        /// </summary>
        private readonly VirtualEnumerationValidator<int> protocolValidator = new VirtualEnumerationValidator<int>(new[]
        {
            new EnumerationElement<int>("DC590B", 0),
            new EnumerationElement<int>("DC590B_Enhanced", 1),
            new EnumerationElement<int>("SDP", 2),
            new EnumerationElement<int>("MeasureWare", 3),
            new EnumerationElement<int>("M2M2", 4),
            new EnumerationElement<int>("Other", -1),
        });
        /// <summary>
        /// Port numbers accepted for a row; AddRowFunction also uses Max to bound its search for a
        /// free number.
        /// </summary>
        private readonly VirtualRangeValidator<int> portNumberValidator = new VirtualRangeValidator<int>(0, 255);
        private readonly VirtualRangeValidator<int> baudrateValidator = new VirtualRangeValidator<int>(1, 2147483647);

        /// <summary>
        /// Replaced in ConfigureSettings by the stored "Ports" item or by a newly added one.
        /// </summary>
        private ConfigurationSetting ports = new ConfigurationSetting("Ports");
        #endregion

        #region Constructors
        public SerialPortConfiguration()
        {
            // Settings must exist before ConfigureSettings runs, because that method reads and
            // adds to Settings.Items.
            Settings = new ConfigurationSettings { Name = SettingsName };
            // Re-running ConfigureSettings on each update re-reads the items and attaches widgets
            // and validators to rows that appeared since.
            Settings.SettingsUpdated += OnSettingsUpdated;

            ConfigureSettings();
        }
        #endregion

        #region Properties
        public string SettingsName => "Serial Ports";
        [System.Xml.Serialization.XmlIgnore]
        public ConfigurationSettings Settings { get; private set; }
        /// <summary>
        /// Display names in declaration order, so DC590B comes first and Other comes last.
        /// </summary>
        public IEnumerable<string> Protocols => protocolValidator.Elements.Select(e => e.DisplayName);
        public string AvrDudePath { get { return avrDudePath.Value; } set { avrDudePath.Value = value; } }
        public int DefaultBaudrate
        {
            get
            {
                int BaudRate;
                // The value is stored as text; anything that does not parse as an int yields
                // 115200 instead.
                if (!int.TryParse(defaultBaudrate.Value, out BaudRate))
                {
                    BaudRate = 115200;
                }
                return BaudRate;
            }
            set { defaultBaudrate.Value = value.ToString(); }
        }
        public int DefaultBufferSize
        {
            get
            {
                int bufferSize;
                // Falls back to 64 when the stored text is not an int.
                if (!int.TryParse(defaultBufferSize.Value, out bufferSize))
                {
                    bufferSize = 64;
                }
                return bufferSize;
            }
            set { defaultBufferSize.Value = value.ToString(); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Determines if the port name is specifically enabled.
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="protocol"></param>
        /// <returns>true the port should be used.</returns>
        public bool IsPortEnabled(string portName, string protocol)
        {
            // Unknown display names become "-1", the same value as "Other".
            protocol = ProtocolDisplayNameToValue(protocol);
            // Only the first row whose number matches decides the result; when no row matches, the
            // port counts as enabled.
            foreach (var portSetting in ports.Items)
            {
                int num;
                string port = string.Empty;
                if (int.TryParse(portSetting.GetValue("Number"), out num))
                {
                    // For example, a Number of "3" gives "COM3".
                    port = "COM{0}".FormatInvariant(num);
                }
                
                if (!string.IsNullOrWhiteSpace(port) && portName.EqualsOrdinal(port, true))
                {
                    // A matching row with a different protocol rules the port out for the
                    // requested protocol.
                    if(!string.IsNullOrWhiteSpace(protocol) && !portSetting.GetValue("Protocol").EqualsOrdinal(protocol, true))
                    {
                        return false;
                    }

                    // Check the enabled setting for the port.
                    bool enabled = true;
                    // The port is refused only when Enabled parses as false; a missing or
                    // unparseable value leaves it enabled.
                    if (bool.TryParse(portSetting.GetValue("Enabled"), out enabled) && !enabled)
                    {
                        return false;
                    }
                    break;
                }                
            }
            return true;
        }
        
        /// <summary>
        /// Updates any specific configuration to the COM ports.
        /// </summary>
        /// <param name="realPort">The actual port.</param>
        /// <param name="bufferSize">The buffer size to use out of the configuration.</param>
        public void UpdatePortSettings(SerialPort realPort, out int bufferSize)
        {
            realPort.AssertNotNull(nameof(realPort));

            // Assigned first so that the out value is set even when no row matches.
            bufferSize = DefaultBufferSize;

            foreach (var portSetting in ports.Items)
            {
                int num;                
                string port = string.Empty;
                if (int.TryParse(portSetting.GetValue("Number"), out num))
                {
                    port = "COM{0}".FormatInvariant(num);
                }
                // The first row whose "COM{n}" equals the port's name supplies the settings.
                if (!string.IsNullOrWhiteSpace(port) && realPort.PortName.EqualsOrdinal(port, true))
                {
                    // Try to get the baud rate.
                    int baudrate;
                    // Reads the row's "BaudRate" value and uses DefaultBaudrate when it is missing
                    // or not an int.
                    if (!int.TryParse(portSetting.GetValue("BaudRate"), out baudrate))
                    {
                        baudrate = DefaultBaudrate;
                    }

                    // Now update the port.
                    realPort.BaudRate = baudrate;

                    // Update the buffer size.
                    if (!int.TryParse(portSetting.GetValue("Buffer Size"), out bufferSize))
                    {
                        // TryParse writes 0 when it fails, so the default has to be restored here.
                        bufferSize = DefaultBufferSize;
                    }
                    return;
                }
            }

            // A port without a row gets the default baud rate and the default buffer size assigned
            // above.
            realPort.BaudRate = DefaultBaudrate;
        }

        /// <summary>
        /// Enumerates the explicitly configured ports set to the specific target device.
        /// </summary>
        /// <returns>The configured COM ports.</returns>
        public IEnumerable<SerialPort> GetExplicitPorts(string protocol)
        {
            // As an iterator, the method runs only when the sequence is enumerated, and each
            // enumeration creates new, unopened SerialPort objects.
            protocol = ProtocolDisplayNameToValue(protocol);
            foreach (var portSetting in ports.Items)
            {
                int num, baudrate;
                bool enabled;

                // Because && binds tighter than ||, a row is skipped when its protocol differs
                // from the requested one, or when Number or Enabled does not parse.
                if (!string.IsNullOrWhiteSpace(protocol) && !portSetting.GetValue("Protocol").EqualsOrdinal(protocol, true)
                    || !int.TryParse(portSetting.GetValue("Number"), out num) || !bool.TryParse(portSetting.GetValue("Enabled"), out enabled))
                {
                    continue;
                }

                if (!int.TryParse(portSetting.GetValue("BaudRate"), out baudrate))
                {
                    baudrate = DefaultBaudrate; 
                }

                // Each port is configured with 8 data bits, no parity and one stop bit.
                yield return new SerialPort("COM{0}".FormatInvariant(num), baudrate, Parity.None, 8, StopBits.One);
            }
        }
        #endregion

        #region Private Methods
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        /// <summary>
        /// Each item is looked up by name and added with its default only when absent. Stored
        /// values therefore survive, and a fresh configuration gets 115200, 64 and the avrdude
        /// default.
        /// </summary>
        private void ConfigureSettings()
        {
            defaultBaudrate =
                    Settings.Items.GetSetting("Default Baudrate")
                    ?? Settings.AddItem(new ConfigurationSetting("Default Baudrate", 115200.ToString()));
            defaultBaudrate.SetUnserializedProperties(Widgets.TextBox, baudrateValidator);
            defaultBaudrate.Instructions = "NOTE: Linduino can do 2MBaud, make sure the sketch is also set to the selected rate.";

            defaultBufferSize =
                Settings.Items.GetSetting("Default Buffer Size")
                ?? Settings.AddItem(new ConfigurationSetting("Default Buffer Size", 64.ToString()));
            defaultBufferSize.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<int>());
            defaultBufferSize.Instructions = "Set to the native buffer size of the target device, ACE uses this to break up transfers and avoid overflow.";

            avrDudePath =
                Settings.Items.GetSetting("AVR Dude Path")
                ?? Settings.AddItem(new ConfigurationSetting("AVR Dude Path", DefaultAvrDudePath));
            avrDudePath.SetUnserializedProperties(Widgets.Browse, new EmptyValidator<string>());
            avrDudePath.Instructions = "If valid this will allow ACE load firmware, otherwise program with the Arduino IDE.";

            ports =
                Settings.Items.GetSetting("Ports")
                ?? Settings.AddItem(new ConfigurationSetting("Ports"));
            // Registers AddRowFunction for creating rows and PortsCollectionValidationFunction for
            // checking row numbers.
            ports.SetCollectionInformation(true, true, AddRowFunction, PortsCollectionValidationFunction);

            // Set up the sub-items.
            foreach (var portSetting in ports.Items)
            {
                // Rows loaded from storage get the same widgets and validators that AddRowFunction
                // attaches to new rows.
                portSetting.Items.GetSetting("Number").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.TextBox, portNumberValidator));
                portSetting.Items.GetSetting("Baudrate").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.TextBox, baudrateValidator));
                portSetting.Items.GetSetting("Enabled").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>()));
                portSetting.Items.GetSetting("Buffer Size").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<int>()));
                portSetting.Items.GetSetting("Protocol").RunIfType<ConfigurationSetting>(x => x.SetUnserializedProperties(Widgets.ComboBox, protocolValidator));
            }
        }
        
        /// <summary>
        /// s is the candidate Number text. Validation fails when any other row's Number item
        /// already holds the same text. The row's own setting is excluded, so a row can keep its
        /// number when it is revalidated.
        /// </summary>
        private ValidationResult PortsCollectionValidationFunction(ConfigurationSetting setting, string s)
        {
            // A null candidate is compared as an empty string.
            s = s ?? string.Empty;

            // No duplicate ports.
            if (!ports.Items.Select(x => x.Items.GetSetting("Number")).Where(x => !object.Equals(x, setting) && s.EqualsOrdinal(x.Value, true)).Any())
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.Duplicate,
                "There is already a port with number {0}.".FormatCurrent(s));
        }

        private ConfigurationSetting AddRowFunction(IEnumerable<ConfigurationSetting> currentItems)
        {
            int next = 0;
            // Number texts are sorted by numeric value, largest first; texts that do not parse
            // rank as int.MinValue and end up last.
            var used = currentItems.Select(x => x.GetValue("Number")).OrderByDescending(x => { int n; return int.TryParse(x, out n) ? n : int.MinValue; }).ToArray();

            // Takes the first text that parses, which is the largest number, and leaves it in
            // next. For example, numbers "3", "7" and "x" give "7".
            var numString = used.FirstOrDefault(x => int.TryParse(x, out next));
            if (numString == null)
            {
                // When no row has a numeric Number, including an empty collection, the lowest
                // number from 0 upward not already used as text is chosen, which gives 0 for an
                // empty collection.
                next = Enumerable.Range(0, portNumberValidator.Max).First(x => !used.Contains(x.ToString()));
            }
            else
            {
                // Otherwise the new number is one past the largest, so rows numbered "3" and "7"
                // lead to 8.
                next = next + 1;
            }

            var c = new ConfigurationSetting("Port");
            c.AddItem(new ConfigurationSetting("Number", next.ToString())
                .SetUnserializedProperties(Widgets.TextBox, portNumberValidator));

            // New rows copy the current default baud rate and buffer size as text.
            c.AddItem(new ConfigurationSetting("Baudrate", defaultBaudrate.Value)
                .SetUnserializedProperties(Widgets.TextBox, baudrateValidator));

            c.AddItem(new ConfigurationSetting("Buffer Size", defaultBufferSize.Value)
                .SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<int>()));

            // The default value is the actual value.
            c.AddItem(new ConfigurationSetting("Protocol", protocolValidator.Elements.First().Value.ToString()) 
                .SetUnserializedProperties(Widgets.ComboBox, protocolValidator));

            // New rows start enabled.
            c.AddItem(new ConfigurationSetting("Enabled", bool.TrueString)
                .SetUnserializedProperties(Widgets.CheckBox, new EmptyValidator<bool>()));
            return c;
        }

        private string ProtocolDisplayNameToValue(string protocol)
        {
            // Matches display names with EqualsOrdinal and returns the element's Value as text, so
            // "SDP" gives "2" and a name with no match gives "-1".
            protocol = protocolValidator.Elements.Where(p => p.DisplayName.EqualsOrdinal(protocol, true)).Select(p => p.Value.ToString()).FirstOrDefault() ?? "-1";
            return protocol;
        }
        #endregion
    }
}
