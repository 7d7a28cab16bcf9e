using DortaTor.Csa.Evaluation.UI.Device.Editors;
using System;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// Gauge block whose range is fixed at 0 to 100 by default and shown without a border, with
	/// editors tailored for the battery style.
	/// </summary>
	public class BatteryBlock : GaugeBlock
	{
		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BatteryBlock"/> class.
		/// </summary>
		public BatteryBlock()
		{
			// The range is set in the constructor, so it acts only as a starting value and can
			// still be changed after the block is created.
			MaxValue			= 100m;
			MinValue			= 0m;

			ShowBlockBorder		= false;
		}
				
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the default height of the block.
		/// </summary>
		public override double DefaultHeight
		{
			get { return 200.0; }
		}

		/// <summary>
		/// Gets the default width of the block.
		/// </summary>
		public override double DefaultWidth
		{
			get { return 200.0; }
		}

		/// <summary>
		/// Gets the block description.
		/// </summary>
		public override string Description
		{
			get { return "A block to provide a gauge UI control to visually indicate data values or validated data against user defined thresholds with a default style set as a battery gauge."; }
		}

		/// <summary>
		/// Gets the type of the properties editor.
		/// </summary>
		public override Type PropertiesEditorType
		{
			get
			{
				return typeof(BatteryBlockPropertiesEditor);
			}
		}

		/// <summary>
		/// Gets the type of the runtime editor.
		/// </summary>
		public override Type RuntimeEditorType
		{
			get
			{
				return typeof(GaugeBlockRuntimeEditor);
			}
		}

		#endregion
	}
}
