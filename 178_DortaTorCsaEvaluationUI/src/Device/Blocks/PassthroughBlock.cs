/*
 * Copies signals from numbered input ports to matching output ports, with a port count that can be
 * changed at design time. The NumberOfInputOutputs setter keeps InputN and OutputN pairs spaced
 * evenly down the left and right edges by adding, trimming or moving ports. The calculation step
 * then copies each output from the input at the same index. The count and Label round-trip through
 * the block's XML info element.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using StringExtensions = DortaTor.Csa.StringExtensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block that simply passes input signals to the output.
    /// </summary>
    public sealed class PassthroughBlock : EnableStateOnClickBlockBase
    {
        private string label = "Generic";

        /// <summary>
        /// Initializes a new instance of the <see cref="PassthroughBlock"/> class.
        /// </summary>
        public PassthroughBlock()
        {
            DisplayName = "Generic Passthrough Block";
            // Goes through the setter, so the Input1 and Output1 ports are laid out at mid-height,
            // Y = 0.5.
            NumberOfInputOutputs = 1;
        }

        /// <inheritdoc />
        public override string BlockCategory => "Common Blocks";

        /// <inheritdoc />
        public override string Description => "A Generic block that passes signals from the input to the output.";

        /// <inheritdoc />
        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        /// <inheritdoc />
        public override double DefaultWidth => (double)Application.Current.FindResource("mediumBlockWidth");

        /// <inheritdoc />
        public override Type PropertiesEditorType => typeof(PassthroughPropertiesEditor);

        /// <inheritdoc />
        public override Type RuntimeEditorType => null;

        /// <summary>
        /// Gets or sets label
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Gets the output ports
        /// </summary>
        public ReadOnlyCollection<BlockPort> OutputPorts
        {
            // Builds a fresh read-only snapshot on every access, so ports added or removed later
            // do not show up in a collection fetched earlier.
            get { return Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Gets the input ports
        /// </summary>
        public ReadOnlyCollection<BlockPort> InputPorts
        {
            get { return Ports.Where(p => p.Direction == BlockPortDirection.Input).ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets the number of inputs and outputs
        /// </summary>
        public int NumberOfInputOutputs
        {
            get
            {
                return InputPorts.Count;
            }

            set
            {
                // Values below 1, including zero and negatives, are clamped so the block always
                // keeps at least one pair.
                var portCount = Math.Max(1, value);
                if (portCount == InputPorts.Count)
                {
                    return;
                }

                if (portCount < InputPorts.Count)
                {
                    // Ports are ordered by vertical position and those past the requested count
                    // are removed, so the lowest ports on the block go first.
                    InputPorts.OrderBy(p => p.Location.Y).Skip(portCount).ToList().ForEach(RemovePort);
                }

                if (portCount < OutputPorts.Count)
                {
                    OutputPorts.OrderBy(p => p.Location.Y).Skip(portCount).ToList().ForEach(RemovePort);
                }

                var increment = 1.0 / portCount;
                // For 3 pairs the increment is 1/3 and the first offset is 1/6, which places ports
                // at Y = 1/6, 1/2 and 5/6.
                var incrOffset = increment / 2.0; // Align in the middle of the block
                var inputPorts = InputPorts.OrderBy(p => p.Location.Y).ToList();
                var outputPorts = OutputPorts.OrderBy(p => p.Location.Y).ToList();
                for (var i = 0; i < portCount; i++)
                {
                    var nameIn = "Input" + (i + 1);
                    // Existing ports are matched by name, not by position, so a surviving port is
                    // reused rather than created again.
                    var portIn = inputPorts.FirstOrDefault(p => p.Name == nameIn);
                    if (portIn == null)
                    {
                        AddPort(nameIn, BlockPortDirection.Input, new BlockPortLocation(0, incrOffset)).AddAnalogData().AddDigitalData().AddClockData();
                    }
                    else
                    {
                        // A port already within 0.001 of its slot keeps its current location
                        // object; otherwise it is moved to the slot on the left edge.
                        portIn.Location = Math.Abs(portIn.Location.Y - incrOffset) < 0.001 ? portIn.Location : new BlockPortLocation(0, incrOffset);
                    }

                    var outName = "Output" + (i + 1);
                    var portOut = outputPorts.FirstOrDefault(p => p.Name == outName);
                    if (portOut == null)
                    {
                        AddPort(outName, BlockPortDirection.Output, new BlockPortLocation(1, incrOffset)).AddAnalogData().AddDigitalData().AddClockData();
                    }
                    else
                    {
                        portOut.Location = Math.Abs(portOut.Location.Y - incrOffset) < 0.001 ? portOut.Location : new BlockPortLocation(1, incrOffset);
                    }

                    incrOffset += increment;
                }

                OnPropertyChanged("NumberOfInputOutputs");
                OnPropertyChanged("InputPorts");
            }
        }

        /// <inheritdoc />
        protected override void DoCalculateOutputs()
        {
            ToolTip = AllowRuntimeEditing ? "Click to enable/disable" : null;
            // Outputs are paired with inputs by index in the Ports collection order, so output i
            // is given the data of input i through CopyData.
            for (var i = 0; i < NumberOfInputOutputs; i++)
            {
                OutputPorts[i].CopyData(InputPorts[i]);
            }
        }

        /// <inheritdoc />
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("NumberOfInputOutputs", NumberOfInputOutputs);
                info.Add(new XElement("Label", Label));
            }
        }

        /// <inheritdoc />
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // A missing attribute falls back to 2 pairs. The Label element must exist, because
                // First throws InvalidOperationException when no such descendant is found.
                NumberOfInputOutputs = info.AttributeValue("NumberOfInputOutputs", 2);
                Label = info.Descendants("Label").First().Value;
            }
        }
    }
}
