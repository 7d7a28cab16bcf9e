/*
 * Provides a numeric entry box tied to one carrier that edits either its center frequency or its
 * power level, chosen once at construction. The constructor sets the format, range and position
 * for that property, placing the box against the carrier's bounds, and loads the carrier's current
 * value. Each value change is written straight back to the carrier, and then RefreshNeeded is
 * raised. Pressing Enter raises EnterKeyDown.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.AdvancedVectorGenerator.CIFR
{
	internal class CarrierNumericEdit : NumericEdit
	{
		public delegate void dEnterKeyDown();
		public event dEnterKeyDown EnterKeyDown;
		public event dRefreshNeeded RefreshNeeded;

		public SingleChannel Carrier { get; }
		/// <summary>
		/// Fixed for the control's lifetime; it selects both the setup in the constructor and which
		/// carrier field ValueChanged writes.
		/// </summary>
		private readonly PropertyType property;

		public CarrierNumericEdit(SingleChannel carrier, PropertyType property)
		{
			Carrier = carrier;
			this.property = property;
			base.ValueChanged += CarrierNumericEdit_ValueChanged;
			this.KeyDown += CarrierNumericEdit_KeyDown;
			// A property value other than these two gets no format, range or placement, and its
			// edits change nothing on the carrier.
			switch (this.property)
			{
				case PropertyType.CenterFrequency:
					base.FormatMode = NumericFormatMode.CreateEngineeringMode("S6'Hz'", true);
					base.CoercionInterval = 1E6;
					// With CoerceToRange, a negative entry is clamped to 0 Hz rather than
					// rejected.
					base.Range = new Range(0, double.PositiveInfinity);
					base.OutOfRangeMode = NumericOutOfRangeMode.CoerceToRange;
					base.TextAlign = HorizontalAlignment.Right;
					base.Left = Carrier.Bounds.Left + 80;
					base.Top = Carrier.Bounds.Top - 1;
					base.Value = Carrier.CenterFrequency;
					break;
				case PropertyType.PowerLevel:
					base.FormatMode = NumericFormatMode.CreateGenericMode("0.00 dB");
					base.CoercionInterval = 0.1;
					// Power is capped at 0 dB, so an entry of 3 becomes 0.00 dB.
					base.Range = new Range(double.NegativeInfinity, 0);
					base.OutOfRangeMode = NumericOutOfRangeMode.CoerceToRange;
					base.Width = 100;
					base.TextAlign = HorizontalAlignment.Right;
					base.Left = Carrier.Bounds.Left + 350;
					base.Top = Carrier.Bounds.Top - 1;
					base.Value = Carrier.PowerLevel;
					break;
			}
		}

		private void CarrierNumericEdit_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return && EnterKeyDown!=null)
			{
				EnterKeyDown();
			}
		}

		private void CarrierNumericEdit_ValueChanged(object sender, EventArgs e)
		{
			if (this.property == PropertyType.CenterFrequency)
			{
				Carrier.CenterFrequency = base.Value;
			}
			else if (this.property == PropertyType.PowerLevel)
			{
				Carrier.PowerLevel = base.Value;
			}
			// This is raised after every change, even when neither carrier field was written.
			if (RefreshNeeded != null)
			{
				RefreshNeeded();
			}
		}
	}
}
