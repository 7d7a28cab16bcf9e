/*
 * Recognizes XML elements that pull in an external file, and maps a section name to the namespaced
 * element name used to include that section. An element counts as an include only when it has a
 * File attribute and is either named Include in any namespace or is one of the include names in
 * the static table. TryGetIncludeTag reads from the same table, so adding one entry there updates
 * both the lookup and the recognition check.
 */
#region Using

using static DortaTor.Csa.Evaluation.Schemas.Namespaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using System.Collections.Generic;
using System.Xml.Linq;

#endregion

namespace DortaTor.Csa.Evaluation
{
    public class EvaluationXElementInfo : IXElementInfo
    {
        #region Public Methods

        public bool IsIncludeFileElement(XElement element)
        {
            element.AssertNotNull(nameof(element));

            // This test uses only the local name, so the File attribute is the sole further
            // condition for a plain Include element.
            if (element.Name.LocalName == "Include" && element.Attribute("File") != null)
            {
                return true;
            }

            // The hash set compares full XNames, namespace included, so WizardsInclude in a
            // namespace other than the wizard namespace is not recognized.
            if (IncludeXNamesHash.Contains(element.Name) && element.Attribute("File") != null)
            {
                return true;
            }

            return false;
        }

        public bool TryGetIncludeTag(string elementName, out XName includeTag)
        {
            // The dictionary uses the default ordinal, case-sensitive comparer, so "wizards" is
            // not found; on a miss the method returns false and includeTag is null.
            return IncludeXNames.TryGetValue(elementName, out includeTag);
        }

        #endregion

        #region Older Fields

        private static readonly Dictionary<string, XName> IncludeXNames = new Dictionary<string, XName>
        {
            { "Wizards", XName.Get("WizardsInclude", WizardNamespace.NamespaceName) },
            { "GpioPortDefinitions", XName.Get("GpioPortDefinitionsInclude", GpioPortDefinitionNamespace.NamespaceName) },
            { "CustomNodesDefinitions", XName.Get("CustomNodesDefinitionsInclude", CustomNodesDefinitionNamespace.NamespaceName) },
            { "DeviceViewToolbarDefinition", XName.Get("DeviceViewToolbarDefinitionInclude", CustomToolbarDefinitionNamespace.NamespaceName) },
            { "VirtualParameterDefinitions", XName.Get("VirtualParameterDefinitionsInclude", VirtualParameterDefinitionNamespace.NamespaceName) },
            { "DeviceModel", XName.Get("DeviceModelInclude", DeviceModelNamespace.NamespaceName) },
            { "SubDevices", XName.Get("SubDevicesInclude", SubDeviceNamespace.NamespaceName) },
            { "DeviceChannelDefinitions", XName.Get("DeviceChannelDefinitionsInclude", DeviceChannelDefinitionNamespace.NamespaceName) },
            { "Analyzers", XName.Get("AnalyzersInclude", ChipNamespace.NamespaceName) },
            { "EnableHierarchy", XName.Get("EnableHierarchyInclude", ChipNamespace.NamespaceName) },
            { "AcePluginDefinitions", XName.Get("AcePluginDefinitionsInclude", AcePluginNamespace.NamespaceName) },
        };

        /// <summary>
        /// Static initializers run in textual order, so IncludeXNames is already filled when this
        /// set is built, and each membership test is a hash lookup rather than a scan of the table.
        /// </summary>
        private static readonly HashSet<XName> IncludeXNamesHash = new HashSet<XName>(IncludeXNames.Values);

        #endregion
    }
}
