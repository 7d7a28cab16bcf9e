namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleFunctionalGroupFG_FieldRef {
    
        private string bFUIDField;
    
        private string uIDField;

        public ModuleFunctionalGroupFG_FieldRef ShallowCopy()
        {
            return (ModuleFunctionalGroupFG_FieldRef)this.MemberwiseClone();
        }
        public ModuleFunctionalGroupFG_FieldRef DeepCopy(string uid)
        {
            var copy = this.ShallowCopy();
            copy.UID = uid;
            return copy;
        }

        [System.Xml.Serialization.XmlElementAttribute("BF-UID")]
        public string BFUID {
            get {
                return this.bFUIDField;
            }
            set {
                this.bFUIDField = value;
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
