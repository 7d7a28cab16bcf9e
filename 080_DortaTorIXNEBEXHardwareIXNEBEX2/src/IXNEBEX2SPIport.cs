/*
 * Drives the SPI port through four FPGA registers at base 0x8000: configuration (0x80), access
 * control (0x84), status (0x88) and data (0x8C). These are the same offsets as the REGA_SPI_*
 * constants in the idle-pattern class. Mode and byte order are single bits of the configuration
 * register, changed by read-modify-write. Each transfer first spins until the status register
 * stops reading exactly 1, then writes a command word built from a base value and a 5-bit register
 * address. Reads wait again and fetch the data register, while writes load the data register
 * before the command and return without waiting.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    #region Add Interface
    /// <summary>
    /// Hardware interface for the IXNEBEX SPI Port (IXNEBEX to DUT)
    /// </summary>
    class IXNEBEX2SPIport : HardwareSPIport
    {
        IXNEBEX2Device parent;

        /// <summary>
        /// Create the SPI port and pass in the parent device reference
        /// </summary>
        public IXNEBEX2SPIport(IXNEBEX2Device parent)
        {
            this.parent = parent;
        }

        public override DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIModes Mode
        {
            get
            {
                //spi_cfg[0] = 1 => config sensitive
                ulong result = parent.Dev_GetFpgaValue(0x8000 + 0x80);
                if ((result & 0x1) == 0x1)
                    return DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIModes.ConfigSensitive;
                else
                    return DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIModes.ConfigInsensitive;
            }
            set
            {
                ulong result = parent.Dev_GetFpgaValue(0x8000 + 0x80);

                //spi_cfg[0] = 1 => config sensitive
                if (value == DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIModes.ConfigInsensitive)
                    parent.Dev_SetFpgaValue(0x8000 + 0x80, result & 0xFFFFFFFE);
                else
                    parent.Dev_SetFpgaValue(0x8000 + 0x80, result | 0x01);
            }
        }

        public override DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIByteOrdering ByteOrder
        {
            get
            {
                ulong result = parent.Dev_GetFpgaValue(0x8000 + 0x80);
                // Bit 1 set selects LSB-first and clear selects MSB-first. The setter below
                // changes only this bit.
                if ((result & 0x2) == 0x2)
                    return DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIByteOrdering.LSBFirst;
                else
                    return DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIByteOrdering.MSBFirst;
            }
            set
            {
                ulong result = parent.Dev_GetFpgaValue(0x8000 + 0x80);

                if (value == DortaTor.IXNEBEX.Interfaces.HardwareSPIport.SPIByteOrdering.MSBFirst)
                    parent.Dev_SetFpgaValue(0x8000 + 0x80, result & 0xFFFFFFFD);
                else
                    parent.Dev_SetFpgaValue(0x8000 + 0x80, result | 0x02);
            }
        }

        public override byte Read(int address)
        {
            while (parent.Dev_GetFpgaValue(0x8000 + 0x88) == 1) ;

            // The read command is 0x180 with the address masked to its low 5 bits, so only
            // registers 0 to 31 are reachable; address 0x25 becomes register 5. The status polls
            // on either side have no time limit.
            parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x180 | ((uint)address & 0x1F));
            while (parent.Dev_GetFpgaValue(0x8000 + 0x88) == 1) ;
            // Only the low byte of the data register is returned.
            return (byte)parent.Dev_GetFpgaValue(0x8000 + 0x8C);
        }

        public override byte[] Read(int address, int dataCount)
        {
            while (parent.Dev_GetFpgaValue(0x8000 + 0x88) == 1) ;

            // The command base rises by 0x20 per extra byte (0x180, 0x1A0, 0x1C0, 0x1E0), which
            // puts dataCount minus 1 in bits 5 and 6. A count outside 1 to 4 throws, but only
            // after the first busy wait.
            switch (dataCount)
            {
                case 1: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x180 | ((uint)address & 0x1F)); break;
                case 2: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x1A0 | ((uint)address & 0x1F)); break;
                case 3: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x1C0 | ((uint)address & 0x1F)); break;
                case 4: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x1E0 | ((uint)address & 0x1F)); break;
                default: throw new ArgumentOutOfRangeException("dataCount");
            }
            while (parent.Dev_GetFpgaValue(0x8000 + 0x88) == 1) ;

            byte[] result = new byte[dataCount];
            ulong val = parent.Dev_GetFpgaValue(0x8000 + 0x8C);
            for (int i = 0; i < result.Length; i++)
            {
                // The value is unpacked little-endian: a data value of 0x00332211 with dataCount 3
                // gives {0x11, 0x22, 0x33}.
                result[i] = (byte)(val >> (8 * i));
            }

            return result;
        }

        public override void Write(int address, byte data)
        {

            while (parent.Dev_GetFpgaValue(0x8000 + 0x88) == 1) ;

            // The byte goes into the data register before the command word is written. The call
            // does not wait for the transfer to finish; the busy wait at the start of the next
            // call covers that.
            parent.Dev_SetFpgaValue(0x8000 + 0x8C, data);
            parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x100 | ((uint)address & 0x1F));
        }

        public override void Write(int address, byte[] data, int dataCount)
        {

            while (parent.Dev_GetFpgaValue(0x8000 + 0x88) == 1) ;

            ulong dataVal = 0;
            for (int i = 0; i < dataCount; i++)
            {
                // data[0] is packed into the lowest byte, so {0x11, 0x22} gives 0x2211. The array
                // must hold at least dataCount bytes.
                dataVal = dataVal | ((ulong)data[i]) << (8 * i);
            }

            parent.Dev_SetFpgaValue(0x8000 + 0x8C, dataVal);

            // Write commands use base 0x100 in place of the read base 0x180 and again add 0x20 per
            // extra byte. An invalid dataCount throws only after the packed value has already been
            // written to the data register.
            switch (dataCount)
            {
                case 1: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x100 | ((uint)address & 0x1F)); break;
                case 2: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x120 | ((uint)address & 0x1F)); break;
                case 3: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x140 | ((uint)address & 0x1F)); break;
                case 4: parent.Dev_SetFpgaValue(0x8000 + 0x84, 0x160 | ((uint)address & 0x1F)); break;
                default: throw new ArgumentOutOfRangeException("dataCount");
            }
        }
    }
    #endregion
}
