using System;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that allows the user to specify an interpolation configuration.
    /// </summary>
    public class InterpolationBlock : EditModeOnClickBlockBase
    {
        private readonly BlockProperty<decimal> valueProperty;
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="InterpolationBlock"/> class.
        /// </summary>
        public InterpolationBlock()
        {
            this.DisplayName = "Interpolation Block";

            this.inputSignalPort = this.AddPort("Input", BlockPortDirection.Input, 0.0, 0.5);
            // The port accepts only clock data, since the output frequency is derived from
            // ClockData.Frequency.
            this.inputSignalPort.AddDigitalData(false).RequireData<ClockData>();

            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1.0, 0.5);
            this.outputSignalPort.AddDigitalData(false).RequireData<ClockData>();

            // The interpolation factor defaults to 2.
            this.valueProperty = this.AddProperty("ValueProperty", 2m);
        }

        /// <summary>
        /// Gets the block category.
        /// </summary>
        /// <value>The block category.</value>
        public override string BlockCategory
        {
            get { return "Signal Processing Components"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get { return "A block that interpolates an input signal"; }
        }

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight
        {
            get { return (double)System.Windows.Application.Current.FindResource("smallBlockHeight"); }
        }

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth
        {
            get { return (double)System.Windows.Application.Current.FindResource("mediumBlockWidth"); }
        }

        /// <summary>
        /// Gets the properties editor type.
        /// </summary>
        /// <value>The properties editor type.</value>
        public override Type PropertiesEditorType
        {
            get { return typeof(InterpolationPropertiesEditor); }
        }

        /// <summary>
        /// Gets the runtime editor type.
        /// </summary>
        /// <value>The runtime editor type.</value>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the value property.
        /// </summary>
        public BlockProperty<decimal> ValueProperty
        {
            get { return this.valueProperty; }
        }

        /// <summary>
        /// Gets the first input port.
        /// </summary>
        public BlockPort InputSignalPort
        {
            get
            {
                return this.inputSignalPort;
            }
        }

        /// <summary>
        /// Gets the output port.
        /// </summary>
        public BlockPort OutputSignalPort
        {
            get
            {
                return this.outputSignalPort;
            }
        }

        /// <summary>
        /// Does the calculate outputs.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            if (!this.IsEnabled)
            {
                this.outputSignalPort.ClockData.Frequency = 0; // Disabled blocks cannot process frequencies.
                this.ToolTip = "Block is disabled";
                return;
            }

            // Input data is copied before the frequency is set. Reversing the two steps would
            // overwrite the scaled frequency with the input frequency.
            this.outputSignalPort.CopyData(this.inputSignalPort);
            // The frequency is multiplied by the factor. For example, 100,000,000 with factor 2
            // gives 200,000,000.
            this.outputSignalPort.ClockData.Frequency = this.inputSignalPort.ClockData.Frequency * this.valueProperty.ExtendedData;

            // The tooltip lists the allowable range info, then the input and output frequencies.
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(this.InputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
                "Output signal = {0}".FormatCurrent(this.OutputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
        }
    }

    /// <summary>
    /// A block that allows the user to specify a decimation configuration.
    /// </summary>
    public class DecimationBlock : EditModeOnClickBlockBase
    {
        private readonly BlockProperty<decimal> valueProperty;
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputSignalPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="DecimationBlock"/> class.
        /// </summary>
        public DecimationBlock()
        {
            this.DisplayName = "Decimation Block";

            this.inputSignalPort = this.AddPort("Input", BlockPortDirection.Input, 0.0, 0.5);
            // The port accepts only clock data, since the output frequency is derived from
            // ClockData.Frequency.
            this.inputSignalPort.AddDigitalData(false).RequireData<ClockData>();

            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1.0, 0.5);
            this.outputSignalPort.AddDigitalData(false).RequireData<ClockData>();

            // The decimation factor defaults to 2.
            this.valueProperty = this.AddProperty("ValueProperty", 2m);
        }

        /// <summary>
        /// Gets the block category.
        /// </summary>
        /// <value>The block category.</value>
        public override string BlockCategory
        {
            get { return "Signal Processing Components"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get { return "A block that decimates an input signal"; }
        }

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight
        {
            get { return (double)System.Windows.Application.Current.FindResource("smallBlockHeight"); }
        }

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth
        {
            get { return (double)System.Windows.Application.Current.FindResource("mediumBlockWidth"); }
        }

        /// <summary>
        /// Gets the properties editor type.
        /// </summary>
        /// <value>The properties editor type.</value>
        public override Type PropertiesEditorType
        {
            get { return typeof(DecimationPropertiesEditor); }
        }

        /// <summary>
        /// Gets the runtime editor type.
        /// </summary>
        /// <value>The runtime editor type.</value>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the value property.
        /// </summary>
        public BlockProperty<decimal> ValueProperty
        {
            get { return this.valueProperty; }
        }

        /// <summary>
        /// Gets the first input port.
        /// </summary>
        public BlockPort InputSignalPort
        {
            get
            {
                return this.inputSignalPort;
            }
        }

        /// <summary>
        /// Gets the output port.
        /// </summary>
        public BlockPort OutputSignalPort
        {
            get
            {
                return this.outputSignalPort;
            }
        }

        /// <summary>
        /// Does the calculate outputs.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            if (!this.IsEnabled)
            {
                this.outputSignalPort.ClockData.Frequency = 0; // Disabled blocks cannot process frequencies.
                this.ToolTip = "Block is disabled";
                return;
            }

            // Input data is copied before the frequency is set, so the divided frequency is what
            // remains.
            this.outputSignalPort.CopyData(this.inputSignalPort);
            // A factor of zero gives 0 instead of dividing by zero. For example, 100,000,000 with
            // factor 2 gives 50,000,000. With factor 3 it gives 33,333,333.33 and onward as a
            // decimal.
            this.outputSignalPort.ClockData.Frequency = this.valueProperty.ExtendedData == 0 ? 0 : this.inputSignalPort.ClockData.Frequency / this.valueProperty.ExtendedData;

            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(this.InputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
                "Output signal = {0}".FormatCurrent(this.OutputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
        }
    }
}
