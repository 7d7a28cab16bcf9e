namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;
    using Evaluation.Devices;
    using UI.Device.Editors;
    using static DortaTor.Csa.NumericStringExtensions;
    using static DortaTor.Csa.XmlExtensions;
    using static DortaTor.Csa.StringExtensions;


    /// <summary>
    /// Complex to Real Converter Block
    /// </summary>
    public class ComplexToRealConverterBlock : Block
    {
        /// <summary>
        /// The first input signal port
        /// </summary>
        private readonly BlockPort inputSignalPort1;

        /// <summary>
        /// The second input signal port
        /// </summary>
        private readonly BlockPort inputSignalPort2;

        /// <summary>
        /// The output signal port
        /// </summary>
        private readonly BlockPort outputSignalPort;

        /// <summary>
        /// The mixer frequency property
        /// </summary>
        private readonly BlockProperty<decimal> mixerFrequencyProperty;


        /// <summary>
        /// The tolerance
        /// </summary>
        private decimal tolerance;

        /// <summary>
        /// The label
        /// </summary>
        private string label = "Complex To Real Converter";

        /// <summary>
        /// Initializes a new instance of the <see cref="ComplexToRealConverterBlock" /> class.
        /// </summary>
        public ComplexToRealConverterBlock()
        {
            this.DisplayName = "Complex To Real Converter Block";
            this.inputSignalPort1 = this.AddPort("Input1", BlockPortDirection.Input, 0.0, 0.25).AddDigitalData(true);
            this.inputSignalPort2 = this.AddPort("Input2", BlockPortDirection.Input, 0.0, 0.75).AddDigitalData(true);
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1.0, 0.50).AddDigitalData(true);
            // The mixer frequency defaults to zero.
            this.mixerFrequencyProperty = this.AddProperty<decimal>("MixerFrequencyProperty", decimal.Zero);
        }

        #region Properties

        /// <summary>
        /// Gets the block category name.
        /// </summary>
        public override string BlockCategory => "Signal Processing Components";

        /// <summary>
        /// Gets the block category description.
        /// </summary>
        public override string Description => "A Complex To Real Converter block";

        /// <summary>
        /// Gets the default height.
        /// </summary>
        public override double DefaultHeight => (double)Application.Current.FindResource("largeBlockHeight");

        /// <summary>
        /// Gets the default width.
        /// </summary>
        public override double DefaultWidth => (double)Application.Current.FindResource("largeBlockWidth");

        /// <summary>
        /// Gets the editor type. Can return null.
        /// </summary>
        /// <value>The type of the properties editor.</value>
        public override Type PropertiesEditorType => typeof(ComplexToRealConverterPropertiesEditor);

        /// <summary>
        /// Gets the editor type. Can return null.
        /// </summary>
        public override Type RuntimeEditorType => null;

        /// <summary>
        /// Gets the input port 1.
        /// </summary>
        public BlockPort InputSignalPort1 => this.inputSignalPort1;

        /// <summary>
        /// Gets the input port 2.
        /// </summary>
        public BlockPort InputSignalPort2 => this.inputSignalPort2;

        /// <summary>
        /// Gets the output port.
        /// </summary>
        public BlockPort OutputSignalPort => this.outputSignalPort;

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label
        {
            get => this.label;
            set { this.label = value; this.OnPropertyChanged(nameof(this.Label)); }
        }

        /// <summary>
        /// Gets or sets the tolerance.
        /// </summary>
        /// <value>The tolerance.</value>
        public decimal Tolerance
        {
            get => this.tolerance;
            // Negative values are stored as their magnitude, for example -0.2 becomes 0.2. Outputs
            // are recalculated before the change is announced.
            set { this.tolerance = Math.Abs(value); this.CalculateOutputs(); this.OnPropertyChanged(nameof(this.Tolerance)); }
        }

        /// <summary>
        /// Gets the mixer frequency property.
        /// </summary>
        public BlockProperty<decimal> MixerFrequencyProperty => this.mixerFrequencyProperty;

        #endregion

        #region Methods

        /// <summary>
        /// Calculate output signal data.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            // When the block is disabled, only the tooltip is cleared, and the output port keeps
            // its last values.
            if (!this.IsEnabled)
            {
                this.ToolTip = null;
                return;
            }

            // The output clock always follows Input1. Input2 is not read in this calculation.
            this.outputSignalPort.ClockData.Frequency = this.inputSignalPort1.ClockData.Frequency;
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines("Output signal = {0}".FormatCurrent(this.outputSignalPort.ClockData.Frequency.ToFrequencyString(2)));

            // The centre frequency is reset from Input1 on every pass, so the mixer offset is
            // added once instead of piling up over repeated calls.
            this.outputSignalPort.SignalData.CenterFrequency = this.inputSignalPort1.SignalData.CenterFrequency;
            if (this.MixerFrequencyProperty.HasBinding)
            {
                // The offset applies only when the mixer property is bound. For example, 100 MHz
                // from Input1 plus a bound 5 MHz gives 105 MHz, and unbound it stays 100 MHz.
                this.outputSignalPort.SignalData.CenterFrequency += this.MixerFrequencyProperty.Data;
                this.ToolTip = this.ToolTip.ConcatenateWithNewLines("Center frequency = {0}".FormatCurrent(this.outputSignalPort.SignalData.CenterFrequency.ToFrequencyString(2)));
            }

            // All three ports are announced after each calculation so that bindings to their data
            // refresh.
            this.OnPropertyChanged(nameof(this.InputSignalPort1));
            this.OnPropertyChanged(nameof(this.InputSignalPort2));
            this.OnPropertyChanged(nameof(this.OutputSignalPort));
        }

        /// <summary>
        /// Serialize the extra information in the block.
        /// </summary>
        /// <param name="info">The XML element representing the block.</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            // Only tolerance and label are written here, and the base implementation is not
            // called.
            if (info != null)
            {
                info.SetAttributeValue("Tolerance", this.Tolerance);
                info.Add(new XElement("Label", this.Label));
            }
        }

        /// <summary>
        /// Deserialize the extra information in the block.
        /// </summary>
        /// <param name="info">The XML element representing the block.</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The current tolerance is the default when the attribute is missing. Assigning
                // through the property applies the same Abs and recalculation as a user edit.
                this.Tolerance = info.AttributeValue("Tolerance", this.Tolerance);
                // First throws if there is no Label element, and Descendants searches the whole
                // block element, not only its direct children.
                this.Label = info.Descendants("Label").First().Value;
            }
        }

        #endregion
    }
}
