/*
 * Holds a fixed, built-in table of chip protocol settings, each pairing a protocol target with a
 * setting name and a type name. The LoadSettings iterator produces the table, which is copied into
 * a static list the first time Settings is read. Later reads return a read-only view of that same
 * list. Entries are grouped loosely by target: some targets appear in more than one run, so
 * consumers must filter by target rather than rely on position.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Hardware.Schemas
{
    /// <summary>
    /// Manages all supported chip protocols
    /// </summary>
    public static class ChipProtocolSettings
    {
        #region Fields

        /// <summary>
        /// Null until Settings is first read; after that it holds all 114 entries, and the shown
        /// code never replaces it.
        /// </summary>
        private static List<ChipProtocolSetting> settings;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public static IEnumerable<ChipProtocolSetting> Settings
        {
            // Reading this property is the only shown path that fills the field.
            get
            {
                if (settings == null)
                {
                    settings = new List<ChipProtocolSetting>();
                    // AddRange runs the whole iterator at once, creating all 114 setting objects
                    // in the order listed below.
                    settings.AddRange(LoadSettings());
                }

                // AsReadOnly wraps the shared list, so callers cannot add or remove entries; each
                // read returns a new wrapper over the same list.
                return settings.AsReadOnly();
            }
        }

        #endregion

        #region Private methods
        
        /// <summary>
        /// An iterator, so each call builds fresh setting objects; this is why Settings calls it
        /// only once and keeps the result. Arguments are target, setting name and a short type name
        /// spelled as the C# keywords bool, int and string.
        /// </summary>
        private static IEnumerable<ChipProtocolSetting> LoadSettings()
        {
            // Manually implemented settings
            yield return new ChipProtocolSetting("SpiWriteRead", "ThreeWire", "bool");
            // The SpiWriteRead run holds 17 settings, from ThreeWire to MosiIdleHigh; SpiWrite,
            // Spi and SpiRead repeat the same 17 names and types in the same order.
            yield return new ChipProtocolSetting("SpiWriteRead", "HalfDuplex", "bool");
            yield return new ChipProtocolSetting("SpiWriteRead", "BitsPerReadWord", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "BitsPerWriteWord", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "WriteBytes", "string");
            yield return new ChipProtocolSetting("SpiWriteRead", "WriteWordCount", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "SerialClockHz", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "CSDelayCycles", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "CSIndex", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "CSMode", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "CSActiveHigh", "bool");
            yield return new ChipProtocolSetting("SpiWriteRead", "Bus", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "Cpha", "bool");
            yield return new ChipProtocolSetting("SpiWriteRead", "Cpol", "bool");
            yield return new ChipProtocolSetting("SpiWriteRead", "BitsPerTransfer", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "ReadWordCount", "int");
            yield return new ChipProtocolSetting("SpiWriteRead", "MosiIdleHigh", "bool");
            // SpiWrite also keeps the read-side settings BitsPerReadWord and ReadWordCount, so all
            // four SPI targets accept identical setting names.
            yield return new ChipProtocolSetting("SpiWrite", "ThreeWire", "bool");
            yield return new ChipProtocolSetting("SpiWrite", "HalfDuplex", "bool");
            yield return new ChipProtocolSetting("SpiWrite", "BitsPerReadWord", "int");
            yield return new ChipProtocolSetting("SpiWrite", "BitsPerWriteWord", "int");
            yield return new ChipProtocolSetting("SpiWrite", "WriteBytes", "string");
            yield return new ChipProtocolSetting("SpiWrite", "WriteWordCount", "int");
            yield return new ChipProtocolSetting("SpiWrite", "SerialClockHz", "int");
            yield return new ChipProtocolSetting("SpiWrite", "CSDelayCycles", "int");
            yield return new ChipProtocolSetting("SpiWrite", "CSIndex", "int");
            yield return new ChipProtocolSetting("SpiWrite", "CSMode", "int");
            yield return new ChipProtocolSetting("SpiWrite", "CSActiveHigh", "bool");
            yield return new ChipProtocolSetting("SpiWrite", "Bus", "int");
            yield return new ChipProtocolSetting("SpiWrite", "Cpha", "bool");
            yield return new ChipProtocolSetting("SpiWrite", "Cpol", "bool");
            yield return new ChipProtocolSetting("SpiWrite", "BitsPerTransfer", "int");
            yield return new ChipProtocolSetting("SpiWrite", "ReadWordCount", "int");
            yield return new ChipProtocolSetting("SpiWrite", "MosiIdleHigh", "bool");
            // Spi has the same 17 entries as the run above.
            yield return new ChipProtocolSetting("Spi", "ThreeWire", "bool");
            yield return new ChipProtocolSetting("Spi", "HalfDuplex", "bool");
            yield return new ChipProtocolSetting("Spi", "BitsPerReadWord", "int");
            yield return new ChipProtocolSetting("Spi", "BitsPerWriteWord", "int");
            yield return new ChipProtocolSetting("Spi", "WriteBytes", "string");
            yield return new ChipProtocolSetting("Spi", "WriteWordCount", "int");
            yield return new ChipProtocolSetting("Spi", "SerialClockHz", "int");
            yield return new ChipProtocolSetting("Spi", "CSDelayCycles", "int");
            yield return new ChipProtocolSetting("Spi", "CSIndex", "int");
            yield return new ChipProtocolSetting("Spi", "CSMode", "int");
            yield return new ChipProtocolSetting("Spi", "CSActiveHigh", "bool");
            yield return new ChipProtocolSetting("Spi", "Bus", "int");
            yield return new ChipProtocolSetting("Spi", "Cpha", "bool");
            yield return new ChipProtocolSetting("Spi", "Cpol", "bool");
            yield return new ChipProtocolSetting("Spi", "BitsPerTransfer", "int");
            yield return new ChipProtocolSetting("Spi", "ReadWordCount", "int");
            yield return new ChipProtocolSetting("Spi", "MosiIdleHigh", "bool");
            // SpiRead likewise lists write-side settings such as WriteBytes and WriteWordCount.
            yield return new ChipProtocolSetting("SpiRead", "ThreeWire", "bool");
            yield return new ChipProtocolSetting("SpiRead", "HalfDuplex", "bool");
            yield return new ChipProtocolSetting("SpiRead", "BitsPerReadWord", "int");
            yield return new ChipProtocolSetting("SpiRead", "BitsPerWriteWord", "int");
            yield return new ChipProtocolSetting("SpiRead", "WriteBytes", "string");
            yield return new ChipProtocolSetting("SpiRead", "WriteWordCount", "int");
            yield return new ChipProtocolSetting("SpiRead", "SerialClockHz", "int");
            yield return new ChipProtocolSetting("SpiRead", "CSDelayCycles", "int");
            yield return new ChipProtocolSetting("SpiRead", "CSIndex", "int");
            yield return new ChipProtocolSetting("SpiRead", "CSMode", "int");
            yield return new ChipProtocolSetting("SpiRead", "CSActiveHigh", "bool");
            yield return new ChipProtocolSetting("SpiRead", "Bus", "int");
            yield return new ChipProtocolSetting("SpiRead", "Cpha", "bool");
            yield return new ChipProtocolSetting("SpiRead", "Cpol", "bool");
            yield return new ChipProtocolSetting("SpiRead", "BitsPerTransfer", "int");
            yield return new ChipProtocolSetting("SpiRead", "ReadWordCount", "int");
            yield return new ChipProtocolSetting("SpiRead", "MosiIdleHigh", "bool");
            // GpioBase gets Port, PortMask and AsOutput here, and Data and Toggle further down:
            // five settings split across two runs.
            yield return new ChipProtocolSetting("GpioBase", "Port", "int");
            yield return new ChipProtocolSetting("GpioBase", "PortMask", "int");
            yield return new ChipProtocolSetting("GpioBase", "AsOutput", "bool");
            // GpioDirection shares Port, PortMask and AsOutput with GpioBase but has no Data or
            // Toggle.
            yield return new ChipProtocolSetting("GpioDirection", "Port", "int");
            yield return new ChipProtocolSetting("GpioDirection", "PortMask", "int");
            yield return new ChipProtocolSetting("GpioDirection", "AsOutput", "bool");
            // GpioRead takes only Port and PortMask.
            yield return new ChipProtocolSetting("GpioRead", "Port", "int");
            yield return new ChipProtocolSetting("GpioRead", "PortMask", "int");
            // These two belong to GpioBase, not GpioRead, even though they sit between GpioRead
            // and GpioWrite; any grouping must go by the target argument.
            yield return new ChipProtocolSetting("GpioBase", "Data", "int");
            yield return new ChipProtocolSetting("GpioBase", "Toggle", "bool");
            // GpioWrite has Port, PortMask, Data and Toggle but no AsOutput.
            yield return new ChipProtocolSetting("GpioWrite", "Port", "int");
            yield return new ChipProtocolSetting("GpioWrite", "PortMask", "int");
            yield return new ChipProtocolSetting("GpioWrite", "Data", "int");
            yield return new ChipProtocolSetting("GpioWrite", "Toggle", "bool");
            // GenericWriteRead starts with five command-style settings; five bus settings are
            // added to it further down, giving ten in total.
            yield return new ChipProtocolSetting("GenericWriteRead", "ReadCount", "int");
            yield return new ChipProtocolSetting("GenericWriteRead", "WriteCount", "int");
            yield return new ChipProtocolSetting("GenericWriteRead", "WriteBytes", "string");
            yield return new ChipProtocolSetting("GenericWriteRead", "CommandId", "int");
            yield return new ChipProtocolSetting("GenericWriteRead", "Parameters", "string");
            // CsaCustomCommand has the same five names and types as the first GenericWriteRead
            // run.
            yield return new ChipProtocolSetting("CsaCustomCommand", "ReadCount", "int");
            yield return new ChipProtocolSetting("CsaCustomCommand", "WriteCount", "int");
            yield return new ChipProtocolSetting("CsaCustomCommand", "WriteBytes", "string");
            yield return new ChipProtocolSetting("CsaCustomCommand", "CommandId", "int");
            yield return new ChipProtocolSetting("CsaCustomCommand", "Parameters", "string");
            // Image and firmware targets take paths and versions as strings; FpgaImageCheck needs
            // only ImagePath.
            yield return new ChipProtocolSetting("FpgaImageCheck", "ImagePath", "string");
            // FirmwareCheck takes a path, a bool ExactMatch and a Version string.
            yield return new ChipProtocolSetting("FirmwareCheck", "FirmwarePath", "string");
            yield return new ChipProtocolSetting("FirmwareCheck", "ExactMatch", "bool");
            yield return new ChipProtocolSetting("FirmwareCheck", "Version", "string");
            // FpgaImageLoad adds ForceReload to the same ImagePath setting that FpgaImageCheck
            // uses.
            yield return new ChipProtocolSetting("FpgaImageLoad", "ImagePath", "string");
            yield return new ChipProtocolSetting("FpgaImageLoad", "ForceReload", "bool");
            // I2CWriteRead has eight settings: five bus settings (clock, duty cycle, slave
            // address, repeat start, bus) and three transfer settings (ReadCount, WriteCount,
            // WriteBytes).
            yield return new ChipProtocolSetting("I2CWriteRead", "SerialClockHz", "int");
            yield return new ChipProtocolSetting("I2CWriteRead", "DutyCycle", "int");
            yield return new ChipProtocolSetting("I2CWriteRead", "SlaveAddress", "int");
            yield return new ChipProtocolSetting("I2CWriteRead", "RepeatStart", "bool");
            yield return new ChipProtocolSetting("I2CWriteRead", "Bus", "int");
            yield return new ChipProtocolSetting("I2CWriteRead", "ReadCount", "int");
            yield return new ChipProtocolSetting("I2CWriteRead", "WriteCount", "int");
            yield return new ChipProtocolSetting("I2CWriteRead", "WriteBytes", "string");
            // Second GenericWriteRead run, with the same five bus settings and types as
            // I2CWriteRead; no name here repeats one from the first run.
            yield return new ChipProtocolSetting("GenericWriteRead", "SerialClockHz", "int");
            yield return new ChipProtocolSetting("GenericWriteRead", "DutyCycle", "int");
            yield return new ChipProtocolSetting("GenericWriteRead", "SlaveAddress", "int");
            yield return new ChipProtocolSetting("GenericWriteRead", "RepeatStart", "bool");
            yield return new ChipProtocolSetting("GenericWriteRead", "Bus", "int");
            // FirmwareLoad mirrors FirmwareCheck but has ForceReload where FirmwareCheck has
            // ExactMatch.
            yield return new ChipProtocolSetting("FirmwareLoad", "FirmwarePath", "string");
            yield return new ChipProtocolSetting("FirmwareLoad", "ForceReload", "bool");
            // Last of the 114 entries; across the whole table, no target and name pair occurs
            // twice.
            yield return new ChipProtocolSetting("FirmwareLoad", "Version", "string");
        }

        #endregion
    }
}
