using System.ComponentModel;

namespace DortaTor.Csa.Evaluation.Wizard.Loader
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class CustomWizardButtonInfo : WizardButtonInfo
    {
        private bool applyDeferredParametersOverrideField;

        public CustomWizardButtonInfo() : base()
        {
            this.applyDeferredParametersOverrideField = true;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValue(true)]
        public bool ApplyDeferredParametersOverride {
            get {
                return this.applyDeferredParametersOverrideField;
            }
            set {
                this.applyDeferredParametersOverrideField = value;
            }
        }
    }
}
