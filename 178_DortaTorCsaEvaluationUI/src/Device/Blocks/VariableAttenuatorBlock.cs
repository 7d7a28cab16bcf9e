/*
 * A three-port signal block that copies the clock frequency from Input1 to Output and reports both
 * values in its tooltip. Input2 is created with a clock-data requirement, but the calculation
 * never reads it. Frequency validation checks Input1 against the inherited MinFrequency and
 * MaxFrequency bounds.
 */
using System;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class VariableAttenuatorBlock : Block
    {
        private readonly BlockPort inputPort;
        private readonly BlockPort outputPort;

        public VariableAttenuatorBlock()
        {
            this.DisplayName = "Variable Attenuator";

            // Port positions are fractions of the block size: Input2 sits at (0.18, 0.82), and
            // after x changes to 0.02, Input1 sits at (0.02, 0.5) and Output at (0.98, 0.5).
            var x = 0.18;

            // Not kept in a field, so only the port list refers to this port.
            this.AddPort("Input2", BlockPortDirection.Input, x, 1 - x).AddDigitalData().RequireData<ClockData>();

            x = 0.02;
            inputPort = this.AddPort("Input1", BlockPortDirection.Input, x, 0.5).AddDigitalData().RequireData<ClockData>();
            outputPort = this.AddPort("Output", BlockPortDirection.Output, 1 - x, 0.5).AddDigitalData().RequireData<ClockData>();
        }

        public override string BlockCategory => "Signal Processing Components";

        public override string Description => "A variable attenuator block";

        public override double DefaultHeight => 30;

        public override double DefaultWidth => 30;

        public override Type PropertiesEditorType => typeof(GenericPropertiesEditor);

        public override Type RuntimeEditorType => null;

        protected override void DoCalculateOutputs()
        {
            outputPort.ClockData.Frequency = inputPort.ClockData.Frequency;

            // The frequency range text comes first, followed by the input and output frequencies
            // on separate lines, each shown with 2 decimal places.
            ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(inputPort.ClockData.Frequency.ToFrequencyString(2)),
                "Output signal = {0}".FormatCurrent(outputPort.ClockData.Frequency.ToFrequencyString(2)));
        }

        protected override void DoValidateFrequencyRange()
        {
            var x = inputPort.ClockData.Frequency;

            // Errors from the previous check are removed first, so a frequency that is back in
            // range clears them.
            this.Validation.ClearErrors(this, "Frequency Range");

            // The two checks are independent, so if the inherited bounds were inverted, both
            // errors could be added together.
            if (x < MinFrequency)
            {
                var message = "Minimum frequency for the clock is " + MinFrequency.ToFrequencyString(2);
                this.Validation.AddError(this, "Frequency Range", ValidationMessageCode.DesignTimePropertyValidation, message);
            }

            if (x > MaxFrequency)
            {
                var message = "Maximum frequency for the clock is " + MaxFrequency.ToFrequencyString(2);
                this.Validation.AddError(this, "Frequency Range", ValidationMessageCode.DesignTimePropertyValidation, message);
            }
        }
    }
}
