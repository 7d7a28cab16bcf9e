using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// Diagram block that copies the clock frequency from its input port straight to its output
	/// port without changing it.
	/// </summary>
	public class AMUXBlock : Block
	{
		#region Private fields

		private readonly BlockPort inputPort;
		private readonly BlockPort outputPort;

		#endregion

		#region Private properties

		private string label = "AMUX";

		#endregion

		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AMUXBlock"/> class.
		/// </summary>
		public AMUXBlock()
		{
			DisplayName	= "AMUX";

			// Ports are placed by relative position on the block outline, so the input sits at the
			// left middle and the output at the right middle.
			inputPort	= AddPort("Input",	BlockPortDirection.Input,	0.0,	0.5).AddDigitalData(false).RequireData<ClockData>();
			outputPort	= AddPort("Output",	BlockPortDirection.Output,	1.0,	0.5).AddDigitalData(false).RequireData<ClockData>();

			// This port carries digital data but no clock requirement, and nothing in this block
			// reads from it or writes to it.
			AddPort("Dummy",	BlockPortDirection.Output,	0.5,	0.0).AddDigitalData(false);		// Dummy port to keep up with operations used in test automation
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the block category.
		/// </summary>
		public override string BlockCategory
		{
			get { return "Signal Processing Components"; }
		}

		/// <summary>
		/// Gets the block description.
		/// </summary>
		public override string Description
		{
			get { return "An AMUX block"; }
		}

		/// <summary>
		/// Gets the default height of the block.
		/// </summary>
		public override double DefaultHeight
		{
			get { return 40.0; }
		}

		/// <summary>
		/// Gets the default width of the block.
		/// </summary>
		public override double DefaultWidth
		{
			get { return 40.0; }
		}

		/// <summary>
		/// Gets the type of the properties editor.
		/// </summary>
		public override Type PropertiesEditorType
		{
			get { return typeof(GenericWithLabelPropertiesEditor); }
		}

		/// <summary>
		/// Gets the type of the runtime editor.
		/// </summary>
		public override Type RuntimeEditorType
		{
			get { return null; }
		}

		/// <summary>
		/// Gets and sets the label text which will be displayed in the block designer rather than the default display name.
		/// </summary>
		public string Label
		{
			get { return label; }
			set
			{
				label = value;
				OnPropertyChanged("Label");
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Performs the calculation of the output data. This is called when the inputs have changed.
		/// </summary>
		protected override void DoCalculateOutputs()
		{
			// The output frequency always equals the input frequency, so the tooltip below shows
			// the same value on both lines.
			outputPort.ClockData.Frequency = inputPort.ClockData.Frequency;

			ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines
			(
				"Input signal = {0}".FormatCurrent(inputPort.ClockData.Frequency.ToFrequencyString(2)),
				"Output signal = {0}".FormatCurrent(outputPort.ClockData.Frequency.ToFrequencyString(2))
			);
		}

		/// <summary>
		/// Performs the serialization of the block.
		/// </summary>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info != null)
			{
				info.Add(new XElement("Label", Label));
			}
		}

		/// <summary>
		/// Performs the deserialization of the block.
		/// </summary>
		protected override void DeserializeBlockInformation(XElement info)
		{
			if (info != null)
			{
				// First() throws if the saved element has no Label, so block data saved without a
				// label cannot be loaded.
				Label = info.Descendants("Label").First().Value;
			}
		}

		#endregion
	}
}
