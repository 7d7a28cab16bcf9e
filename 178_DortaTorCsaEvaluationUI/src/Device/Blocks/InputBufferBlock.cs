namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.UI;
    using UI.Device.Editors;

    /// <summary>
    /// A buffer that forwards its input signal, or the difference between its inputs when differential
    /// </summary>
    public sealed class InputBufferBlock : Block, IRuntimeClickable
    {
        private const string Instructions = "Click to enable/disable.";
        private readonly BlockProperty<bool> differentialProperty;
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort inputReferencePort;
        private readonly BlockPort outputSignalPort;

        private string label = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputBufferBlock"/> class.
        /// </summary>
        public InputBufferBlock()
        {
            this.DisplayName = "Input Buffer";

            // Provisional tooltip. UsageTips reads differentialProperty, which is not assigned
            // until the next line, so the full tooltip is set at the end of the constructor.
            this.ToolTip = Instructions;
            // Defaults to true, so a new block outputs the difference between its two inputs
            // rather than passing the signal through.
            this.differentialProperty = this.AddProperty("DifferentialProperty", true);

            this.inputSignalPort = this.AddPort("Input1", BlockPortDirection.Input, 0, 0.25).AddDigitalData(compareFrequency: true);
            this.inputReferencePort = this.AddPort("Input2", BlockPortDirection.Input, 0, 0.75).AddDigitalData(compareFrequency: true);
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData(compareFrequency: true);

            this.ToolTip = this.UsageTips();
        }

        /// <summary>
        /// Gets the category that the device belongs to
        /// </summary>
        public override string BlockCategory
        {
            get { return "Common Blocks"; }
        }

        /// <summary>
        /// Gets a description for the device
        /// </summary>
        public override string Description
        {
            get { return "A block that buffers an input signal"; }
        }

        /// <summary>
        /// Gets the default height of the block on the canvas
        /// </summary>
        public override double DefaultHeight
        {
            get { return (double)Application.Current.FindResource("mediumBlockHeight"); }
        }

        /// <summary>
        /// Gets the default width of the block on the canvas
        /// </summary>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("amplifierBlockWidth"); }
        }

        /// <summary>
        /// Gets the type that will be used to edit properties of this block instance
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(InputBufferPropertiesEditor); }
        }

        /// <summary>
        /// Gets the type that will be used to interact with this block instance at runtime
        /// </summary>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the input signal port.
        /// </summary>
        /// <value>
        /// The input signal port.
        /// </value>
        public BlockPort InputSignalPort
        {
            get { return this.inputSignalPort; }
        }

        /// <summary>
        /// Gets the input reference port.
        /// </summary>
        /// <value>
        /// The input reference port.
        /// </value>
        public BlockPort ReferencePort
        {
            get { return this.inputReferencePort; }
        }

        /// <summary>
        /// Gets the output signal port.
        /// </summary>
        /// <value>
        /// The output signal port.
        /// </value>
        public BlockPort OutputSignalPort
        {
            get { return this.outputSignalPort; }
        }

        /// <summary>
        /// User-specified label to appear on the properties editor
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }

            set
            {
                this.label = value;
                this.OnPropertyChanged(() => this.Label);
            }
        }

        /// <summary>
        /// User-specified differential operation flag
        /// </summary>
        public BlockProperty<bool> DifferentialProperty
        {
            get { return this.differentialProperty; }
        }

        /// <summary>
        /// Runs a function when this block is clicked
        /// </summary>
        /// <param name="isDoubleClick">Indicates whether the click is a double-click</param>
        public void RuntimeClicked(bool isDoubleClick)
        {
            // Holding either Ctrl key toggles differential mode, and a plain click toggles the
            // enabled state. Both paths recalculate so the output port and tooltip reflect the new
            // state at once.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) 
                || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                this.differentialProperty.Data = !this.differentialProperty.Data;

                this.CalculateOutputs();
            }
            else
            {
                this.IsEnabled = !this.IsEnabled;

                this.CalculateOutputs();
            }
        }
        
        /// <summary>Updates the block's output ports based on values of its input blocks and the block's own properties</summary>
        /// <remarks>This function should be tagged as an event listener with the PropertyValidatorAttribute</remarks>
        public override void CalculateOutputs()
        {
            // The tooltip is rebuilt from the range info on every pass, so earlier signal lines
            // never pile up.
            this.ToolTip = this.AllowableFrequencyRangeInfo;

            if (!this.IsEnabled)
            {
                // A disabled block drives its output to zero whatever its inputs carry.
                this.outputSignalPort.ClockData.Frequency = default(decimal);
            }
            else
            {
                if (this.differentialProperty.Data)
                {
                    // Abs makes the result independent of input order. For example, a signal of 10
                    // and a reference of 12 give 2, and so do 12 and 10.
                    this.outputSignalPort.ClockData.Frequency = Math.Abs(this.inputSignalPort.ClockData.Frequency - this.inputReferencePort.ClockData.Frequency);

                    this.ToolTip = this.ToolTip.ConcatenateWithNewLines(
                        "Input signal = {0}".FormatCurrent(this.inputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
                        "Reference signal = {0}".FormatCurrent(this.inputReferencePort.ClockData.Frequency.ToFrequencyString(2)),
                        "Output signal = {0}".FormatCurrent(this.outputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
                }
                else
                {
                    // In single-ended mode the reference input is ignored.
                    this.outputSignalPort.ClockData.Frequency = this.inputSignalPort.ClockData.Frequency;

                    this.ToolTip = this.ToolTip.ConcatenateWithNewLines(
                        "Input signal = {0}".FormatCurrent(this.inputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
                        "Output signal = {0}".FormatCurrent(this.outputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
                }
            }

            // The usage tips always come last, after a blank line. If nothing preceded them, the
            // tooltip is the tips alone.
            this.ToolTip = (string.IsNullOrEmpty(this.ToolTip) ? string.Empty : this.ToolTip + "\r\n\n") + this.UsageTips();
        }

        /// <summary>
        /// Saves block-specific settings
        /// </summary>
        /// <param name="info">A reference to the root node to save data to</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            // Only the label is written here. The differential flag and the enabled state are not
            // part of this element.
            if (info != null)
            {
                info.Add(new XElement("Label", this.Label));
            }
        }

        /// <summary>
        /// Loads block-specific settings
        /// </summary>
        /// <param name="info">A reference to the root node to load data from</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Requires a Label element somewhere under info. First throws if none exists, and
                // the first match at any depth is used.
                this.Label = info.Descendants("Label").First().Value;
            }
        }

        /// <summary>
        /// Populates the tooltip with instructions and usage tips
        /// </summary>
        /// <returns>A string representation of the comments</returns>
        private string UsageTips()
        {
            var x = Instructions;
            // The Ctrl hint is listed only while the block is enabled and the differential
            // property has a binding.
            if (this.IsEnabled && this.differentialProperty.HasBinding)
            {
                x += "\r\nCtrl + Click to toggle differential receiver.";
            }

            return x;
        }
    }
}
