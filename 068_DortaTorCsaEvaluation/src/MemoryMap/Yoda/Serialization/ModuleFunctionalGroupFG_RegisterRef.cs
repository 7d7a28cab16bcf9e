namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleFunctionalGroupFG_RegisterRef {
    
        private string rGUIDField;
    
        private string uIDField;

        public ModuleFunctionalGroupFG_RegisterRef ShallowCopy()
        {
            return (ModuleFunctionalGroupFG_RegisterRef)this.MemberwiseClone();
        }
        public ModuleFunctionalGroupFG_RegisterRef DeepCopy(string uid)
        {
            var copy = this.ShallowCopy();
            copy.UID = uid;
            return copy;
        }

        [System.Xml.Serialization.XmlElementAttribute("RG-UID")]
        public string RGUID {
            get {
                return this.rGUIDField;
            }
            set {
                this.rGUIDField = value;
            }
        }
    
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
    }
}
