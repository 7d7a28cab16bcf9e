using System;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A block which divides the input clock by a specified value
	/// </summary>
	public class DividerBlock : EditModeOnClickBlockBase
	{
		private readonly BlockProperty<decimal> valueProperty;
		private readonly BlockPort inputSignalPort;
		private readonly BlockPort outputSignalPort;

		/// <summary>
		/// Initializes a new instance of the DividerBlock class.
		/// </summary>
		public DividerBlock()
		{
			DisplayName = "Divider";
			inputSignalPort = AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddDigitalData(requireData: false).RequireData<ClockData>();
			outputSignalPort = AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData(requireData: false).RequireData<ClockData>();
			// The divisor starts at 2, so a new block halves its input.
			valueProperty = AddProperty("ValueProperty", 2m);

			// A change of the bound parameter recalculates the outputs at once.
			valueProperty.BindToChanged += OnValuePropertyChanged;
		}

		/// <summary>
		/// Gets the block category.
		/// Applications may override BlockCategory to provide their own category name for 
		/// shape block catalog.
		/// </summary>
		public override string BlockCategory
		{
			get { return "Common Blocks"; }
		}

		/// <summary>
		/// Returns the description of the block
		/// </summary>
		public override string Description
		{
			get { return "A block that divides an input signal"; }
		}

		/// <summary>
		/// The default block height
		/// </summary>
		public override double DefaultHeight
		{
			get { return (double)Application.Current.FindResource("smallBlockHeight"); }
		}

		/// <summary>
		/// The default block width
		/// </summary>
		public override double DefaultWidth
		{
			get { return (double)Application.Current.FindResource("mediumBlockWidth"); }
		}

		/// <summary>
		/// The type of properties editor to use
		/// Can be null if the block does not provide a properties editor
		/// </summary>
		public override Type PropertiesEditorType
		{
			get { return typeof(DividerPropertiesEditor); }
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
		/// Gets the divider value property for this block.
		/// </summary>
		/// <value>The value property.</value>
		public BlockProperty<decimal> ValueProperty
		{
			get { return valueProperty; }
		}

		/// <summary>
		/// EXPORTED: Gets the input signal port for this block, this block requires input clock data
		/// </summary>
		/// <value>The input signal port.</value>
		public BlockPort InputSignalPort
		{
			get { return inputSignalPort; }
		}

		/// <summary>
		/// EXPORTED: Gets the output signal port for this block, this block will output an clock data
		/// </summary>
		/// <value>The output signal port.</value>
		public BlockPort OutputSignalPort
		{
			get { return outputSignalPort; }
		}

		/// <summary>
		/// Calculates the output port values for a block.  The default implementation simply
		/// copies all inputs to outputs.
		/// Self-calculating blocks should override this.
		/// </summary>
		protected override void DoCalculateOutputs()
		{
			if (!IsEnabled)
			{
				outputSignalPort.ClockData.Frequency = 0;
				ToolTip = null;
			}
			else
			{
				// A divisor of zero gives a zero output instead of dividing by zero; with 100 MHz
				// in and a divisor of 4 the output is 25 MHz.
				outputSignalPort.ClockData.Frequency = valueProperty.ExtendedData == 0 ? 0 : inputSignalPort.ClockData.Frequency / valueProperty.ExtendedData;
				ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines("Input signal = {0}".FormatCurrent(InputSignalPort.ClockData.Frequency.ToFrequencyString(2)), "Output signal = {0}".FormatCurrent(OutputSignalPort.ClockData.Frequency.ToFrequencyString(2)));
			}
		}

		/// <summary>
		/// Disposes the Block
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> to dispose all resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				valueProperty.BindToChanged -= OnValuePropertyChanged;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// This calls DoCalculateOutputs directly, not through CalculateOutputs.
		/// </summary>
		private void OnValuePropertyChanged(object sender, DortaTor.Csa.EventArgs<IDeviceParameter> e)
		{
			DoCalculateOutputs();
		}
	}
}
