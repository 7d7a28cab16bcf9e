using System;
using System.Xml.Serialization;

//This file has the class definition of how one bitfield looks.

namespace DortaTor.HSC.SPI.Backend
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace = "ChipSchema")]
    public class BitField : object, System.ComponentModel.INotifyPropertyChanged {

        [NonSerialized]
        private Register register;
        private byte[] addressField;
        private byte positionField;
        private byte widthField;

        internal Register Register
        {
            set
            {
                register = value;
            }
            get
            {
                return register;
            }
        }

        internal uint Value
        {
            get
            {
                uint register_significant_bits = (uint)(register.Value >> Position);
                uint mask = (uint) (Math.Pow(2, Width) -1);
                return mask & register_significant_bits;
            }

        }

        /// <summary>
        /// Returns the address of registers with this field. 
        /// </summary>
        public ushort GetAddress()
        {
            return (ushort)BytesToNumeric.BigEndianArrayToUInt32(this.Address);
        }

        internal void WriteBitfield(ulong p, bool writeRestOfRegister)
        {
            var data = p << this.Position;
            if (writeRestOfRegister)
            {
                //keep the bits of the register outside the bitfield
                uint notmask = ~((uint)(Math.Pow(2, Width) - 1) << this.Position);
                uint otherBits = register.Value & notmask;
                data = data | otherBits;
            }

            register.Write(data);
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "hexBinary")]
        public byte[] Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
                this.RaisePropertyChanged("Address");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Position {
            get {
                return this.positionField;
            }
            set {
                this.positionField = value;
                this.RaisePropertyChanged("Position");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
                this.RaisePropertyChanged("Width");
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
