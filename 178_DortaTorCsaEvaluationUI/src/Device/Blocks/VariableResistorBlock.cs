namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;
    using System;
    using System.Windows;
    using System.Xml.Serialization;

    /// <summary>
    /// A block that copies its input frequency to its output unchanged; the resistance value is
    /// stored but not used in the calculation.
    /// </summary>
    public class VariableResistorBlock : EditModeOnClickBlockBase
    {
        private readonly BlockProperty<decimal> valueProperty;
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;
        public VariableResistorBlock() : base()
        {
            this.DisplayName = "Variable Resistor";
            //// create ports through AddPort method
            this.inputSignalPort = this.AddPort("Input", BlockPortDirection.North, 0.0, 0.5).AddDigitalData(true);
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.South, 1.0, 0.5).AddDigitalData(true);

            // The default resistance is 1e4, that is 10000, converted from double to decimal.
            this.valueProperty = this.AddProperty(nameof(this.ValueProperty), new System.Decimal(1e4));
        }
        /// <summary>
        /// Gets the block category
        /// </summary>
        public override string BlockCategory
        {
            get
            {
                return "Common Blocks";
            }
        }

        /// <summary>
        /// Gets a short description about the block
        /// </summary>
        public override string Description
        {
            get { return "Resister with changable resistance value."; }
        }

        /// <summary>
        /// Gets the default block height
        /// </summary>
        public override double DefaultHeight
        {
            get { return (double)Application.Current.FindResource("mediumBlockHeight"); }
        }

        /// <summary>
        /// Gets the default block width
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("largeBlockWidth"); }
        }

        /// <summary>
        /// Gets properties editor user control
        /// </summary>
        [XmlIgnore]
        public override Type PropertiesEditorType
        {
            get { return typeof(VariableResistorPropertiesEditor); }
        }

        /// <summary>
        /// Gets runtime editor user control
        /// </summary>
        [XmlIgnore]
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the ValueProperty
        /// </summary>
        public BlockProperty<System.Decimal> ValueProperty
        {
            get
            {
                return this.valueProperty;
            }
        }

        /// <summary>
        /// Gets the InputSignalPort
        /// </summary>
        public BlockPort InputSignalPort
        {
            get
            {
                return this.inputSignalPort;
            }
        }

        /// <summary>
        /// Gets the OutputSignalPort
        /// </summary>
        public BlockPort OutputSignalPort
        {
            get
            {
                return this.outputSignalPort;
            }
        }

        protected override void DoCalculateOutputs()
        {
                // The output always equals the input frequency, whatever the resistance value or
                // enabled state.
                this.outputSignalPort.ClockData.Frequency = this.inputSignalPort.ClockData.Frequency;
        }
    }
}
