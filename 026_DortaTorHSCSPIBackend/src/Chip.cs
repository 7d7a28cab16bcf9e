using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.EvaluationBoards;
using DortaTor.HSC.SPI.Backend;
using System.Xml.Serialization;

namespace DortaTor.HSC.SPI.Backend
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "ChipSchema", IsNullable = false)]
    public class Chip : object, System.ComponentModel.INotifyPropertyChanged
    {

        private DortaTor.IXNEBEX.EvaluationBoards.SPI_Settings sPI_SettingsField;
        public event EventHandler<RegisterWriteEventArgs> RaiseCustomEvent;

        private Alignment leftMostBitField;

        private Alignment mSBField;

        private byte addressWidthField;

        private byte dataWidthField;

        private string pDFFileField;

        private PageMask[] pageMaskField;

        private Parameter[] parameterField;

        private bool isModulatorField;

        private bool isModulatorFieldSpecified;

        public Chip()
        {
        }

        [System.NonSerialized]
        private readonly ListOfRegisters registers = new ListOfRegisters();
        private Board board;

        public Board Board
        {
            get { return board; }
            set { board = value; }
        }

        public string Name { get; set; }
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

        internal ListOfRegisters Registers { get { return registers; } }

        public IList<ushort> getListOfRegisters()
        {
            return registers.Registers.Keys;
        }

        public Parameter GetParameterByName(string parameterName)
        {
            if (string.IsNullOrEmpty(parameterName))
            {
                return null;
            }

            foreach (var p in parameterField ?? new Parameter[0])
            {
                if (p.Name.Equals(parameterName.ToUpper()) || p.Name.Equals(parameterName))
                {
                    return p;
                }
            }
            throw new ArgumentException("Parameter " + parameterName + " was not found");
        }

        public ushort ReadAddress(ushort address)
        {
            ReadRegister(this.Registers.Registers[address]);
            return Registers.Registers[address].Value;
        }
        
        public void ReadRegisterRange(string[] s)
        {
            foreach (string item in s)
            {
                if (item.Contains("-"))
                {
                    string[] ss = item.Split('-');
                    if (ss.Length != 2)
                    {
                        throw new InvalidOperationException(string.Format("Page range '{0}' is not valid.", item));
                    }
                    for (ushort r = Convert.ToUInt16(ss[0], 16); r <= Convert.ToUInt16(ss[1], 16); r++)
                    {
                        //Make sure register exists
                        Register reg;
                        try
                        {
                            reg = Registers.Registers[r];
                        }
                        catch (KeyNotFoundException)
                        {
                            continue;
                        }
                        ReadRegister(reg);
                    }
                }
                else
                {
                    ReadRegister(Registers.Registers[Convert.ToUInt16(item, 16)]);
                }
            }
        }

        public void WriteAddress(ushort address, ulong data)
        {
            var d = new byte[this.AddressWidth / 8 + this.DataWidth / 8];
            if (IsModulator)
            {
                d[0] = (byte)(address << 1);
            }
            else if (AddressWidth == 8)
            {
                d[0] = (byte)address;
            }
            else
            {
                d[0] = (byte)(address >> 8);
                d[1] = (byte)(address);
            }
            for (int i = 1; i <= DataWidth / 8; ++i)
            {
                d[AddressWidth / 8 - 1 + i] = (byte)(data >> (DataWidth / 8 - i) * 8);
            }
            board.WriteSpi(this.sPI_SettingsField, d);
        }

        public void ReadAllRegisters()
        {

            foreach (Register r in Registers.Registers.Values)
            {
                ReadRegister(r);
            }
        }

        internal void WriteRegister(Register r, ulong data)
        {
            OnRaiseCustomEvent(new RegisterWriteEventArgs(this.Name,r.Address,data));
            WriteAddress(r.Address, data);
           
            //Read the register back, then read all continuous registers.
            this.ReadRegister(r);
            ReadContinuousRegisters();
            
        }

        private void OnRaiseCustomEvent(RegisterWriteEventArgs e)
        {
            EventHandler<RegisterWriteEventArgs> handler = RaiseCustomEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ReadContinuousRegisters()
        {
            foreach (var r in Registers.Registers.Values)
            {
                if (r.ContinuousRead)
                    ReadRegister(r);
            }
        }

        private void ReadRegister(Register r)
        {
            //keep CS low after the address write so the read follows
            SPI_Settings.CSHighAtCompletion = false;

            byte[] d;
            if (IsModulator)
            {
                d = new byte[] { (byte)(r.Address << 1 | 0x1) };
            }
            else if (AddressWidth == 8)
            {
                d = new byte[] { (byte)(0x80 + (byte)r.Address) };
            }
            else
            {
                d = new byte[] { (byte)(0x80 + (byte)(r.Address >> 8)), (byte)r.Address };
            }
            board.WriteSpi(sPI_SettingsField, d);
            SPI_Settings.CSHighAtCompletion = true;
            byte[] a2 = board.ReadSpi(sPI_SettingsField, DataWidth >> 3);

            if (a2 != null)
            {
                r.Value = (ushort)BytesToNumeric.BigEndianArrayToUInt32(a2);
            }
        }

        public Alignment LeftMostBit {
            get {
                return this.leftMostBitField;
            }
            set {
                this.leftMostBitField = value;
                this.RaisePropertyChanged("LeftMostBit");
            }
        }

        public Alignment MSB {
            get {
                return this.mSBField;
            }
            set {
                this.mSBField = value;
                this.RaisePropertyChanged("MSB");
            }
        }

        public byte AddressWidth {
            get {
                return this.addressWidthField;
            }
            set {
                this.addressWidthField = value;
                this.RaisePropertyChanged("AddressWidth");
            }
        }

        public byte DataWidth {
            get {
                return this.dataWidthField;
            }
            set {
                this.dataWidthField = value;
                this.RaisePropertyChanged("DataWidth");
            }
        }



        public string PDFFile {
            get {
                return this.pDFFileField;
            }
            set {
                this.pDFFileField = value;
                this.RaisePropertyChanged("PDFFile");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PageMask")]
        public PageMask[] PageMask {
            get {
                return this.pageMaskField;
            }
            set {
                this.pageMaskField = value;
                this.RaisePropertyChanged("PageMask");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public Parameter[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
                this.RaisePropertyChanged("Parameter");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsModulator {
            get {
                return this.isModulatorField;
            }
            set {
                this.isModulatorField = value;
                this.RaisePropertyChanged("IsModulator");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsModulatorSpecified {
            get {
                return this.isModulatorFieldSpecified;
            }
            set {
                this.isModulatorFieldSpecified = value;
                this.RaisePropertyChanged("IsModulatorSpecified");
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
