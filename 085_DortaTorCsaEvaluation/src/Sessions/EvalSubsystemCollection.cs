namespace DortaTor.Csa.Evaluation.Sessions {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Sessions/EvalSystemSessionElement.Schema.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Subsystems", Namespace="DortaTor/Csa/Evaluation/Sessions/EvalSystemSessionElement.Schema.xsd", IsNullable=false)]
    public class EvalSubsystemCollection {
        
        private EvalSubsystemElement[] subsystemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Subsystem")]
        public EvalSubsystemElement[] Subsystem {
            get {
                return this.subsystemField;
            }
            set {
                this.subsystemField = value;
            }
        }
    }
}
