namespace DortaTor.Csa.Evaluation.Wizard.Loader {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Linq;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Wizards", Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd", IsNullable=false)]
    public class WizardList {
        
        private object[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;

        public static WizardStep Materialize(
            WizardStepInfo info)
        {
            var devParams = info.DeviceParameters.Select(p => new WizardStepParameter(
                                                                  p.Id,
                                                                  int.Parse(p.PageIndex),
                                                                  p.IsReadOnly,
                                                                  p.IsEnabled,
                                                                  p.IsVisibleParameterId,
                                                                  p.NameOverride,
                                                                  p.WidgetOverride.ToString(),
                                                                  p.DecimalPlaces,
                                                                  p.UnitsOverride.ToString(),
                                                                  p.PrefixOverride.ToString(),
                                                                  p.ShowParameterLabel));

            return new WizardStep(info.Name, info.ExpandedPreference, info.IsVisibleParameterId, devParams.ToArray());
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AnalysisSettingsWizard", typeof(AnalysisSettingsWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("CustomResultsWizard", typeof(ResultsWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("CustomizableWizard", typeof(CustomizableWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("DataCaptureWizard", typeof(DataCaptureWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("FFTResultsWizard", typeof(ResultsWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("HistogramResultsWizard", typeof(ResultsWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("WaveformResultsWizard", typeof(ResultsWizardInfo))]
        [System.Xml.Serialization.XmlElementAttribute("Wizard", typeof(WizardInfo))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }

        public System.Collections.Generic.List<Wizard> Materialize()
        {
            var result = new System.Collections.Generic.List<Wizard>();
            foreach (var item in this.Items)
            {
                var w = item as WizardInfo;
                if (w != null && w.GetType() == typeof(WizardInfo))
                {
                    Wizard w2 = new Wizard(w);
                    result.Add(w2);
                }
            }
            return result;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class AnalysisSettingsWizardInfo {
        
        private WizardStepInfo[] stepsField;
        
        private string uniqueIdField;
        
        private string titleField;
        
        private WizardNavigationSequenceInfo navigationSequenceField;
        
        private string controllerTypeNameField;
        
        private string widthField;
        
        public AnalysisSettingsWizardInfo() {
            this.navigationSequenceField = WizardNavigationSequenceInfo.Random;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Step", IsNullable=false)]
        public WizardStepInfo[] Steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueId {
            get {
                return this.uniqueIdField;
            }
            set {
                this.uniqueIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(WizardNavigationSequenceInfo.Random)]
        public WizardNavigationSequenceInfo NavigationSequence {
            get {
                return this.navigationSequenceField;
            }
            set {
                this.navigationSequenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControllerTypeName {
            get {
                return this.controllerTypeNameField;
            }
            set {
                this.controllerTypeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class WizardStepInfo {
        
        private WizardParameterInfo[] deviceParametersField;
        
        private string nameField;
        
        private StepExpandedPreference expandedPreferenceField;
        
        private string isVisibleParameterIdField;
        
        public WizardStepInfo() {
            this.expandedPreferenceField = StepExpandedPreference.Collapsed;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Parameter", IsNullable=false)]
        public WizardParameterInfo[] DeviceParameters {
            get {
                return this.deviceParametersField;
            }
            set {
                this.deviceParametersField = value;
            }
        }
        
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
        [System.ComponentModel.DefaultValueAttribute(StepExpandedPreference.Collapsed)]
        public StepExpandedPreference ExpandedPreference {
            get {
                return this.expandedPreferenceField;
            }
            set {
                this.expandedPreferenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsVisibleParameterId {
            get {
                return this.isVisibleParameterIdField;
            }
            set {
                this.isVisibleParameterIdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class WizardParameterInfo {
        
        private string idField;
        
        private string pageIndexField;
        
        private bool isReadOnlyField;
        
        private bool isEnabledField;
        
        private string isVisibleParameterIdField;
        
        private string nameOverrideField;
        
        private DeviceParameterWidgetOverride widgetOverrideField;
        
        private DeviceParameterUnitsOverride unitsOverrideField;
        
        private DeviceParameterPrefixOverride prefixOverrideField;
        
        private string decimalPlacesField;
        
        private bool showParameterLabelField;
        
        public WizardParameterInfo() {
            this.pageIndexField = "-1";
            this.isReadOnlyField = false;
            this.isEnabledField = true;
            this.widgetOverrideField = DeviceParameterWidgetOverride.None;
            this.unitsOverrideField = DeviceParameterUnitsOverride.None;
            this.prefixOverrideField = DeviceParameterPrefixOverride.None;
            this.showParameterLabelField = true;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        [System.ComponentModel.DefaultValueAttribute("-1")]
        public string PageIndex {
            get {
                return this.pageIndexField;
            }
            set {
                this.pageIndexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsReadOnly {
            get {
                return this.isReadOnlyField;
            }
            set {
                this.isReadOnlyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IsEnabled {
            get {
                return this.isEnabledField;
            }
            set {
                this.isEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsVisibleParameterId {
            get {
                return this.isVisibleParameterIdField;
            }
            set {
                this.isVisibleParameterIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NameOverride {
            get {
                return this.nameOverrideField;
            }
            set {
                this.nameOverrideField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DeviceParameterWidgetOverride.None)]
        public DeviceParameterWidgetOverride WidgetOverride {
            get {
                return this.widgetOverrideField;
            }
            set {
                this.widgetOverrideField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DeviceParameterUnitsOverride.None)]
        public DeviceParameterUnitsOverride UnitsOverride {
            get {
                return this.unitsOverrideField;
            }
            set {
                this.unitsOverrideField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(DeviceParameterPrefixOverride.None)]
        public DeviceParameterPrefixOverride PrefixOverride {
            get {
                return this.prefixOverrideField;
            }
            set {
                this.prefixOverrideField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string DecimalPlaces {
            get {
                return this.decimalPlacesField;
            }
            set {
                this.decimalPlacesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ShowParameterLabel {
            get {
                return this.showParameterLabelField;
            }
            set {
                this.showParameterLabelField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class ResultsWizardInfo {
        
        private WizardStepInfo[] stepsField;
        
        private ResultsWizardAnalysisType analysisTypeField;
        
        private string uniqueIdField;
        
        private string titleField;
        
        private WizardNavigationSequenceInfo navigationSequenceField;
        
        private string controllerTypeNameField;
        
        private string widthField;
        
        public ResultsWizardInfo() {
            this.navigationSequenceField = WizardNavigationSequenceInfo.Random;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Step", IsNullable=false)]
        public WizardStepInfo[] Steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ResultsWizardAnalysisType AnalysisType {
            get {
                return this.analysisTypeField;
            }
            set {
                this.analysisTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueId {
            get {
                return this.uniqueIdField;
            }
            set {
                this.uniqueIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(WizardNavigationSequenceInfo.Random)]
        public WizardNavigationSequenceInfo NavigationSequence {
            get {
                return this.navigationSequenceField;
            }
            set {
                this.navigationSequenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControllerTypeName {
            get {
                return this.controllerTypeNameField;
            }
            set {
                this.controllerTypeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class DataCaptureWizardInfo {
        
        private WizardStepInfo[] stepsField;
        
        private string uniqueIdField;
        
        private string titleField;
        
        private WizardNavigationSequenceInfo navigationSequenceField;
        
        private string controllerTypeNameField;
        
        private string widthField;
        
        private bool showRunOnceButtonField;
        
        private bool showRunContinuousButtonField;
        
        private string runOnceDefaultLabelField;
        
        private string runContinuousDefaultLabelField;
        
        public DataCaptureWizardInfo() {
            this.navigationSequenceField = WizardNavigationSequenceInfo.Random;
            this.showRunOnceButtonField = true;
            this.showRunContinuousButtonField = true;
            this.runOnceDefaultLabelField = "Run Once";
            this.runContinuousDefaultLabelField = "Run Continuously";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Step", IsNullable=false)]
        public WizardStepInfo[] Steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueId {
            get {
                return this.uniqueIdField;
            }
            set {
                this.uniqueIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(WizardNavigationSequenceInfo.Random)]
        public WizardNavigationSequenceInfo NavigationSequence {
            get {
                return this.navigationSequenceField;
            }
            set {
                this.navigationSequenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControllerTypeName {
            get {
                return this.controllerTypeNameField;
            }
            set {
                this.controllerTypeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ShowRunOnceButton {
            get {
                return this.showRunOnceButtonField;
            }
            set {
                this.showRunOnceButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ShowRunContinuousButton {
            get {
                return this.showRunContinuousButtonField;
            }
            set {
                this.showRunContinuousButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("Run Once")]
        public string RunOnceDefaultLabel {
            get {
                return this.runOnceDefaultLabelField;
            }
            set {
                this.runOnceDefaultLabelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("Run Continuously")]
        public string RunContinuousDefaultLabel {
            get {
                return this.runContinuousDefaultLabelField;
            }
            set {
                this.runContinuousDefaultLabelField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class CustomizableWizardInfo {
        
        private CustomWizardButtonInfo[] primaryWizardButtonsField;
        
        private CustomWizardButtonInfo[] secondaryWizardButtonsField;
        
        private WizardStepInfo[] stepsField;
        
        private string uniqueIdField;
        
        private string titleField;
        
        private bool isInitializationWizardField;

        private bool isInitializationWizardFieldSpecified;

        private WizardNavigationSequenceInfo navigationSequenceField;
        
        private string controllerTypeNameField;
        
        private string widthField;
        
        public CustomizableWizardInfo() {
            this.isInitializationWizardField = false;
            this.navigationSequenceField = WizardNavigationSequenceInfo.Ordered;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("WizardButton", IsNullable=false)]
        public CustomWizardButtonInfo[] PrimaryWizardButtons {
            get {
                return this.primaryWizardButtonsField;
            }
            set {
                this.primaryWizardButtonsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("WizardButton", IsNullable=false)]
        public CustomWizardButtonInfo[] SecondaryWizardButtons {
            get {
                return this.secondaryWizardButtonsField;
            }
            set {
                this.secondaryWizardButtonsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Step", IsNullable=false)]
        public WizardStepInfo[] Steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueId {
            get {
                return this.uniqueIdField;
            }
            set {
                this.uniqueIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsInitializationWizard {
            get {
                return this.isInitializationWizardField;
            }
            set {
                this.isInitializationWizardField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsInitializationWizardSpecified {
            get {
                return this.isInitializationWizardFieldSpecified;
            }
            set {
                this.isInitializationWizardFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(WizardNavigationSequenceInfo.Ordered)]
        public WizardNavigationSequenceInfo NavigationSequence {
            get {
                return this.navigationSequenceField;
            }
            set {
                this.navigationSequenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControllerTypeName {
            get {
                return this.controllerTypeNameField;
            }
            set {
                this.controllerTypeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomWizardButtonInfo))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    public class WizardButtonInfo {
        
        private string labelField;
        
        private string glyphField;
        
        private string afterClickLabelField;
        
        private string actionSequenceField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Glyph {
            get {
                return this.glyphField;
            }
            set {
                this.glyphField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AfterClickLabel {
            get {
                return this.afterClickLabelField;
            }
            set {
                this.afterClickLabelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ActionSequence {
            get {
                return this.actionSequenceField;
            }
            set {
                this.actionSequenceField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("Wizard", Namespace="DortaTor/Csa/Evaluation/Wizard/Wizard.xsd", IsNullable=false)]
    public class WizardInfo {
        
        private WizardButtonInfo submitButtonField;
        
        private WizardStepInfo[] stepsField;
        
        private string uniqueIdField;
        
        private string titleField;
        
        private bool isInitializationWizardField;
        
        private bool showPopupSubmitButtonField;
        
        private bool showPopupSummaryButtonField;
        
        private bool showInitSubmitButtonField;
        
        private bool showInitSummaryButtonField;
        
        private WizardNavigationSequenceInfo navigationSequenceField;
        
        private string controllerTypeNameField;
        
        private string widthField;
        
        public WizardInfo() {
            this.isInitializationWizardField = false;
            this.showPopupSubmitButtonField = false;
            this.showPopupSummaryButtonField = false;
            this.showInitSubmitButtonField = true;
            this.showInitSummaryButtonField = true;
            this.navigationSequenceField = WizardNavigationSequenceInfo.Ordered;
        }
        
        /// <remarks/>
        public WizardButtonInfo SubmitButton {
            get {
                return this.submitButtonField;
            }
            set {
                this.submitButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Step", IsNullable=false)]
        public WizardStepInfo[] Steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueId {
            get {
                return this.uniqueIdField;
            }
            set {
                this.uniqueIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsInitializationWizard {
            get {
                return this.isInitializationWizardField;
            }
            set {
                this.isInitializationWizardField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ShowPopupSubmitButton {
            get {
                return this.showPopupSubmitButtonField;
            }
            set {
                this.showPopupSubmitButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ShowPopupSummaryButton {
            get {
                return this.showPopupSummaryButtonField;
            }
            set {
                this.showPopupSummaryButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ShowInitSubmitButton {
            get {
                return this.showInitSubmitButtonField;
            }
            set {
                this.showInitSubmitButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool ShowInitSummaryButton {
            get {
                return this.showInitSummaryButtonField;
            }
            set {
                this.showInitSummaryButtonField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(WizardNavigationSequenceInfo.Ordered)]
        public WizardNavigationSequenceInfo NavigationSequence {
            get {
                return this.navigationSequenceField;
            }
            set {
                this.navigationSequenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControllerTypeName {
            get {
                return this.controllerTypeNameField;
            }
            set {
                this.controllerTypeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
    }
}
