namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Linq;
    using System.Windows;

    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;

    public class OutputBufferBlock : Block, IRuntimeClickable
    {
        #region Fields

        /// <summary>
        /// Shown when the block is created and at the end of every recomputed tooltip.
        /// </summary>
        private const string Instructions = "Click to enable/disable.";

        private readonly BlockPort inputSignalPort;

        private readonly BlockPort outputSignalPort;

        private readonly BlockPort outputReferencePort;

        private string label = string.Empty;
        #endregion

        #region Constructors and Destructors

        public OutputBufferBlock()
        {
            this.DisplayName = "Output Buffer";
            // Set here so the hint shows before CalculateOutputs first runs.
            this.ToolTip = Instructions;

            this.inputSignalPort = this.AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddDigitalData();

            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 0.5, 0.25).AddDigitalData();

            this.outputReferencePort = this.AddPort("Reference", BlockPortDirection.Output, 0.5, 0.75).AddDigitalData();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the block category.
        /// </summary>
        /// <value> The block category. </value>
        public override string BlockCategory
        {
            get
            {
                return "Common Blocks";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value> The description. </value>
        public override string Description
        {
            get
            {
                return "A block that buffers an output signal";
            }
        }

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value> The default height. </value>
        public override double DefaultHeight
        {
            get
            {
                return (double)Application.Current.FindResource("mediumBlockHeight");
            }
        }

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value> The default width. </value>
        public override double DefaultWidth
        {
            get
            {
                return (double)Application.Current.FindResource("amplifierBlockWidth");
            }
        }

        /// <summary>
        /// Gets the type of the properties editor.
        /// </summary>
        /// <value> The type of the properties editor. </value>
        public override Type PropertiesEditorType
        {
            get
            {
                return typeof(OutputBufferPropertiesEditor);
            }
        }

        /// <summary>
        /// Gets the type of the runtime editor.
        /// </summary>
        /// <value> The type of the runtime editor. </value>
        public override Type RuntimeEditorType
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the input signal port.
        /// </summary>
        /// <value> The input signal port. </value>
        public BlockPort InputSignalPort
        {
            get
            {
                return this.inputSignalPort;
            }
        }

        public BlockPort ReferencePort
        {
            get
            {
                return this.outputReferencePort;
            }
        }

        /// <summary>
        /// Gets the output signal port.
        /// </summary>
        /// <value> The output signal port. </value>
        public BlockPort OutputSignalPort
        {
            get
            {
                return this.outputSignalPort;
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public string Label { get { return this.label; } set { this.label = value; this.OnPropertyChanged(() => Label); } }
        #endregion

        #region Public Methods

        /// <summary>
        /// The block has only one click action, so each click toggles enabled and recomputes.
        /// </summary>
        public void RuntimeClicked(bool isDoubleClick)
        {
            this.IsEnabled = !this.IsEnabled;
            this.CalculateOutputs();
        }

        /// <summary>
        /// The calculate outputs.
        /// </summary>
        public override void CalculateOutputs()
        {
            // The tooltip starts from the range info on every call, so text from an earlier call
            // is not kept.
            this.ToolTip = this.AllowableFrequencyRangeInfo;

            // When disabled, the output is 0 and the instructions are appended after the range
            // info and a blank line. The input is not read.
            if (!this.IsEnabled)
            {
                this.outputSignalPort.ClockData.Frequency = 0;
                this.ToolTip += "\r\n\n" + Instructions;
                return;
            }

            // This block always passes on the magnitude, whatever the sign: an input of -5 gives
            // 5.
            this.outputSignalPort.ClockData.Frequency = Math.Abs(this.inputSignalPort.ClockData.Frequency);

            // The tooltip is rebuilt from scratch and ends with the instructions after a blank
            // line.
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(this.inputSignalPort.ClockData.Frequency.ToFrequencyString()),
                "Output signal = {0}".FormatCurrent(this.outputSignalPort.ClockData.Frequency.ToFrequencyString())) + "\r\n\n" + Instructions;
        }

        /// <summary>
        /// The serialize block information.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        protected override void SerializeBlockInformation(System.Xml.Linq.XElement info)
        {
            // A null element means there is nothing to write into, so saving is skipped.
            if (info == null)
            {
                return;
            }

            info.Add(new System.Xml.Linq.XElement("Label", Label));
        }

        /// <summary>
        /// The deserialize block information.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        protected override void DeserializeBlockInformation(System.Xml.Linq.XElement info)
        {
            if (info == null)
            {
                return;
            }

            // Takes the first Label element at any depth. First() throws if there is none, so
            // saved info must contain one.
            this.Label = info.Descendants("Label").First().Value;
        }
        #endregion
    }
}
