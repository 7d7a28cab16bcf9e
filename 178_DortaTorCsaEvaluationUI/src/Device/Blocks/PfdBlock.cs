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
    /// The PFD device block. This block is used to analyze the differential between two 
    /// clock signals on the <see cref="InputSignalPort"/> and <see cref="ReferencePort"/>. 
    /// This block is useful for quickly determining if two clock signals are operating 
    /// within tolerance, as specified by the <see cref="Tolerance"/> property. This block 
    /// does not perform phase analysis of the two signals, the clock signals are evaluated 
    /// as they appear on the ports.  
    /// </summary>
    public class PfdBlock : Block
    {
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort inputReferencePort;
        private readonly BlockPort outputSignalPort;
        private decimal tolerance;
        private string label = "PFD";

        /// <summary>
        /// Initializes a new instance of the <see cref="PfdBlock"/> class.
        /// </summary>
        public PfdBlock()
        {
            DisplayName = "PFD Block";
            inputSignalPort = AddPort("Input1", BlockPortDirection.Input, 0, 0.25).AddDigitalData().RequireData<ClockData>();
            inputReferencePort = AddPort("Input2", BlockPortDirection.Input, 0, 0.75).AddDigitalData().RequireData<ClockData>();
            outputSignalPort = AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData().RequireData<ClockData>();
        }

        /// <inheritdoc />
        public override string BlockCategory => "Clock Components";

        /// <inheritdoc />
        public override string Description => "A PFD block";

        /// <inheritdoc />
        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        /// <inheritdoc />
        public override double DefaultWidth => (double)Application.Current.FindResource("mediumBlockWidth");

        /// <inheritdoc />
        public override Type PropertiesEditorType => typeof(PfdPropertiesEditor);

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

        /// <summary>
        /// Gets or sets the tolerance required between the two signals
        /// </summary>
        public decimal Tolerance
        {
            get
            {
                return tolerance;
            }

            set
            {
                // Only the magnitude is stored, so -5 is kept as 5 and the check below always
                // compares against a non-negative limit.
                tolerance = Math.Abs(value);
                // The output is recalculated before the change notification, so listeners see the
                // updated validation state.
                CalculateOutputs();
                OnPropertyChanged("Tolerance");
            }
        }

        /// <inheritdoc />
        protected override void DoCalculateOutputs()
        {
            ToolTip = StringExtensions.ConcatenateWithNewLines(AllowableFrequencyRangeInfo);
            // Errors are cleared before the enabled check, so a disabled block never shows a
            // tolerance error.
            Validation.ClearErrors(() => Tolerance);
            if (!IsEnabled)
            {
                outputSignalPort.ClockData.Frequency = 0.0m;
                return;
            }

            // The output is the absolute frequency difference; 100 MHz against 99.9 MHz gives 0.1
            // MHz, in the same units as the tolerance.
            outputSignalPort.ClockData.Frequency = Math.Abs(inputSignalPort.ClockData.Frequency - inputReferencePort.ClockData.Frequency);
            ToolTip = StringExtensions.ConcatenateWithNewLines(ToolTip,
                StringExtensions.FormatCurrent("Input signal = {0}", inputSignalPort.ClockData.Frequency.ToFrequencyString()),
                StringExtensions.FormatCurrent("Reference signal = {0}", inputReferencePort.ClockData.Frequency.ToFrequencyString()),
                StringExtensions.FormatCurrent("Output signal = {0}", outputSignalPort.ClockData.Frequency.ToFrequencyString()));
            // The comparison is strict, so a difference equal to the tolerance passes. With the
            // default tolerance of zero, any difference is an error.
            if (outputSignalPort.ClockData.Frequency > tolerance)
            {
                Validation.AddError(() => Tolerance, ValidationMessageCode.Critical, "Signal differential is out of tolerance");
            }
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue(nameof(Tolerance), Tolerance);
                info.Add(new XElement("Label", Label));
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The current tolerance is the fallback, and the setter recalculates and validates
                // as soon as the value is loaded.
                Tolerance = info.AttributeValue(nameof(Tolerance), Tolerance);
                // First throws when there is no Label element, so saved data must always contain
                // one.
                Label = info.Descendants("Label").First().Value;
            }
        }
    }
}
