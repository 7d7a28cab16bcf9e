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
        @false
    }

    [GeneratedCode("xsd", "4.8.3928.0"), System.SerializableAttribute(), XmlType(Namespace = "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
    public enum PinMode {

        BiDirectional,

        InputOnly,

        OutputOnly,
    }
}
