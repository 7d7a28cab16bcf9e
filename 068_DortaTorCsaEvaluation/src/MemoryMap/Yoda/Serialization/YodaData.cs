namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization {
    using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class MemoryRegion {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;

        private string accessField;

        private string addressField;

        private string descriptionField; 

        private string sWDescriptionField;
        
        private string documentationField;
        
        private string sWDocumentationField;

        private string locationField;

        private string notesField;

        private string sizeField;

        private string typeField;

        private string userField;

        private string visibilityField;

        private MemoryRegion[] memoryRegion1Field;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
        
        /// <remarks/>
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }

        /// <remarks/>
        public string Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }

        /// <remarks/>
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }
        
        /// <remarks/>
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }

        /// <remarks/>
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }

        /// <remarks/>
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }

        /// <remarks/>
        public string Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }

        /// <remarks/>
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }

        /// <remarks/>
        public string Visibility {
            get {
                return this.visibilityField;
            }
            set {
                this.visibilityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MemoryRegion")]
        public MemoryRegion[] MemoryRegion1 {
            get {
                return this.memoryRegion1Field;
            }
            set {
                this.memoryRegion1Field = value;
            }
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Module {
        
        private ModuleYoda yodaField;
        
        private string sourceFileNameField;
        
        private ModuleErrorClass[] errorClassesField;
        
        private ModuleParameter[] parametersField;
        
        private ModuleProperties propertiesField;
        
        private ModulePageMask[] pageMasksField;
        
        private ModulePort[] portsField;
        
        private ModuleMemoryMap memoryMapField;
        
        private ModuleInstance[] instancesField;
        
        private ModuleInterrupt[] interruptsField;
        
        private ModuleTrigger[] triggersField;
        
        private ModuleDMAChannel[] dMAChannelsField;
        
        private ModuleChipSignal[] chipSignalsField;
        
        private ModulePad[] padsField;
        
        private ModulePackage[] packagesField;
        
        private ModuleFunctionalGroup[] functionalGroupsField;
        
        private ModuleSuppression[] suppressionsField;
        
        private string dBSchemaField;
        
        private decimal dBVersionField;
        
        private string fullPathNamesField;
        
        /// <remarks/>
        public ModuleYoda Yoda {
            get {
                return this.yodaField;
            }
            set {
                this.yodaField = value;
            }
        }
        
        /// <remarks/>
        public string SourceFileName {
            get {
                return this.sourceFileNameField;
            }
            set {
                this.sourceFileNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ErrorClass", IsNullable=false)]
        public ModuleErrorClass[] ErrorClasses {
            get {
                return this.errorClassesField;
            }
            set {
                this.errorClassesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Parameter", IsNullable=false)]
        public ModuleParameter[] Parameters {
            get {
                return this.parametersField;
            }
            set {
                this.parametersField = value;
            }
        }
        
        /// <remarks/>
        public ModuleProperties Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("PageMask", IsNullable=false)]
        public ModulePageMask[] PageMasks {
            get {
                return this.pageMasksField;
            }
            set {
                this.pageMasksField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Port", IsNullable=false)]
        public ModulePort[] Ports {
            get {
                return this.portsField;
            }
            set {
                this.portsField = value;
            }
        }
        
        /// <remarks/>
        public ModuleMemoryMap MemoryMap {
            get {
                return this.memoryMapField;
            }
            set {
                this.memoryMapField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Instance", IsNullable=false)]
        public ModuleInstance[] Instances {
            get {
                return this.instancesField;
            }
            set {
                this.instancesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Interrupt", IsNullable=false)]
        public ModuleInterrupt[] Interrupts {
            get {
                return this.interruptsField;
            }
            set {
                this.interruptsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Trigger", IsNullable=false)]
        public ModuleTrigger[] Triggers {
            get {
                return this.triggersField;
            }
            set {
                this.triggersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("DMAChannel", IsNullable=false)]
        public ModuleDMAChannel[] DMAChannels {
            get {
                return this.dMAChannelsField;
            }
            set {
                this.dMAChannelsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ChipSignal", IsNullable=false)]
        public ModuleChipSignal[] ChipSignals {
            get {
                return this.chipSignalsField;
            }
            set {
                this.chipSignalsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Pad", IsNullable=false)]
        public ModulePad[] Pads {
            get {
                return this.padsField;
            }
            set {
                this.padsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Package", IsNullable=false)]
        public ModulePackage[] Packages {
            get {
                return this.packagesField;
            }
            set {
                this.packagesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("FunctionalGroup", IsNullable=false)]
        public ModuleFunctionalGroup[] FunctionalGroups {
            get {
                return this.functionalGroupsField;
            }
            set {
                this.functionalGroupsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Suppression", IsNullable=false)]
        public ModuleSuppression[] Suppressions {
            get {
                return this.suppressionsField;
            }
            set {
                this.suppressionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DBSchema {
            get {
                return this.dBSchemaField;
            }
            set {
                this.dBSchemaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal DBVersion {
            get {
                return this.dBVersionField;
            }
            set {
                this.dBVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FullPathNames {
            get {
                return this.fullPathNamesField;
            }
            set {
                this.fullPathNamesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleParameter {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;
        
        private string conditionField;
        
        private string dataTypeField;
        
        private string defaultValueField;
        
        private string descriptionField;

        private string sWDescriptionField;

        private DocSets docSetsField;

        private string documentationField;

        private string sWDocumentationField;

        private string notesField;
        
        private string scopeField;
        
        private string userField;
        
        private string visibilityField;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
        
        /// <remarks/>
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }

        /// <remarks/>
        public string Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        /// <remarks/>
        public string DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        /// <remarks/>
        public string DefaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DocSets DocSets {
            get {
                return this.docSetsField;
            }
            set {
                this.docSetsField = value;
            }
        }
        
        /// <remarks/>
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }
        
        /// <remarks/>
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }

        /// <remarks/>
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        /// <remarks/>
        public string Scope {
            get {
                return this.scopeField;
            }
            set {
                this.scopeField = value;
            }
        }
        
        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        public string Visibility {
            get {
                return this.visibilityField;
            }
            set {
                this.visibilityField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModulePort {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;

        private t_bool arrayEnabledField;

        private string arrayLetterField;

        private string arrayFromField;

        private string arrayToField;

        private string arrayByField;

        private string chipSignalField;

        private string dMAChannelField;

        private string descriptionField;
        
        private string sWDescriptionField;
        
        private string directionField;

        private DocSets docSetsField;

        private string documentationField;
        
        private string sWDocumentationField;
        
        private string interruptField;
        
        private string notesField;
        
        private string polarityField;
        
        private string portTypeField;
        
        private string sensitivityField;
        
        private string triggerField;
        
        private string userField;
        
        private string visibilityField;
        
        private string widthField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
        
        /// <remarks/>
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }
        
        /// <remarks/>
        public t_bool ArrayEnabled {
            get {
                return this.arrayEnabledField;
            }
            set {
                this.arrayEnabledField = value;
            }
        }
        
        /// <remarks/>
        public string ArrayLetter {
            get {
                return this.arrayLetterField;
            }
            set {
                this.arrayLetterField = value;
            }
        }
        
        /// <remarks/>
        public string ArrayFrom {
            get {
                return this.arrayFromField;
            }
            set {
                this.arrayFromField = value;
            }
        }
        
        /// <remarks/>
        public string ArrayTo {
            get {
                return this.arrayToField;
            }
            set {
                this.arrayToField = value;
            }
        }
        
        /// <remarks/>
        public string ArrayBy {
            get {
                return this.arrayByField;
            }
            set {
                this.arrayByField = value;
            }
        }
        
        /// <remarks/>
        public string ChipSignal {
            get {
                return this.chipSignalField;
            }
            set {
                this.chipSignalField = value;
            }
        }

        /// <remarks/>
        public string DMAChannel {
            get {
                return this.dMAChannelField;
            }
            set {
                this.dMAChannelField = value;
            }
        }

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public string Direction {
            get {
                return this.directionField;
            }
            set {
                this.directionField = value;
            }
        }
        
        /// <remarks/>
        public DocSets DocSets {
            get {
                return this.docSetsField;
            }
            set {
                this.docSetsField = value;
            }
        }
        
        /// <remarks/>
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }
        
        /// <remarks/>
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }
        
        /// <remarks/>
        public string Interrupt {
            get {
                return this.interruptField;
            }
            set {
                this.interruptField = value;
            }
        }
        
        /// <remarks/>
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        /// <remarks/>
        public string Polarity {
            get {
                return this.polarityField;
            }
            set {
                this.polarityField = value;
            }
        }
        
        /// <remarks/>
        public string PortType {
            get {
                return this.portTypeField;
            }
            set {
                this.portTypeField = value;
            }
        }
        
        /// <remarks/>
        public string Sensitivity {
            get {
                return this.sensitivityField;
            }
            set {
                this.sensitivityField = value;
            }
        }
        
        /// <remarks/>
        public string Trigger {
            get {
                return this.triggerField;
            }
            set {
                this.triggerField = value;
            }
        }
        
        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        public string Visibility {
            get {
                return this.visibilityField;
            }
            set {
                this.visibilityField = value;
            }
        }
        
        /// <remarks/>
        public string Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleMemoryMap {
        
        private ModuleMemoryMapBitField[] bitFieldsField;
        
        private ModuleMemoryMapRegisterMap[] registerMapsField;
        
        private ModuleMemoryMapMemoryRegions memoryRegionsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("BitField", IsNullable=false)]
        public ModuleMemoryMapBitField[] BitFields {
            get {
                return this.bitFieldsField;
            }
            set {
                this.bitFieldsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("RegisterMap", IsNullable=false)]
        public ModuleMemoryMapRegisterMap[] RegisterMaps {
            get {
                return this.registerMapsField;
            }
            set {
                this.registerMapsField = value;
            }
        }
        
        /// <remarks/>
        public ModuleMemoryMapMemoryRegions MemoryRegions {
            get {
                return this.memoryRegionsField;
            }
            set {
                this.memoryRegionsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleInstance {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;
        
        private string addressField;

        private t_bool arrayEnabledField;

        private string arrayLetterField;

        private string arrayFromField;

        private string arrayToField;

        private string arrayByField;

        private string arrayStrideField;

        private string descriptionField;

        private string sWDescriptionField;

        private DocSets docSetsField;

        private string documentationField;

        private string sWDocumentationField;

        private string moduleField;

        private object pathField;

        private string notesField;

        private ModuleInstanceParameterOverride[] parameterOverridesField;

        private string userField;

        public ModuleInstance() {
            this.arrayEnabledField = t_bool.False;
        }

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }

        /// <remarks/>
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }

        /// <remarks/>
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }

        /// <remarks/>
        public t_bool ArrayEnabled {
            get {
                return this.arrayEnabledField;
            }
            set {
                this.arrayEnabledField = value;
            }
        }

        /// <remarks/>
        public string ArrayLetter {
            get {
                return this.arrayLetterField;
            }
            set {
                this.arrayLetterField = value;
            }
        }

        /// <remarks/>
        public string ArrayFrom {
            get {
                return this.arrayFromField;
            }
            set {
                this.arrayFromField = value;
            }
        }

        /// <remarks/>
        public string ArrayTo {
            get {
                return this.arrayToField;
            }
            set {
                this.arrayToField = value;
            }
        }

        /// <remarks/>
        public string ArrayBy {
            get {
                return this.arrayByField;
            }
            set {
                this.arrayByField = value;
            }
        }

        /// <remarks/>
        public string ArrayStride {
            get {
                return this.arrayStrideField;
            }
            set {
                this.arrayStrideField = value;
            }
        }

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }

        /// <remarks/>
        public DocSets DocSets {
            get {
                return this.docSetsField;
            }
            set {
                this.docSetsField = value;
            }
        }

        /// <remarks/>
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }

        /// <remarks/>
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }

        /// <remarks/>
        public string Module {
            get {
                return this.moduleField;
            }
            set {
                this.moduleField = value;
            }
        }
        
        /// <remarks/>
        public object Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        /// <remarks/>
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("ParameterOverride", IsNullable=false)]
        public ModuleInstanceParameterOverride[] ParameterOverrides {
            get {
                return this.parameterOverridesField;
            }
            set {
                this.parameterOverridesField = value;
            }
        }
        
        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleInterrupt {
        
        private string nameField;
        
        private string sWNameField;
        
        private string descriptionField;

        private string sWDescriptionField;

        private DocSets docSetsField;

        private string documentationField;

        private string sWDocumentationField;

        private string idField;
        
        private string instanceRefField;

        private InstanceRef2 instanceRef2Field;

        private string notesField;

        private string portRefField;

        private string uIDField;
        
        private string userField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DocSets DocSets {
            get {
                return this.docSetsField;
            }
            set {
                this.docSetsField = value;
            }
        }
        
        /// <remarks/>
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }
        
        /// <remarks/>
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }
        
        /// <remarks/>
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string InstanceRef {
            get {
                return this.instanceRefField;
            }
            set {
                this.instanceRefField = value;
            }
        }
        
        /// <remarks/>
        public InstanceRef2 InstanceRef2 {
            get {
                return this.instanceRef2Field;
            }
            set {
                this.instanceRef2Field = value;
            }
        }
        
        /// <remarks/>
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        /// <remarks/>
        public string PortRef {
            get {
                return this.portRefField;
            }
            set {
                this.portRefField = value;
            }
        }
        
        /// <remarks/>
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
        
        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleTrigger {
        
        private string nameField;
        
        private string sWNameField;
        
        private string descriptionField;

        private string sWDescriptionField;

        private DocSets docSetsField;

        private string documentationField;

        private string sWDocumentationField;

        private string idField;
        
        private string instanceRefField;

        private InstanceRef2 instanceRef2Field;

        private string notesField;

        private string portRefField;

        private string trigTypeField;

        private string uIDField;
        
        private string userField;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string SWName {
            get {
                return this.sWNameField;
            }
            set {
                this.sWNameField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string SWDescription {
            get {
                return this.sWDescriptionField;
            }
            set {
                this.sWDescriptionField = value;
            }
        }
        
        /// <remarks/>
        public DocSets DocSets {
            get {
                return this.docSetsField;
            }
            set {
                this.docSetsField = value;
            }
        }
        
        /// <remarks/>
        public string Documentation {
            get {
                return this.documentationField;
            }
            set {
                this.documentationField = value;
            }
        }
        
        /// <remarks/>
        public string SWDocumentation {
            get {
                return this.sWDocumentationField;
            }
            set {
                this.sWDocumentationField = value;
            }
        }
        
        /// <remarks/>
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string InstanceRef {
            get {
                return this.instanceRefField;
            }
            set {
                this.instanceRefField = value;
            }
        }
        
        /// <remarks/>
        public InstanceRef2 InstanceRef2 {
            get {
                return this.instanceRef2Field;
            }
            set {
                this.instanceRef2Field = value;
            }
        }
        
        /// <remarks/>
        public string Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        /// <remarks/>
        public string PortRef {
            get {
                return this.portRefField;
            }
            set {
                this.portRefField = value;
            }
        }
        
        /// <remarks/>
        public string TrigType {
            get {
                return this.trigTypeField;
            }
            set {
                this.trigTypeField = value;
            }
        }
        
        /// <remarks/>
        public string UID {
            get {
                return this.uIDField;
            }
            set {
                this.uIDField = value;
            }
        }
        
        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
    }
}
