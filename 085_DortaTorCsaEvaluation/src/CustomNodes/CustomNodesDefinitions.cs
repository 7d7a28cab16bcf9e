using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.CustomNodes
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("CustomNodes", Namespace = "DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd", IsNullable = false)]
    public class CustomNodesDefinitions

    {
        private WizardNodeInfo[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("WizardNode")]
        public WizardNodeInfo[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }
}
