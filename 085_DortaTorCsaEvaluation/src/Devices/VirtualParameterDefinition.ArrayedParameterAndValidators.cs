namespace DortaTor.Csa.Evaluation.Devices
{
    // The classes of VirtualParameterDefinition.xsd that VirtualParameterDefinition.cs names and does not hold.

    /// <summary>
    /// A virtual parameter definition that makes an array of parameters.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
    public class ArrayedVirtualParameter : VirtualParameter
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ArrayCount { get; set; }
    }

    /// <summary>
    /// A validator that a function of the plug-in supplies.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
    public class ActionValidator
    {
    }

    /// <summary>
    /// No validation.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
    public class EmptyValidator
    {
    }
}
