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
    public sealed class TwoInTwoOutBufferBlock : Block, IRuntimeClickable
    {
        #region Fields

        private readonly BlockProperty<bool> differentialProperty;

        private readonly BlockPort inputSignalPort1;

        private readonly BlockPort outputSignalPort1;

        private readonly BlockPort inputSignalPort2;

        private readonly BlockPort outputSignalPort2;

        private string label = string.Empty;
        #endregion

        #region Constructors and Destructors

        public TwoInTwoOutBufferBlock()
        {
            this.DisplayName = "2-in-2-out Buffer";

            // Differential mode starts on for a new block.
            this.differentialProperty = this.AddProperty("DifferentialProperty", true);

            // Inputs and outputs are paired by number: Input1 feeds Output1 and Input2 feeds
            // Output2.
            this.inputSignalPort1 = this.AddPort("Input1", BlockPortDirection.Input, 0, 0.25).AddDigitalData();
            this.inputSignalPort2 = this.AddPort("Input2", BlockPortDirection.Input, 0, 0.75).AddDigitalData();
            this.outputSignalPort1 = this.AddPort("Output1", BlockPortDirection.Output, 0.5, 0.25).AddDigitalData();
            this.outputSignalPort2 = this.AddPort("Output2", BlockPortDirection.Output, 0.5, 0.75).AddDigitalData();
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
                return "A block that buffers an input signal";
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
                return typeof(TwoInTwoOutBufferPropertiesEditor);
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
        /// Gets the first input signal port.
        /// </summary>
        /// <value> The first input signal port. </value>
        public BlockPort InputSignalPort1
        {
            get
            {
                return this.inputSignalPort1;
            }
        }

        public BlockPort InputSignalPort2
        {
            get
            {
                return this.inputSignalPort2;
            }
        }

        public BlockPort OutputSignalPort1
        {
            get
            {
                return this.outputSignalPort1;
            }
        }

        public BlockPort OutputSignalPort2
        {
            get
            {
                return this.outputSignalPort2;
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
        /// differential mode; a plain click flips enabled. Both branches recompute so the outputs
        /// follow at once.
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
            // Each output takes all data from the input with the same number. The two channels
            // never mix.
            this.outputSignalPort1.CopyData(this.inputSignalPort1);
            this.outputSignalPort2.CopyData(this.inputSignalPort2);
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
