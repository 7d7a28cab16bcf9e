using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A block for a Half Band Block for Interpolation.
    /// </summary>
    /// <seealso cref="Block" />
    public sealed class HBInterpolationBlock : Block
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HBInterpolationBlock" /> class.
        /// </summary>
        public HBInterpolationBlock()
        {
            // The constructor creates the first Input1 and Output1 pair, so every new block starts
            // with one connected pair.
            this.DisplayName = "Half Band Block for Interpolation";
            this.NumberOfInputOutputs = 1;
        }

        /// <summary>
        /// Gets the block category.
        /// </summary>
        /// <value>
        /// The block category.
        /// </value>
        public override string BlockCategory => "Signal Processing Components";

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public override string Description => "A half band block for interpolation";

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>
        /// The default height.
        /// </value>
        public override double DefaultHeight => (double) Application.Current.FindResource("largeBlockHeight");

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>
        /// The default width.
        /// </value>
        public override double DefaultWidth => (double) Application.Current.FindResource("largeBlockWidth");

        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <value>
        /// The editor.
        /// </value>
        public override Type PropertiesEditorType => typeof(HBDecimationPropertiesEditor);

        /// <summary>
        /// Gets the runtime editor type, if any.
        /// </summary>
        /// <value>
        /// The runtime editor.
        /// </value>
        public override Type RuntimeEditorType => null;
  
        /// <summary>
        /// This label stays in use until it is set by the user or read back from saved settings.
        /// </summary>
        private string label = "Half Band Block for Interpolation";
        public string Label
        {
            get => label;
            set
            {
                // A notification is raised on every assignment, even when the value is the same.
                label = value;
                this.OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// The list of output ports
        /// </summary>
        public ReadOnlyCollection<BlockPort> OutputPorts => Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly();

        /// <summary>
        /// The list of input ports
        /// </summary>
        public ReadOnlyCollection<BlockPort> InputPorts => Ports.Where(p => p.Direction == BlockPortDirection.Input).ToList().AsReadOnly();

        /// <summary>
        /// Gets or sets the Number of Input/Output.
        /// </summary>
        public int NumberOfInputOutputs
        {
            // Only input ports are counted, so extra or missing outputs do not change this value.
            get => InputPorts.Count;
            set
            {
                // The count is clamped to at least 1. A value of 0 or less still leaves one pair
                // of ports.
                int noInputOutputs = Math.Max(1, value);
                // When the count is already correct, this returns early and no ports or
                // notifications change.
                if (noInputOutputs == this.InputPorts.Count) return;

                if (noInputOutputs < InputPorts.Count)
                {
                    // The surplus inputs with the largest Y values are removed, whatever their
                    // names are.
                    InputPorts.OrderBy(p => p.Location.Y).Skip(noInputOutputs).ToList().ForEach(RemovePort);
                }
                // Outputs are trimmed against their own count, apart from the inputs.
                if (noInputOutputs < OutputPorts.Count)
                {
                    OutputPorts.OrderBy(p => p.Location.Y).Skip(noInputOutputs).ToList().ForEach(RemovePort);
                }

                // Each pair gets an equal band of the height, centred within it. For 2 pairs the
                // step is 0.5 and the ports sit at 0.25 and 0.75.
                double y = 1.0 / noInputOutputs;
                double yOffset = y / 2;

                // Both lists are fixed before the loop, so ports created in the loop are not found
                // in them.
                var inputPorts = this.InputPorts.OrderBy(p => p.Location.Y).ToList();
                var outputPorts = this.OutputPorts.OrderBy(p => p.Location.Y).ToList();

                for (int i = 0; i < noInputOutputs; i++)
                {
                    string nameIn = $"Input{i + 1}";
                    // An existing port with the expected name is reused and moved, which keeps its
                    // connections in place.
                    BlockPort inputPort = inputPorts.FirstOrDefault(p => p.Name == nameIn);
                    if (inputPort == null)
                    {
                        this.AddPort(nameIn, BlockPortDirection.Input, new BlockPortLocation(0, yOffset)).AddDigitalData();
                    }
                    else
                    {
                        // A port within the 0.001 tolerance keeps its location, so only ports that
                        // are noticeably off their slot are moved.
                        inputPort.Location = Math.Abs(inputPort.Location.Y - yOffset) < 0.001 
                            ? inputPort.Location
                            : new BlockPortLocation(0, yOffset);
                    }

                    string outName = $"Output{i + 1}";
                    BlockPort outputPort = outputPorts.FirstOrDefault(p => p.Name == outName);
                    if (outputPort == null)
                    {
                        // New outputs go on the right edge at the same height as their paired
                        // input.
                        this.AddPort(outName, BlockPortDirection.Output, new BlockPortLocation(1, yOffset)).AddDigitalData();
                    }
                    else
                    {
                        outputPort.Location = Math.Abs(outputPort.Location.Y - yOffset) < 0.001 
                            ? outputPort.Location 
                            : new BlockPortLocation(1, yOffset);
                    }

                    yOffset += y;
                }

                // InputPorts is a computed property, so its change must be raised here.
                // OutputPorts gets no notification.
                OnPropertyChanged("NumberOfInputOutputs");
                OnPropertyChanged("InputPorts");
            }
        }

        /// <summary>
        /// Calculates the outputs.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
            for (int i = 0; i < this.NumberOfInputOutputs; i++)
            {
                // Data passes straight through. Index i pairs an input with an output by their
                // order in Ports.
                this.OutputPorts[i].CopyData(this.InputPorts[i]);
            }
        }

        /// <summary>
        /// Serializes the block information.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (null != info)
            {
                // The count is stored as an attribute and the label as a child element, matching
                // what deserialization reads.
                info.SetAttributeValue("NumberOfInputOutputs", this.NumberOfInputOutputs);
                info.Add(new XElement("Label", this.Label));
            }
        }

        /// <summary>
        /// Deserializes the block information.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (null != info)
            {
                // When the attribute is absent, the count defaults to 2 rather than the
                // constructor's 1.
                this.NumberOfInputOutputs = info.AttributeValue("NumberOfInputOutputs", 2);

                // A missing Label element makes First throw, so saved settings must contain one.
                this.Label = info.Descendants("Label").First().Value;
            }
        }
    }
}
