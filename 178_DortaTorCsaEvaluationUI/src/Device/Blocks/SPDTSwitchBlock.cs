using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A SPDT Switch block that offers common manipulation of the input source onto one of two output options
	/// </summary>
	public sealed class SPDTSwitchBlock : CustomOnClickBlockBase
	{
		private readonly BlockProperty<bool> switchPositionProperty;
		private bool selectedOutput;

		/// <summary>
		/// Constructor
		/// </summary>
		public SPDTSwitchBlock()
		{
			this.DisplayName = "SPDT Switch";

			this.AddPort("Input", BlockPortDirection.Input, 0.0, 0.5).AddDigitalData();
			this.AddPort("Output1", BlockPortDirection.Output, 1.0, 0.1).AddDigitalData();
			this.AddPort("Output2", BlockPortDirection.Output, 1.0, 0.9).AddDigitalData();

			// A new block starts with SelectedOutput false, but when a saved block has no
			// attribute it loads as true.
			selectedOutput = false;

			switchPositionProperty = this.AddProperty("SwitchPositionProperty", false);
		}

		#region IBlock Members

		/// <summary>
		/// Gets the block category.
		/// </summary>
		/// <value>
		/// The block category.
		/// </value>
		public override string BlockCategory => "Switch Blocks";

		/// <summary>
		/// Gets a brief description of the block
		/// </summary>
		/// <value>
		/// The Description of the block
		/// </value>
		public override string Description => "An SPDT switch block that switches an input into one of two output ports";

		/// <summary>
		/// Gets the default height.
		/// </summary>
		/// <value>
		/// The default height.
		/// </value>
		public override double DefaultHeight => (double)Application.Current.FindResource("largeBlockHeight");

		/// <summary>
		/// Gets the default width.
		/// </summary>
		/// <value>
		/// The default width.
		/// </value>
		public override double DefaultWidth => (double)Application.Current.FindResource("largeBlockWidth");

		/// <summary>
		/// Gets the properties editor that should be used when the user edits this block.
		/// </summary>
		/// <value>
		/// The properties editor type.
		/// </value>
		public override Type PropertiesEditorType => typeof(SPDTSwitchBlockPropertiesEditor);

		/// <summary>
		/// Gets the type of the runtime editor for this block, or null if this block has no runtime editor
		/// </summary>
		/// <value>
		/// The type of the runtime editor.
		/// </value>
		public override Type RuntimeEditorType => null;

		#endregion

		/// <summary>
		/// Gets the input port.
		/// </summary>
		/// <value>
		/// The input port.
		/// </value>
		public BlockPort InputPort => this.Ports.FirstOrDefault(p => p.Direction == BlockPortDirection.Input);

		/// <summary>
		/// Gets the output port.
		/// </summary>
		/// <value>
		/// The output ports.
		/// </value>
		public ReadOnlyCollection<BlockPort> OutputPorts => this.Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly();

		/// <summary>
		/// Gets or sets which output the input is currently switched to
		/// </summary>
		/// <value>
		/// The type of the selected output.
		/// </value>
		public bool SelectedOutput
		{
			get => this.selectedOutput;
			set
			{
				// The equality guard stops the cycle where a change to the property value sets
				// SelectedOutput back to the same value and raises repeated notifications.
				if (this.selectedOutput != value)
				{
					// The field is updated before the bound block property, so the value change
					// that the property reports back finds the switch already in place.
					this.selectedOutput = value;
					this.switchPositionProperty.ExtendedData = value;
					this.OnPropertyChanged("SelectedOutput");
				}
			}
		}

		/// <summary>
		/// Gets the switch Position BlockProperty
		/// </summary>
		/// <value>
		/// The switch Position BlockProperty.
		/// </value>
		public BlockProperty<bool> SwitchPositionProperty => this.switchPositionProperty;

		#region IRuntimeClickable Members

		/// <summary>
		/// Will be called when the item is clicked on.
		/// </summary>
		/// <param name="isDoubleClick">Indicates whether the click was a double click, or just a single click.</param>
		public override void RuntimeClicked(bool isDoubleClick)
		{
			if (this.IsEnabled)
			{
				// Clicks are ignored while the block is disabled. Each accepted click flips
				// between the two outputs.
				this.SelectedOutput = !this.selectedOutput;
			}
		}

		#endregion

		/// <summary>
		/// Serializes the block information to the specified <see cref="XElement" />.
		/// </summary>
		/// <param name="info">The <see cref="XElement" /> to populate with information.</param>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info == null)
			{
				return;
			}

			info.SetAttributeValue("SelectedOutput", this.SelectedOutput);
		}

		/// <summary>
		/// Deserializes block information from the specified <see cref="XElement" />.
		/// </summary>
		/// <param name="info">The <see cref="XElement" /> that contains information for this block.</param>
		protected override void DeserializeBlockInformation(XElement info)
		{
			if (info == null)
			{
				return;
			}

			//this should always default to true
			this.SelectedOutput = info.AttributeValue("SelectedOutput", true);
		}

		/// <summary>
		/// Called when the property connection state updates
		/// </summary>
		/// <param name="blockProperty">transformer property</param>
		protected override void PropertyBindingChanged(BlockProperty blockProperty)
		{
			// Both binding changes and value changes copy the property's ExtendedData into the
			// switch, so whatever is connected to the property drives the switch position.
			if (blockProperty.Equals(this.switchPositionProperty))
			{
				this.SelectedOutput = this.switchPositionProperty.ExtendedData;
			}

			base.PropertyBindingChanged(blockProperty);
		}

		/// <summary>
		/// Called when the property value changes
		/// </summary>
		/// <param name="blockProperty">transformer property</param>
		protected override void PropertyValueChanged(BlockProperty blockProperty)
		{
			if (blockProperty.Equals(this.switchPositionProperty))
			{
				this.SelectedOutput = this.switchPositionProperty.ExtendedData;
			}

			base.PropertyValueChanged(blockProperty);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
