using System;
using System.Xml.Serialization;

namespace DortaTor.HSC.SPI.Backend
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public class Component : object, System.ComponentModel.INotifyPropertyChanged {
    
        private string[] configField;

        private string nameField;

        private byte resolutionField;

        private bool resolutionFieldSpecified;

        private byte instanceField;

        private bool instanceFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("Config")]
        public string[] Config {
            get {
                return this.configField;
            }
            set {
                this.configField = value;
                this.RaisePropertyChanged("Config");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Resolution {
            get {
                return this.resolutionField;
            }
            set {
                this.resolutionField = value;
                this.RaisePropertyChanged("Resolution");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResolutionSpecified {
            get {
                return this.resolutionFieldSpecified;
            }
            set {
                this.resolutionFieldSpecified = value;
                this.RaisePropertyChanged("ResolutionSpecified");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
                this.RaisePropertyChanged("Instance");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstanceSpecified {
            get {
                return this.instanceFieldSpecified;
            }
            set {
                this.instanceFieldSpecified = value;
                this.RaisePropertyChanged("InstanceSpecified");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private DortaTor.IXNEBEX.EvaluationBoards.SPI_Settings sPI_SettingsField;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public DortaTor.IXNEBEX.EvaluationBoards.SPI_Settings SPI_Settings
        {
            get
            {
                return this.sPI_SettingsField;
            }
            set
            {
                this.sPI_SettingsField = value;
                this.RaisePropertyChanged("SPI_Settings");
            }
        }
    
        public Component() {
           
        }
    }
}
