using System;
using System.Windows.Input;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that acts as a gain command.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.UI.Device.Blocks.CustomOnClickBlockBase" />
    public sealed class GainBlock : CustomOnClickBlockBase
    {
        private readonly BlockPort inputSignalPort;

        private readonly BlockPort outputSignalPort;

        private readonly BlockProperty<decimal> valueProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GainBlock"/> class.
        /// </summary>
        public GainBlock()
        {
            this.DisplayName = "Gain Block";

            this.inputSignalPort = this.AddPort("Input1", BlockPortDirection.Input, 0.0, 0.5);
            // Unlike the interpolation and decimation ports, no ClockData requirement is placed on
            // these ports.
            this.inputSignalPort.AddDigitalData(true);

            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1.0, 0.5);
            this.outputSignalPort.AddDigitalData(true);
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
            get
            {
                return "Adds gain to an input signal.";
            }
        }

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight
        {
            get { return (double)System.Windows.Application.Current.FindResource("mediumBlockHeight"); }
        }

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth
        {
            get { return (double)System.Windows.Application.Current.FindResource("amplifierBlockWidth"); }
        }

        /// <summary>
        /// Gets the properties editor type.
        /// </summary>
        /// <value>The properties editor type.</value>
        public override Type PropertiesEditorType
        {
            get { return typeof(GainPropertiesEditor); }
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
        /// Gets the value property.
        /// </summary>
        public BlockProperty<decimal> ValueProperty
        {
            get { return this.valueProperty; }
        }

        /// <summary>
        /// Runs when this block is clicked while runtime mode.
        /// </summary>
        /// <param name="isDoubleClick">
        /// if set to <c>true</c> clicked using double click.
        /// </param>
        public override void RuntimeClicked(bool isDoubleClick)
        {
            // Holding either Ctrl key toggles the enabled state. Either way, the block enters edit
            // mode on a single or double click.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                this.IsEnabled = !this.IsEnabled;
            }

            this.IsInEditMode = true;
        }

        /// <summary>
        /// Does the calculate outputs.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            if (!this.IsEnabled)
            {
                this.outputSignalPort.ClockData.Frequency = 0; // Disabled blocks cannot process frequencies.
                // When disabled, this block clears its tooltip instead of showing "Block is
                // disabled" as the other processing blocks do.
                this.ToolTip = null;
                return;
            }

            // The output takes the input's data as copied, including its frequency.
            this.outputSignalPort.CopyData(this.inputSignalPort);

            // Only the output frequency is shown, because it equals the copied input frequency.
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Output signal = {0}".FormatCurrent(this.outputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
        }
    }
}
