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
    /// A block for a Half Band Block for Decimation.
    /// </summary>
    /// <seealso cref="Block" />
    public sealed class HBDecimationBlock : Block
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HBDecimationBlock" /> class.
        /// </summary>
        public HBDecimationBlock()
        {
            // Setting the count here builds the first input and output pair, so a new block always
            // starts with Input1 and Output1.
            this.DisplayName = "Half Band Block for Decimation";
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
        public override string Description => "A half band block for decimation";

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
        /// The default label matches the display name until it is changed or restored from saved
        /// settings.
        /// </summary>
        private string label = "Half Band Block for Decimation";
        public string Label
        {
            get => label;
            set
            {
                // The change is raised even when the new value equals the old one.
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
            // The count is read from the input ports alone, so output ports do not change the
            // value reported here.
            get => InputPorts.Count;
            set
            {
                // Zero and negative values are raised to 1, so the block always keeps at least one
                // pair.
                int noInputOutputs = Math.Max(1, value);
                // An unchanged count returns before any port is moved or any notification is
                // raised.
                if (noInputOutputs == this.InputPorts.Count) return;

                if (noInputOutputs < InputPorts.Count)
                {
                    // Surplus ports are removed from the bottom up. Ports are ranked by vertical
                    // position, not by name, so the lowest ones go first.
                    InputPorts.OrderBy(p => p.Location.Y).Skip(noInputOutputs).ToList().ForEach(RemovePort);
                }
                // Outputs are trimmed on their own count, since the number of outputs can differ
                // from the number of inputs.
                if (noInputOutputs < OutputPorts.Count)
                {
                    OutputPorts.OrderBy(p => p.Location.Y).Skip(noInputOutputs).ToList().ForEach(RemovePort);
                }

                // Ports are spaced evenly, each in the middle of its own band. For 4 pairs the
                // step is 0.25 and the positions are 0.125, 0.375, 0.625 and 0.875.
                double y = 1.0 / noInputOutputs;
                double yOffset = y / 2;

                // These snapshots are taken once, so ports added inside the loop are never looked
                // up again.
                var inputPorts = this.InputPorts.OrderBy(p => p.Location.Y).ToList();
                var outputPorts = this.OutputPorts.OrderBy(p => p.Location.Y).ToList();

                for (int i = 0; i < noInputOutputs; i++)
                {
                    string nameIn = $"Input{i + 1}";
                    // Ports are matched by name. An existing port that keeps its name is kept
                    // along with its connections and is only moved.
                    BlockPort inputPort = inputPorts.FirstOrDefault(p => p.Name == nameIn);
                    if (inputPort == null)
                    {
                        this.AddPort(nameIn, BlockPortDirection.Input, new BlockPortLocation(0, yOffset)).AddDigitalData();
                    }
                    else
                    {
                        // A port already within 0.001 of its slot keeps its location object, which
                        // avoids a needless position change.
                        inputPort.Location = Math.Abs(inputPort.Location.Y - yOffset) < 0.001 
                            ? inputPort.Location
                            : new BlockPortLocation(0, yOffset);
                    }

                    string outName = $"Output{i + 1}";
                    BlockPort outputPort = outputPorts.FirstOrDefault(p => p.Name == outName);
                    if (outputPort == null)
                    {
                        // Outputs sit on the right edge (x = 1), level with the input that has the
                        // same number.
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

                // InputPorts is computed on each read, so its change is raised by hand. No change
                // is raised for OutputPorts.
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
                // This relies on the input and output lists lining up by index in Ports order, so
                // the data from each input reaches the matching output.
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
                // The count goes in an attribute and the label in a child element. Deserialization
                // reads both from the same places.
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
                // A missing attribute falls back to 2, not to the 1 used by the constructor.
                this.NumberOfInputOutputs = info.AttributeValue("NumberOfInputOutputs", 2);

                // First throws an InvalidOperationException if no Label element is present under
                // the info element.
                this.Label = info.Descendants("Label").First().Value;
            }
        }
    }
}
