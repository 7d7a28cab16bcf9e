namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System.Linq.Expressions;
    using System.Xml.Linq;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;

    /// <summary>
    /// A connector that feeds an input signal into the device
    /// </summary>
    public class InputConnectorBlock : InputOutputConnectorBlockBase, IInitializerBlock
    {
        private readonly BlockPort inputPort;
        private readonly BlockPort signalPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputConnectorBlock"/> class.
        /// </summary>
        public InputConnectorBlock()
        {
            this.DisplayName = "Input Connector";

            this.inputPort = this.AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddDigitalData(compareFrequency: true);
            // On this connector the input side is globally accessible. On OutputConnectorBlock it
            // is the output side.
            this.inputPort.IsGloballyAccessible = true;

            this.signalPort = this.AddPort("Signal", BlockPortDirection.Output, 1, 0.5).AddDigitalData(compareFrequency: true);
        }

        /// <summary>
        /// Gets the input port.
        /// </summary>
        public BlockPort InputPort
        {
            get { return this.inputPort; }
        }

        /// <summary>
        /// Gets the output port.
        /// </summary>
        public BlockPort SignalPort
        {
            get { return this.signalPort; }
        }

        /// <summary>
        /// Gets or sets the input signal.
        /// </summary>
        /// <value>The input signal.</value>
        public decimal InputSignal
        { 
            get
            { 
                return this.InputPort.ClockData.Frequency;
            } 

            set
            {
                this.InputPort.ClockData.Frequency = value;
                // Outputs and validation are recalculated before the change notification, so
                // listeners see the updated signal port and errors.
                this.CalculateOutputs();
                this.OnPropertyChanged(() => this.InputSignal);
            }
        }

        public void Initialize()
        {
            // The frequency is pushed through a different value and back, so it ends unchanged but
            // is still written with a changed value. For example, 0 goes to 1 and back to 0, and 5
            // goes to 0 and back to 5.
            var freq = this.inputPort.ClockData.Frequency;
            this.inputPort.ClockData.Frequency = freq == 0 ? 1 : 0;
            this.inputPort.ClockData.Frequency = freq;
        }

        /// <summary>Updates the block's output ports based on values of its input blocks and the block's own properties</summary>
        /// <remarks>This function should be tagged as an event listener with the PropertyValidatorAttribute</remarks>
        public override void CalculateOutputs()
        {
            // The output is cleared first, so the early return for a disabled block leaves it at
            // zero.
            this.signalPort.ClockData.Frequency = 0;
            
            // Errors are cleared on every pass so that a corrected value drops its earlier error.
            this.Validation.ClearErrors(() => this.InputSignal);
            
            if (!this.IsEnabled)
            {
                this.ToolTip = null;
                return;
            }

            // A negative input is only flagged. It is still copied to the output below.
            if (this.InputSignal < 0)
            {
                this.Validation.AddError(() => this.InputSignal, DortaTor.Csa.Validation.ValidationMessageCode.CannotBeNegative, "Input cannot be negative");
            }

            this.signalPort.CopyData(this.inputPort);

            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines("Input signal = {0}".FormatCurrent(this.InputSignal.ToFrequencyString(2)));
        }

        /// <summary>
        /// Saves block-specific settings
        /// </summary>
        /// <param name="info">A reference to the root node to save data to</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            base.SerializeBlockInformation(info);

            if (info != null)
            {
                info.SetAttributeValue("InputSignal", this.InputSignal);
            }
        }

        /// <summary>
        /// Loads block-specific settings
        /// </summary>
        /// <param name="info">A reference to the root node to load data from</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            base.DeserializeBlockInformation(info);

            if (info != null)
            {
                // This goes through the InputSignal setter, so loading also recalculates outputs
                // and raises a change notification.
                this.InputSignal = info.AttributeValue("InputSignal", this.InputSignal);
            }
        }
    }
}
