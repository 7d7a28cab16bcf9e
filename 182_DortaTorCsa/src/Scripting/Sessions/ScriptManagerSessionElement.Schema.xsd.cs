namespace DortaTor.Csa.Scripting.Sessions {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Script", Namespace="DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd", IsNullable=false)]
    public partial class ScriptElement {
        
        private string nameField;
        
        private string filePathField;
        
        private string scriptTypeIdField;
        
        private string scriptLanguageField;
        
        private string linesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FilePath {
            get {
                return this.filePathField;
            }
            set {
                this.filePathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ScriptTypeId {
            get {
                return this.scriptTypeIdField;
            }
            set {
                this.scriptTypeIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ScriptLanguage {
            get {
                return this.scriptLanguageField;
            }
            set {
                this.scriptLanguageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Lines {
            get {
                return this.linesField;
            }
            set {
                this.linesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Scripts", Namespace="DortaTor/Csa/Scripting/Sessions/ScriptManagerSessionElement.Schema.xsd", IsNullable=false)]
    public partial class ScriptCollection {
        
        private ScriptElement[] scriptField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Script")]
        public ScriptElement[] Script {
            get {
                return this.scriptField;
            }
            set {
                this.scriptField = value;
            }
        }
    }
}
