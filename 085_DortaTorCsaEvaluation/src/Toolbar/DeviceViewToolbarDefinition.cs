using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Toolbar
{
    /// <summary>
    /// The custom toolbar of a device view, read from the DeviceViewToolbarDefinition element of a chip or board XML.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd")]
    [XmlRoot(Namespace = "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd", IsNullable = false)]
    public class DeviceViewToolbarDefinition
    {
        public DeviceViewToolbarDefinitionToolbarSequences ToolbarSequences { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd")]
    public class DeviceViewToolbarDefinitionToolbarSequences
    {
        [XmlElement("ToolbarSequence")]
        public ToolbarSequenceDefinition[] ToolbarSequence { get; set; }
    }

    /// <summary>
    /// A sequence button of the toolbar.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd")]
    public class ToolbarSequenceDefinition
    {
        [XmlAttribute]
        public ToolbarSequenceId Id { get; set; }

        [XmlAttribute]
        public string Label { get; set; }

        [XmlAttribute]
        public string ToolTip { get; set; }
    }
}
