/*
 * Edits one property of a single carrier, either its center frequency or its power level, chosen
 * once by the constructor. The constructor sets the display format, limits and position next to
 * the carrier's bounds, then loads the carrier's current value. After that, each value change is
 * written straight back to the carrier and announced through RefreshNeeded, and the Return key is
 * announced through EnterKeyDown.
 */
using System.Windows.Forms;
using DortaTor.Vector.AdvancedVectorGenerator.CIFR;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point
{
    internal class CarrierNumericEdit : NumericEdit
    {
        public delegate void dEnterKeyDown();
        public SingleChannel Carrier { get; }

        public event dEnterKeyDown EnterKeyDown = null;
        public event dRefreshNeeded RefreshNeeded = null;

        /// <summary>
        /// Fixed at construction; it picks both the setup branch below and which carrier property
        /// ValueChanged writes to.
        /// </summary>
        private PropertyType property;

        public CarrierNumericEdit( SingleChannel carrier, PropertyType property )
        {
            Carrier = carrier;
            this.property = property;
            ValueChanged += CarrierNumericEdit_ValueChanged;
            KeyDown += CarrierNumericEdit_KeyDown;
            // A property type with no case here keeps the control's default format and range, and
            // its edits still raise RefreshNeeded without changing the carrier.
            switch( this.property )
            {
                case PropertyType.CenterFrequency:
                    FormatMode = NumericFormatMode.CreateEngineeringMode( "S6'Hz'", true );
                    CoercionInterval = 1e6;
                    Range = new Range( 0, double.PositiveInfinity );
                    // With CoerceValue, an entry outside Range is pulled to its bound, so the
                    // frequency cannot go below 0 Hz and the power cannot go above 0 dB.
                    OutOfRangeMode = NumericOutOfRangeMode.CoerceValue;
                    TextAlign = HorizontalAlignment.Right;
                    Left = Carrier.Bounds.Left + 80;
                    Top = Carrier.Bounds.Top - 1;
                    // Value is assigned last, once format and Range are in place, so the loaded
                    // value is shown under those limits.
                    Value = Carrier.CenterFrequency;
                    break;

                case PropertyType.PowerLevel:
                    FormatMode = NumericFormatMode.CreateGenericMode( "0.00 dB" );
                    CoercionInterval = 0.1;
                    Range = new Range( double.NegativeInfinity, 0 );
                    OutOfRangeMode = NumericOutOfRangeMode.CoerceValue;
                    Width = 100;
                    TextAlign = HorizontalAlignment.Right;
                    Left = Carrier.Bounds.Left + 350;
                    Top = Carrier.Bounds.Top - 1;
                    Value = Carrier.PowerLevel;
                    break;
            }
        }

        private void CarrierNumericEdit_KeyDown( object sender, KeyEventArgs e )
        {
            // Only Return is forwarded to listeners; other keys get no extra handling here.
            if( e.KeyCode == Keys.Return && EnterKeyDown != null )
            {
                EnterKeyDown();
            }
        }

        private void CarrierNumericEdit_ValueChanged( object sender, System.EventArgs e )
        {
            if( property == PropertyType.CenterFrequency )
            {
                Carrier.CenterFrequency = Value;
            }
            else if( property == PropertyType.PowerLevel )
            {
                Carrier.PowerLevel = Value;
            }
            // Raised after the carrier has been updated, so listeners see the new value.
            if( RefreshNeeded != null )
            {
                RefreshNeeded();
            }
        }
    }
}
