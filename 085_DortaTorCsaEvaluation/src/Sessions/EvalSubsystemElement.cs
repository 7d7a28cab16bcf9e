namespace DortaTor.Csa.Evaluation.Sessions
{
    /// <summary>
    /// A subsystem of a saved session: its name and the saved elements of its components.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Sessions/EvalSystemSessionElement.Schema.xsd")]
    public class EvalSubsystemElement
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
    }
}
