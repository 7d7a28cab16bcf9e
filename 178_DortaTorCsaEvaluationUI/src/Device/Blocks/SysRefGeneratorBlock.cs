using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Validation;
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using StringExtensions = DortaTor.Csa.StringExtensions;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A Sysref Generator block. This block is used to generate a scaled version of the input
    /// signal on the output. The scaling factor and bit value can be used to optimize the
    /// system's reference signal (SYSREF) to ensure that it meets the timing requirements of
    /// the receiving device.   
    /// </summary>
    public class SysrefGeneratorBlock : Block
    {
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;
        private string label = "Sysref Gen";
        private decimal scalingFactor = 2;
        private int bitValue = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SysrefGeneratorBlock"/> class.
        /// </summary>
        public SysrefGeneratorBlock()
        {
            DisplayName = "Sysref Generator";
            inputSignalPort = AddPort("Input1", BlockPortDirection.Input, 0, 0.5).AddDigitalData().RequireData<ClockData>();
            outputSignalPort = AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData().RequireData<ClockData>();
        }

        /// <inheritdoc />
        public override string BlockCategory => "Clock Components";

        /// <inheritdoc />
        public override string Description => "A Sysref Generator block";

        /// <inheritdoc />
        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        /// <inheritdoc />
        public override double DefaultWidth => (double)Application.Current.FindResource("largeBlockWidth");

        /// <inheritdoc />
        public override Type PropertiesEditorType => typeof(SysrefGeneratorPropertiesEditor);

        /// <inheritdoc />
        public override Type RuntimeEditorType => typeof(SysrefGeneratorRuntimeEditor);

        /// <summary>
        /// Gets the input signal port
        /// </summary>
        public BlockPort InputSignalPort => inputSignalPort;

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

        /// <summary>
        /// Gets or sets the scaling factor for the signal
        /// </summary>
        public decimal ScalingFactor
        {
            get
            {
                return scalingFactor;
            }

            set
            {
                scalingFactor = value;
                OnPropertyChanged("ScalingFactor");
                // Every change recomputes the output at once; validation and the division are done
                // inside DoCalculateOutputs.
                CalculateOutputs();
            }
        }

        /// <summary>
        /// Gets or sets the bit value that contains the position of the signal
        /// </summary>
        public int BitValue
        {
            get
            {
                return bitValue;
            }

            set
            {
                bitValue = value;
                OnPropertyChanged("BitValue");
                CalculateOutputs();
            }
        }

        /// <inheritdoc />
        protected override void DoCalculateOutputs()
        {
            // Old errors are cleared first, so fixing a value removes its message on the next
            // calculation.
            Validation.ClearErrors(() => ScalingFactor);
            Validation.ClearErrors(() => BitValue);
            // Zero is checked before dividing so the decimal division never throws; the output is
            // set to zero and a critical error is raised instead.
            if (ScalingFactor == 0)
            {
                Validation.AddError(() => ScalingFactor, ValidationMessageCode.Critical, "Scaling factor of zero results in a divide by zero exception");
                outputSignalPort.ClockData.Frequency = 0.0m;
            }
            else if (BitValue == 0)
            {
                Validation.AddError(() => BitValue, ValidationMessageCode.Critical, "Bit value of zero results in a divide by zero exception");
                outputSignalPort.ClockData.Frequency = 0.0m;
            }
            else
            {
                // The input is divided by the product of the factor and the bit value; 100 MHz
                // with factor 2 and bit value 4 gives 12.5 MHz. A negative factor still gives a
                // positive result.
                outputSignalPort.ClockData.Frequency = Math.Abs(inputSignalPort.ClockData.Frequency / (ScalingFactor * BitValue));
            }

            ToolTip = StringExtensions.ConcatenateWithNewLines(
                AllowableFrequencyRangeInfo,
                StringExtensions.FormatCurrent("Input signal = {0}", inputSignalPort.ClockData.Frequency.ToFrequencyString()),
                StringExtensions.FormatCurrent("Output signal = {0}", outputSignalPort.ClockData.Frequency.ToFrequencyString()));
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("ScalingFactor", ScalingFactor);
                info.SetAttributeValue("BitValue", BitValue);
                info.Add(new XElement("Label", Label));
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The current values are the fallbacks, so missing attributes keep the defaults.
                // Each setter recalculates, so the output is computed before the label is read.
                ScalingFactor = info.AttributeValue("ScalingFactor", ScalingFactor);
                BitValue = info.AttributeValue("BitValue", BitValue);
                // First throws when there is no Label element, so saved data must always contain
                // one.
                Label = info.Descendants("Label").First().Value;
            }
        }
    }
}
