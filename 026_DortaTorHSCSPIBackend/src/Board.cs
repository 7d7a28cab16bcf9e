using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.IXNEBEX.EvaluationBoards;
using DortaTor.HSC.SPI.Backend;
using System.Xml.Serialization;

namespace DortaTor.HSC.SPI.Backend
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public class Board : object, System.ComponentModel.INotifyPropertyChanged {

        public IEnumerable<Chip> Chips { get { return chips.Values; } }
        private readonly Dictionary<string, Chip> chips = new Dictionary<string, Chip>();
        
        private bool isAttached = false;
        private DortaTor.IXNEBEX.EvaluationBoards.EvalBoardReference uSBHandler;

        private string[] gUIField;

        private Component[] componentField;

        private string nameField;

        public bool IsAttached
        {
            get { return isAttached; }
            set { isAttached = value; }
        }

        internal DortaTor.IXNEBEX.EvaluationBoards.EvalBoardReference USBHandler
        {
            get { return uSBHandler; }
            set { uSBHandler = value; }
        }

        public Chip GetChip(string name)
        {
            var c = new Chip();
            
            if (chips.TryGetValue(name, out c))
            {
                return c;
            } 

            throw new ArgumentException("Chip " + name + " was not found");
        }
       
        public void LoadFromFile(string fileName)
        {
            Chip c = null;
            using (StreamReader file = new StreamReader(fileName))
            {
                //First line is a header.
                file.ReadLine();
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    string[] arguments = line.Split(',');
                    c = GetChip(arguments[0]);

                    ushort address = Convert.ToUInt16(arguments[1], 16);
                    c.WriteAddress(address, Convert.ToUInt32(arguments[2], 16));                 
                }
                ReadAllRegisters();
            }

        }

        private Board()
        {
        }

        public void ReadAllRegisters()
        {
            if (isAttached)
            {
                foreach(Chip c in chips.Values)
                {
                    c.ReadAllRegisters();
                }
            }
        }

        public void SaveToFile(string fileName)
        {
            using (StreamWriter file = new StreamWriter(fileName))
            {
                //save header
                file.WriteLine("Chip, Address, Data");
                foreach (var c in Chips)
                {
                    foreach (var reg in c.Registers.Registers.Values)
                    {
                        file.WriteLine(c.Name + "," + reg.Address.ToString("X") + "," + reg.Value.ToString("X"));
                    }
                }
             
            }
        }

        public override string ToString()
        {
            if (isAttached)
            {
                return nameField + " (Attached)";
            }
            else
            {
                return nameField;
            }
        }

        internal void AddChip(Chip chipToAdd)
        {
            this.chips[chipToAdd.Name] = chipToAdd;
        }

        internal byte[] ReadSpi(DortaTor.IXNEBEX.EvaluationBoards.SPI_Settings s, int bytesToRead)
        {
            byte[] data = null;

            if (isAttached)
            {
                data = USBHandler.SPI_Read(s, bytesToRead);
            }
            return data;
        }

        internal void WriteSpi(DortaTor.IXNEBEX.EvaluationBoards.SPI_Settings s, byte[] data)
        {
            if (this.isAttached)
            {
                try
                {
                    this.USBHandler.SPI_Write(s, data);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("GUI")]
        public string[] GUI {
            get {
                return this.gUIField;
            }
            set {
                this.gUIField = value;
                this.RaisePropertyChanged("GUI");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Component")]
        public Component[] Component {
            get {
                return this.componentField;
            }
            set {
                this.componentField = value;
                this.RaisePropertyChanged("Component");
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

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
