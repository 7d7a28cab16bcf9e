namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleFunctionalGroupFG_GroupRef {
    
        private string fGUIDField;
    
        private string uIDField;

        public ModuleFunctionalGroupFG_GroupRef ShallowCopy()
        {
            return (ModuleFunctionalGroupFG_GroupRef)this.MemberwiseClone();
        }
        public ModuleFunctionalGroupFG_GroupRef DeepCopy(string uid)
        {
            var copy = this.ShallowCopy();
            copy.UID = uid;
            return copy;
        }

        [System.Xml.Serialization.XmlElementAttribute("FG-UID")]
        public string FGUID {
            get {
                return this.fGUIDField;
            }
            set {
                this.fGUIDField = value;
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
