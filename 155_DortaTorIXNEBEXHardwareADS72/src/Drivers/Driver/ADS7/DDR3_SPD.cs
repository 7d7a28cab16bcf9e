/*
 * Decodes a DDR3 Serial Presence Detect EEPROM image, following the JEDEC SPD byte layout. It
 * derives the SPD size, revision, memory and module type, geometry, supported voltages, capacity,
 * timebases, minimum cycle time, serial number and part number. All decoding happens once in the
 * constructor. Only the byte counts, revision and part number are exposed through properties.
 */
using System;
using System.Text;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    class DDR3_SPD
    {
        public enum BasicMemoryType
        {
            Reserved = 0x00,
            Standard_FPM_DRAM = 0x01,
            EDO = 0x02,
            PipelinedNubble = 0x03,
            SDRAM = 0x04,
            ROM = 0x05,
            DDR_SGRAM = 0x06,
            DDR_SDRAM = 0x07,
            DDR2_SDRAM = 0x08,
            DDR2_SDRAM_FB_DIMM = 0x09,
            DDR2_SDRAM_FB_DIMM_PROBE = 0x0A,
            DDR3_SDRAM = 0x0B
        };

        public enum ModuleType
        {
            Undefined = 0x00,
            RDIMM = 0x01,
            UDIMM = 0x02,
            SODIMM = 0x03,
            LRDIMM = 0x0B
        }

        #region Data Members
        private int SPD_Bytes_Total;
        private int SPD_Bytes_Used;
        private int SPD_major_revision;
        private int SPD_minor_revision;
        private BasicMemoryType SPD_BasicMemoryType;
        private ModuleType SPD_ModuleType;
        private int SPD_BankAddressBits;

        private ulong SPD_BitsPerChip;
        private int SPD_RowAddressBits;
        private int SPD_ColumnAddressBits;

        private bool SPD_1P25VOperable;
        private bool SPD_1P35VOperable;
        private bool SPD_1P5VOperable;

        private int SPD_Rank;
        private int SPD_DeviceWidth;
        private int SPD_BusWidthExtension;
        private int SPD_PrimaryBusWidth;

        private ulong ModuleCapacityMB;

        private int SPD_FineTimeBase_Dividend;
        private int SPD_FineTimeBase_Divisor;
        private double FTB;

        private int SPD_MediumTimebaseDividend;
        private int SPD_MediumTimebaseDivisor;
        private double MTB;

        private double SPD_MinimumCycleTime;
        private double SpeedBin;
        private double MaxClock;

        private uint SPD_ModuleSerialNumber;

        private string SPD_ModulePartNumber;
        #endregion

        public DDR3_SPD(byte[] EEPROM_Contents)
        {
            if (EEPROM_Contents == null || EEPROM_Contents.Length == 0)
                throw new ArgumentOutOfRangeException("EEPROM_Contents cannot be null or zero length");

            // The total is 256 when bits 6–4 of byte 0 equal 1, and 0 for any other value.
            SPD_Bytes_Total = (EEPROM_Contents[0] & 0x70) == 0x10 ? 256 : 0;
            // Bits 3–0 of byte 0 select the used byte count. Codes above 3 hit the default and
            // leave it at 0.
            switch (EEPROM_Contents[0] & 0x0F)
            {
                case 0:
                    SPD_Bytes_Used = 0;
                    break;
                case 1:
                    SPD_Bytes_Used = 128;
                    break;
                case 2:
                    SPD_Bytes_Used = 176;
                    break;
                case 3:
                    SPD_Bytes_Used = 256;
                    break;
                default:
                    break;
            }

            // A single-byte buffer stops here with only the size fields set. Any length from 2 up
            // to 145 bytes throws an index error further down, since byte 146 is read last.
            if (EEPROM_Contents.Length > 1)
            {
                SPD_major_revision = EEPROM_Contents[1] >> 4;
                SPD_minor_revision = EEPROM_Contents[1] & 0x0F;
            }
            else
                return;

            SPD_BasicMemoryType = (BasicMemoryType)EEPROM_Contents[2];
            SPD_ModuleType = (ModuleType)(EEPROM_Contents[3] & 0x0F);
            // The value is 2^(3+n), where n is bits 6–4 of byte 4. Example: n = 0 gives 8.
            SPD_BankAddressBits = (int)Math.Pow(2, 3 + ((EEPROM_Contents[4] & 0x70) >> 4));

            // Chip density in bits is 2^(28+n). Example: n = 2 gives 2^30.
            SPD_BitsPerChip = (ulong)Math.Pow(2, 28 + (EEPROM_Contents[4] & 0x0F));
            SPD_RowAddressBits = 12 + ((EEPROM_Contents[5] >> 3) & 0x07);
            SPD_ColumnAddressBits = 9 + (EEPROM_Contents[5] & 0x07);


            SPD_1P25VOperable = (EEPROM_Contents[6] & 0x04) == 4;
            SPD_1P35VOperable = (EEPROM_Contents[6] & 0x02) == 2;
            // Byte 6 bit 0 set means not 1.5 V operable, so the test is inverted, unlike the 1.25
            // V and 1.35 V bits.
            SPD_1P5VOperable = !((EEPROM_Contents[6] & 0x01) == 1);

            SPD_Rank = ((EEPROM_Contents[7] >> 3) & 0x07) + 1;
            SPD_DeviceWidth = (int)Math.Pow(2, 2 + (EEPROM_Contents[7] & 0x07));

            SPD_BusWidthExtension = (EEPROM_Contents[8] & 0x18) == 0x08 ? 8 : 0;
            SPD_PrimaryBusWidth = (int)Math.Pow(2, 3 + (EEPROM_Contents[8] & 0x07));

            // Multiplies bytes per chip by chips per rank (bus width / device width) and by ranks.
            // Example: 2^30 bits, 64-bit bus, x8 devices, 1 rank gives 134217728 × 64 / 8 × 1 =
            // 1073741824. Dividing before multiplying by rank keeps this exact in ulong.
            ModuleCapacityMB = ((SPD_BitsPerChip / 8) * (ulong)SPD_PrimaryBusWidth) / (ulong)SPD_DeviceWidth * (ulong)SPD_Rank;

            SPD_FineTimeBase_Dividend = EEPROM_Contents[9] >> 4;
            SPD_FineTimeBase_Divisor = EEPROM_Contents[9] & 0x0F;
            // Double division with a zero divisor gives Infinity or NaN rather than an exception.
            FTB = (double)SPD_FineTimeBase_Dividend / SPD_FineTimeBase_Divisor;

            SPD_MediumTimebaseDividend = EEPROM_Contents[10];
            SPD_MediumTimebaseDivisor = EEPROM_Contents[11];
            MTB = (double)SPD_MediumTimebaseDividend / SPD_MediumTimebaseDivisor;

            // MTB is in nanoseconds, and the signed fine correction from byte 34 is scaled by
            // 1/1000. Example: byte 12 = 10, MTB 1/8 and byte 34 = 0 give 1.25 ns.
            SPD_MinimumCycleTime = EEPROM_Contents[12] * MTB + (sbyte)EEPROM_Contents[34] * FTB / 1000;
            // With 1.25 ns, SpeedBin is 1.6e9 transfers and MaxClock is 0.8e9 Hz, because the
            // double data rate gives two transfers per clock.
            SpeedBin = 2 / SPD_MinimumCycleTime * 1000000000;
            MaxClock = 1 / SPD_MinimumCycleTime * 1000000000;

            // The serial number is assembled big-endian from bytes 122 to 125.
            SPD_ModuleSerialNumber = ((uint)EEPROM_Contents[122] << 24) | ((uint)EEPROM_Contents[123] << 16) | ((uint)EEPROM_Contents[124] << 8) | EEPROM_Contents[125];

            // The part number is 18 ASCII bytes starting at offset 128, including any padding.
            SPD_ModulePartNumber = Encoding.ASCII.GetString(EEPROM_Contents, 128, 18);
        }

        #region Properties
        public int SPDBytesTotal
        {
            get { return SPD_Bytes_Total; }
        }

        public int SPDBytesUsed
        {
            get { return SPD_Bytes_Used; }
        }

        public double SPDRevision
        {
            // Example: byte 1 = 0x11 gives 1 + 1/10 = 1.1.
            get { return SPD_major_revision + ((double)SPD_minor_revision / 10); }
        }

        public string ModulePartNumber
        {
            get { return SPD_ModulePartNumber; }
        }
        #endregion
    }
}
