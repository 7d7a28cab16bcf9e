#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips;

#endregion

namespace DortaTor.Csa.Evaluation.Boards
{
    /// <summary>
    /// Describes the chips on a board
    /// </summary>
    public class ChipReference
    {
        const string NamedProtocolConfigSuffix = "Config";
        /// <summary>
        /// Settings translated from the older "&lt;Protocol&gt;Config" elements. They are kept
        /// apart from protocolConfigs so that deserializing ProtocolConfigs again never discards
        /// them.
        /// </summary>
        readonly List<Config.Configuration> translatedNamedProtocolConfigurations = new List<Config.Configuration>();

        Config.Configuration[] protocolConfigs;

        RegisterControllerReference registerControllerReference;

        /// <summary>
        /// Referenced chip component id
        /// </summary>
        [XmlAttribute]
        public string ComponentId { get; set; }

        /// <summary>
        /// Selection algorithm group id. If this is specified and there are multiple 
        /// instances of the chip in the board 
        /// </summary>
        [XmlAttribute]
        public string SelectionGroupId { get; set; }

        /// <summary>
        /// Configuration for this chip's registers that apply to the specified protocol (e.g. Spi control register)
        /// </summary>
        [XmlElement("ProtocolConfig", typeof(Config.Configuration))]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Reflects XML structure.")]
        public Config.Configuration[] ProtocolConfigs
        {
            get
            {
                // The getter joins the configs set from XML with the translated legacy ones, so
                // callers get both. A null protocolConfigs counts as empty. Each read builds a new
                // array, so writes into the returned array are lost.
                return ((protocolConfigs ?? Enumerable.Empty<Config.Configuration>()).Concat(translatedNamedProtocolConfigurations)).ToArray();
            }
            set
            {
                protocolConfigs = value == null ? null : value.Where(c => !translatedNamedProtocolConfigurations.Any(t => ReferenceEquals(t, c))).ToArray();
            }
        }

        [XmlElement("RegisterController", typeof(RegisterControllerReference), IsNullable = false)]
        public RegisterControllerReference RegisterControllerReference
        {
            get
            {
                return registerControllerReference;
            }
            set
            {
                registerControllerReference = value;
            }
        }

        /// <summary>
        /// Custom catch-all for any unmatched XML elements.  Used to catch the old protocol config settings style and translate them.
        /// </summary>
        /// <remarks>
        /// Ordinarily there would be no need to translate, but we support existing use cases with the
        /// open source product, and those should feel low impact on the infrastructure.
        /// </remarks>
        [XmlAnyElement]
        public System.Xml.XmlElement UnmatchedElement
        {
            get
            {
                // This always returns null, so the legacy elements are read in but are never
                // written back out in their old form.
                return null;
            }
            set
            {
                // The name must end in "Config" and be longer than the suffix. For example
                // "SpiConfig" gives the protocol "Spi", while a bare "Config" is ignored.
                if (value != null
                    && value.LocalName.EndsWith(NamedProtocolConfigSuffix)
                    && value.LocalName.Length > NamedProtocolConfigSuffix.Length)
                {
                    string communicationProtocolName = value.LocalName.Substring(0, value.LocalName.Length - NamedProtocolConfigSuffix.Length);

                    Config.Configuration translatedConfigurationList = new Config.Configuration() { Targets = communicationProtocolName };

                    // enumerate the untranslated elements e.g. <Setting Name="Baudrate" Value="1000000"/>
                    foreach (System.Xml.XmlElement settingElement in value.GetElementsByTagName("Setting").OfType<System.Xml.XmlElement>())
                    {
                        string settingName = settingElement.GetAttribute("Name");

                        string settingValue = settingElement.GetAttribute("Value");

                        // A Setting with a missing or empty Name or Value is skipped, because
                        // GetAttribute returns an empty string for an absent attribute.
                        if (!string.IsNullOrEmpty(settingName) && !string.IsNullOrEmpty(settingValue))
                        {
                            translatedConfigurationList.AddItem(new Config.ConfigurationItem(settingName, settingValue), true);
                        }
                    }

                    // An element that yields no usable settings adds no configuration, so no empty
                    // target appears in ProtocolConfigs.
                    if (translatedConfigurationList.Settings.Any())
                    {
                        translatedNamedProtocolConfigurations.Add(translatedConfigurationList);
                    }
                }
            }
        }
    }
}
