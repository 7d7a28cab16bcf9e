namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization {
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleMemoryMapBitField : IUIDProvider {
        
        private string nameField;
        
        private string uIDField;
        
        private string autoReserveField;
        
        private string sWNameField;
        
        private t_bf_access accessField;
        
        private string bundleField;
        
        private string defaultValueField;
        
        private string descriptionField;
        
        private string sWDescriptionField;
        
        private DocSets docSetsField;
        
        private string documentationField;
        
        private string sWDocumentationField;
        
        private string hSTypeField;
        
        private string readSideEffectField;
        
        private string writeSideEffectField;
        
        private string defaultTypeField;
        
        private string clockSignalField;
        
        private string resetTypeField;
        
        private string resetSignalField;
        
        private string visibilityField;
        
        private string readEnableSignalField;
        
        private string writeEnableSignalField;
        
        private string readStrobeField;
        
        private string writeStrobeField;
        
        private string latchSignalField;
        
        private string inputSideEffectField;
        
        private string outputSideEffectField;
        
        private string volatileField;
        
        private string requiresCustomRTLField;
        
        private string testableField;
        
        private string forcedValueField;
        
        private string forcedValueSignalField;
        
        private string linkSetField;
        
        private string mSEnabledField;
        
        private string mSTransferSignalField;
        
        private string mSReadSelectSignalField;
        
        private string mSSlaveClockSignalField;
        
        private string mSSlaveLogicField;
        
        private string notesField;
        
        private string pageMaskField;
        
        private string uINotesField;
        
        private string uIToolTipField;
        
        private string uIUITypeField;
        
        private string uIWidgetField;
        
        private string uINumericBaseField;
        
        private string uIDataFormatField;
        
        private string uIPrefixField;
        
        private string uIUnitsField;
        
        private string uIScaleField;
        
        private string uIOffsetField;
        
        private string uIMinValueField;
        
        private string uIMaxValueField;
        
        private string uIIncrementField;
        
        private string uIPolarityField;
        
        private string userField;
        
        private string widthField;
        
        private ModuleMemoryMapBitFieldEnumElement[] enumElementsField;
        
        /// <remarks/>
        public string GenerateUID(System.Collections.Generic.Dictionary<string, int> names, string prefix) => (UIDHelper.GenerateUID(names, this.Name, this.SWName, this.UID, prefix));

        public ModuleMemoryMapBitField ShallowCopy() {
            return (ModuleMemoryMapBitField)MemberwiseClone();
        }
        public ModuleMemoryMapBitField DeepCopy(string name, string swname, string uid) {
            if (this.EnumElements == null)
            {
                this.EnumElements = new ModuleMemoryMapBitFieldEnumElement[0];
            }
            if (this.DocSets == null)
            {
                this.DocSets = new DocSets();
                this.DocSets.Set1 = new DocSetsSet1();
                this.DocSets.Set2 = new DocSetsSet2();
                this.DocSets.Set3 = new DocSetsSet3();
            }
            var bf = ShallowCopy();
            bf.Name = name;
            bf.SWName = swname;
            bf.UID = uid;
            bf.DocSets = DocSets.DeepCopy();
            if (this.EnumElements != null && this.EnumElements.Length > 0) {
                List<ModuleMemoryMapBitFieldEnumElement> lME = new List<ModuleMemoryMapBitFieldEnumElement>();
                foreach (ModuleMemoryMapBitFieldEnumElement me in this.EnumElements) {
                    ModuleMemoryMapBitFieldEnumElement cme = me.DeepCopy();
                    lME.Add(cme);
                }
                bf.EnumElements = lME.ToArray();
            }
            return bf;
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
        public string AutoReserve {
            get {
                return this.autoReserveField;
            }
            set {
                this.autoReserveField = value;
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
        public t_bf_access Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        /// <remarks/>
        public string Bundle {
            get {
                return this.bundleField;
            }
            set {
                this.bundleField = value;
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
        public string HSType {
            get {
                return this.hSTypeField;
            }
            set {
                this.hSTypeField = value;
            }
        }

        /// <remarks/>
        public string ReadSideEffect {
            get {
                return this.readSideEffectField;
            }
            set {
                this.readSideEffectField = value;
            }
        }

        /// <remarks/>
        public string WriteSideEffect {
            get {
                return this.writeSideEffectField;
            }
            set {
                this.writeSideEffectField = value;
            }
        }

        /// <remarks/>
        public string DefaultType {
            get {
                return this.defaultTypeField;
            }
            set {
                this.defaultTypeField = value;
            }
        }
        
        /// <remarks/>
        public string ClockSignal {
            get {
                return this.clockSignalField;
            }
            set {
                this.clockSignalField = value;
            }
        }
        
        /// <remarks/>
        public string ResetType {
            get {
                return this.resetTypeField;
            }
            set {
                this.resetTypeField = value;
            }
        }
        
        /// <remarks/>
        public string ResetSignal {
            get {
                return this.resetSignalField;
            }
            set {
                this.resetSignalField = value;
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
        public string ReadEnableSignal {
            get {
                return this.readEnableSignalField;
            }
            set {
                this.readEnableSignalField = value;
            }
        }
        
        /// <remarks/>
        public string WriteEnableSignal {
            get {
                return this.writeEnableSignalField;
            }
            set {
                this.writeEnableSignalField = value;
            }
        }
        
        /// <remarks/>
        public string ReadStrobe {
            get {
                return this.readStrobeField;
            }
            set {
                this.readStrobeField = value;
            }
        }
        
        /// <remarks/>
        public string WriteStrobe {
            get {
                return this.writeStrobeField;
            }
            set {
                this.writeStrobeField = value;
            }
        }
        
        /// <remarks/>
        public string LatchSignal {
            get {
                return this.latchSignalField;
            }
            set {
                this.latchSignalField = value;
            }
        }
        
        /// <remarks/>
        public string InputSideEffect {
            get {
                return this.inputSideEffectField;
            }
            set {
                this.inputSideEffectField = value;
            }
        }
        
        /// <remarks/>
        public string OutputSideEffect {
            get {
                return this.outputSideEffectField;
            }
            set {
                this.outputSideEffectField = value;
            }
        }
        
        /// <remarks/>
        public string Volatile {
            get {
                return this.volatileField;
            }
            set {
                this.volatileField = value;
            }
        }
        
        /// <remarks/>
        public string RequiresCustomRTL {
            get {
                return this.requiresCustomRTLField;
            }
            set {
                this.requiresCustomRTLField = value;
            }
        }
        
        /// <remarks/>
        public string Testable {
            get {
                return this.testableField;
            }
            set {
                this.testableField = value;
            }
        }
        
        /// <remarks/>
        public string ForcedValue {
            get {
                return this.forcedValueField;
            }
            set {
                this.forcedValueField = value;
            }
        }
        
        /// <remarks/>
        public string ForcedValueSignal {
            get {
                return this.forcedValueSignalField;
            }
            set {
                this.forcedValueSignalField = value;
            }
        }
        
        /// <remarks/>
        public string LinkSet {
            get {
                return this.linkSetField;
            }
            set {
                this.linkSetField = value;
            }
        }
        
        /// <remarks/>
        public string MSEnabled {
            get {
                return this.mSEnabledField;
            }
            set {
                this.mSEnabledField = value;
            }
        }
        
        /// <remarks/>
        public string MSTransferSignal {
            get {
                return this.mSTransferSignalField;
            }
            set {
                this.mSTransferSignalField = value;
            }
        }
        
        /// <remarks/>
        public string MSReadSelectSignal {
            get {
                return this.mSReadSelectSignalField;
            }
            set {
                this.mSReadSelectSignalField = value;
            }
        }
        
        /// <remarks/>
        public string MSSlaveClockSignal {
            get {
                return this.mSSlaveClockSignalField;
            }
            set {
                this.mSSlaveClockSignalField = value;
            }
        }
        
        /// <remarks/>
        public string MSSlaveLogic {
            get {
                return this.mSSlaveLogicField;
            }
            set {
                this.mSSlaveLogicField = value;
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
        public string PageMask {
            get {
                return this.pageMaskField;
            }
            set {
                this.pageMaskField = value;
            }
        }
        
        /// <remarks/>
        public string UINotes {
            get {
                return this.uINotesField;
            }
            set {
                this.uINotesField = value;
            }
        }
        
        /// <remarks/>
        public string UIToolTip {
            get {
                return this.uIToolTipField;
            }
            set {
                this.uIToolTipField = value;
            }
        }
        
        /// <remarks/>
        public string UIUIType {
            get {
                return this.uIUITypeField;
            }
            set {
                this.uIUITypeField = value;
            }
        }
        
        /// <remarks/>
        public string UIWidget {
            get {
                return this.uIWidgetField;
            }
            set {
                this.uIWidgetField = value;
            }
        }

        /// <remarks/>
        public string UINumericBase {
            get {
                return this.uINumericBaseField;
            }
            set {
                this.uINumericBaseField = value;
            }
        }
        
        /// <remarks/>
        public string UIDataFormat {
            get {
                return this.uIDataFormatField;
            }
            set {
                this.uIDataFormatField = value;
            }
        }
        
        /// <remarks/>
        public string UIPrefix {
            get {
                return this.uIPrefixField;
            }
            set {
                this.uIPrefixField = value;
            }
        }
        
        /// <remarks/>
        public string UIUnits {
            get {
                return this.uIUnitsField;
            }
            set {
                this.uIUnitsField = value;
            }
        }
        
        /// <remarks/>
        public string UIScale {
            get {
                return this.uIScaleField;
            }
            set {
                this.uIScaleField = value;
            }
        }
        
        /// <remarks/>
        public string UIOffset {
            get {
                return this.uIOffsetField;
            }
            set {
                this.uIOffsetField = value;
            }
        }
        
        /// <remarks/>
        public string UIMinValue {
            get {
                return this.uIMinValueField;
            }
            set {
                this.uIMinValueField = value;
            }
        }
        
        /// <remarks/>
        public string UIMaxValue {
            get {
                return this.uIMaxValueField;
            }
            set {
                this.uIMaxValueField = value;
            }
        }
        
        /// <remarks/>
        public string UIIncrement {
            get {
                return this.uIIncrementField;
            }
            set {
                this.uIIncrementField = value;
            }
        }
        
        /// <remarks/>
        public string UIPolarity {
            get {
                return this.uIPolarityField;
            }
            set {
                this.uIPolarityField = value;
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
        public string Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("EnumElement", IsNullable=false)]
        public ModuleMemoryMapBitFieldEnumElement[] EnumElements {
            get {
                return this.enumElementsField;
            }
            set {
                this.enumElementsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleMemoryMapBitFieldEnumElement {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;
        
        private string descriptionField;
        
        private string sWDescriptionField;
        
        private DocSets docSetsField;
        
        private string documentationField;
        
        private string sWDocumentationField;
        
        private string notesField;
        
        private string userField;
        
        private string valueField;
        
        private string userValueField;
        
        private string visibilityField;

        public ModuleMemoryMapBitFieldEnumElement ShallowCopy() {
            return (ModuleMemoryMapBitFieldEnumElement)MemberwiseClone();
        }
        public ModuleMemoryMapBitFieldEnumElement DeepCopy() {
            var bf = ShallowCopy();
            if (this.DocSets != null) {
                bf.DocSets = this.DocSets.DeepCopy();
            }
            return bf;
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
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public string UserValue {
            get {
                return this.userValueField;
            }
            set {
                this.userValueField = value;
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
    public class ModuleMemoryMapRegisterMap : IUIDProvider {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;
        
        private string addressField;
        
        private string addressWidthField;
        
        private string byteOrderField;
        
        private string descriptionField;
        
        private string sWDescriptionField;
        
        private DocSets docSetsField;
        
        private string documentationField;
        
        private string sWDocumentationField;
        
        private string notesField;
        
        private string userField;
        
        private ModuleMemoryMapRegisterMapRegister[] registersField;
        
        /// <remarks/>
        public string GenerateUID(System.Collections.Generic.Dictionary<string, int> names, string prefix) => (UIDHelper.GenerateUID(names, this.Name, this.SWName, this.UID, prefix));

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
        public string AddressWidth {
            get {
                return this.addressWidthField;
            }
            set {
                this.addressWidthField = value;
            }
        }
        
        /// <remarks/>
        public string ByteOrder {
            get {
                return this.byteOrderField;
            }
            set {
                this.byteOrderField = value;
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
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Register", IsNullable=false)]
        public ModuleMemoryMapRegisterMapRegister[] Registers {
            get {
                return this.registersField;
            }
            set {
                this.registersField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleMemoryMapRegisterMapRegister : IUIDProvider {
        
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
        
        private string indirectField;
        
        private string linkSetField;
        
        private string notesField;
        
        private string uINotesField;
        
        private string uIToolTipField;
        
        private string uIUITypeField;
        
        private string uIWidgetField;
        
        private string uINumericBaseField;
        
        private string userField;
        
        private string visibilityField;
        
        private string widthField;
        
        private string resetValueField;
        
        private ModuleMemoryMapRegisterMapRegisterBitFieldRef[] bitFieldRefsField;

        /// <remarks/>
        public string GenerateUID(System.Collections.Generic.Dictionary<string, int> names, string prefix) => (UIDHelper.GenerateUID(names, this.Name, this.SWName, this.UID, prefix));

        public ModuleMemoryMapRegisterMapRegister() {
            this.arrayEnabledField = t_bool.False;
        }

        public ModuleMemoryMapRegisterMapRegister ShallowCopy() {
            return (ModuleMemoryMapRegisterMapRegister)MemberwiseClone();
        }

        public ModuleMemoryMapRegisterMapRegister DeepCopy(int address, string uid, string name, string swName, string[] bitfieldRefUIIDs) {
            var r = ShallowCopy();
            r.addressField = "'h" + address.ToString("X");
            r.UID = uid;
            r.Name = name;
            r.SWName = swName;
            r.ArrayEnabled = t_bool.False;
            if (r.DocSets != null) {
                r.DocSets = this.DocSets.DeepCopy();
            }
            if (this.BitFieldRefs != null) {
                r.BitFieldRefs = new ModuleMemoryMapRegisterMapRegisterBitFieldRef[this.BitFieldRefs.Length];
                int i = 0;
                foreach (ModuleMemoryMapRegisterMapRegisterBitFieldRef bfr in this.BitFieldRefs) {
                    r.BitFieldRefs[i] = bfr.DeepCopy(bitfieldRefUIIDs[i]);
                    i++;
                }
            }
            return r;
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
        public string Indirect {
            get {
                return this.indirectField;
            }
            set {
                this.indirectField = value;
            }
        }

        /// <remarks/>
        public string LinkSet {
            get {
                return this.linkSetField;
            }
            set {
                this.linkSetField = value;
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
        public string UINotes {
            get {
                return this.uINotesField;
            }
            set {
                this.uINotesField = value;
            }
        }

        /// <remarks/>
        public string UIToolTip {
            get {
                return this.uIToolTipField;
            }
            set {
                this.uIToolTipField = value;
            }
        }

        /// <remarks/>
        public string UIUIType {
            get {
                return this.uIUITypeField;
            }
            set {
                this.uIUITypeField = value;
            }
        }

        /// <remarks/>
        public string UIWidget {
            get {
                return this.uIWidgetField;
            }
            set {
                this.uIWidgetField = value;
            }
        }

        /// <remarks/>
        public string UINumericBase {
            get {
                return this.uINumericBaseField;
            }
            set {
                this.uINumericBaseField = value;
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

        /// <remarks/>
        public string ResetValue {
            get {
                return this.resetValueField;
            }
            set {
                this.resetValueField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("BitFieldRef", IsNullable=false)]
        public ModuleMemoryMapRegisterMapRegisterBitFieldRef[] BitFieldRefs {
            get {
                return this.bitFieldRefsField;
            }
            set {
                this.bitFieldRefsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleMemoryMapRegisterMapRegisterBitFieldRef {
        
        private string bFUIDField;
        
        private string bitOffsetField;
        
        private string regOffsetField;
        
        private string sliceWidthField;
        
        private string uIDField;

        public ModuleMemoryMapRegisterMapRegisterBitFieldRef ShallowCopy() {
            return (ModuleMemoryMapRegisterMapRegisterBitFieldRef)MemberwiseClone();
        }

        public ModuleMemoryMapRegisterMapRegisterBitFieldRef DeepCopy(string uid) {
            var bfr = ShallowCopy();
            bfr.BFUID = uid;
            return bfr;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BF-UID")]
        public string BFUID {
            get {
                return this.bFUIDField;
            }
            set {
                this.bFUIDField = value;
            }
        }
        
        /// <remarks/>
        public string BitOffset {
            get {
                return this.bitOffsetField;
            }
            set {
                this.bitOffsetField = value;
            }
        }
        
        /// <remarks/>
        public string RegOffset {
            get {
                return this.regOffsetField;
            }
            set {
                this.regOffsetField = value;
            }
        }
        
        /// <remarks/>
        public string SliceWidth {
            get {
                return this.sliceWidthField;
            }
            set {
                this.sliceWidthField = value;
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
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModulePageMask : IUIDProvider {
        
        private string nameField;
        
        private string uIDField;
        
        private string sWNameField;
        
        private string descriptionField;
        
        private string sWDescriptionField;
        
        private DocSets docSetsField;
        
        private string documentationField;
        
        private string sWDocumentationField;
        
        private string notesField;
        
        private string readPriorityField;
        
        private string userField;
        
        private string widthField;
        
        /// <remarks/>
        public string GenerateUID(System.Collections.Generic.Dictionary<string, int> names, string prefix) => (UIDHelper.GenerateUID(names, this.Name, this.SWName, this.UID, prefix));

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
        public string ReadPriority {
            get {
                return this.readPriorityField;
            }
            set {
                this.readPriorityField = value;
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
    public class ModuleProperties {
        private string forceACEBitfieldRename;
        
        private string nameField;
        
        private string descriptionField;
        
        private string documentationField;
        
        private string addressField;
        
        private string addressUnitBitsField;
        
        private string bitFieldScopeField;
        
        private string reserveOptionField;
        
        private string nameSpaceProtectionField;
        
        private string enumerationScopeField;
        
        private string memoryAccessMethodField;
        
        private string notesField;
        
        private string userField;
        
        private string generatorOptionsField;
        
        private string dictionaryField;
        
        private string moduleEditModeField;
        
        private string docSetToUseField;
        
        /// <remarks/>
        public string ForceACEBitfieldRename {
            get {
                return this.forceACEBitfieldRename;
            }
            set {
                this.forceACEBitfieldRename = value;
            }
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
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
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
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        public string AddressUnitBits {
            get {
                return this.addressUnitBitsField;
            }
            set {
                this.addressUnitBitsField = value;
            }
        }
        
        /// <remarks/>
        public string BitFieldScope {
            get {
                return this.bitFieldScopeField;
            }
            set {
                this.bitFieldScopeField = value;
            }
        }
        
        /// <remarks/>
        public string ReserveOption {
            get {
                return this.reserveOptionField;
            }
            set {
                this.reserveOptionField = value;
            }
        }
        
        /// <remarks/>
        public string NameSpaceProtection {
            get {
                return this.nameSpaceProtectionField;
            }
            set {
                this.nameSpaceProtectionField = value;
            }
        }
        
        /// <remarks/>
        public string EnumerationScope {
            get {
                return this.enumerationScopeField;
            }
            set {
                this.enumerationScopeField = value;
            }
        }
        
        /// <remarks/>
        public string MemoryAccessMethod {
            get {
                return this.memoryAccessMethodField;
            }
            set {
                this.memoryAccessMethodField = value;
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
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        public string GeneratorOptions {
            get {
                return this.generatorOptionsField;
            }
            set {
                this.generatorOptionsField = value;
            }
        }

        /// <remarks/>
        public string Dictionary {
            get {
                return this.dictionaryField;
            }
            set {
                this.dictionaryField = value;
            }
        }
        
        /// <remarks/>
        public string ModuleEditMode {
            get {
                return this.moduleEditModeField;
            }
            set {
                this.moduleEditModeField = value;
            }
        }
        
        /// <remarks/>
        public string DocSetToUse {
            get {
                return this.docSetToUseField;
            }
            set {
                this.docSetToUseField = value;
            }
        }
    }
}
