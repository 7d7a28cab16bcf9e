/*
 * Reads and writes the FMC OEM multi-record, subtype 0, which holds module size, connector sizes,
 * clock direction, bank signal counts, transceiver counts and the JTAG clock limit. The
 * parameterless constructor starts a 16-byte record of type 0xFA. The byte-array constructor
 * unpacks the fields and takes the record type, version and total length from the input. Setters
 * range-check some values, store them and call FireDataChanged. The Data getter packs the fields
 * into the body, then builds the header, so the record checksum over the body exists before the
 * header checksum covers it.
 */
using System;
using System.ComponentModel;

namespace DortaTor.IPMI
{
    /// <summary>
    /// FMC OEM multi-record, subtype 0: module size, connector sizes, clock direction, bank signal
    /// counts and transceiver counts.
    /// </summary>
    public class FMC_Subtype0 : MultiRecord
    {
        /// <summary>
        /// Values 0 and 1 go into bits 7:6 of byte 9.
        /// </summary>
        public enum ModuleSizeEnum { SingleWidth, DoubleWidth };
        /// <summary>
        /// These are the 2-bit connector codes in byte 9. Code 2 has no name.
        /// </summary>
        public enum ConnectorSizeEnum { LPC = 0, HPC = 1, NotFitted = 3 };
        /// <summary>
        /// This is bit 1 of byte 9.
        /// </summary>
        public enum ClockDirectionEnum { M2C = 0, C2M = 1 };

        /// <summary>
        /// Nothing in this class assigns it, so byte 8's high nibble is always written as 0.
        /// </summary>
        int _Subtype = 0;
        int _Version = 0;
        ModuleSizeEnum _ModuleSize = ModuleSizeEnum.SingleWidth;
        ConnectorSizeEnum _P1ConnectorSize = ConnectorSizeEnum.LPC;
        /// <summary>
        /// A new record has P1 as LPC and P2 as not fitted.
        /// </summary>
        ConnectorSizeEnum _P2ConnectorSize = ConnectorSizeEnum.NotFitted;
        ClockDirectionEnum _ClockDirection = ClockDirectionEnum.M2C;
        int _P1BankANumberSignals = 0;
        int _P1BankBNumberSignals = 0;
        int _P2BankANumberSignals = 0;
        int _P2BankBNumberSignals = 0;
        int _P1GBTNumberTransceivers = 0;
        int _P2GBTNumberTransceivers = 0;
        int _MaxClockforTCK = 0;

        public FMC_Subtype0()
        {
            // Record type 0xFA.
            _RecordType = 0xFA;
            // 16 bytes is the 5-byte header plus 11 body bytes.
            _Length = 16;
        }

        /// <summary>
        /// The subtype field in byte 8's high nibble is not read and stays 0. Unlike the DC_Load
        /// reader, this one reads the record type from the data.
        /// </summary>
        public FMC_Subtype0(byte[] Data)
        {
            // Data must hold at least 16 bytes, or the reads below throw IndexOutOfRangeException.
            _RecordType = Data[0];
            _Version = (Data[8] & 0xF);
            // Includes the header, so any bytes past 16 are counted and written back out as zero
            // padding.
            _Length = Data[2] + 5; // Keep track of the extra data
            // Enum casts are not range-checked. A P1 value of 2, or a module size of 2 or 3, gives
            // an enum value with no name.
            _ModuleSize = (ModuleSizeEnum)(Data[9] >> 6);
            // Shifts bind tighter than &, so this is (Data[9] >> 4) & 3. For byte 9 = 0x5E (0101
            // 1110) the fields are module 01 = DoubleWidth, P1 01 = HPC, P2 11 = NotFitted and
            // clock 1 = C2M.
            _P1ConnectorSize = (ConnectorSizeEnum)(Data[9] >> 4 & 3);
            _P2ConnectorSize = (ConnectorSizeEnum)(Data[9] >> 2 & 3);
            _ClockDirection = (ClockDirectionEnum)(Data[9] >> 1 & 1);
            // Each bank count is a whole byte, 0-255.
            _P1BankANumberSignals = Data[10];
            _P1BankBNumberSignals = Data[11];
            _P2BankANumberSignals = Data[12];
            _P2BankBNumberSignals = Data[13];
            // Each transceiver count has only 4 bits on the wire, so parsed values range from 0 to
            // 15.
            _P1GBTNumberTransceivers = Data[14] >> 4;
            _P2GBTNumberTransceivers = Data[14] & 0xF;
            // The TCK limit is one byte, in MHz.
            _MaxClockforTCK = Data[15];
        }

