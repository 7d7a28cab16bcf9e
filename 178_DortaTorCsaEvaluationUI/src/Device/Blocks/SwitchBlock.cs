/*
 * Models a diagram block with a variable number of digital input ports, never fewer than two, and
 * one output port whose data is copied from the selected input. The input count can be set
 * directly, restored from XML, or taken from the number of enabled entries in an enumeration bound
 * to the switch position property. Changing the count lays the inputs out again, evenly spaced
 * down the left edge, and pulls the selection back into range. The selected index is mirrored into
 * the switch position property's ExtendedData, and each actual change of it refreshes the
 * indicator geometry and recalculates outputs. At runtime a click moves the selection to the next
 * input, wrapping round after the last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that switches any number of inputs to an output
    /// </summary>
    public sealed class SwitchBlock : CustomOnClickBlockBase
    {
        /// <summary>
        /// Holds the switch position; its ExtendedData mirrors selectedInput, and an enumeration
        /// binding on it can set the input count.
        /// </summary>
        private readonly BlockProperty<int> switchPositionProperty;
        private int selectedInput;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchBlock" /> class.
        /// </summary>
        public SwitchBlock()
        {
            DisplayName = "Input Switch";
            AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData();
            // Goes through the NumberOfInputs setter, which creates Input1 and Input2 at Y 0.25
            // and 0.75 (step 0.5, first centre 0.25).
            NumberOfInputs = 2;
            switchPositionProperty = AddProperty(nameof(SwitchPositionProperty), 0);
            switchPositionProperty.LookupValueChanged += SwitchPositionPropertyOnLookupValueChanged;
        }

        /// <inheritdoc />
        public override string BlockCategory => "Switch Blocks";

        /// <inheritdoc />
        public override string Description => "A block that switches any number of input ports to an output port";

        /// <inheritdoc />
        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        /// <inheritdoc />
        public override double DefaultWidth => (double)Application.Current.FindResource("smallBlockWidth");

        /// <summary>
        /// Gets the <see cref="BlockPort" /> with the direction <see cref="BlockPortDirection.Output" />
        /// </summary>
        public BlockPort OutputPort => Ports.FirstOrDefault(p => p.Direction == BlockPortDirection.Output);

        /// <inheritdoc />
        public override Type PropertiesEditorType => typeof(SwitchBlockPropertiesEditor);

        /// <inheritdoc />
        public override Type RuntimeEditorType => null;

        /// <summary>
        /// Gets a collection of <see cref="BlockPort" /> with the direction <see cref="BlockPortDirection.Input" />
        /// </summary>
        public ReadOnlyCollection<BlockPort> InputPorts => Ports.Where(p => p.Direction == BlockPortDirection.Input).ToList().AsReadOnly();

        /// <summary>
        /// Gets or sets the number of inputs
        /// </summary>
        public int NumberOfInputs
        {
            get
            {
                return InputPorts.Count;
            }

            set {
                // Requests below two are raised to two, so setting 0 or 1 yields two inputs.
                var requestedInputs = Math.Max(2, value);
                if (requestedInputs != InputPorts.Count)
                {
                    // remove extra ports
                    if (requestedInputs < InputPorts.Count)
                    {
                        // Keeps the topmost requestedInputs ports by Y and removes those below
                        // them.
                        InputPorts.OrderBy(p => p.Location.Y).Skip(requestedInputs).ToList().ForEach(RemovePort);
                    }

                    // Each input gets an equal slice of the height and sits at its centre; with
                    // three inputs the step is 1/3 and the positions are 1/6, 1/2 and 5/6.
                    var stepNormalized = 1.0 / requestedInputs; // use normalized value since we have a symmetrical symbol.
                    var toggleStepNormalized = stepNormalized / 2;

                    // add new ports as required and move existing ports to new positions
                    var portsVertical = InputPorts.OrderBy(p => p.Location.Y).ToList();
                    for (var i = 0; i < requestedInputs; i++)
                    {
                        var portName = "Input" + (i + 1);
                        // Ports are matched by name Input1..InputN rather than by position, so any
                        // name not found is created at the slot for that index.
                        var port = portsVertical.FirstOrDefault(p => p.Name == portName);
                        if (port == null)
                        {
                            AddPort(portName, BlockPortDirection.Input, new BlockPortLocation(0, toggleStepNormalized)).AddDigitalData();
                        }
                        else
                        {
                            // A port within 0.001 of its target keeps its existing location
                            // object; otherwise it is moved to the slot centre.
                            port.Location = Math.Abs(port.Location.Y - toggleStepNormalized) < 0.001
                                ? port.Location
                                : new BlockPortLocation(0, toggleStepNormalized);
                        }

                        toggleStepNormalized += stepNormalized;
                    }

                    OnPropertyChanged(nameof(NumberOfInputs));
                    OnPropertyChanged(nameof(InputPorts));
                    OnPropertyChanged(nameof(SwitchPositionGeometry));

                    // After shrinking, the selection may point past the last input, so it is moved
                    // to the last one.
                    if (SelectedInput >= InputPorts.Count)
                    {
                        SelectedInput = InputPorts.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected input
        /// </summary>
        public int SelectedInput
        {
            get
            {
                return selectedInput;
            }

            set
            {
                // silently clip
                var clippedValue = Math.Max(Math.Min(value, InputPorts.Count - 1), 0);
                // The value is clipped to 0..count-1, so 5 with three inputs becomes 2 and -1
                // becomes 0; nothing is raised or recalculated if the clipped value equals the
                // current one.
                if (selectedInput != clippedValue)
                {
                    // Keeps the switch position property in step with the selection before
                    // notifying listeners.
                    switchPositionProperty.ExtendedData = clippedValue;
                    selectedInput = clippedValue;
                    OnPropertyChanged(nameof(SelectedInput));
                    OnPropertyChanged(nameof(SwitchPositionGeometry));
                    CalculateOutputs();
                }
            }
        }

        /// <summary>
        /// Gets the geometry of the switch position indicator
        /// </summary>
        public Geometry SwitchPositionGeometry
        {
            get
            {
                // Invariant culture guarantees a decimal point that Geometry.Parse can read; the
                // path draws the left edge from 0 to 1 and a lever from the selected input's Y to
                // the output at 0.5.
                var y = InputPorts[SelectedInput].Location.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
                return Geometry.Parse("M 0,0 0,1 M 0," + y + " 1,0.5");
            }
        }

        /// <summary>
        /// Gets the switch position property
        /// </summary>
        public BlockProperty<int> SwitchPositionProperty => switchPositionProperty;

        /// <inheritdoc />
        public override void RuntimeClicked(bool isDoubleClick)
        {
            if (IsEnabled)
            {
                // Advances to the next input and wraps to the first after the last; with three
                // inputs, index 2 goes to 0.
                var selected = selectedInput + 1;
                SelectedInput = selected >= NumberOfInputs ? 0 : selected;
            }
        }


        /// <inheritdoc />
        protected override void DoCalculateOutputs()
        {
            if (OutputPort != null)
            {
                // The tooltip starts with the allowable frequency info even when the block is
                // disabled.
                ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines();
                if (!IsEnabled)
                {
                    // A disabled block copies no input data; only the output frequency is forced
                    // to 0.
                    OutputPort.ClockData.Frequency = 0;
                    return;
                }

                // The output takes the selected input's data, so output frequency follows
                // whichever input is chosen.
                OutputPort.CopyData(InputPorts[SelectedInput]);
                ToolTip = ToolTip.ConcatenateWithNewLines("Output signal = {0}".FormatCurrent(OutputPort.ClockData.Frequency.ToFrequencyString(2)));
            }
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue(nameof(NumberOfInputs), NumberOfInputs);
                info.SetAttributeValue(nameof(SelectedInput), SelectedInput);
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // NumberOfInputs is restored first so that SelectedInput is clipped against the
                // restored port count; missing attributes fall back to two inputs and input 0.
                NumberOfInputs = info.AttributeValue(nameof(NumberOfInputs), 2);
                SelectedInput = info.AttributeValue(nameof(SelectedInput), 0);
            }
        }

        /// <inheritdoc />
        protected override void PropertyBindingChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, switchPositionProperty))
            {
                // A new binding can change how many enumeration entries are enabled, so the input
                // count is updated before the stored position is applied and clipped.
                SetNumberOfInputs();
                SelectedInput = switchPositionProperty.ExtendedData;
            }

            base.PropertyBindingChanged(blockProperty);
        }

        /// <inheritdoc />
        protected override void PropertyValueChanged(BlockProperty blockProperty)
        {
            if (Equals(blockProperty, switchPositionProperty))
            {
                // Applies a changed switch position through the SelectedInput setter, which clips
                // it and recalculates outputs.
                SelectedInput = switchPositionProperty.ExtendedData;
            }

            base.PropertyValueChanged(blockProperty);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler subscribed in the constructor.
                switchPositionProperty.LookupValueChanged -= SwitchPositionPropertyOnLookupValueChanged;
            }

            base.Dispose(disposing);
        }

        private void SwitchPositionPropertyOnLookupValueChanged(object sender, EventArgs<Classes.EnumerationElementLookup<int>> eventArgs)
        {
            SetNumberOfInputs();
        }

        /// <summary>
        /// Sets the number of inputs when binding an enumeration
        /// </summary>
        private void SetNumberOfInputs()
        {
            if (switchPositionProperty.HasEnumerationBinding)
            {
                // Counts only enabled entries, so four entries with one disabled give three
                // inputs, and the setter raises any count below two to two.
                NumberOfInputs = switchPositionProperty.ExtendedValues.Count(x => x.Enabled);
            }
        }
    }
}
