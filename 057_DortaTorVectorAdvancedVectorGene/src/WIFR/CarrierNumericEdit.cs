/*
 * Provides a numeric edit box bound to one property of a single carrier, either centre frequency
 * or power level, and placed beside the carrier's tree node. Each value change is written straight
 * to the carrier and then RefreshNeeded is raised; Enter raises EnterKeyDown. Unlike the group
 * editor, it moves no other carriers.
 */
using System;
using System.Windows.Forms;

// Used for the NumericEdit development
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    class CarrierNumericEdit : NumericEdit
    {
        public delegate void dEnterKeyDown();
        public event dEnterKeyDown EnterKeyDown;
        public event dRefreshNeeded RefreshNeeded;


        public SingleCarrierBase Carrier { get; }
        private PropertyType property;

        public CarrierNumericEdit(SingleCarrierBase carrier, PropertyType property)
        {
            this.Carrier = carrier;
            this.property = property;

            base.ValueChanged += new EventHandler(CarrierNumericEdit_ValueChanged);
            KeyDown += CarrierNumericEdit_KeyDown;

            switch (this.property)
            {
                case PropertyType.CenterFrequency:
                    base.FormatMode = NumericFormatMode.CreateEngineeringMode("S6'Hz'", true);
                    base.CoercionInterval = 1e6;
                    base.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, double.PositiveInfinity);
                    base.OutOfRangeMode = NumericOutOfRangeMode.CoerceToRange;
                    base.TextAlign = HorizontalAlignment.Right;
                    // Offsets from the node bounds put the frequency box at 80 and the power box
                    // at 350 pixels, so each lines up with the carrier's row.
                    base.Left = Carrier.Bounds.Left + 80;
                    base.Top = Carrier.Bounds.Top - 1;
                    base.Value = Carrier.CenterFrequency;
                    break;
                case PropertyType.PowerLevel:
                    base.FormatMode = NumericFormatMode.CreateGenericMode("0.00 dB");
                    base.CoercionInterval = 0.1;
                    // With an upper limit of 0 and CoerceToRange, any higher entry becomes 0 dB.
                    base.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0);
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
            if (e.KeyCode == Keys.Return)
                EnterKeyDown?.Invoke();
        }

        private void CarrierNumericEdit_ValueChanged(object sender, EventArgs e)
        {
            if (this.property == PropertyType.CenterFrequency)
            {
                // The CenterFrequency setter also recomputes the carrier's actual frequency from
                // its record length, so the grid-snapped value follows the edit.
                Carrier.CenterFrequency = base.Value;
            }
            else if (this.property == PropertyType.PowerLevel)
            {
                Carrier.PowerLevel = base.Value;
            }

            // Raised after the carrier is updated, so a listener reads the new values.
            if (RefreshNeeded != null)
                RefreshNeeded();
        }
    }
}
