using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that will buffer a signal.
    /// </summary>
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public sealed class BufferBlock : CustomOnClickBlockBase
    {
        #region Fields

        private bool differentialInput;
        private bool differentialOutput;
        private string label = String.Empty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BufferBlock"/> class.
        /// </summary>
        public BufferBlock()
        {
            DisplayName     = "Buffer Block";
            DifferentialProperty = AddProperty("DifferentialProperty", true);
            InputPort1      = AddPort("Input1", BlockPortDirection.Input).AddDigitalData();
            InputPort2      = AddPort("Input2", BlockPortDirection.Input).AddDigitalData();
            OutputPort1     = AddPort("Output1", BlockPortDirection.Output).AddDigitalData();
            OutputPort2     = AddPort("Output2", BlockPortDirection.Output).AddDigitalData();

            // Both setters run here so the port locations and the visibility of InputPort2 and
            // OutputPort2 are set from the start; the ports must already exist, since each setter
            // touches them.
            DifferentialInput = false;
            DifferentialOutput = false;
        }
        #endregion Constructors

        #region Public properties

        /// <summary>
        /// Gets the category to which this block belongs
        /// </summary>
        /// <value>The block category.</value>
        public override string BlockCategory => "Common Blocks";

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description => "A block that buffers a signal";

        /// <summary>
        /// Override to provide the default height for the block on the design surface.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight => (double) Application.Current.FindResource("mediumBlockHeight");

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth => (double)Application.Current.FindResource("amplifierBlockWidth");

        /// <summary>
        /// Gets the type of the properties editor.
        /// </summary>
        /// <value>The type of the properties editor.</value>
        public override Type PropertiesEditorType => typeof(BufferPropertiesEditor);

        #endregion Public properties

        #region Public properties

        /// <summary>
        /// Gets the first in port
        /// </summary>
        public BlockPort InputPort1 { get; private set; }

        /// <summary>
        /// Gets the second in port
        /// </summary>
        public BlockPort InputPort2 { get; private set; }

        /// <summary>
        /// Gets the first out port
        /// </summary>
        public BlockPort OutputPort1 { get; private set; }

        /// <summary>
        /// Gets the second out port
        /// </summary>
        public BlockPort OutputPort2 { get; private set; }

        /// <summary>
        /// Gets the differential property.
        /// </summary>
        public BlockProperty<bool> DifferentialProperty { get; private set; }

        /// <summary>
        /// Gets or sets the Label for the block.
        /// </summary>
        /// <value>The Label of the block.</value>
        public string Label
        {
            get { return label; }
            set
            {
                label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Gets or sets the DifferentialInput state of the block.
        /// </summary>
        /// <value>The DifferentialInput for the block.</value>
        public bool DifferentialInput
        {
            get { return differentialInput; }
            set
            {
                if(value)
                {
                    InputPort1.Location = new BlockPortLocation(0, 0.25);
                    InputPort2.Location = new BlockPortLocation(0, 0.75);
                }
                else
                {
                    // Only InputPort1 is moved back to the centre; InputPort2 keeps its old
                    // location, but the line below hides it.
                    InputPort1.Location = new BlockPortLocation(0, 0.5);
                }
                InputPort2.IsVisible = value;
                // The field is set after the ports are updated, and the change is raised last, so
                // listeners see the new layout.
                differentialInput = value;
                OnPropertyChanged("DifferentialInput");
            }
        }

        /// <summary>
        /// Gets or sets the DifferentialOutput state of the block.
        /// </summary>
        /// <value>The DifferentialOutput for the block.</value>
        public bool DifferentialOutput
        {
            get { return differentialOutput; }
            set
            {
                if(value)
                {
                    OutputPort1.Location = new BlockPortLocation(1, 0.25);
                    OutputPort2.Location = new BlockPortLocation(1, 0.75);
                }
                else
                {
                    // Only OutputPort1 is moved back to the right edge; OutputPort2 keeps its old
                    // location but is hidden below.
                    OutputPort1.Location = new BlockPortLocation(1, 0.5);
                }
                OutputPort2.IsVisible = value;
                differentialOutput = value;
                OnPropertyChanged("DifferentialOutput");
            }
        }

        #endregion Public properties

        #region Methods

        /// <summary>
        /// Toggles the differential mode when Ctrl is held, otherwise enables or disables the block.
        /// </summary>
        public override void RuntimeClicked(bool isDoubleClick)
        {
            // Either Ctrl key counts. The key state is read at the time of the click, not from the
            // click event.
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                DifferentialProperty.Data = !DifferentialProperty.Data;
            }
            else
            {
                IsEnabled = !IsEnabled;
            }
            // Outputs are recalculated after either toggle so the ports and the tooltip show the
            // new state.
            CalculateOutputs();
        }

        /// <summary>
        /// Does the actual work of calculating the outputs.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            // A disabled block zeroes both outputs, even a hidden OutputPort2, so blocks
            // downstream see no clock.
            if (!IsEnabled)
            {
                OutputPort1.ClockData.Frequency = decimal.Zero;
                OutputPort2.ClockData.Frequency = decimal.Zero;
                ToolTip = AppendUsageTips(null);
                return;
            }
            // The second input counts only when the input is differential and DifferentialProperty
            // is on, so a Ctrl-click can turn off the reference without moving any ports.
            var usingInputs2 = DifferentialInput && DifferentialProperty.Data ? InputPort2 : null;
            var usingOutputs2 = DifferentialOutput ? OutputPort2 : null;
            // The four branches cover every pairing of second input and second output. Whichever
            // of the two is null is left out of the tooltip below.
            if (usingInputs2 == null && usingOutputs2 == null)
            {
                OutputPort1.CopyData(InputPort1);
            }
            else if (usingInputs2 != null && usingOutputs2 != null)
            {
                OutputPort1.CopyData(InputPort1);
                usingOutputs2.CopyData(usingInputs2);
            }
            else if (usingInputs2 == null)
            {
                OutputPort1.CopyData(InputPort1);
                usingOutputs2.ClockData.Frequency = decimal.Zero;
            }
            else
            {
                // Differential input with single-ended output: the output carries the absolute
                // difference of the two input frequencies, e.g. 100 MHz and 98 MHz give 2 MHz.
                // OutputPort1 gets only a frequency here, not a full CopyData.
                OutputPort1.ClockData.Frequency = Math.Abs(InputPort1.ClockData.Frequency - usingInputs2.ClockData.Frequency);
            }

            var usageInfo = AllowableFrequencyRangeInfo.ConcatenateWithNewLines(
                "Input signal = {0}".FormatCurrent(InputPort1.ClockData.Frequency.ToFrequencyString()),
                usingInputs2 == null ? null : "Input reference = {0}".FormatCurrent(usingInputs2.ClockData.Frequency.ToFrequencyString()),
                "Output signal = {0}".FormatCurrent(OutputPort1.ClockData.Frequency.ToFrequencyString()),
                usingOutputs2 == null ? null : "Output reference = {0}".FormatCurrent(usingOutputs2.ClockData.Frequency.ToFrequencyString()));
            ToolTip = AppendUsageTips(usageInfo);
        }

        /// <summary>
        /// Called to serialize the specific information.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            // A null element is skipped, and nothing is written.
            if (info == null) return;
            info.SetAttributeValue("DifferentialInput", DifferentialInput);
            info.SetAttributeValue("DifferentialOutput", DifferentialOutput);
            info.Add(new XElement("Label", Label));
        }

        /// <summary>
        /// Called to deserialize the specific information.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info == null) return;
            // A missing attribute leaves the current value, passed as the default, and the setter
            // still runs, so the port layout is applied again.
            DifferentialInput = info.AttributeValue("DifferentialInput", DifferentialInput);
            DifferentialOutput = info.AttributeValue("DifferentialOutput", DifferentialOutput);
            // First() throws if no Label element exists, so saved data must always contain one;
            // SerializeBlockInformation always writes it.
            Label = info.Descendants("Label").First().Value;
            // Only the usage tip is shown until the outputs are recalculated.
            ToolTip = AppendUsageTips(null);
        }

        private string AppendUsageTips(string appendTo)
        {
            // The click hint is shown only when runtime editing is allowed and EnabledProperty has
            // a binding.
            var usage = AllowRuntimeEditing && EnabledProperty.HasBinding ? "Click to enable/disable." : null;
            // With both parts set they are joined by a line break and a blank line; if only one
            // part is set, it alone is returned. With neither, the result is null.
            return !String.IsNullOrEmpty(appendTo)
                ? String.IsNullOrEmpty(usage)
                    ? appendTo
                    : appendTo + "\r\n\n" + usage
                : usage;
        }

        #endregion Methods
    }
}
