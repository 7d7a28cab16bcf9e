using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.UI.Interfaces;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A JESD block
	/// </summary>
	public sealed class JESDBlock : Evaluation.Devices.Block
	{
		/// <summary>
		/// Only ports whose names start with these prefixes count as dynamic, so the clock port is
		/// never counted, removed or repositioned when the input or output count changes.
		/// </summary>
		private const string DynamicInputPortPrefix = "Input";
		private const string DynamicOutputPortPrefix = "Output";
		private readonly BlockPort clockInputSignalPort;
		private double labelAngle = 0;
		private string label = "JESD";

		/// <summary>
		/// Constructor
		/// </summary>
		public JESDBlock()
		{
			this.DisplayName = "JESD Block";

			// we start with 2 inputs and outputs
			this.NumberOfInputs = 2;
			this.NumberOfOutputs = 2;


			// add the clock signal port
			this.clockInputSignalPort = this.AddPort("ClockInput", Evaluation.Devices.BlockPortDirection.Input, .5, 1).AddDigitalData();
		}

		#region IBlock Members

		/// <summary>
		/// Gets the block category.
		/// </summary>
		/// <value>
		/// The block category.
		/// </value>
		public override string BlockCategory => "Signal Processing Components";

		/// <summary>
		/// Gets a brief description of the block
		/// </summary>
		/// <value>
		/// The Description of the block
		/// </value>
		public override string Description => "A JESD block.";

		/// <summary>
		/// Gets the default height.
		/// </summary>
		/// <value>
		/// The default height.
		/// </value>
		public override double DefaultHeight => (double)System.Windows.Application.Current.FindResource("largeBlockHeight");

		/// <summary>
		/// Gets the default width.
		/// </summary>
		/// <value>
		/// The default width.
		/// </value>
		public override double DefaultWidth => (double)System.Windows.Application.Current.FindResource("mediumBlockWidth");

		/// <summary>
		/// Gets the properties editor that should be used when the user edits this block.
		/// </summary>
		/// <value>
		/// The properties editor type.
		/// </value>
		public override Type PropertiesEditorType => typeof(JESDPropertiesEditor);

		/// <summary>
		/// Gets the type of the runtime editor for this block, or null if this block has no runtime editor
		/// </summary>
		/// <value>
		/// The type of the runtime editor.
		/// </value>
		public override Type RuntimeEditorType => null;

		#endregion

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>
		/// The label.
		/// </value>
		public string Label
		{
			get { return this.label; }
			set
			{
				this.label = value;
				this.OnPropertyChanged("Label");
			}
		}

		/// <summary>
		/// Gets a list of rotation angle for this block's label.
		/// </summary>
		/// <value>
		/// A list of rotation angle for this block's label.
		/// </value>
		public IEnumerable<double> LabelAngles => new[] { -90.0, 0.0, 90.0 };

		/// <summary>
		/// Gets or sets the label angle.
		/// </summary>
		/// <value>
		/// The label angle.
		/// </value>
		public double LabelAngle
		{
			get { return this.labelAngle; }
			set
			{
				this.labelAngle = value;
				this.OnPropertyChanged("LabelAngle");
			}
		}

		/// <summary>
		/// Gets the output ports.
		/// </summary>
		/// <value>
		/// The output ports.
		/// </value>
		public ReadOnlyCollection<BlockPort> OutputPorts => this.Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly();

		/// <summary>
		/// Gets the input ports.
		/// </summary>
		/// <value>
		/// The input ports.
		/// </value>
		public ReadOnlyCollection<BlockPort> InputPorts => this.Ports.Where(p => p.Direction == BlockPortDirection.Input).ToList().AsReadOnly();

		/// <summary>
		/// Gets or sets the number of inputs this block will display.
		/// </summary>
		/// <value>
		/// The number of inputs this block will display.
		/// </value>
		public int NumberOfInputs
		{
			get
			{
				return this.InputPorts.Count(p => p.Name.StartsWith(DynamicInputPortPrefix));
			}
			set
			{
				this.SetNumberOfDynamicPorts(BlockPortDirection.Input, value);
				this.OnPropertyChanged("NumberOfInputs");
				this.OnPropertyChanged("InputPorts");
			}
		}

		/// <summary>
		/// Gets or sets the number of outputs this block will display.
		/// </summary>
		/// <value>
		/// The number of outputs this block will display.
		/// </value>
		public int NumberOfOutputs
		{
			get
			{
				return this.OutputPorts.Count(p => p.Name.StartsWith(DynamicOutputPortPrefix));
			}
			set
			{
				this.SetNumberOfDynamicPorts(BlockPortDirection.Output, value);
				this.OnPropertyChanged("NumberOfOutputs");
				this.OnPropertyChanged("OutputPorts");
			}
		}

		/// <summary>
		/// Gets the clock input port.
		/// </summary>
		/// <value>
		/// The clock input port.
		/// </value>
		public BlockPort ClockInputPort => this.clockInputSignalPort;

		/// <summary>
		/// Performs the calculations for each output as appropriate for this block.
		/// </summary>
		protected override void DoCalculateOutputs()
		{
			// Every dynamic output receives a copy of the first input port's data. The other
			// inputs and the clock are not used in the calculation.
			for (var i = 0; i < this.NumberOfOutputs; i++)
			{
				// InputPorts[0] is the first input in port-list order. This may be the clock port
				// rather than Input1, depending on the order in which the base class keeps its
				// ports.
				this.OutputPorts[i].CopyData(this.InputPorts[0]);
			}
		}

		/// <summary>
		/// Serializes the block information to the specified <see cref="T:System.Xml.Linq.XElement" />.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Xml.Linq.XElement" /> to populate with information.</param>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info == null)
			{
				return;
			}

			info.SetAttributeValue("NumberOfInputs", this.NumberOfInputs);
			info.SetAttributeValue("NumberOfOutputs", this.NumberOfOutputs);
			var labElement = new XElement("Label", this.Label);
			labElement.SetAttributeValue("Angle", this.LabelAngle);
			info.Add(labElement);
		}

		/// <summary>
		/// Deserializes block information from the specified <see cref="T:System.Xml.Linq.XElement" />.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Xml.Linq.XElement" /> that contains information for this block.</param>
		protected override void DeserializeBlockInformation(XElement info)
		{
			if (info == null)
			{
				return;
			}

			// If the attributes are missing, the counts fall back to two each, which matches the
			// defaults a new block starts with.
			this.NumberOfInputs = info.AttributeValue("NumberOfInputs", 2);
			this.NumberOfOutputs = info.AttributeValue("NumberOfOutputs", 2);

			// First throws if there is no Label element, so saved data without a label cannot be
			// loaded.
			var labelElement = info.Descendants("Label").First();
			this.Label = labelElement.Value;
			this.LabelAngle = labelElement.AttributeValue("Angle", 0.0);
		}

		/// <summary>
		/// Sets the number of dynamic ports.
		/// </summary>
		/// <param name="direction">The direction.</param>
		/// <param name="value">The number of ports to create.</param>
		private void SetNumberOfDynamicPorts(BlockPortDirection direction, int value)
		{
			// Values below one are raised to one, so a block always keeps at least one dynamic
			// input and one dynamic output, even for zero or negative counts read from a file.
			var num = Math.Max(1, value);
			var prefix = direction == BlockPortDirection.Input ? DynamicInputPortPrefix : DynamicOutputPortPrefix;
			var oldPorts = this.Ports.Where(p => p.Direction == direction && p.Name.StartsWith(prefix)).ToList();

			// if the number of ports that we want matches the number of ports we already have, then don't change anything
			if (num == oldPorts.Count)
			{
				return;
			}

			// if we want less ports then we already have, remove the excess ports
			if (num < oldPorts.Count)
			{
				// Ports are removed from the bottom up: after sorting by Y the first num stay and
				// the rest are removed, together with whatever is connected to them.
				oldPorts.OrderBy(p => p.Location.Y).Skip(num).ToList().ForEach(this.RemovePort);
			}

			// Each port gets an equal band of the block height and sits in the middle of its band.
			// For example, with three ports the bands are 1/3 high and the ports sit at Y 1/6, 1/2
			// and 5/6.
			var y = 1.0 / num;

			// now, go through and adjust each port from 0 to the number of ports we have to make sure they're positioned correctly
			var yLoc = y / 2.0;
			var ports = oldPorts.OrderBy(p => p.Location.Y).ToList();
			for (var i = 0; i < num; i++)
			{
				var name = prefix + (i + 1);
				// Ports are matched by name, not by position. A surviving port named Input2 keeps
				// its identity and connections and is only moved.
				var port = ports.FirstOrDefault(p => p.Name == name);
				var x = direction == BlockPortDirection.Input ? 0d : 1d;

				if (port == null)
				{
					// add the port if it doesn't exist
					this.AddPort(name, direction, new BlockPortLocation(x, yLoc)).AddDigitalData();
				}
				else
				{
					// update the port's location if the port exists
					port.Location = Math.Abs(port.Location.Y - yLoc) < 0.001 ? port.Location : new BlockPortLocation(x, yLoc);
				}

				// also, go ahead and move the yLoc down to the next spot for the next port that we may need to add.
				yLoc += y;
			}
		}
	}
}
