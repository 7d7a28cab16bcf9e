namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class DocSets {
    
        private DocSetsSet1 set1Field;
    
        private DocSetsSet2 set2Field;
    
        private DocSetsSet3 set3Field;

        public DocSets ShallowCopy()
        {
            return (DocSets)this.MemberwiseClone();
        }
        public DocSets DeepCopy()
        {
            var copy = this.ShallowCopy();
            copy.Set1 = new DocSetsSet1();
            copy.Set2 = new DocSetsSet2();
            copy.Set3 = new DocSetsSet3();
            copy.Set1 = this.Set1.ShallowCopy();
            copy.Set2 = this.Set2.ShallowCopy();
            copy.Set3 = this.Set3.ShallowCopy();
            return copy;
        }

        public DocSetsSet1 Set1 {
            get {
                return this.set1Field;
            }
            set {
                this.set1Field = value;
            }
        }
    
        public DocSetsSet2 Set2 {
            get {
                return this.set2Field;
            }
            set {
                this.set2Field = value;
            }
        }
    
        public DocSetsSet3 Set3 {
            get {
                return this.set3Field;
            }
            set {
                this.set3Field = value;
            }
        }
    }
}
