namespace DortaTor.Csa.Evaluation.Serialization {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [GeneratedCode("xsd", "4.8.3928.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    public class Step {
        [XmlArrayItem(IsNullable = false)]
        public Parameter[] Parameters { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool IsVisible { get; set; }

        [XmlAttribute]
        public bool IsEnabled { get; set; }

        [XmlAttribute]
        public bool IsExpanded { get; set; }
    }
}
