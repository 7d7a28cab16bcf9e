using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.EvaluationBoards;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Globalization;
using System.ComponentModel;

namespace DortaTor.HSC.SPI.Backend {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public partial class Option : object, System.ComponentModel.INotifyPropertyChanged {
        
        private byte[] valueField;
        
        private string regExpField;
        
        private string nameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }
        
        /// <remarks/>
        public string RegExp {
            get {
                return this.regExpField;
            }
            set {
                this.regExpField = value;
                this.RaisePropertyChanged("RegExp");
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
                this.RaisePropertyChanged("Name");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString() {
            return this.Name;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Numeric))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Enumeration))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public abstract partial class Constraints : object, System.ComponentModel.INotifyPropertyChanged {

        internal abstract bool IsValid(ulong data);
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public partial class Enumeration : Constraints {
        
        private Option[] optionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Option")]
        public Option[] Option {
            get {
                return this.optionField;
            }
            set {
                this.optionField = value;
                this.RaisePropertyChanged("Option");
            }
        }

        internal override bool IsValid(ulong value) {
            foreach (var option in Option) {
                if (BytesToNumeric.BigEndianArrayToUInt32(option.Value) == value) return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public partial class Numeric : Constraints {
        
        private int rangeLowField;
        
        private ulong rangeHighField;
        
        private byte incrimentField;
        
        private bool incrimentFieldSpecified;
        
        private NumericUnit unitField;
        
        private string regExpField;
        
        /// <remarks/>
        public Numeric() {
            this.unitField = NumericUnit.Hex;
        }
        
        /// <remarks/>
        public int RangeLow {
            get {
                return this.rangeLowField;
            }
            set {
                this.rangeLowField = value;
                this.RaisePropertyChanged("RangeLow");
            }
        }
        
        /// <remarks/>
        public ulong RangeHigh {
            get {
                return this.rangeHighField;
            }
            set {
                this.rangeHighField = value;
                this.RaisePropertyChanged("RangeHigh");
            }
        }
        
        /// <remarks/>
        public byte Incriment {
            get {
                return this.incrimentField;
            }
            set {
                this.incrimentField = value;
                this.RaisePropertyChanged("Incriment");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncrimentSpecified {
            get {
                return this.incrimentFieldSpecified;
            }
            set {
                this.incrimentFieldSpecified = value;
                this.RaisePropertyChanged("IncrimentSpecified");
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(NumericUnit.Hex)]
        public NumericUnit Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
                this.RaisePropertyChanged("Unit");
            }
        }
        
        /// <remarks/>
        public string RegExp {
            get {
                return this.regExpField;
            }
            set {
                this.regExpField = value;
                this.RaisePropertyChanged("RegExp");
            }
        }

        internal override bool IsValid(ulong value) {
            if (Unit == NumericUnit.SignedBinary) return true;
            if (value.CompareTo(RangeHigh) > 0)
                return false;

            if (value < (ulong)Math.Abs(RangeLow))
                return false;

            return true;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public partial class Parameter : object, System.ComponentModel.INotifyPropertyChanged {
        
        private BitField[] bitFieldField;
        
        private ParameterAccess accessField;
        
        private bool continuousReadField;
        
        private string descriptionField;
        
        private ushort pDFPageField;
        
        private bool pDFPageFieldSpecified;
        
        private Constraints constraintsField;
        
        private ParameterAffects affectsField;
        
        private string pageMaskField;
        
        private string nameField;
        
        private Parameter() {
        }

        public Chip Chip { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BitField")]
        public BitField[] BitField {
            get {
                return this.bitFieldField;
            }
            set {
                this.bitFieldField = value;
                this.RaisePropertyChanged("BitField");
            }
        }
        
        /// <remarks/>
        public ParameterAccess Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
                this.RaisePropertyChanged("Access");
            }
        }
        
        /// <remarks/>
        public bool ContinuousRead {
            get {
                return this.continuousReadField;
            }
            set {
                this.continuousReadField = value;
                this.RaisePropertyChanged("ContinuousRead");
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("Description");
            }
        }
        
        /// <remarks/>
        public ushort PDFPage {
            get {
                return this.pDFPageField;
            }
            set {
                this.pDFPageField = value;
                this.RaisePropertyChanged("PDFPage");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PDFPageSpecified {
            get {
                return this.pDFPageFieldSpecified;
            }
            set {
                this.pDFPageFieldSpecified = value;
                this.RaisePropertyChanged("PDFPageSpecified");
            }
        }
        
        /// <remarks/>
        public Constraints Constraints {
            get {
                return this.constraintsField;
            }
            set {
                this.constraintsField = value;
                this.RaisePropertyChanged("Constraints");
            }
        }
        
        /// <remarks/>
        public ParameterAffects Affects {
            get {
                return this.affectsField;
            }
            set {
                this.affectsField = value;
                this.RaisePropertyChanged("Affects");
            }
        }
        
        /// <remarks/>
        public string PageMask {
            get {
                return this.pageMaskField;
            }
            set {
                this.pageMaskField = value;
                this.RaisePropertyChanged("PageMask");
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
                this.RaisePropertyChanged("Name");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public ulong CurrentValue {
            get {
                ulong result = 0;
                foreach (var bitfield in bitFieldField) {
                    result <<= bitfield.Width;
                    result |= bitfield.Value;
                }
                return result;
            }
        }

        public void WriteParameter(ulong data) {
            if(Constraints!=null && !Constraints.IsValid(data))
                throw new ArgumentException("Invalid parameter value: " + data);

            for (int i = bitFieldField.Length - 1; i >= 0; i-- ) {
                uint mask = (uint)Math.Pow(2, bitFieldField[i].Width) - 1;
                bitFieldField[i].WriteBitfield(data & mask, (Access != ParameterAccess.W1C));
                data >>= bitFieldField[i].Width;
            }

            if (Affects != null)
                Chip.ReadRegisterRange(Affects.AffectedRegisters);
        }

        internal void RegisterPropertyChanged(object sender, EventArgs e) {
            RaisePropertyChanged("CurrentValue");
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "ChipSchema")]
    public partial class ParameterAffects : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] affectedRegistersField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string[] AffectedRegisters {
            get {
                return this.affectedRegistersField;
            }
            set {
                this.affectedRegistersField = value;
                this.RaisePropertyChanged("AffectedRegisters");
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "ChipSchema")]
    public enum ParameterAccess {
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        W,
        
        /// <remarks/>
        RW,
        
        /// <remarks/>
        W1C,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "ChipSchema")]
    public enum NumericUnit {
        
        /// <remarks/>
        Hex,
        
        /// <remarks/>
        Decimal,
        
        /// <remarks/>
        Hertz,
        
        /// <remarks/>
        Watts,
        
        /// <remarks/>
        Volts,
        
        /// <remarks/>
        Amps,
        
        /// <remarks/>
        Binary,
        
        /// <remarks/>
        SignedBinary,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "ChipSchema")]
    public enum PageMaskReadPriority {
        
        /// <remarks/>
        MSB,
        
        /// <remarks/>
        LSB,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "ChipSchema")]
    public enum Alignment {
        
        /// <remarks/>
        High,
        
        /// <remarks/>
        Low,
    }



    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public enum TransmitClocks
    {

        /// <remarks/>
        ActiveToIdle,

        /// <remarks/>
        IdleToActive,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public enum IdleStates
    {

        /// <remarks/>
        IdleHigh,

        /// <remarks/>
        IdleLow,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public enum InputSamplingTimes
    {

        /// <remarks/>
        EndOfOutputTime,

        /// <remarks/>
        MiddleOfOutputTime,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public enum WireCounts
    {

        /// <remarks/>
        ThreeWire,

        /// <remarks/>
        FourWire,
    }

    public sealed class InitializeApp {
        private readonly Client client;
        private Board activeBoard;
        private ListOfBoards boards;

        public InitializeApp() {
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            client = new Client();
            LoadXML();
        }

        public Board ActiveBoard {
            get { return activeBoard; }
            set {
                if (activeBoard != null && activeBoard.IsAttached)
                    activeBoard.USBHandler.Close();

                activeBoard = value;

                if (value != null) {
                    if(activeBoard.IsAttached)
                        activeBoard.USBHandler.Open();

                    foreach (var comp in activeBoard.Component) {
                        var numOfParams = 0;
                        var chips = new Chip[comp.Config.Length];

                        for (var i = 0; i < comp.Config.Length; i++) {
                            chips[i] = LoadChip(comp.Config[i]);
                            numOfParams += chips[i].Parameter.Length;
                        }

                        var u = new Parameter[numOfParams];
                        var counter = 0;
                        foreach (var c in chips) {
                            c.Parameter.CopyTo(u, counter);
                            counter += c.Parameter.Length;
                        }
                        chips[0].Parameter = u;
                        chips[0].SPI_Settings = comp.SPI_Settings;
                        chips[0].Board = activeBoard;
                        chips[0].Name = comp.Name;

                        foreach (var p in chips[0].Parameter) {
                            p.Chip = chips[0];
                            if (p.BitField == null) continue;
                            foreach (var bf in p.BitField) {
                                bf.Register = chips[0].Registers.AddRegister(bf.GetAddress(), chips[0], p.ContinuousRead);
                                bf.Register.PropertyChanged += p.RegisterPropertyChanged;
                            }
                        }

                        activeBoard.AddChip(chips[0]);
                    }
                }
            }
        }

        public Board[] GetListOfBoards() {
            int listOfBoardsAttached = 0;
            try {
                var serialNumbers = client.AttachedBoards;
                foreach (Board b in boards.Board) {
                    b.IsAttached = false;
                    foreach (EvalBoardReference s in serialNumbers) {
                        if (s.PartNumber == b.Name) {
                            listOfBoardsAttached++;
                            b.IsAttached = true;
                            b.USBHandler = s;
                        }
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("EvalBoards failure: " + e);
                throw;
            }
            return boards.Board;
        }

        private static void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs e) {
            string error = e.Message + Environment.NewLine +
                             e.Exception.SourceUri + Environment.NewLine +
                             "Line: " + e.Exception.LineNumber + Environment.NewLine +
                             "Column:" + e.Exception.LinePosition;
            Console.Write(error);
            Environment.Exit(-1);
        }

        private static XmlReaderSettings ValidatingSettings(string targetNamespace, string schemaFile) {
            var settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas.Add(targetNamespace, schemaFile);
            settings.ValidationEventHandler += ValidationCallBack;
            return settings;
        }

        private void LoadXML() {
            const string filename = "PublicBoards.xml";
            var settings = ValidatingSettings("BoardSchema", "boards\\BoardSchema.xsd");
            using (var reader = XmlReader.Create("boards\\" + filename, settings)) {
                var xs = new XmlSerializer(typeof (ListOfBoards));
                boards = (ListOfBoards) xs.Deserialize(reader);
            }
        }

        private Chip LoadChip(string configFile) {
            var settings = ValidatingSettings("ChipSchema", "chips\\ChipSchema.xsd");

            Chip chip;
            using (var reader = XmlReader.Create("chips\\" + configFile + ".xml", settings)) {
                var xs = new XmlSerializer(typeof (Chip));
                chip = (Chip) xs.Deserialize(reader);
            }
            return chip;
        }
    }
}
