using System.Xml;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Schemas
{
    /// <summary>
    /// Common namespaces and managers
    /// </summary>
    public static class Namespaces
    {
        /// <summary>
        /// Each namespace field stays null until its property is first read, then holds that
        /// instance. The URIs are relative paths, not absolute URIs. XNamespace compares them as
        /// plain text, so an element matches only when the document's xmlns is exactly the same
        /// string.
        /// </summary>
        private static XNamespace extNamespace;

        private static XNamespace boardNamespace;

        private static XNamespace chipNamespace;

        private static XNamespace viewNamespace;

        private static XNamespace wizardNamespace;

        private static XNamespace subdeviceNamespace;

        private static XNamespace devicemodelNamespace;

        private static XNamespace gpioPortDefinitionNamespace;

        private static XNamespace customNodesDefinitionNamespace;

        private static XNamespace customToolbarDefinitionNamespace;

        private static XNamespace virtualParameterDefinitionNamespace;

        private static XNamespace deviceChannelDefinitionNamespace;

        private static XNamespace acePluginNamespace;

        /// <summary>
        /// Built once by NamespaceManger and shared by every caller after that.
        /// </summary>
        private static XmlNamespaceManager namespaceManager;

        /// <summary>
        /// Gets the common namespaces used by the device model
        /// </summary>
        /// <value>
        /// The namespace manger.
        /// </value>
        public static XmlNamespaceManager NamespaceManger
        {
            get
            {
                // Built on first read, then returned as the same instance every time, so a prefix
                // one caller adds is visible to all later callers.
                if (namespaceManager == null)
                {
                    // Only these seven prefixes are registered. The gpio, custom node, toolbar,
                    // virtual parameter, channel and ACE plugin namespaces have no prefix in this
                    // manager, so XPath through it cannot resolve them.
                    namespaceManager = new XmlNamespaceManager(new NameTable());
                    // XPath expressions must use exactly these prefix strings, so renaming one
                    // breaks every query that uses it.
                    namespaceManager.AddNamespace("ext", ExtNamespace.NamespaceName);
                    namespaceManager.AddNamespace("board", BoardNamespace.NamespaceName);
                    namespaceManager.AddNamespace("chip", ChipNamespace.NamespaceName);
                    namespaceManager.AddNamespace("view", ViewNamespace.NamespaceName);
                    namespaceManager.AddNamespace("wizard", WizardNamespace.NamespaceName);
                    namespaceManager.AddNamespace("devicemodel", DeviceModelNamespace.NamespaceName);
                    namespaceManager.AddNamespace("subdevice", SubDeviceNamespace.NamespaceName);
                }

                return namespaceManager;
            }
        }

        /// <summary>
        /// Gets the extension namespace used by plugins
        /// </summary>
        public static XNamespace ExtNamespace => extNamespace ?? (extNamespace = XNamespace.Get(@"DortaTor/Csa/Plugins/Extensions/Extensions.xsd"));

        /// <summary>
        /// Gets the standard chip definition namespace
        /// </summary>
        public static XNamespace ViewNamespace => viewNamespace ?? (viewNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/UI/Views/EvalComponentContentView.xsd"));

        /// <summary>
        /// Gets the board repository namespace
        /// </summary>
        public static XNamespace BoardNamespace => boardNamespace ?? (boardNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd"));

        /// <summary>
        /// Gets the chip based namespace
        /// </summary>
        public static XNamespace ChipNamespace => chipNamespace ?? (chipNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd"));

        /// <summary>
        /// Gets the standard wizard definition namespace
        /// </summary>
        public static XNamespace WizardNamespace => wizardNamespace ?? (wizardNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Wizard/Wizard.xsd"));

        /// <summary>
        /// Gets the device model namespace
        /// </summary>
        public static XNamespace DeviceModelNamespace => devicemodelNamespace ?? (devicemodelNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/DeviceModel.xsd"));

        /// <summary>
        /// Gets the sub device namespace
        /// </summary>
        public static XNamespace SubDeviceNamespace => subdeviceNamespace ?? (subdeviceNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Devices/SubDevices.xsd"));

        /// <summary>
        /// Gets the gpio port definition namespace
        /// </summary>
        public static XNamespace GpioPortDefinitionNamespace => gpioPortDefinitionNamespace ?? (gpioPortDefinitionNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd"));

        /// <summary>
        /// Gets the custom nodes definition namespace
        /// </summary>
        public static XNamespace CustomNodesDefinitionNamespace => customNodesDefinitionNamespace ?? (customNodesDefinitionNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd"));

        /// <summary>
        /// Gets the custom toolbar definition namespace
        /// </summary>
        public static XNamespace CustomToolbarDefinitionNamespace => customToolbarDefinitionNamespace ?? (customToolbarDefinitionNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd"));

        /// <summary>
        /// Gets the virtual parameter definition namespace
        /// </summary>
        public static XNamespace VirtualParameterDefinitionNamespace => virtualParameterDefinitionNamespace ?? (virtualParameterDefinitionNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd"));

        /// <summary>
        /// Gets the device channel definition namespace
        /// </summary>
        public static XNamespace DeviceChannelDefinitionNamespace => deviceChannelDefinitionNamespace ?? (deviceChannelDefinitionNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd"));

        /// <summary>
        /// Gets the ACE plugin namespace
        /// </summary>
        public static XNamespace AcePluginNamespace => acePluginNamespace ?? (acePluginNamespace = XNamespace.Get(@"DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd"));
    }
}
