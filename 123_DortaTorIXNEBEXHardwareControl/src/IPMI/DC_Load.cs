/*
 * Holds the values of one DC load multirecord and converts them between user units and the
 * fixed-point integers of its 18-byte binary form. One constructor fills in defaults for output
 * numbers 0 to 2, and the other parses a raw record; both set the record type and length first.
 * Each property getter divides a stored integer by 100 or 1000, and each setter multiplies,
 * range-checks to 0..65535 and calls FireDataChanged. The Data getter writes the integers back as
 * little-endian pairs, then fills the five header bytes, with the header checksum last because it
 * covers the record checksum.
 */
using System;
using System.ComponentModel;

namespace DortaTor.IPMI
{
    public class DC_Load : MultiRecord
    {
        /// <summary>
        /// Kept as given, but only its low four bits reach the binary record.
        /// </summary>
        int _OutputNumber = 0;
        /// <summary>
        /// Voltages are stored in units of 10 mV, so 250 means 2.5 V.
        /// </summary>
        int _NominalVoltage = 0;
        int _MinimumVoltage = 0;
        int _MaximumVoltage = 0;
        /// <summary>
        /// Ripple and noise and both current limits are stored in thousandths, that is mV or mA.
        /// </summary>
        int _RippleAndNoise = 0;
        int _MinimumCurrentLoad = 0;
        int _MaximumCurrentLoad = 0;

        /// <summary>
        /// Sets defaults through the property setters, so each value is range-checked and calls
        /// FireDataChanged. Outputs 1 and 2 derive their limits as 110% and 90% of nominal. Any
        /// other output number leaves every value at zero, and ripple and noise stays zero in every
        /// case.
        /// </summary>
        public DC_Load(int OutputNumber)
        {
            _RecordType = 0x02;
            _Length = 18;
            _OutputNumber = OutputNumber;
            switch(_OutputNumber)
            {
                // MaximumCurrentLoad 4.0 is stored as 4000 mA, which Data writes as byte 0xA0
                // followed by 0x0F.
                case 0: //2.5V
                    NominalVoltage = 2.5;
                    MaximumVoltage = 3.3;
                    MinimumVoltage = 0.0;
                    MaximumCurrentLoad = 4.0;
                    MinimumCurrentLoad = 0.0;
                    break;
                case 1:
                    NominalVoltage = 3.3;
                    MaximumVoltage = NominalVoltage * 1.1;
                    MinimumVoltage = NominalVoltage * 0.9;
                    MaximumCurrentLoad = 3.0;
                    MinimumCurrentLoad = 0.0;
                    break;
                case 2:
                    NominalVoltage = 12.0;
                    MaximumVoltage = NominalVoltage * 1.1;
                    MinimumVoltage = NominalVoltage * 0.9;
                    MaximumCurrentLoad = 1.0;
                    MinimumCurrentLoad = 0.0;
                    break;
            }
        }

        /// <summary>
        /// Parses a full record that includes its five header bytes, so payload fields start at
        /// offset 5. Each value is a little-endian 16-bit pair: bytes 0xFA and 0x00 at offsets 6
        /// and 7 give 250, a nominal 2.5 V. Header bytes and checksums are not read, and the array
        /// must hold at least 18 bytes.
        /// </summary>
        public DC_Load(byte[] Data)
        {
            _RecordType = 0x02;
            _Length = 18;
            int i = 5;
            // Only the low four bits of the output information byte are kept.
            _OutputNumber = Data[i] & 0xF;
            _NominalVoltage = Data[i + 1] | (Data[i + 2] << 8);
            _MinimumVoltage = Data[i + 3] | (Data[i + 4] << 8);
            _MaximumVoltage = Data[i + 5] | (Data[i + 6] << 8);
            _RippleAndNoise = Data[i + 7] | (Data[i + 8] << 8);
            _MinimumCurrentLoad = Data[i + 9] | (Data[i + 10] << 8);
            _MaximumCurrentLoad = Data[i + 11] | (Data[i + 12] << 8);
        }

        [DisplayName("Output Number")]        
        public int OutputNumber
        {
            get { return _OutputNumber; }
        }

