/*
 * These are types that XmlSerializer fills from the analysis parts of a chip XML. An AnalysisItem
 * names one analyzer by extension and id, together with its configuration settings. An
 * AnalysisNode groups such items with display and wizard flags for the node. They share the
 * namespace of the capture chip's root element, so the loader's Analyzers and AnalysisNodes arrays
 * map onto them.
 */
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd", AnonymousType = true)]
    public class AnalysisItem
    {
        private Settings.ConfigurationSetting[] settings;
        private bool hideResultsWizard;
        private string extensionId;
        private string id;

        /// <summary>
        /// Each child of the Settings element must be named SettingsItem, and IsNullable = false
        /// means null entries are not written as elements.
        /// </summary>
        [XmlArrayItem("SettingsItem", typeof(Settings.ConfigurationSetting), IsNullable = false)]
        public Settings.ConfigurationSetting[] Settings
        {
            get => this.settings;
            set => this.settings = value;
        }

        [XmlAttribute]
        public string ExtensionId
        {
            get => this.extensionId;
            set => this.extensionId = value;
        }

        [XmlAttribute]
        public string Id
        {
            get => this.id;
            set => this.id = value;
        }

        /// <summary>
        /// As with every bool attribute in these types, a missing attribute leaves the value false.
        /// </summary>
        [XmlAttribute]
        public bool HideResultsWizard
        {
            get => this.hideResultsWizard;
            set => this.hideResultsWizard = value;
        }
    }

    /// <summary>
    /// A single name/value pair, held as two XML attributes.
    /// </summary>
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd", AnonymousType = true)]
    public class ItemSetting
    {
        private string name;
        private string value;

        [XmlAttribute]
        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        [XmlAttribute]
        public string Value
        {
            get => this.value;
            set => this.value = value;
        }
    }

    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd", AnonymousType = true)]
    public class AnalysisNode
    {
        /// <summary>
        /// This has the same element shape as the loader's top-level Analyzers list, so each node
        /// carries its own set of AnalysisItem entries.
        /// </summary>
        [XmlArrayItem("AnalysisItem", typeof(AnalysisItem), IsNullable = false)]
        public AnalysisItem[] Analyzers { get; set; }

        [XmlAttribute]
        public string NodeId { get; set; }

        [XmlAttribute]
        public string WizardId { get; set; }

        [XmlAttribute]
        public string AnalysisWizardId { get; set; }

        /// <summary>
        /// Absent flag attributes deserialize as false, and absent string attributes stay null.
        /// </summary>
        [XmlAttribute]
        public bool MultiMode { get; set; }

        [XmlAttribute]
        public bool MultiModeAlwaysOn { get; set; }

        [XmlAttribute]
        public string Orientation { get; set; }

        [XmlAttribute]
        public bool ShowDefaultNavigationButton { get; set; }

        [XmlAttribute]
        public bool HideCaptureWizard { get; set; }

        [XmlAttribute]
        public bool HideAnalysisWizard { get; set; }

        [XmlAttribute]
        public bool ShowLegend { get; set; }

        [XmlAttribute]
        public string TreeGroupId { get; set; }
    }
}
