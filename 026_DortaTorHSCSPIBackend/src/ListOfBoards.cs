using System;
using System.Xml.Serialization;

namespace DortaTor.HSC.SPI.Backend
{

    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "BoardSchema")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "BoardSchema", IsNullable = false)]
    public class ListOfBoards : object, System.ComponentModel.INotifyPropertyChanged {

        private Board[] boardField;

        private float versionField;

        [System.Xml.Serialization.XmlElementAttribute("Board")]
        public Board[] Board {
            get {
                return this.boardField;
            }
            set {
                this.boardField = value;
                this.RaisePropertyChanged("Board");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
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
