namespace DortaTor.Csa.Evaluation.CustomNodes {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd")]
    public partial class WizardNodeInfo {
        
        private WizardNodeWizardList itemField;
        
        private string nodeIdField;
        
        private bool showDefaultNavigationButtonField;

        private bool useManualSizingField;

        private string numberOfRowsField;

        private string numberOfColumnsField;

        private string treeGroupIdField;
        
        public WizardNodeInfo() {
            this.showDefaultNavigationButtonField = false;
            this.useManualSizingField = false;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Wizards")]
        public WizardNodeWizardList Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NodeId {
            get {
                return this.nodeIdField;
            }
            set {
                this.nodeIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ShowDefaultNavigationButton {
            get {
                return this.showDefaultNavigationButtonField;
            }
            set {
                this.showDefaultNavigationButtonField = value;
            }
        }

        /// <summary>
        /// Indicates whether the user wants to overrule the default layout and specify it manually.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool UseManualSizing {
            get {
                return this.useManualSizingField;
            }
            set {
                this.useManualSizingField = value;
            }
        }

        [XmlAttribute]
        public string NumberOfRows {
            get {
                return this.numberOfRowsField;
            }
            set {
                this.numberOfRowsField = value;
            }
        }

        [XmlAttribute]
        public string NumberOfColumns {
            get {
                return this.numberOfColumnsField;
            }
            set {
                this.numberOfColumnsField = value;
            }
        }

        [XmlAttribute]
        public string TreeGroupId {
            get {
                return this.treeGroupIdField;
            }
            set {
                this.treeGroupIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd")]
    public partial class WizardNodeWizardList {
        
        private WizardRef[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("Wizard")]
        public WizardRef[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd")]
    public partial class WizardRef {
        
        private string wizardIdField;
        
        private string rowField;
        
        private string columnField;
        
        private string rowSpanField;
        
        private string columnSpanField;
        
        private bool isDeferredField;
        
        private bool showWizardExpanderField;
        
        private double widthField;
        
        public WizardRef() {
            this.rowField = "0";
            this.columnField = "0";
            this.rowSpanField = "0";
            this.columnSpanField = "0";
            this.isDeferredField = true;
            this.showWizardExpanderField = false;
            this.widthField = 300D;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WizardId {
            get {
                return this.wizardIdField;
            }
            set {
                this.wizardIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string Row {
            get {
                return this.rowField;
            }
            set {
                this.rowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string Column {
            get {
                return this.columnField;
            }
            set {
                this.columnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string RowSpan {
            get {
                return this.rowSpanField;
            }
            set {
                this.rowSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string ColumnSpan {
            get {
                return this.columnSpanField;
            }
            set {
                this.columnSpanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IsDeferred {
            get {
                return this.isDeferredField;
            }
            set {
                this.isDeferredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ShowWizardExpander {
            get {
                return this.showWizardExpanderField;
            }
            set {
                this.showWizardExpanderField = value;
            }
        }

        /// <summary>
        /// This shows how wide the wizard can be.
        /// </summary>
        [XmlAttribute]
        [System.ComponentModel.DefaultValueAttribute(300D)]
        public double Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }
    }
}
