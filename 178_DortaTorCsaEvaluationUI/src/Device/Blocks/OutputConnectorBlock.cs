namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System.Linq.Expressions;
    using DortaTor.Csa.Evaluation.Devices;

    /// <summary>
    /// A connector that passes a signal out of the device
    /// </summary>
    public class OutputConnectorBlock : InputOutputConnectorBlockBase
    {
        private readonly BlockPort outputPort;
        private readonly BlockPort signalPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputConnectorBlock"/> class.
        /// </summary>
        public OutputConnectorBlock()
        {
            this.DisplayName = "Output Connector";

            this.signalPort = this.AddPort("SignalPort", BlockPortDirection.Input, 0, 0.5).AddDigitalData(compareFrequency: true);
            this.outputPort = this.AddPort("OutputPort", BlockPortDirection.Output, 1, 0.5).AddDigitalData(compareFrequency: true);

            // Here the output side is globally accessible, mirroring InputConnectorBlock, where it
            // is the input side.
            this.outputPort.IsGloballyAccessible = true;
        }

        /// <summary>
        /// Gets the output port.
        /// </summary>
        public BlockPort OutputPort
        {
            get { return this.outputPort; }
        }

        /// <summary>
        /// Gets the signal port.
        /// </summary>
        public BlockPort SignalPort
        {
            get { return this.signalPort; }
        }

        /// <summary>
        /// Gets the output signal.
        /// </summary>
        /// <value>The output signal.</value>
        public decimal OutputSignal
        {
            get
            {
                return this.OutputPort.ClockData.Frequency;
            }
        }

        /// <summary>Updates the block's output ports based on values of its input blocks and the block's own properties</summary>
        /// <remarks>This function should be tagged as an event listener with the PropertyValidatorAttribute</remarks>
        public override void CalculateOutputs()
        {
            // When enabled, the output mirrors the input frequency. When disabled, it is zero.
            this.outputPort.ClockData.Frequency = this.IsEnabled ? signalPort.ClockData.Frequency : 0;

            // These notifications are raised for both ports because only their frequency data
            // changed, not the port references.
            this.OnPropertyChanged(() => this.SignalPort);
            this.OnPropertyChanged(() => this.OutputPort);

            // This runs after the output is set, so the tooltip shows the value just computed,
            // which is zero when disabled.
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines("Output signal = {0}".FormatCurrent(this.OutputSignal.ToFrequencyString(2)));
        }
    }
}
