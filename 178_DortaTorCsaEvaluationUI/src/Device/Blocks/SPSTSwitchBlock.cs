using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A SPST Switch block that offers the same functionality as switching an input.
	/// </summary>
	public sealed class SPSTSwitchBlock : CustomOnClickBlockBase
	{
		private readonly BlockProperty<bool> switchStateProperty;
		private bool switchClosed;

		/// <summary>
		/// Constructor
		/// </summary>
		public SPSTSwitchBlock()
		{
			this.DisplayName = "SPST Switch";

			this.AddPort("Input", BlockPortDirection.Input, 0.0, 0.83).AddDigitalData();
			this.AddPort("Output1", BlockPortDirection.Output, 1.0, 0.83).AddDigitalData();

			// A new block starts open, but saved data without the attribute loads as closed. The
			// loaded state therefore differs from the constructor default.
			switchClosed = false;

			this.switchStateProperty = this.AddProperty("SwitchStateProperty", false);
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
		public override string Description => "An SPST switch block that switches an input on or off";

		/// <summary>
		/// Gets the default height.
		/// </summary>
		/// <value>
		/// The default height.
		/// </value>
		public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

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
		public override Type PropertiesEditorType => typeof(SPSTSwitchBlockPropertiesEditor);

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
		/// The output port.
		/// </value>
		public BlockPort OutputPort => this.Ports.FirstOrDefault(p => p.Direction == BlockPortDirection.Output);

		/// <summary>
		/// Gets or sets the switch closed state.
		/// </summary>
		/// <value>
		/// Switch closed state.
		/// </value>
		public bool SwitchClosed
		{
			get => this.switchClosed;
			set
			{
				if (this.switchClosed != value)
				{
					// The field is written before the bound property. The equality guard keeps the
					// echo from PropertyValueChanged from raising the change notice twice.
					this.switchClosed = value;
					this.switchStateProperty.ExtendedData = value;
					this.OnPropertyChanged("SwitchClosed");
				}
			}
		}

		/// <summary>
		/// Gets the switch state BlockProperty
		/// </summary>
		/// <value>
		/// The switch state BlockProperty.
		/// </value>
		public BlockProperty<bool> SwitchStateProperty => this.switchStateProperty;

		#region IRuntimeClickable Members

		/// <summary>
		/// Will be called when the item is clicked on.
		/// </summary>
		/// <param name="isDoubleClick">Indicates whether the click was a double click, or just a single click.</param>
		public override void RuntimeClicked(bool isDoubleClick)
		{
			// Clicks only toggle the switch while the block is enabled.
			if (this.IsEnabled == true)
				this.SwitchClosed = !switchClosed;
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

			info.SetAttributeValue("SwitchClosed", this.SwitchClosed);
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

			//default to swith closed to allow backwards compatibility with the original switch see AT-1091 reference.
			this.SwitchClosed = info.AttributeValue("SwitchClosed", true);
		}

		/// <summary>
		/// Called when the property connection state updates
		/// </summary>
		/// <param name="blockProperty">transformer property</param>
		protected override void PropertyBindingChanged(BlockProperty blockProperty)
		{
			// Whatever is bound to the switch state property controls SwitchClosed both when the
			// binding changes and when its value changes.
			if (blockProperty.Equals(this.switchStateProperty))
			{
				this.SwitchClosed = this.switchStateProperty.ExtendedData;
			}

			base.PropertyBindingChanged(blockProperty);
		}

		/// <summary>
		/// Called when the property value changes
		/// </summary>
		/// <param name="blockProperty">transformer property</param>
		protected override void PropertyValueChanged(BlockProperty blockProperty)
		{
			if (blockProperty.Equals(this.switchStateProperty))
			{
				this.SwitchClosed = this.switchStateProperty.ExtendedData;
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
