using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A block which switches the input clock into one of several outputs
	/// </summary>
	public sealed class UnSwitchBlock : CustomOnClickBlockBase
	{
		private readonly BlockProperty<int> switchPositionProperty;
		private int selectedOutput;

		/// <summary>
		/// Initializes a new instance of the UnSwitch block
		/// </summary>
		public UnSwitchBlock()
		{
			DisplayName = "Output Switch";

			AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddDigitalData(requireData: true);

			NumberOfOutputs = 2;

			switchPositionProperty = AddProperty<int>("SwitchPositionProperty", 0);
			switchPositionProperty.LookupValueChanged += SwitchPositionPropertyOnLookupValueChanged;
		}

		/// <summary>
		/// Returns the name of the block category
		/// </summary>
		public override string BlockCategory
		{
			get { return "Switch Blocks"; }
		}

		/// <summary>
		/// Returns the description of the block
		/// </summary>
		public override string Description
		{
			get { return "A block that switches an input into any number of output ports"; }
		}

		/// <summary>
		/// The default block height
		/// </summary>
		public override double DefaultHeight
		{
			get { return (double)Application.Current.FindResource("mediumBlockHeight"); }
		}

		/// <summary>
		/// The default block width
		/// </summary>
		public override double DefaultWidth
		{
			get { return (double)Application.Current.FindResource("smallBlockWidth"); }
		}

		/// <summary>
		/// The type of properties editor to use
		/// Can be null if the block does not provide a properties editor
		/// </summary>
		public override Type PropertiesEditorType
		{
			get { return typeof(UnSwitchBlockPropertiesEditor); }
		}

		/// <summary>
		/// The type of runtime UI to use
		/// Can be null if the block does not provide a runtime UI
		/// </summary>
		public override Type RuntimeEditorType
		{
			get { return null; }
		}

		/// <summary>
		/// EXPORTED: Gets the single input port for this block
		/// </summary>
		/// <value>The input port.</value>
		public BlockPort InputPort
		{
			get { return Ports.FirstOrDefault(p => p.Direction == BlockPortDirection.Input); }
		}

		/// <summary>
		/// The output ports of this switch block
		/// </summary>
		public ReadOnlyCollection<BlockPort> OutputPorts
		{
			get { return Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly(); }
		}

		/// <summary>
		/// The number of output ports to show on this switch block
		/// </summary>
		public int NumberOfOutputs
		{
			get { return OutputPorts.Count; }

			set
			{
				// At least two outputs are always kept, so a stored or bound value of 0 or 1 still
				// yields two ports.
				var numberOfOutputs = Math.Max(2, value);
				if (numberOfOutputs != OutputPorts.Count)
				{
					if (numberOfOutputs < OutputPorts.Count)
					{
						// Ports beyond the new count are removed from the bottom up by vertical
						// position, so the upper outputs keep their connections.
						OutputPorts.
							OrderBy(p => p.Location.Y).
							Skip(numberOfOutputs).
							ToList().
							ForEach(RemovePort);
					}

					const double totalHeight = 1;
					// Outputs are spread evenly with half a step of margin at each end; for three
					// outputs deltaY is 1/3 and the ports sit at about 0.167, 0.5 and 0.833.
					var deltaY = totalHeight / numberOfOutputs;
					var currentY = deltaY / 2;
					var bestFitOutputs = OutputPorts.OrderBy(p => p.Location.Y).ToList();

					for (var i = 0; i < numberOfOutputs; i++)
					{
						var name = "Output" + (i + 1);
						// Ports are matched by name, so Output1..OutputN survive a resize and only
						// their positions change.
						var existingPort = bestFitOutputs.FirstOrDefault(p => p.Name == name);
						if (existingPort == null)
						{
							AddPort(name, BlockPortDirection.Output, new BlockPortLocation(1, currentY)).AddDigitalData(requireData: true);
						}
						else
						{
							// A port within 0.001 of its slot keeps its location object, which
							// avoids a position change for ports that did not move.
							existingPort.Location = Math.Abs(existingPort.Location.Y - currentY) < 0.001 ? existingPort.Location : new BlockPortLocation(1, currentY);
						}

						currentY += deltaY;
					}

					OnPropertyChanged("NumberOfOutputs");
					OnPropertyChanged("OutputPorts");
					OnPropertyChanged("SwitchPositionGeometry");

					// Shrinking can leave the selection past the last port; it is pulled back to
					// the last output so SwitchPositionGeometry keeps a valid index.
					if (SelectedOutput >= OutputPorts.Count)
					{
						SelectedOutput = OutputPorts.Count - 1;
					}
				}
			}
		}

		/// <summary>
		/// The currently selected output for this switch block
		/// </summary>
		public int SelectedOutput
		{
			get
			{
				return selectedOutput;
			}

			set
			{
				// The value is clamped to 0 through the last output index, so out-of-range input
				// from XML or a binding selects the nearest valid output.
				var outputNumber = Math.Max(Math.Min(value, OutputPorts.Count - 1), 0);
				if (selectedOutput != outputNumber)
				{
					// The switch property is written before the field, which keeps the block
					// property and the selected output in step.
					switchPositionProperty.ExtendedData = outputNumber;
					selectedOutput = outputNumber;
					OnPropertyChanged("SelectedOutput");
					OnPropertyChanged("SwitchPositionGeometry");
					CalculateOutputs();
				}
			}
		}

		/// <summary>
		/// Gets the geometry to display for the output positions
		/// </summary>
		public Geometry SwitchPositionGeometry
		{
			get
			{
				// Invariant culture keeps the decimal point a dot, which Geometry.Parse needs; a
				// comma from another culture would break the path.
				var yValue = OutputPorts[SelectedOutput].Location.Y.ToString(CultureInfo.InvariantCulture);
				// Draws the right edge from 0 to 1, then a line from the selected port height back
				// to the input at mid-height.
				return Geometry.Parse("M 1,0 1,1 M 1," + yValue + " 0,0.5");
			}
		}

		/// <summary>
		/// Gets the block property that designates the switch position
		/// </summary>
		public BlockProperty<int> SwitchPositionProperty
		{
			get { return switchPositionProperty; }
		}

		/// <summary>
		/// Called by 'shape' blocks when you click them, runtime operation.
		/// </summary>
		/// <param name="isDoubleClick">if set to <c>true</c> if the user double clicked the mouse.</param>
		public override void RuntimeClicked(bool isDoubleClick)
		{
			if (IsEnabled)
			{
				// Each click advances one output and wraps to the first after the last; with three
				// outputs, 2 goes to 0.
				var operatingOutput = selectedOutput + 1;
				SelectedOutput = (operatingOutput >= NumberOfOutputs) ? 0 : operatingOutput;
			}
		}

		/// <summary>
		/// Calculates the output port values for a block.  The default implementation simply
		/// copies all inputs to outputs.
		/// Self-calculating blocks should override this.
		/// </summary>
		protected override void DoCalculateOutputs()
		{
			// With no matching output there is nothing to route, so the tooltip is cleared and the
			// ports are left as they are.
			if (OutputPorts.Count == 0 || SelectedOutput >= OutputPorts.Count)
			{
				ToolTip = null;
				return;
			}

			// Clear outputs
			for (var i = 0; i < OutputPorts.Count; i++)
			{
				if (i != SelectedOutput)
				{
					// Every output other than the selected one is forced to zero so only one port
					// carries the signal.
					OutputPorts[i].ClockData.Frequency = 0;
				}
			}

			if (!IsEnabled)
			{
				OutputPorts[SelectedOutput].ClockData.Frequency = 0;
				ToolTip = null;
			}
			else
			{
				// The selected output takes the whole input data, not just the frequency.
				OutputPorts[SelectedOutput].CopyData(InputPort);
				ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines("Output signal = {0}".FormatCurrent(OutputPorts[SelectedOutput].ClockData.Frequency.ToFrequencyString(2)));
			}
		}

		/// <summary>
		/// Serializes the information regarding the custom block configuration
		/// </summary>
		/// <param name="info">
		/// The XML information element that containing the custom configuration.
		/// </param>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info != null)
			{
				info.SetAttributeValue("NumberOfOutputs", NumberOfOutputs);
				info.SetAttributeValue("SelectedOutput", SelectedOutput);
			}
		}

		/// <summary>
		/// De-serializes the information regarding the block configuration
		/// </summary>
		/// <param name="info">
		/// The XML information element that containing the custom configuration.
		/// </param>
		protected override void DeserializeBlockInformation(XElement info)
		{
			if (info != null)
			{
				// Missing attributes fall back to 0, which the setters clamp to two outputs and
				// the first output.
				NumberOfOutputs = info.AttributeValue("NumberOfOutputs", 0);
				// Outputs are restored before the selection, since the selection is clamped
				// against the current port count.
				SelectedOutput = info.AttributeValue("SelectedOutput", 0);
			}
		}

		/// <summary>
		/// When overridden in a derived class, handles the actions to take when a block property has changed its enumeration binding
		/// </summary>
		/// <param name="blockProperty">The block property that had its enumeration binding change</param>
		protected override void PropertyBindingChanged(BlockProperty blockProperty)
		{
			if (Equals(blockProperty, switchPositionProperty))
			{
				// A change in binding can change how many enabled values exist, so the output
				// count is recomputed.
				SetNumberOfOutputs();
			}

			base.PropertyBindingChanged(blockProperty);
		}

		/// <summary>
		/// When overridden in a derived class, handles the actions to take when a block property has changed its value
		/// </summary>
		/// <remarks>
		/// Should call RequestToIterateAllProperties on the diagram to achieve look-up property enumeration values updating
		/// </remarks>
		/// <param name="blockProperty">The block property that had its value change</param>
		protected override void PropertyValueChanged(BlockProperty blockProperty)
		{
			if (Equals(blockProperty, switchPositionProperty))
			{
				// A value change in the switch property moves the switch; SelectedOutput clamps it
				// to the existing outputs.
				SelectedOutput = switchPositionProperty.ExtendedData;
			}

			base.PropertyValueChanged(blockProperty);
		}

		/// <summary>
		/// Disposes the Block
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> to dispose all resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				switchPositionProperty.LookupValueChanged -= SwitchPositionPropertyOnLookupValueChanged;
			}

			base.Dispose(disposing);
		}

		private void SwitchPositionPropertyOnLookupValueChanged(object sender, DortaTor.Csa.EventArgs<EnumerationElementLookup<int>> eventArgs)
		{
			SetNumberOfOutputs();
		}

		private void SetNumberOfOutputs()
		{
			if (switchPositionProperty.HasEnumerationBinding)
			{
				// One output per enabled enumeration value; fewer than two enabled values still
				// gives two outputs.
				NumberOfOutputs = switchPositionProperty.ExtendedValues.Count(x => x.Enabled);
			}
		}
	}
}
