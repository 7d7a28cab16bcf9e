using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Chips.Channels
{

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace= "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd", IsNullable=false)]
	public partial class DeviceChannelDefinitions {

		private GlobalMetaInformationDef globalDataMetaInformationField;

		private ChannelConfigurationDefaultValues channelConfigurationDefaultsField;

		private CaptureParamsDef globalCaptureParametersField;

		private ChannelListDef channelListField;

		private bool useDefaultChannelConfigurationField;

		public DeviceChannelDefinitions() {
			this.useDefaultChannelConfigurationField = false;
		}

		/// <remarks/>
		public GlobalMetaInformationDef GlobalDataMetaInformation {
			get {
				return this.globalDataMetaInformationField;
			}
			set {
				this.globalDataMetaInformationField = value;
			}
		}

		/// <remarks/>
		public ChannelConfigurationDefaultValues ChannelConfigurationDefaults {
			get {
				return this.channelConfigurationDefaultsField;
			}
			set {
				this.channelConfigurationDefaultsField = value;
			}
		}

		/// <remarks/>
		public CaptureParamsDef GlobalCaptureParameters {
			get {
				return this.globalCaptureParametersField;
			}
			set {
				this.globalCaptureParametersField = value;
			}
		}

		/// <remarks/>
		public ChannelListDef ChannelList {
			get {
				return this.channelListField;
			}
			set {
				this.channelListField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool UseDefaultChannelConfiguration {
			get {
				return this.useDefaultChannelConfigurationField;
			}
			set {
				this.useDefaultChannelConfigurationField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(MetaInformationDef))]
	public partial class GlobalMetaInformationDef {

		private SourcePathType sourcePathTypeField;

		private bool sourcePathTypeFieldSpecified;

		private int resolutionField;

		private bool resolutionFieldSpecified;

		private BinaryNumberFormatOptions formatField;

		private bool formatFieldSpecified;

		private UnitOptions unitField;

		private bool unitFieldSpecified;

		private UnitPrefixOptions prefixField;

		private bool prefixFieldSpecified;

		private int displayScaleField;

		private bool displayScaleFieldSpecified;

		private string conversionNotesField;

		public GlobalMetaInformationDef() {
		}

		/// <remarks/>
		public SourcePathType SourcePathType {
			get {
				return this.sourcePathTypeField;
			}
			set {
				this.sourcePathTypeField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SourcePathTypeSpecified {
			get {
				return this.sourcePathTypeFieldSpecified;
			}
			set {
				this.sourcePathTypeFieldSpecified = value;
			}
		}

		/// <remarks/>
		public int Resolution {
			get {
				return this.resolutionField;
			}
			set {
				this.resolutionField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ResolutionSpecified {
			get {
				return this.resolutionFieldSpecified;
			}
			set {
				this.resolutionFieldSpecified = value;
			}
		}

		/// <remarks/>
		public BinaryNumberFormatOptions Format {
			get {
				return this.formatField;
			}
			set {
				this.formatField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FormatSpecified {
			get {
				return this.formatFieldSpecified;
			}
			set {
				this.formatFieldSpecified = value;
			}
		}

		/// <remarks/>
		public UnitOptions Unit {
			get {
				return this.unitField;
			}
			set {
				this.unitField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool UnitSpecified {
			get {
				return this.unitFieldSpecified;
			}
			set {
				this.unitFieldSpecified = value;
			}
		}

		/// <remarks/>
		public UnitPrefixOptions Prefix {
			get {
				return this.prefixField;
			}
			set {
				this.prefixField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PrefixSpecified {
			get {
				return this.prefixFieldSpecified;
			}
			set {
				this.prefixFieldSpecified = value;
			}
		}

		/// <remarks/>
		public int DisplayScale {
			get {
				return this.displayScaleField;
			}
			set {
				this.displayScaleField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DisplayScaleSpecified {
			get {
				return this.displayScaleFieldSpecified;
			}
			set {
				this.displayScaleFieldSpecified = value;
			}
		}

		/// <remarks/>
		public string ConversionNotes {
			get {
				return this.conversionNotesField;
			}
			set {
				this.conversionNotesField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
	public partial class ChannelDef {

		private CaptureParamsDef channelCaptureParametersField;

		private MetaInformationDef dataMetaInformationField;

		private string nameField;

		private int idField;

		/// <remarks/>
		public CaptureParamsDef ChannelCaptureParameters {
			get {
				return this.channelCaptureParametersField;
			}
			set {
				this.channelCaptureParametersField = value;
			}
		}

		/// <remarks/>
		public MetaInformationDef DataMetaInformation {
			get {
				return this.dataMetaInformationField;
			}
			set {
				this.dataMetaInformationField = value;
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
		public int Id {
			get {
				return this.idField;
			}
			set {
				this.idField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
	public partial class CaptureParamsDef {

		private CaptureParamsDefCaptureParameters[] captureParametersField;

		private bool useGlobalIfUndefinedField;

		public CaptureParamsDef() {
			this.useGlobalIfUndefinedField = true;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CaptureParameters")]
		public CaptureParamsDefCaptureParameters[] CaptureParameters {
			get {
				return this.captureParametersField;
			}
			set {
				this.captureParametersField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(true)]
		public bool UseGlobalIfUndefined {
			get {
				return this.useGlobalIfUndefinedField;
			}
			set {
				this.useGlobalIfUndefinedField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
	public partial class CaptureParamsDefCaptureParameters {

		private CaptureParameterOptions idField;

		private bool bindToGlobalParameterField;

		private string defaultValueField;

		public CaptureParamsDefCaptureParameters() {
			this.bindToGlobalParameterField = false;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public CaptureParameterOptions Id {
			get {
				return this.idField;
			}
			set {
				this.idField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool BindToGlobalParameter {
			get {
				return this.bindToGlobalParameterField;
			}
			set {
				this.bindToGlobalParameterField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string DefaultValue {
			get {
				return this.defaultValueField;
			}
			set {
				this.defaultValueField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "DortaTor/Csa/Evaluation/Chips/Channels/DeviceChannelDefinition.xsd")]
	public partial class MetaInformationDef : GlobalMetaInformationDef {

		private bool useGlobalIfUndefinedField;

		public MetaInformationDef() {
			this.useGlobalIfUndefinedField = true;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(true)]
		public bool UseGlobalIfUndefined {
			get {
				return this.useGlobalIfUndefinedField;
			}
			set {
				this.useGlobalIfUndefinedField = value;
			}
		}
	}
}