        /// <summary>
        /// Read-only. This class only ever returns 0.
        /// </summary>
        public int Subtype
        {
            get { return _Subtype; }
        }

        /// <summary>
        /// Read-only. It is set only when parsing, so a new record reports 0.
        /// </summary>
        public int Version
        {
            get { return _Version; }
        }

        [DisplayName("Module Size")]
        public ModuleSizeEnum ModuleSize
        {
            get { return _ModuleSize; }
            // The value is not range-checked.
            set
            {
                _ModuleSize = value;
                FireDataChanged();
            }
        }

        [DisplayName("P1 Connector size")]
        public ConnectorSizeEnum P1ConnectorSize
        {
            get { return _P1ConnectorSize; }
            set
            {
                // P1 must be present. Only P2 may be NotFitted.
                if(value == ConnectorSizeEnum.NotFitted)
                    throw new InvalidEnumArgumentException("P1 cannot be specified as Not Fitted. It must be LPC or HPC.");
                // The parser does not go through this setter, so a parsed record can still hold
                // NotFitted for P1.
                _P1ConnectorSize = value;
                FireDataChanged();
            }
        }

        [DisplayName("P2 Connector size")]
        public ConnectorSizeEnum P2ConnectorSize
        {
            get { return _P2ConnectorSize; }
            set
            {
                // Unlike P1, P2 accepts NotFitted.
                _P2ConnectorSize = value;
                FireDataChanged();
            }
        }

        [DisplayName("Clock Direction"),
        Description("Defines direction of CLKx_BIDIR")]
        public ClockDirectionEnum ClockDirection
        {
            get { return _ClockDirection; }
            set
            {
                _ClockDirection = value;
                FireDataChanged();
            }
        }

        [DisplayName("P1 Bank A Number Signals")]        
        public int P1BankANumberSignals
        {
            get { return _P1BankANumberSignals; }
            set
            {
                // The upper bound is not checked. The serializer keeps only the low 8 bits, so 256
                // is written as 0.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must be greater than 0");
                _P1BankANumberSignals = value;
                FireDataChanged();
            }
        }

        [DisplayName("P1 Bank B Number Signals")]
        public int P1BankBNumberSignals
        {
            get { return _P1BankBNumberSignals; }
            set
            {
                // As with bank A, only the low 8 bits reach the output.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must not be less than 0");

                _P1BankBNumberSignals = value;
                FireDataChanged();
            }
        }

        [DisplayName("P2 Bank A Number Signals")]
        public int P2BankANumberSignals
        {
            get { return _P2BankANumberSignals; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must not be less than 0");

                _P2BankANumberSignals = value;
                FireDataChanged();
            }
        }

        [DisplayName("P2 Bank B Number Signals")]        
        public int P2BankBNumberSignals
        {
            get { return _P2BankBNumberSignals; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must not be less than 0");
                _P2BankBNumberSignals = value;
                FireDataChanged();
            }
        }

        [DisplayName("P1 GBT Number Transceivers")]
        public int P1GBTNumberTransceivers
        {
            get { return _P1GBTNumberTransceivers; }
            set
            {
                // Range 0-10 fits the 4-bit nibble each count occupies in byte 14.
                if ((value < 0) || (value > 10))
                    throw new ArgumentOutOfRangeException("Value must be 0-10, inclusive");
                _P1GBTNumberTransceivers = value;
                FireDataChanged();
            }
        }

        [DisplayName("P2 GBT Number Transceivers")]
        public int P2GBTNumberTransceivers
        {
            get { return _P2GBTNumberTransceivers; }
            set
            {
                if ((value < 0) || (value > 10))
                    throw new ArgumentOutOfRangeException("Value must be 0-10, inclusive");
                _P2GBTNumberTransceivers = value;
                FireDataChanged();
            }
        }

