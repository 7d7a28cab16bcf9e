using System;
using System.Xml.Serialization;

namespace DortaTor.HSC.SPI.Backend
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public class PageMask : object, System.ComponentModel.INotifyPropertyChanged {

        private string nameField;

        private byte widthField;

        private PageMaskReadPriority readPriorityField;

        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public byte Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
                this.RaisePropertyChanged("Width");
            }
        }

        public PageMaskReadPriority ReadPriority {
            get {
                return this.readPriorityField;
            }
            set {
                this.readPriorityField = value;
                this.RaisePropertyChanged("ReadPriority");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
