  using System;
  using System.Xml.Serialization;
  
  namespace DortaTor.Csa.Evaluation.Devices
  {
  	/// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd", IsNullable=false)]
  public class VirtualParameterDefinitions {
      
      private VirtualParameter[] parameterDefinitionField;
      
      private ArrayedVirtualParameter[] arrayedParameterDefinitionField;
      
      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("ParameterDefinition")]
      public VirtualParameter[] ParameterDefinition {
          get {
              return this.parameterDefinitionField;
          }
          set {
              this.parameterDefinitionField = value;
          }
      }

      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("ArrayedParameterDefinition")]
      public ArrayedVirtualParameter[] ArrayedParameterDefinition {
          get {
              return this.arrayedParameterDefinitionField;
          }
          set {
              this.arrayedParameterDefinitionField = value;
          }
      }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlIncludeAttribute(typeof(ArrayedVirtualParameter))]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  public class VirtualParameter {
      
      private ValidatorTypes validationField;
      
      private string nameField;
      
      private ParameterType typeField;
      
      private string defaultDataField;
      
      private WidgetInfo widgetField;

      public VirtualParameter()
      {
          this.widgetField = WidgetInfo.None;
      }

      /// <remarks/>
      public ValidatorTypes Validation {
          get {
              return this.validationField;
          }
          set {
              this.validationField = value;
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
      public ParameterType Type {
          get {
              return this.typeField;
          }
          set {
              this.typeField = value;
          }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string DefaultData {
          get {
              return this.defaultDataField;
          }
          set {
              this.defaultDataField = value;
          }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      [System.ComponentModel.DefaultValueAttribute(WidgetInfo.None)]
      public WidgetInfo Widget {
          get {
              return this.widgetField;
          }
          set {
              this.widgetField = value;
          }
      }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  public class ValidatorTypes {
      
      private object itemField;
      
      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("Enumeration", typeof(EnumerationValidator))]
      [System.Xml.Serialization.XmlElementAttribute("FilePath", typeof(FilePathValidator))]
      [System.Xml.Serialization.XmlElementAttribute("Function", typeof(ActionValidator))]
      [System.Xml.Serialization.XmlElementAttribute("None", typeof(EmptyValidator))]
      [System.Xml.Serialization.XmlElementAttribute("Range", typeof(RangeValidator))]
      public object Item {
          get {
              return this.itemField;
          }
          set {
              this.itemField = value;
          }
      }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  public class EnumerationValidator {
      
      private EnumerationElement[] elementsField;
      
      /// <remarks/>
      [System.Xml.Serialization.XmlArrayItemAttribute("Element", IsNullable=false)]
      public EnumerationElement[] Elements {
          get {
              return this.elementsField;
          }
          set {
              this.elementsField = value;
          }
      }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  public class EnumerationElement {
      
      private string nameField;
      
      private string valueField;
      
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
      public string Value {
          get {
              return this.valueField;
          }
          set {
              this.valueField = value;
          }
      }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  public class RangeValidator {
      
      private string minField;
      
      private string maxField;
      
      private string incrementField;
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string Min {
          get {
              return this.minField;
          }
          set {
              this.minField = value;
          }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string Max {
          get {
              return this.maxField;
          }
          set {
              this.maxField = value;
          }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string Increment {
          get {
              return this.incrementField;
          }
          set {
              this.incrementField = value;
          }
      }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
  public class FilePathValidator {
  }
  }