        [DisplayName("Max Clock for TCK"),
        Description("Max Clock for JTAG TCK, in MHz")]
        public int MaxClockforTCK
        {
            get { return _MaxClockforTCK; }
            set
            {
                // The upper bound is not checked. The serializer keeps only the low byte, so 300
                // MHz is written as 44.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value must not be less than 0");
                _MaxClockforTCK = value;
                FireDataChanged();
            }
        }

        [Browsable(false)]
        public override ByteAndComment[] Data
        {
            get
            {
                // The size comes from _Length. That is 16 for a new record, but it can be larger
                // for a parsed one.
                ByteAndComment[] b = new ByteAndComment[_Length];
                // Bytes 5-7 are fixed constants. Parsed bytes 5-7 are not kept.
                b[5] = new ByteAndComment(0xA2, "Manufacturer ID, LSB (VITA)");
                b[6] = new ByteAndComment(0x12, "Manufacturer ID, ISB (VITA)");
                b[7] = new ByteAndComment(0x00, "Manufacturer ID, MSB (VITA)");
                // With subtype 0 and version 3 this byte is 0x03.
                b[8] = new ByteAndComment((byte)(((_Subtype & 0xF) << 4) | (_Version & 0xF)), "[7:4] Subtype, [3:0] Version");
                // Bit 0 is left at zero.
                b[9] = new ByteAndComment((byte)(((int)_ModuleSize << 6) | ((int)_P1ConnectorSize << 4) | ((int)_P2ConnectorSize << 2) |
                    ((int)_ClockDirection << 1)),
                    "[7:6] Module Size, [5:4] P1 Connector size, [3:2] P2 Connector Size, [1] Clock Direction, [0] Reserved");
                // The cast keeps only the low 8 bits of each bank count.
                b[10] = new ByteAndComment((byte)_P1BankANumberSignals, "P1 Bank A Number Signals");
                b[11] = new ByteAndComment((byte)_P1BankBNumberSignals, "P1 Bank B Number Signals");
                b[12] = new ByteAndComment((byte)_P2BankANumberSignals, "P2 Bank A Number Signals");
                b[13] = new ByteAndComment((byte)_P2BankBNumberSignals, "P2 Bank B Number Signals");
                // P1 goes in the high nibble and P2 in the low nibble, so P1 = 4 and P2 = 2 give
                // 0x42. The setters' limit of 10 keeps P2 out of the high nibble.
                b[14] = new ByteAndComment((byte)((_P1GBTNumberTransceivers << 4) | (_P2GBTNumberTransceivers)), "[7:4] P1 GBT Number Transceivers, [3:0] P2 GBT Number Transceivers");
                b[15] = new ByteAndComment((byte)_MaxClockforTCK, "Max Clock for TCK in MHz");

                b[0] = new ByteAndComment((byte)_RecordType, "Record Type ID");
                b[1] = new ByteAndComment((byte)((_EndOfList ? 0x80 : 0) | (_RecordFormatVersion & 0xF)),
                    "7:7-End of List, 3:0-Record Format version");
                // The header is excluded from the length, so 16 bytes gives 11 and a parsed record
                // gives back the length it was read with.
                b[2] = new ByteAndComment((byte)(_Length - 5), "Record Length");
                // Keeps the size of a parsed record that was longer than 16 bytes, while losing
                // the content of those extra bytes.
                for (int i = 16; i < b.Length; i++)
                {
                    b[i] = new ByteAndComment(0x00, "Unknown extra byte");
                }
                // The byte accumulator wraps modulo 256.
                byte sum = 0;
                for (int i = 5; i < b.Length; i++)
                {
                    sum += b[i].Data;
                }
                // If the body bytes sum to 0x3C, this byte is 0xC4, so the body plus checksum sums
                // to 0 modulo 256.
                b[3] = new ByteAndComment((byte)-sum, "Record Checksum");
                sum = 0;
                // Header checksum
                for (int i = 0; i < 4; i++)
                {
                    // b[3] must already be set here, because the header checksum includes the
                    // record checksum.
                    sum += b[i].Data;
                }
                b[4] = new ByteAndComment((byte)-sum, "Header Checksum");

                return b;
            }
        }
    }
}
