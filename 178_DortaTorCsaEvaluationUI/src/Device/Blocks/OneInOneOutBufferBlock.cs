namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Linq;
    using System.Windows;

    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;

    /// <summary>
    /// A block that buffers a clock.
    /// </summary>
    public sealed class OneInOneOutBufferBlock : Block, IRuntimeClickable
    {
        #region Fields

        private readonly BlockProperty<bool> differentialProperty;

        private readonly BlockPort inputSignalPort;

        private readonly BlockPort outputSignalPort;

        private string label = string.Empty;
        #endregion

        #region Constructors and Destructors

        public OneInOneOutBufferBlock()
        {
            this.DisplayName = "1-in-1-out Buffer";

            // Differential mode starts on, so a new block passes on the magnitude of its input.
            this.differentialProperty = this.AddProperty("DifferentialProperty", true);

            this.inputSignalPort = this.AddPort("Input1", BlockPortDirection.Input, 0, 0.5).AddDigitalData();
            this.outputSignalPort = this.AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData();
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
                return "A block that buffers a signal";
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
                // Application.Current must exist and the resource must be a double, or the lookup
                // or the cast throws.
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
                return typeof(OneInOneOutBufferPropertiesEditor);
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
                // No runtime editor type is given; clicks are handled in RuntimeClicked.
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

        public BlockProperty<bool> DifferentialProperty
        {
            get { return this.differentialProperty; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Ctrl is read from the live keyboard state at the moment of the click. Ctrl+click flips
        /// differential mode; a plain click flips enabled. Both then recompute at once so the
        /// output and tooltip match the new state.
        /// </summary>
        public void RuntimeClicked(bool isDoubleClick)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                // If user presses ctrl, toggle differential mode
                this.differentialProperty.Data = !this.differentialProperty.Data;
                this.CalculateOutputs();
            }
            else
            {
                // Otherwise, enable/disable block
                this.IsEnabled = !this.IsEnabled;
                this.CalculateOutputs();
            }
        }

        /// <summary>
        /// The calculate outputs.
        /// </summary>
        public override void CalculateOutputs()
        {
            // A disabled block drives a frequency of 0 and clears its tooltip. It returns before
            // the input is read.
            if (!this.IsEnabled)
            {
                this.outputSignalPort.ClockData.Frequency = 0;
                this.ToolTip = null;
                return;
            }

            // Differential mode passes on the magnitude, so -5 becomes 5. Otherwise the input
            // value is copied with its sign.
            if (this.differentialProperty.Data)
            {
                this.outputSignalPort.ClockData.Frequency = Math.Abs(this.inputSignalPort.ClockData.Frequency); ;
            }
            else
            {
                this.outputSignalPort.ClockData.Frequency = this.inputSignalPort.ClockData.Frequency;
            }

            // This runs after the output is set, so the tooltip shows the value just computed.
            this.ToolTip = this.AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(this.inputSignalPort.ClockData.Frequency.ToFrequencyString()),
                "Output signal = {0}".FormatCurrent(this.outputSignalPort.ClockData.Frequency.ToFrequencyString()));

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

            // An empty label is written as an empty element and reads back as an empty string.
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
