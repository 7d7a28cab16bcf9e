/*
 * Turns the chip protocol settings found by scanning the plugin assemblies into lines of XML
 * Schema text. The constructor runs the scan once and keeps the result.
 * GenerateProtocolConfigurations then yields a ProtocolConfigurable choice type with one element
 * per distinct target. Three type definitions per target follow, produced by
 * GenerateTargetConfiguration. Nothing is written out: callers receive the lines lazily and must
 * join or write them themselves.
 */
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Hardware.Schemas
{
    /// <summary>
    /// Generates configuration schema extensions for chip protocols
    /// </summary>
    public class ChipProtocolConfigurationHelper
    {
        /// <summary>
        /// Copy of the scanned settings taken at construction and read by both generator methods.
        /// </summary>
        private readonly List<ChipProtocolSetting> settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipProtocolConfigurationHelper"/> class.
        /// </summary>
        /// <remarks>
        /// <param name="binariespath">The binaries path.</param>
        /// </remarks>
        public ChipProtocolConfigurationHelper(string binariespath)
        {
            binariespath.AssertNotNullOrEmpty("binariespath");
            // ToList forces the scan, with its assembly loading, to happen here rather than when
            // schema lines are enumerated.
            this.settings = new ChipProtocolSettingsHelper(binariespath).Settings.ToList();
        }

        /// <summary>
        /// Generates ProtocolConfigurable definition
        /// </summary>
        /// <returns>IEnumerable{System.String}.</returns>
        public IEnumerable<string> GenerateProtocolConfigurations()
        {
            // Distinct and OrderBy list each target once in sorted order, so the schema's element
            // order does not depend on the order in which plugins were scanned.
            var targets = settings.Select(x => x.Targets).Distinct().Select(x => x).OrderBy(x => x).ToList();
            if (!targets.Any())
            {
                // With no targets nothing is yielded at all, not even the leading blank line.
                yield break;
            }

            yield return string.Empty;

            //        <xs:complexType name="ProtocolConfigurable">
            //            <xs:choice minOccurs="0" maxOccurs="unbounded">
            //              <xs:element name="ProtocolConfig" type="config:Configuration" />
            //              <xs:element name="I2CWriteReadConfig" type="ChipProtocolI2CWriteReadConfig"/>
            //              <xs:element name="SpiReadConfig" type="ChipProtocolSpiReadConfig"/>
            //            </xs:choice>
            //          </xs:complexType>
            yield return "<xs:complexType name=\"ProtocolConfigurable\">";
            yield return "  <xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\">";
            yield return "    <xs:element name=\"ProtocolConfig\" type=\"config:Configuration\" />";
            foreach (var t in targets)
            {
                // For target I2CWriteRead this yields an element named I2CWriteReadConfig of type
                // ChipProtocolI2CWriteReadConfig, the type that GenerateTargetConfiguration
                // defines later.
                yield return "    <xs:element name=\"" + t + "Config\" type=\"" + ConfigName(t) + "\"/>";
            }
            yield return "  </xs:choice>";
            yield return "</xs:complexType>";



            // Each target's three definitions follow the choice type, in the same sorted target
            // order.
            foreach (var c in targets.SelectMany(GenerateTargetConfiguration))
            {
                yield return c;
            }
        }

        /// <summary>
        /// Used both by the choice element and by the target's complexType, so the type reference
        /// and its definition always carry the same name.
        /// </summary>
        private string ConfigName(string target)
        {
            return "ChipProtocol" + target + "Config";
        }

        private string SettingNameType(string target)
        {
            return "SettingName" + target + "Type";
        }
        private string SettingType(string target)
        {
            return "Setting" + target + "Type";
        }

        private IEnumerable<string> GenerateTargetConfiguration(string target)
        {
            // Setting names for this target, once each and sorted; a name registered under two
            // different types appears only once here.
            var names = settings.Where(x => x.Targets.Equals(target)).Select(x => x.Name).Distinct().Select(x => x).OrderBy(x => x).ToList();
            yield return string.Empty;
            yield return "<!-- Configuration settings for " + target + " -->";
            // Enumeration that restricts a Setting's Name attribute to the known names, for
            // example SettingNameI2CWriteReadType for target I2CWriteRead.
            yield return "<xs:simpleType name=\"" + SettingNameType(target) + "\">";
            yield return "  <xs:restriction base=\"xs:string\">";
            foreach (var s in names)
            {
                yield return "    <xs:enumeration value=\"" + s + "\"/>";
            }
            yield return "  </xs:restriction>";
            yield return "</xs:simpleType>";

            yield return "<xs:complexType name=\"" + SettingType(target) + "\">";
            yield return "  <xs:attribute name=\"Name\" type=\"" + SettingNameType(target) +  "\" use=\"required\"/>";
            yield return "  <xs:attribute name=\"Value\" type=\"xs:string\" use=\"required\"/>";
            yield return "</xs:complexType>";

            // A target config holds any number of Setting elements, including none; because Value
            // is xs:string, the schema does not check a value against the setting's type.
            yield return "<xs:complexType name=\"" + ConfigName(target) + "\">";
            yield return "  <xs:sequence>";
            yield return "    <xs:element name=\"Setting\" type=\"" + SettingType(target) + "\" minOccurs=\"0\" maxOccurs=\"unbounded\"/>";
            yield return "  </xs:sequence>";
            yield return "</xs:complexType>";
        }
    }
}
