/*
 * Models a retiming flip-flop with a data input, a clock input and one output, all requiring clock
 * data. When enabled, the calculation copies the absolute value of the data input's frequency to
 * the output and lists all three frequencies in the tooltip. The clock input is shown there but
 * never affects the result. When disabled, the output frequency is forced to zero, and only the
 * label is persisted.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using StringExtensions = DortaTor.Csa.StringExtensions;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A Retiming Flip-flop device block. This block is used to transfer clock signals through a retiming 
    /// flip-flop device from the <see cref="InputSignalPort"/> to the <see cref="OutputSignalPort"/>. 
    /// </summary>
    public class RetimingFlipFlopBlock : Block
    {
        private readonly BlockPort inputSignalPort;
        /// <summary>
        /// Backs ReferencePort but holds the port named ClockInput, at the lower left (Y = 0.75),
        /// and it is only read for the tooltip.
        /// </summary>
        private readonly BlockPort inputReferencePort;
        private readonly BlockPort outputSignalPort;
        private string label = " D     Q";

        /// <summary>
        /// Initializes a new instance of the <see cref="RetimingFlipFlopBlock"/> class.
        /// </summary>
        public RetimingFlipFlopBlock()
        {
            DisplayName = "Retiming Flip-Flop";
            // The port named InputReference is stored as the signal input, and the output is
            // placed at the same height, Y = 0.25, so data passes straight across the block.
            inputSignalPort = AddPort("InputReference", BlockPortDirection.Input, 0, 0.25).AddDigitalData().RequireData<ClockData>();
            inputReferencePort = AddPort("ClockInput", BlockPortDirection.Input, 0, 0.75).AddDigitalData().RequireData<ClockData>();
            outputSignalPort = AddPort("OutputReference", BlockPortDirection.Output, 1, 0.25).AddDigitalData().RequireData<ClockData>();
        }

        /// <inheritdoc />
        public override string BlockCategory => "Clock Components";

        /// <inheritdoc />
        public override string Description => "A retiming flip-flop block";

        /// <inheritdoc />
        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        /// <inheritdoc />
        public override double DefaultWidth => (double)Application.Current.FindResource("mediumBlockWidth");

        /// <inheritdoc />
        public override Type PropertiesEditorType => typeof(RetimingFlipFlopPropertiesEditor);

        /// <inheritdoc />
        public override Type RuntimeEditorType => null;

        /// <summary>
        /// Gets the input signal port
        /// </summary>
        public BlockPort InputSignalPort => inputSignalPort;

        /// <summary>
        /// Gets the input reference port
        /// </summary>
        public BlockPort ReferencePort => inputReferencePort;

        /// <summary>
        /// Gets the output signal port
        /// </summary>
        public BlockPort OutputSignalPort => outputSignalPort;

        /// <summary>
        /// Gets or sets the label
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <inheritdoc />
        protected override void DoCalculateOutputs()
        {
            ToolTip = StringExtensions.ConcatenateWithNewLines(
                AllowableFrequencyRangeInfo);
            // The tooltip already holds the allowable range before this check, so a disabled block
            // still shows it while its output reads 0.
            if (!IsEnabled)
            {
                outputSignalPort.ClockData.Frequency = 0.0m;
                return;
            }

            // For an input of 100 MHz the output is 100 MHz; a negative frequency would come out
            // positive.
            outputSignalPort.ClockData.Frequency = Math.Abs(inputSignalPort.ClockData.Frequency);
            ToolTip = StringExtensions.ConcatenateWithNewLines(ToolTip,
                StringExtensions.FormatCurrent("Input reference = {0}", inputSignalPort.ClockData.Frequency.ToFrequencyString()),
                StringExtensions.FormatCurrent("Clock input = {0}", inputReferencePort.ClockData.Frequency.ToFrequencyString()),
                StringExtensions.FormatCurrent("Output reference = {0}", outputSignalPort.ClockData.Frequency.ToFrequencyString()));
            // Raised after every enabled pass so bindings on the three port properties refresh
            // their displayed data; a disabled pass returns before this point.
            OnPropertyChanged("InputSignalPort");
            OnPropertyChanged("ReferencePort");
            OnPropertyChanged("OutputSignalPort");
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Only the label is written, so nothing else about the block is stored in its info
                // element.
                info.Add(new XElement("Label", Label));
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // First throws InvalidOperationException if the info element has no Label
                // descendant.
                Label = info.Descendants("Label").First().Value;
            }
        }
    }
}
