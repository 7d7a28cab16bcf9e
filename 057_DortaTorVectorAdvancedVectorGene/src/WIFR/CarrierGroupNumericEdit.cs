/*
 * Provides a numeric edit box bound to one property of a carrier group, either centre frequency or
 * power level, and placed beside the group's tree node. When the value changes, the group is
 * updated and every child carrier is shifted by the same amount, so the carriers keep their
 * offsets from the group. Enter raises EnterKeyDown, and every value change raises RefreshNeeded
 * so the owner can redraw.
 */
using System;
using System.Windows.Forms;

// Used for the NumericEdit development
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR
{
    class CarrierGroupNumericEdit : NumericEdit
    {
        public delegate void dEnterKeyDown();
        public event dEnterKeyDown EnterKeyDown;
        public event dRefreshNeeded RefreshNeeded;

        public CarrierGroupBase Carrier { get; }
        private PropertyType property;

        public CarrierGroupNumericEdit(CarrierGroupBase carrier, PropertyType property)
        {
            this.Carrier = carrier;
            this.property = property;

            base.ValueChanged += new EventHandler(CarrierNumericEdit_ValueChanged);
            KeyDown += CarrierNumericEdit_KeyDown;

            // The position is an offset from the node's bounds, so the box lines up with that row.
            // The frequency box uses engineering format in hertz, and the power box coerces any
            // entry above 0 dB down to 0 dB.
            switch (this.property)
            {
                case PropertyType.CenterFrequency:
                    base.FormatMode = NumericFormatMode.CreateEngineeringMode("S6'Hz'", true);
                    base.CoercionInterval = 1e6;
                    base.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, double.PositiveInfinity);
                    base.OutOfRangeMode = NumericOutOfRangeMode.CoerceToRange;
                    base.TextAlign = HorizontalAlignment.Right;
                    base.Left = Carrier.Bounds.Left + 170;
                    base.Top = Carrier.Bounds.Top - 1;
                    base.Value = Carrier.CenterFrequency;
                    break;
                case PropertyType.PowerLevel:
                    base.FormatMode = NumericFormatMode.CreateGenericMode("0.00 dB");
                    base.CoercionInterval = 0.1;
                    base.Range = new NationalInstruments.UI.Range(double.NegativeInfinity, 0);
                    base.OutOfRangeMode = NumericOutOfRangeMode.CoerceToRange;
                    base.Width = 100;
                    base.TextAlign = HorizontalAlignment.Right;
                    base.Left = Carrier.Bounds.Left + 310;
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
                // The old value must be read before the write so that each child's offset can be
                // measured. With the group at 2.40 GHz and a child at 2.41 GHz, setting the group
                // to 2.50 GHz moves the child to 2.51 GHz.
                var oldFreq = Carrier.CenterFrequency;
                Carrier.CenterFrequency = base.Value;

                // Every child node is cast to SingleCarrierBase, so a child node of any other type
                // throws.
                foreach (SingleCarrierBase carrier in Carrier.Nodes)
                {
                    var diff = carrier.CenterFrequency - oldFreq;
                    carrier.CenterFrequency = Carrier.CenterFrequency + diff;
                }
            }
            else if (this.property == PropertyType.PowerLevel)
            {
                // Power moves the same way: with the group at −10 dB and a child at −13 dB,
                // setting the group to −5 dB puts the child at −8 dB.
                var oldPower = Carrier.PowerLevel;
                Carrier.PowerLevel = base.Value;

                foreach (SingleCarrierBase carrier in Carrier.Nodes)
                {
                    var diff = carrier.PowerLevel - oldPower;
                    carrier.PowerLevel = Carrier.PowerLevel + diff;
                }
            }

            if (RefreshNeeded != null)
                RefreshNeeded();
        }
    }
}
