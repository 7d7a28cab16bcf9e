/*
 * Collects platform descriptions from plug-in extensions and serves them by extension ID or by
 * implementing type. ProcessExtension deserializes each extension's XML configuration into a
 * PlatformProperties, links it back to its extension, stores it under the extension ID and adds
 * its name to PlatformValidator; RemoveExtension undoes both steps. The dictionary and the
 * validator must stay in step, because lookups read the dictionary while the validator lists the
 * choices, which start with the single "Auto Detect" entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.DeviceApiSupport.Factories
{
    public sealed class PlatformPropertiesManager : IExtensionProcessor, IPlatformValidatorProvider
    {
        /// <summary>
        /// Gets the Platform ID for the 'auto detect' option.
        /// </summary>
        /// <value>The Platform ID for the 'auto detect' option.</value>
        public static string AutoDetectId => "auto";

        // Fields
        private readonly Dictionary<string, PlatformProperties> propertiesDictionary = new Dictionary<string, PlatformProperties>();

        // Properties
        public VirtualEnumerationValidator<string> PlatformValidator { get; } = new VirtualEnumerationValidator<string>(new[] { new EnumerationElement<string>("Auto Detect", AutoDetectId) });

        public string Protocol => ControllerProtocolNames.DeviceApi;

        // Methods
        public bool TryGetPlatformProperties(string extensionId, out PlatformProperties properties)
        {
            return this.propertiesDictionary.TryGetValue(extensionId, out properties);
        }
        public bool TryGetPlatformProperties(Type platformType, out PlatformProperties properties)
        {
            // Linear scan comparing the exact runtime type with each extension's Implementation; a
            // subclass of a registered type does not match, and with several matches the first in
            // the dictionary's enumeration order wins.
            properties = this.propertiesDictionary.Values.FirstOrDefault(p => p.ParentExtension.Implementation == platformType);
            return properties != null;
        }
        public void ProcessExtension(Extension extension)
        {
            ExtensionConfiguration configuration = extension.ExtensionConfiguration;
            // An extension without an XML element contributes no properties and is silently
            // ignored.
            if (configuration.Element != null)
            {
                var serializer = new XmlSerializer(typeof(PlatformProperties));
                XmlReader reader = configuration.Element.CreateReader();
                var properties = serializer.Deserialize(reader) as PlatformProperties;
                if (properties != null)
                {
                    properties.ParentExtension = extension;
                    // Add throws ArgumentException when the same extension ID is processed twice,
                    // before the validator is touched.
                    this.propertiesDictionary.Add(extension.ExtensionId, properties);
                    this.PlatformValidator.AddElement(properties.Name, extension.ExtensionId);
                }
            }
        }
        public void RemoveExtension(Extension extension)
        {
            PlatformProperties properties;
            if (this.propertiesDictionary.TryGetValue(extension.ExtensionId, out properties))
            {
                this.propertiesDictionary.Remove(extension.ExtensionId);
                // The validator entry is removed by display name, while the dictionary is keyed by
                // extension ID.
                this.PlatformValidator.RemoveElement(properties.Name);
            }
        }
    }
}
