/*
 * Defines FRU multi-records: a base class holding the five-byte header state and change
 * notification, and a DC output record that parses and produces its bytes. The DC_Output byte
 * constructor reads only the 13 payload bytes after the header. Its Data getter fills the payload,
 * then the header, then the record and header checksums, in that order. Properties convert between
 * volts or amps and the fixed-point integers stored in the record, rejecting results outside 0 to
 * 0xFFFF. Every DC_Output setter raises DataChanged through FireDataChanged.
 */
namespace DortaTor.IPMI
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    /// <summary>
    /// Base class for Multi-Records
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MultiRecord
    {
        /// <summary>
        /// Header state for subclasses: the type ID for byte 0, the end-of-list flag and format
        /// version for byte 1, and the total record length including the 5-byte header.
        /// </summary>
        internal int _RecordType = 0;
        internal bool _EndOfList = false;
        /// <summary>
        /// Only the low four bits are written into byte 1.
        /// </summary>
        internal int _RecordFormatVersion = 0x2;
        internal int _Length = 0;

        #region Public Properties
        /// <summary>
        /// Record Type
        /// </summary>
        [DisplayName("Record Type")]
        public int RecordType
        {
            get { return _RecordType; }
        }
        /// <summary>
        /// End Of List Marker
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("End of List")]
        public bool EndOfList
        {
            get { return _EndOfList; }
            set { _EndOfList = value; }
        }
        /// <summary>
        /// Record Format Version
        /// </summary>
        [DisplayName("Record Format Version")]
        public int RecordFormatVersion
        {
            get { return _RecordFormatVersion; }
        }
        /// <summary>
        /// Length of the Record (including header)
        /// </summary>
        [DisplayName("Record Length")]
        public int RecordLength
        {
            get { return _Length; }
        }
        /// <summary>
        /// Record Checksum
        /// </summary>
        [DisplayName("Record Checksum")]
        public byte RecordChecksum
        {
            // Both checksum properties rebuild the whole Data array on each read and pick bytes 3
            // and 4, so they need a subclass that overrides Data.
            get { return Data[3].Data; }
        }
        /// <summary>
        /// Header checksum
        /// </summary>
        [DisplayName("Header Checksum")]
        public byte HeaderChecksum
        {
            get { return Data[4].Data; }
        }
        #endregion
        #region Public Variables
        /// <summary>
        /// Gets the bytes of the Record, including checksums
        /// </summary>
        public virtual ByteAndComment[] Data
        {
            // The base record produces no bytes; subclasses override this with their encoding.
            get { return null; }
        }
        /// <summary>
        /// Event that is raised when Data is changed
        /// </summary>
        public event IPMI_Area.DataChangedHandler DataChanged;
        #endregion
        #region Protected Methods
        /// <summary>
        /// DataChanged is raised only from setters that call this method. EndOfList changes the data
        /// without raising it.
        /// </summary>
        internal void FireDataChanged()
        {
            // With no subscribers the event is null and nothing is called.
            if (DataChanged != null)
                DataChanged();
        }
        #endregion
    }

    /// <summary>
    /// DC Output Record
    /// </summary>
    public class DC_Output : MultiRecord
    {
        private bool _Standby = false;
        private int _OutputNumber = 0;
        private int _NominalVoltage = 0;
        private int _MaximumNegativeVoltageDeviation = 0;
        private int _MaximumPositiveVoltageDeviation = 0;
        private int _RippleAndNoise = 0;
        private int _MinimumCurrentDraw = 0;
        private int _MaximumCurrentDraw = 0;

        /// <summary>
        /// Constructs a DC_Output object
        /// </summary>
        /// <param name="OutputNumber">The Output number to associate with</param>
        public DC_Output(int OutputNumber)
        {
            // 18 bytes: a 5-byte header plus a 13-byte payload.
            _RecordType = 0x01;
            _Length = 18;
            _OutputNumber = OutputNumber;
        }

        /// <summary>
        /// Creates a DC_Output object with existing data
        /// </summary>
        /// <param name="Data">The data</param>
        public DC_Output(byte[] Data)
        {
            _RecordType = 0x01;
            _Length = 18;

            // Header bytes 0 to 4, checksums included, are skipped unchecked; the payload starts
            // at offset 5.
            int i = 5;

            // Bit 7 of the output information byte is the standby flag and bits 3:0 the output
            // number; bits 6:4 are ignored.
            _Standby = ((Data[i] >> 7) > 0);
            _OutputNumber = Data[i] & 0xF;
            // Each quantity is a 16-bit little-endian value; e.g. bytes 0x4A, 0x01 give 0x014A =
            // 330, read back as 3.30 V.
            _NominalVoltage = Data[i + 1] | (Data[i + 2] << 8);
            _MaximumNegativeVoltageDeviation = Data[i + 3] | (Data[i + 4] << 8);
            _MaximumPositiveVoltageDeviation = Data[i + 5] | (Data[i + 6] << 8);
            _RippleAndNoise = Data[i + 7] | (Data[i + 8] << 8);
            _MinimumCurrentDraw = Data[i + 9] | (Data[i + 10] << 8);
            _MaximumCurrentDraw = Data[i + 11] | (Data[i + 12] << 8);
        }

        #region Public Properties
        /// <summary>
        /// Standby
        /// </summary>
        [DefaultValue(false)]
        [Description("Indicates if the power supply provides this output even when the power supply is switched off")]
        public bool Standby
        {
            get { return _Standby; }
            set { _Standby = value; FireDataChanged(); }
        }
        /// <summary>
        /// Output Number
        /// </summary>
        [DisplayName("Output Number")]
        public int OutputNumber
        {
            get { return _OutputNumber; }
            set { _OutputNumber = value; FireDataChanged(); }
        }
        /// <summary>
        /// Nominal Voltage (in Volts)
        /// </summary>
        [DisplayName("Nominal Voltage")]
        [Description("Nominal Voltage, in volts")]
        public double NominalVoltage
        {
            get { return _NominalVoltage / 100.0; }
            set
            {
                // Stored in 10 mV steps, rounded to the nearest step. For example, 3.3 V gives
                // 330, and the range is 0 to 655.35 V.
                int i = (int)Math.Round(value * 100);
                if ((i > 0xFFFF) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _NominalVoltage = i;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Maximum Negative Voltage Deivation (in Volts)
        /// </summary>
        [DisplayName("Maximum negative voltage deviation")]
        [Description("Maximum negative voltage deviation, in volts")]
        public double MaximumNegativeVoltageDeviation
        {
            get { return _MaximumNegativeVoltageDeviation / 100.0; }
            set
            {
                // The cast truncates toward zero instead of rounding; e.g. 0.057 V gives 5 steps
                // of 10 mV.
                int i = (int)(value * 100);
                if ((i > 0xFFFF) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MaximumNegativeVoltageDeviation = i;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Maximum Positive Voltage Deivation (in Volts)
        /// </summary>
        [Description("Maximum positive voltage deviation, in volts")]
        [DisplayName("Maximum positive voltage deviation")]
        public double MaximumPositiveVoltageDeviation
        {
            get { return _MaximumPositiveVoltageDeviation / 100.0; }
            set
            {
                int i = (int)(value * 100);
                if ((i > 0xFFFF) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MaximumPositiveVoltageDeviation = i;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Ripple And Noise (in Volts)
        /// </summary>
        [DisplayName("Ripple and Noise")]
        [Description("Ripple and Noise pk-pk 10Hz to 30 MHz, in volts")]
        public double RippleAndNoise
        {
            get { return _RippleAndNoise / 1000.0; }
            set
            {
                // Ripple is stored in 1 mV steps, e.g. 0.12 V as 120, so the range is 0 to 65.535
                // V; the cast truncates.
                int i = (int)(value * 1000);
                if ((i > 0xFFFF) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _RippleAndNoise = i;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Minimum Current Draw (in Amperes)
        /// </summary>
        [Description("Minimum Current Draw, in amps")]
        [DisplayName("Minimum Current Draw")]
        public double MinimumCurrentDraw
        {
            get { return _MinimumCurrentDraw / 1000.0; }
            set
            {
                // Current is stored in mA, e.g. 1.5 A as 1500, giving 0 to 65.535 A; the cast
                // truncates.
                int i = (int)(value * 1000);
                if ((i > 0xFFFF) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MinimumCurrentDraw = i;
                FireDataChanged();
            }
        }
        /// <summary>
        /// Maximum Current Draw (in Amperes)
        /// </summary>
        [DisplayName("Maximum Current Draw")]
        [Description("Maximum Current Draw, in amps")]
        public double MaximumCurrentDraw
        {
            get { return _MaximumCurrentDraw / 1000.0; }
            set
            {
                int i = (int)(value * 1000);
                if ((i > 0xFFFF) || (i < 0))
                    throw new ArgumentOutOfRangeException();
                _MaximumCurrentDraw = i;
                FireDataChanged();
            }
        }
        #endregion

        #region Public Variables
        /// <summary>
        /// Gets the bytes of the Record, including checksums
        /// </summary>
        [Browsable(false)]
        public override ByteAndComment[] Data
        {
            get
            {
                // Sized from _Length, so indexes 0 to 17 for this record.
                ByteAndComment[] data = new ByteAndComment[_Length];

                // The payload is filled before the header because the record checksum is computed
                // from bytes 5 onward.
                data[5] = new ByteAndComment((byte)((_OutputNumber & 0xF) | (_Standby ? 0x80 : 0)), "Output information");
                data[6] = new ByteAndComment((byte)(_NominalVoltage), "Nominal voltage (10mV) (LSB)");
                data[7] = new ByteAndComment((byte)(_NominalVoltage >> 8), "Nominal voltage (10mV) (MSB)");
                data[8] = new ByteAndComment((byte)(_MaximumNegativeVoltageDeviation), "Maximum negative voltage deviation (10mV) (LSB)");
                data[9] = new ByteAndComment((byte)(_MaximumNegativeVoltageDeviation >> 8), "Maximum negative voltage deviation (10mV) (MSB)");
                data[10] = new ByteAndComment((byte)(_MaximumPositiveVoltageDeviation), "Maximum positive voltage deviation (10mV) (LSB)");
                data[11] = new ByteAndComment((byte)(_MaximumPositiveVoltageDeviation >> 8), "Maximum positive voltage deviation (10mV) (MSB)");
                data[12] = new ByteAndComment((byte)(_RippleAndNoise), "Ripple and Noise pk-pk 10Hz to 30 MHz (mV) (LSB)");
                data[13] = new ByteAndComment((byte)(_RippleAndNoise >> 8), "Ripple and Noise pk-pk 10Hz to 30 MHz (mV) (MSB)");
                data[14] = new ByteAndComment((byte)(_MinimumCurrentDraw), "Minimum current draw (mA) (LSB)");
                data[15] = new ByteAndComment((byte)(_MinimumCurrentDraw >> 8), "Minimum current draw (mA) (MSB)");
                data[16] = new ByteAndComment((byte)(_MaximumCurrentDraw), "Maximum current draw (mA) (LSB)");
                data[17] = new ByteAndComment((byte)(_MaximumCurrentDraw >> 8), "Maximum current draw (mA) (MSB)");

                data[0] = new ByteAndComment((byte)(_RecordType), "Record Type ID");
                // Bit 7 is end-of-list and bits 3:0 the format version; e.g. a last record of
                // version 2 gives 0x82.
                data[1] = new ByteAndComment((byte)((_EndOfList ? 1 << 7 : 0) | (_RecordFormatVersion & 0xF)), "7:7-End of List, 3:0-Record Format version");
                // The length byte counts only the payload: 18 - 5 = 13.
                data[2] = new ByteAndComment((byte)(_Length - 5), "Record Length");
                byte sum = 0;
                for (int i = 5; i < data.Length; i++)
                {
                    sum += data[i].Data;
                }
                // Negating the wrapped sum makes payload plus checksum total zero modulo 256; e.g.
                // a payload sum of 0x37 gives 0xC9.
                data[3] = new ByteAndComment((byte)(-sum), "Record Checksum");
                sum = 0;
                // The header checksum covers bytes 0 to 3, including the record checksum just set,
                // so it must be computed after it.
                for (int i = 0; i < 4; i++)
                {
                    sum += data[i].Data;
                }
                data[4] = new ByteAndComment((byte)(-sum), "Header Checksum");
                return data;
            }
        }
        #endregion
    }
}