        [DisplayName("Nominal Voltage"), 
        Description("Nominal Voltage, in volts")]
        public double NominalVoltage
        {
            get { return _NominalVoltage / 100.0; }
            set
            {
                // Rounds to the nearest 10 mV, while the other setters truncate with a plain cast;
                // the check limits values to 0 through 655.35 V.
                int i = (int)Math.Round(value * 100);
                if ((i > ushort.MaxValue) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _NominalVoltage = i;
                FireDataChanged();
            }
        }

        [DisplayName("Spec'd minimum voltage"), 
        Description("Spec'd minimum voltage, in volts")]
        public double MinimumVoltage
        {
            get { return _MinimumVoltage / 100.0; }
            set
            {
                // The cast truncates toward zero, so any fraction of 10 mV is dropped.
                int i = (int)(value * 100);
                if ((i > ushort.MaxValue) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MinimumVoltage = i;
                FireDataChanged();
            }
        }

        [DisplayName("Spec'd maximum voltage"), 
        Description("Spec'd maximum voltage, in volts")]
        public double MaximumVoltage
        {
            get { return _MaximumVoltage / 100.0; }
            set
            {
                int i = (int)(value * 100);
                if ((i > ushort.MaxValue) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MaximumVoltage = i;
                FireDataChanged();
            }
        }

        [DisplayName("Ripple and Noise"),
        Description("Ripple and Noise pk-pk 10Hz to 30 MHz, in volts")]
        public double RippleAndNoise
        {
            get { return _RippleAndNoise / 1000.0; }
            set
            {
                // The scale is 1000, so ripple is held in mV and accepted only from 0 to 65.535 V.
                int i = (int)(value * 1000);
                if ((i > ushort.MaxValue) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _RippleAndNoise = i;
                FireDataChanged();
            }
        }

        [DisplayName("Minimum current load"),
        Description("Minimum current load, in amps")]
        public double MinimumCurrentLoad
        {
            get { return _MinimumCurrentLoad / 1000.0; }
            set
            {
                int i = (int)(value * 1000);
                if ((i > ushort.MaxValue) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MinimumCurrentLoad = i;
                FireDataChanged();
            }
        }

        [DisplayName("Maximum current load"),
        Description("Maximum current load, in amps")]
        public double MaximumCurrentLoad
        {
            get { return _MaximumCurrentLoad / 1000.0; }
            set
            {
                int i = (int)(value * 1000);
                if ((i > ushort.MaxValue) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MaximumCurrentLoad = i;
                FireDataChanged();
            }
        }

        [Browsable(false)]
        public override ByteAndComment[] Data
        {
            get
            {
                // Slots 0 to 4 hold the header and are filled after the payload, because both
                // checksums depend on bytes written earlier.
                ByteAndComment[] b = new ByteAndComment[_Length];
                b[5] = new ByteAndComment((byte)(_OutputNumber & 0xF), "Output information");
                b[6] = new ByteAndComment((byte)_NominalVoltage, "Nominal voltage (10mV) (LSB)");
                b[7] = new ByteAndComment((byte)(_NominalVoltage >> 8), "Nominal voltage (10mV) (MSB)");
                b[8] = new ByteAndComment((byte)_MinimumVoltage, "Spec'd minimum voltage (10mV) (LSB)");
                b[9] = new ByteAndComment((byte)(_MinimumVoltage >> 8), "Spec'd minimum voltage (10mV) (MSB)");
                b[10] = new ByteAndComment((byte)_MaximumVoltage, "Spec'd maximum voltage (10mV) (LSB)");
                b[11] = new ByteAndComment((byte)(_MaximumVoltage >> 8), "Spec'd maximum voltage (10mV) (MSB)");
                b[12] = new ByteAndComment((byte)_RippleAndNoise, "Ripple and Noise pk-pk 10Hz to 30 MHz (mV) (LSB)");
                b[13] = new ByteAndComment((byte)(_RippleAndNoise >> 8), "Ripple and Noise pk-pk 10Hz to 30 MHz (mV) (MSB)");
                b[14] = new ByteAndComment((byte)_MinimumCurrentLoad, "Minimum current load (mA) (LSB)");
                b[15] = new ByteAndComment((byte)(_MinimumCurrentLoad >> 8), "Minimum current load (mA) (MSB)");
                b[16] = new ByteAndComment((byte)_MaximumCurrentLoad, "Maximum current load (mA) (LSB)");
                b[17] = new ByteAndComment((byte)(_MaximumCurrentLoad >> 8), "Maximum current load (mA) (MSB)");

                b[0] = new ByteAndComment((byte)_RecordType, "Record Type ID");
                b[1] = new ByteAndComment((byte)((_EndOfList ? 0x80 : 0) | (_RecordFormatVersion & 0xF)),
                    "7:7-End of List, 3:0-Record Format version");
                // Counts only the payload: 18 minus 5 header bytes gives 13.
                b[2] = new ByteAndComment((byte)(_Length - 5), "Record Length");
                byte sum = 0;
                // The record checksum is the two's complement of the byte sum of offsets 5 through
                // 17, so those bytes plus the checksum add to zero modulo 256.
                for (int i = 5; i < b.Length; i++)
                {
                    sum += b[i].Data;
                }
                b[3] = new ByteAndComment((byte)-sum, "Record Checksum");
                sum = 0;
                // Header checksum
                for (int i = 0; i < 4; i++)
                {
                    sum += b[i].Data;
                }
                // Covers bytes 0 to 3, including the record checksum just written, so it has to be
                // computed last.
                b[4] = new ByteAndComment((byte)-sum, "Header Checksum");

                return b;
            }
        }

    }
}
