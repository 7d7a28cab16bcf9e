namespace DortaTor.Csa.Evaluation.UI.Device.Blocks  
{
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;
    using System;
    using System.Windows;
    using System.Xml.Serialization;

    /// <summary>Represents the variable clock source block</summary>
    public class VariableClockSource : CustomOnClickBlockBase, IInitializerBlock
    {
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;
        private readonly BlockPort clockValuePort;

        private readonly BlockProperty<int> chargePumpModeProperty;
        private readonly BlockProperty<bool> issueCalibrationProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableClockSource"/> class.
        /// </summary>
        public VariableClockSource()
        {
            this.DisplayName = "Variable Clock";

            //// left hand side border at 0.0, right side at 1.0
            //// top border at 0.0, bottom border at 1.0
            //// (0, 0) is top-left block corner, (1, 1) is bottom-right block corner
            //// type clock, because the output represents a signal/synthesizer output
            this.inputSignalPort = this.AddPort("Input", BlockPortDirection.North, 0.0, 0.5).AddDigitalData(false).RequireData<ClockData>();
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.South, 1.0, 0.5).AddDigitalData(false).RequireData<ClockData>();
            this.clockValuePort = this.AddPort("ClockValue", BlockPortDirection.North, 0.5, 0.5).AddDigitalData(false).RequireData<ClockData>();
            // The charge pump mode starts at 1 and issue-calibration starts false; the property
            // names come from nameof, so renaming the accessors changes the stored names.
            this.chargePumpModeProperty = this.AddProperty(nameof(this.ChargePumpModeProperty), 1);
            this.issueCalibrationProperty = this.AddProperty(nameof(this.IssueCalibrationProperty), false);
        }

        /// <summary>
        /// Gets the block category
        /// </summary>
        public override string BlockCategory
        {
            get { return "Clock Components"; }
        }

        /// <summary>
        /// Gets a short description about the block
        /// </summary>
        public override string Description
        {
            get { return "A block that generates an output clock frequency equal to a given clock input frequency value."; }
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
            get { return (double)Application.Current.FindResource("mediumBlockWidth"); }
        }

        /// <summary>
        /// Gets properties editor user control
        /// </summary>
        [XmlIgnore]
        public override Type PropertiesEditorType
        {
            get { return typeof(VariableClockSourcePropertiesEditor); }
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

        /// <summary>
        /// Gets the ChargePumpModeProperty
        /// </summary>
        [XmlIgnore]
        public BlockProperty<int> ChargePumpModeProperty
        {
            get
            {
                return this.chargePumpModeProperty;
            }
        }

        /// <summary>
        /// Gets the IssueCalibrationProperty
        /// </summary>
        public BlockProperty<bool> IssueCalibrationProperty
        {
            get
            {
                return this.issueCalibrationProperty;
            }
        }

        #region IInitializerBlock Members

        /// <summary>
        /// Performs a block initialization
        /// </summary>
        public void Initialize()
        {
            //// initialize output clock frequency output
            this.outputSignalPort.ClockData.Frequency = 0;

            // The output is zeroed before the first calculation, so a disabled block starts at 0
            // and an enabled one takes the ClockValue frequency.
            this.CalculateOutputs();
        }

        /// <summary>
        /// runtime handles click behavior
        /// </summary>
        public override void RuntimeClicked(bool isDoubleClick)
        {
            // A click only calibrates when the property is bound to a device parameter; otherwise
            // nothing happens and the outputs are not recalculated.
            if (this.issueCalibrationProperty.BindToDeviceParameter != null)
            {
                // Setting true and then false right away acts as a pulse: each assignment is a
                // separate write, and the property is left false so the next click can pulse
                // again.
                this.issueCalibrationProperty.Data = true;
                this.issueCalibrationProperty.Data = false;
                this.CalculateOutputs();
            }
        }
        #endregion IInitializerBlock Members

        #region CustomOnClickBlockBase methods
        /// <summary>
        /// Calculates the output wave form shape
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            // A disabled block reports zero frequency and clears its tooltip, so downstream blocks
            // see no clock from it.
            if (!this.IsEnabled)
            {
                this.outputSignalPort.ClockData.Frequency = 0;
                this.ToolTip = null;
                return;
            }

            // The output follows the ClockValue port, not the Input port, so the Input frequency
            // only appears in the tooltip and never reaches the output.
            this.outputSignalPort.ClockData.Frequency = this.clockValuePort.ClockData.Frequency;

            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(this.InputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
                "Output signal = {0}".FormatCurrent(this.OutputSignalPort.ClockData.Frequency.ToFrequencyString(2)));

            if (this.issueCalibrationProperty.HasBinding)
            {
                // The separator is added only when the range and signal text is non-empty, so the
                // tooltip never starts with blank lines.
                this.ToolTip += (string.IsNullOrEmpty(this.ToolTip) ? string.Empty : "\r\n\n") + "Click to issue calibration.";
            }
        }

        /// <summary>
        /// Performs frequency range validation
        /// </summary>
        protected override void DoValidateFrequencyRange()
        {
            // Validation checks the ClockValue frequency, which is the same value copied to the
            // output, so the range error matches what the block drives.
            var outputFrequency = this.clockValuePort.ClockData.Frequency;

            // Errors are cleared first so a value back in range drops earlier messages, and the
            // Frequency Range key groups all messages from this check.
            this.Validation.ClearErrors(this, "Frequency Range");
            // The bounds are inclusive: a value equal to MinFrequency or MaxFrequency raises no
            // error.
            if (outputFrequency < this.MinFrequency)
            {
                var message = "Minimum frequency for the clock is " + this.MinFrequency.ToFrequencyString(2);
                this.Validation.AddError(this, "Frequency Range", DortaTor.Csa.Validation.ValidationMessageCode.DeviceValueOutOfRange, message);
            }

            if (outputFrequency > this.MaxFrequency)
            {
                var message = "Maximum frequency for the clock is " + this.MaxFrequency.ToFrequencyString(2);
                this.Validation.AddError(this, "Frequency Range", DortaTor.Csa.Validation.ValidationMessageCode.DeviceValueOutOfRange, message);
            }
        }
        #endregion CustomOnClickBlockBase methods
    }
}
