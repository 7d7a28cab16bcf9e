namespace DortaTor.Csa.Evaluation.AcePlugin {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd", IsNullable=false)]
    public partial class AcePlugin {
        
        private Device[] deviceField;
        
        private string extensionsFileField;
        
        private PluginType typeField;
        
        [System.Xml.Serialization.XmlElementAttribute("Device")]
        public Device[] Device {
            get {
                return this.deviceField;
            }
            set {
                this.deviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExtensionsFile {
            get {
                return this.extensionsFileField;
            }
            set {
                this.extensionsFileField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PluginType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd")]
    public partial class Device {
        
        private string deviceViewFileField;
        
        private string buildDirectoryField;
        
        private string wizardsFileField;
        
        private string virtualParametersFileField;
        
        private string gpioFileField;
        
        private string channelsFileField;
        
        private SubDevices subDevicesField;
        
        private Sequences sequencesField;
        
        private string extensionIdField;
        
        private string implementationFileField;
        
        public string DeviceViewFile {
            get {
                return this.deviceViewFileField;
            }
            set {
                this.deviceViewFileField = value;
            }
        }
        
        public string BuildDirectory {
            get {
                return this.buildDirectoryField;
            }
            set {
                this.buildDirectoryField = value;
            }
        }
        
        public string WizardsFile {
            get {
                return this.wizardsFileField;
            }
            set {
                this.wizardsFileField = value;
            }
        }
        
        public string VirtualParametersFile {
            get {
                return this.virtualParametersFileField;
            }
            set {
                this.virtualParametersFileField = value;
            }
        }
        
        public string GpioFile {
            get {
                return this.gpioFileField;
            }
            set {
                this.gpioFileField = value;
            }
        }
        
        public string ChannelsFile {
            get {
                return this.channelsFileField;
            }
            set {
                this.channelsFileField = value;
            }
        }
        
        public SubDevices SubDevices {
            get {
                return this.subDevicesField;
            }
            set {
                this.subDevicesField = value;
            }
        }
        
        public Sequences Sequences {
            get {
                return this.sequencesField;
            }
            set {
                this.sequencesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExtensionId {
            get {
                return this.extensionIdField;
            }
            set {
                this.extensionIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImplementationFile {
            get {
                return this.implementationFileField;
            }
            set {
                this.implementationFileField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd")]
    public partial class SubDevices {
        
        private string[] subDeviceViewField;
        
        [System.Xml.Serialization.XmlElementAttribute("SubDeviceView")]
        public string[] SubDeviceView {
            get {
                return this.subDeviceViewField;
            }
            set {
                this.subDeviceViewField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd")]
    public partial class Sequence {
        
        private string idField;
        
        private string fileNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd")]
    public partial class Sequences {
        
        private Sequence[] sequenceField;
        
        [System.Xml.Serialization.XmlElementAttribute("Sequence")]
        public Sequence[] Sequence {
            get {
                return this.sequenceField;
            }
            set {
                this.sequenceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/AcePlugin/AcePlugin.xsd")]
    public enum PluginType {
        
        Board,
        
        Chip,
        
        Hardware,
        
        Support,
    }
}
