using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Gpio
{
    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public enum PinDirection
    {
        Input,
        Output,
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        @true,
        @false,
        OutputOpenDrainPullDown,
        OutputOpenDrainPullUp
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public enum PinMode {

        BiDirectional,

        InputOnly,

        OutputOnly,

        Read,

        Write,
    }

    /// <summary>
    /// The GPIO ports of a chip or board and the pin mappings between ports, read from the GpioPortDefinitions element of its XML.
    /// </summary>
    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(AnonymousType = true, Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    [XmlRoot(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd", IsNullable = false)]
    public class GpioPortDefinitions
    {
        [XmlElement("PortDefinition")]
        public PortDefinitionType[] PortDefinition { get; set; }

        [XmlElement("PortMapping")]
        public PortMappingType[] PortMapping { get; set; }
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public class PortDefinitionType
    {
        [XmlArrayItem("Pin", IsNullable = false)]
        public PinType[] Pins { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string UniqueId { get; set; }

        /// <summary>The initial port value as a hex string, e.g. "0x80".</summary>
        [XmlAttribute]
        public string Data { get; set; }

        [XmlAttribute]
        public string Connector { get; set; }
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public class PinType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public PinDirection Direction { get; set; }

        [XmlAttribute]
        public PinMode PinMode { get; set; }
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public class PortMappingType
    {
        [XmlElement("PinMapping")]
        public PinMappingType[] PinMapping { get; set; }

        [XmlAttribute]
        public string SourceRef { get; set; }

        [XmlAttribute]
        public string TargetRef { get; set; }
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public class PinMappingType
    {
        [XmlAttribute]
        public string SourcePin { get; set; }

        [XmlAttribute]
        public string TargetPin { get; set; }
    }
}
