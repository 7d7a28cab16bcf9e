/*
 * Scales a clock signal's frequency by a configurable decimal factor. The constructor creates a
 * digital input port and a digital output port, both requiring clock data, and a factor property
 * that defaults to 2. When outputs are calculated, the output frequency becomes the input
 * frequency times the factor, or zero when the block is disabled, and the tooltip is rebuilt. Size
 * comes from application resources, and settings are edited through MultiplierPropertiesEditor.
 */
using System;
using System.Windows;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public class MultiplierBlock : EditModeOnClickBlockBase
    {
        private readonly BlockProperty<decimal> valueProperty;
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;

        public MultiplierBlock()
            : base()
        {
            DisplayName = "Multiplier";

            this.inputSignalPort = this.AddPort("Input", BlockPortDirection.InputFromLeft, 0, .5).AddDigitalData().RequireData<ClockData>();
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.OutputFromRight, 1, .5).AddDigitalData().RequireData<ClockData>();

            // With the default factor of 2, an input frequency of 50 gives an output frequency of
            // 100.
            this.valueProperty = this.AddProperty("ValueProperty", 2m);
        }

        public override string BlockCategory
        {
            get { return "Common Blocks"; }
        }

        public override string Description
        {
            get { return "A block that multiplies an input signal"; }
        }

        public override double DefaultHeight
        {
            // The cast assumes the resource exists and holds a double; it is looked up again on
            // every read, as is the width below.
            get { return (double)Application.Current.FindResource("smallBlockHeight"); }
        }

        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("mediumBlockWidth"); }
        }

        public override Type PropertiesEditorType
        {
            get { return typeof(MultiplierPropertiesEditor); }
        }

        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        public BlockProperty<decimal> ValueProperty
        {
            get { return this.valueProperty; }
        }

        public BlockPort InputSignalPort
        {
            get { return this.inputSignalPort; }
        }

        public BlockPort OutputSignalPort
        {
            get { return this.outputSignalPort; }
        }

        protected override void DoCalculateOutputs()
        {
            // A disabled block forces the output to zero and clears the tooltip, ignoring the
            // factor.
            if (this.IsEnabled == false)
            {
                this.outputSignalPort.ClockData.Frequency = decimal.Zero;
                this.ToolTip = null;
                return;
            }
            // A zero factor skips the multiply and sets the output frequency to zero directly.
            if (this.valueProperty.ExtendedData != decimal.Zero)
            {
                this.outputSignalPort.ClockData.Frequency = this.inputSignalPort.ClockData.Frequency * this.valueProperty.ExtendedData;
            }
            else
            {
                this.outputSignalPort.ClockData.Frequency = decimal.Zero;
            }

            // Runs after the output is set, so the tooltip shows the new output frequency next to
            // the input, both formatted with the argument 2.
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines("Input signal = {0}".FormatCurrent(this.InputSignalPort.ClockData.Frequency.ToFrequencyString(2)), "Output signal = {0}".FormatCurrent(this.OutputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
        }
    }
}
