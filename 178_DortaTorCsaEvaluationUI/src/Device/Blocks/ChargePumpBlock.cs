using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.UI;
using System;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// Clock block that passes on the magnitude of the input frequency and flags a validation error
	/// when that output is above the tolerance.
	/// </summary>
	public class ChargePumpBlock : Block
	{
		#region Private fields

		private readonly BlockProperty<int> operationModeProperty;
		private readonly BlockProperty<decimal> currentProperty;

		private readonly BlockPort inputSignalPort;
		private readonly BlockPort outputSignalPort;

		#endregion

		#region Private properties

		private decimal tolerance;
		private string label = "Charge Pump";

		#endregion

		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ChargePumpBlock"/> class.
		/// </summary>
		public ChargePumpBlock()
		{
			DisplayName = "Charge Pump";

			operationModeProperty		= AddProperty<int>("OperationModeProperty",	1);
			currentProperty				= AddProperty("CurrentProperty",		1m);

			inputSignalPort				= AddPort("Input1",		BlockPortDirection.Input,	0.0,	0.5).AddDigitalData(false).RequireData<ClockData>();
			outputSignalPort			= AddPort("Output",		BlockPortDirection.Output,	1.0,	0.5).AddDigitalData(false).RequireData<ClockData>();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the block category.
		/// </summary>
		public override string BlockCategory
		{
			get { return "Clock Components"; }
		}

		/// <summary>
		/// Gets the block description.
		/// </summary>
		public override string Description
		{
			get { return "A Charge Pump block"; }
		}

		/// <summary>
		/// Gets the default height of the block.
		/// </summary>
		public override double DefaultHeight
		{
			get
			{
				// The size comes from a shared application resource, so it throws if no current
				// application exists or the key is missing, and the cast fails unless the resource
				// is a double.
				return (double) System.Windows.Application.Current.FindResource("mediumBlockHeight");
			}
		}

		/// <summary>
		/// Gets the default width of the block.
		/// </summary>
		public override double DefaultWidth
		{
			get
			{
				return (double) System.Windows.Application.Current.FindResource("largeBlockWidth");
			}
		}
		
		/// <summary>
		/// Gets the type of the properties editor.
		/// </summary>
		public override Type PropertiesEditorType
		{
			get
			{
				return typeof(ChargePumpPropertiesEditor);
			}
		}

		/// <summary>
		/// Gets the type of the runtime editor.
		/// </summary>
		public override Type RuntimeEditorType
		{
			get
			{
				return typeof(ChargePumpRuntimeEditor);
			}
		}

		/// <summary>
		/// Gets the input signal port.
		/// </summary>
		public BlockPort InputSignalPort
		{
			get { return inputSignalPort; }
		}

		/// <summary>
		/// Gets the output signal port.
		/// </summary>
		public BlockPort OutputSignalPort
		{
			get { return outputSignalPort; }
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

		/// <summary>
		/// Gets the mode of operation property of the block.
		/// </summary>
		public BlockProperty<int> OperationModeProperty 
		{
			get { return operationModeProperty; }
		}

		/// <summary>
		/// Gets the expected current output property of the block.
		/// </summary>
		public BlockProperty<decimal> CurrentProperty
		{
			get { return currentProperty; }
		}
		
		/// <summary>
		/// Gets and sets the tolerance allowed in valid frequency output.
		/// </summary>
		public decimal Tolerance 
		{
			get { return tolerance; }
			set
			{
				// Only the magnitude is kept, so setting -5 stores 5 and the tolerance is never
				// negative.
				tolerance = Math.Abs(value);

				// Outputs are recalculated before the change notification, so the tolerance error
				// has already been updated by the time listeners react.
				CalculateOutputs();

				OnPropertyChanged("Tolerance");
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Performs the calculation of the output data. This is called when the inputs have changed.
		/// </summary>
		protected override void DoCalculateOutputs()
		{
			// Taking the absolute value means a negative input frequency still gives a positive
			// output, for example -2 becomes 2.
			outputSignalPort.ClockData.Frequency = Math.Abs(inputSignalPort.ClockData.Frequency);

			ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines
			(
				"Input signal = {0}".FormatCurrent(inputSignalPort.ClockData.Frequency.ToFrequencyString(2)),
				"Output signal = {0}".FormatCurrent(outputSignalPort.ClockData.Frequency.ToFrequencyString(2))
			);

			// Old tolerance errors are cleared first so that at most one tolerance error exists
			// after each recalculation.
			Validation.ClearErrors(() => Tolerance);		// Remove all Tolerance errors

			// If the output frequency is greater than the tolerance
			if (outputSignalPort.ClockData.Frequency > tolerance)
			{
				Validation.AddError(() => Tolerance, ValidationMessageCode.Error, "Signal differential is out of tolerance");
			}
		}

		/// <summary>
		/// Performs the serialization of the block.
		/// </summary>
		protected override void SerializeBlockInformation(XElement info)
		{
			if (info != null)
			{
				// The tolerance is stored as an attribute while the label is stored as a child
				// element, and loading must read each from the same place.
				info.SetAttributeValue("Tolerance", Tolerance);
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
				// The current tolerance is used as the fallback when the attribute is absent, and
				// assigning it goes through the setter, so outputs and validation are recalculated
				// while the block is loading.
				Tolerance = info.AttributeValue("Tolerance", Tolerance);
				Label = info.Descendants("Label").First().Value;
			}
		}

		#endregion
	}
}
