using System;
using System.Xml.Serialization;


namespace DortaTor.HSC.SPI.Backend
{
   
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "BoardSchema")]
    public class SPI_Settings : object, System.ComponentModel.INotifyPropertyChanged {
    
        private IdleStates clockPolarityField;

        private TransmitClocks transmitClockField;

        private InputSamplingTimes inputSamplingTimeField;

        private WireCounts wireCountField;

        private double clockFrequencyField;

        private int chipSelectField;

        public SPI_Settings() {
            this.clockPolarityField = IdleStates.IdleLow;
            this.transmitClockField = TransmitClocks.ActiveToIdle;
            this.inputSamplingTimeField = InputSamplingTimes.MiddleOfOutputTime;
            this.wireCountField = WireCounts.FourWire;
            this.clockFrequencyField = 1000000;
        }

        public IdleStates ClockPolarity {
            get {
                return this.clockPolarityField;
            }
            set {
                this.clockPolarityField = value;
                this.RaisePropertyChanged("ClockPolarity");
            }
        }

        public TransmitClocks TransmitClock {
            get {
                return this.transmitClockField;
            }
            set {
                this.transmitClockField = value;
                this.RaisePropertyChanged("TransmitClock");
            }
        }

        public InputSamplingTimes InputSamplingTime {
            get {
                return this.inputSamplingTimeField;
            }
            set {
                this.inputSamplingTimeField = value;
                this.RaisePropertyChanged("InputSamplingTime");
            }
        }

        public WireCounts WireCount {
            get {
                return this.wireCountField;
            }
            set {
                this.wireCountField = value;
                this.RaisePropertyChanged("WireCount");
            }
        }

        public double ClockFrequency {
            get {
                return this.clockFrequencyField;
            }
            set {
                this.clockFrequencyField = value;
                this.RaisePropertyChanged("ClockFrequency");
            }
        }

        public int ChipSelect {
            get {
                return this.chipSelectField;
            }
            set {
                this.chipSelectField = value;
                this.RaisePropertyChanged("ChipSelect");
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
