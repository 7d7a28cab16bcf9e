/*
 * Controls the IXNEBEX2 idle pattern through FPGA registers, which are read with the parent's
 * Dev_GetFpgaValue and written with Dev_SetFpgaValue. One bit of the DP multi-mode register turns
 * the pattern on or off. The pattern itself is four 32-bit words held in four consecutive
 * registers. Enabled does a read-modify-write so that the register's other bits survive, while the
 * pattern setters write registers 0 to 3 in order without reading anything back. Nothing is cached
 * here, so every get reads the hardware.
 */
using DortaTor.IXNEBEX.Interfaces;


namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    /// <summary>
    /// IXNEBEX2 idle pattern access
    /// </summary>
    class IXNEBEX2IdlePattern : IHardwareIdlePattern
    {
        #region Subset of registers needed

        /// <summary>
        /// Register addresses are offsets from this FPGA base, spaced four bytes apart. For
        /// example, REGA_PATTERN0 is 0x8130 and REGA_PATTERN3 is 0x813C.
        /// </summary>
        private const int FPGA_BASE = 0x00008000;
        private const int REGA_REV = FPGA_BASE + 0x00;
        private const int REGA_DATE = FPGA_BASE + 0x04;
        private const int REGA_LOAD = FPGA_BASE + 0x08;

        private const int REGA_MASTER_INT_STATUS = FPGA_BASE + 0x10;
        private const int REGA_MASTER_INT_ENABLE = FPGA_BASE +0x14;
        private const int REGA_CL_INT_STATUS = FPGA_BASE +0x50;
        private const int REGA_CL_INT_ENABLE = FPGA_BASE +0x54;
        private const int REGA_CL_INT_TEST = FPGA_BASE +0x58;

        private const int REGA_SPI_CFG = FPGA_BASE +0x80;
        private const int REGA_SPI_ACC_CONTROL = FPGA_BASE +0x84;
        private const int REGA_SPI_STATUS = FPGA_BASE +0x88;
        private const int REGA_SPI_DATA = FPGA_BASE +0x8C;

        private const int REGA_LED_CONTROL = FPGA_BASE + 0xB0;

        private const int REGA_DP_MULTI_MODE = FPGA_BASE + 0x120;
        private const int REGA_PATTERN0 = FPGA_BASE +0x130;
        private const int REGA_PATTERN1 = FPGA_BASE +0x134;
        private const int REGA_PATTERN2 = FPGA_BASE +0x138;
        private const int REGA_PATTERN3 = FPGA_BASE +0x13C;
        private const int REGA_DCM_STATUS = FPGA_BASE +0x144;
        private const int REGA_DP_INT_STATUS = FPGA_BASE +0x150;
        private const int REGA_DP_INT_ENABLE = FPGA_BASE +0x154;
        private const int REGA_DP_INT_TEST = FPGA_BASE +0x158;
        private const int REGA_DP_ERR_INFO = FPGA_BASE +0x15C;

        private const int REGA_MEMINIT_STATUS = FPGA_BASE +0x170;
        private const int REGA_MEM_ACC_CONTROL = FPGA_BASE +0x180 ;
        private const int REGA_MEM_WR_ADDR = FPGA_BASE +0x184;
        private const int REGA_MEM_RD_ADDR = FPGA_BASE +0x188;
        private const int REGA_MEM_RD_STATUS = FPGA_BASE +0x18C;

        private const int REGA_TX_MODE = FPGA_BASE +0x1A0;
        private const int REGA_TX_CONTROL = FPGA_BASE +0x1A4;
        private const int REGA_TX_STATUS = FPGA_BASE +0x1A8;
        private const int REGA_TX_START_ADDR = FPGA_BASE +0x1AC;
        private const int REGA_TX_LENGTH = FPGA_BASE +0x1B0;
        private const int REGA_TX_COUNT = FPGA_BASE +0x1B4;
        private const int REGA_TX_LATCH_CONTROL = FPGA_BASE +0x1C0;
        private const int REGA_TX_FREQ_COUNT = FPGA_BASE +0x1D0;
        private const int REGA_SW_RSVD_0 = FPGA_BASE +0x1E0;
        private const int REGA_SW_RSVD_1 = FPGA_BASE +0x1E4;
        private const int REGA_SW_RSVD_2 = FPGA_BASE +0x1E8;
        private const int REGA_SW_RSVD_3 = FPGA_BASE +0x1EC;
        private const int REGA_MEM_DATA = FPGA_BASE +0x300;

        private const int REGA_MEM_END = FPGA_BASE + 0x300;
        #endregion


        IXNEBEX2Device parent;
        public IXNEBEX2IdlePattern(IXNEBEX2Device parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Gets or set whethe the pattern is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                ulong value = (ulong)parent.Dev_GetFpgaValue(REGA_DP_MULTI_MODE);
                // Bit 4 (0x10) is the enable flag, so a register value of 0x13 reads as enabled
                // and 0x03 as disabled.
                if ((value & 0x10) > 0)
                    return true;
                else
                    return false;
            }
            set
            {

                // The register is read first so that the write below keeps every other bit as it
                // was.
                ulong current = (ulong)parent.Dev_GetFpgaValue(REGA_DP_MULTI_MODE);
                if (value)
                {
                    parent.Dev_SetFpgaValue(REGA_DP_MULTI_MODE, current | 0x10);
                }
                else
                {
                    // The mask clears bit 4 and keeps the rest of the low 32 bits, so 0x13 becomes
                    // 0x03. Because the uint mask widens to ulong, any bits above bit 31 of the
                    // read value are cleared as well.
                    parent.Dev_SetFpgaValue(REGA_DP_MULTI_MODE, (current & 0xffffffef));
                }
            }
        }

        /// <summary>
        /// Gets or sets the current pattern
        /// </summary>
        public int[] Pattern
        {
            get
            {
                // Each register value is cast to int, keeping its low 32 bits, so a register
                // holding 0xFFFFFFFF comes back as -1.
                return new int[4] { (int)parent.Dev_GetFpgaValue(REGA_PATTERN0),
                    (int)parent.Dev_GetFpgaValue(REGA_PATTERN1),
                    (int)parent.Dev_GetFpgaValue(REGA_PATTERN2),
                    (int)parent.Dev_GetFpgaValue(REGA_PATTERN3)
                };
            }
            set
            {
                // The array needs at least four elements. With only two, registers 0 and 1 are
                // written before IndexOutOfRangeException is thrown at value[2]. Elements past
                // index 3 are ignored, and a negative int is sign-extended by the ulong cast.
                parent.Dev_SetFpgaValue(REGA_PATTERN0, (ulong)value[0]);
                parent.Dev_SetFpgaValue(REGA_PATTERN1, (ulong)value[1]);
                parent.Dev_SetFpgaValue(REGA_PATTERN2, (ulong)value[2]);
                parent.Dev_SetFpgaValue(REGA_PATTERN3, (ulong)value[3]);
            }
        }

        /// <summary>
        /// Does the same four writes as the Pattern setter and has the same length requirement and
        /// partial-write behaviour.
        /// </summary>
        public void SetPatternInt1D(int[] pattern)
        {
            parent.Dev_SetFpgaValue(REGA_PATTERN0, (ulong)pattern[0]);
            parent.Dev_SetFpgaValue(REGA_PATTERN1, (ulong)pattern[1]);
            parent.Dev_SetFpgaValue(REGA_PATTERN2, (ulong)pattern[2]);
            parent.Dev_SetFpgaValue(REGA_PATTERN3, (ulong)pattern[3]);
        }

        public void SetPatternInt2D(int[,] pattern)
        {
            // The shape of the array decides which entries are used. With more rows than columns,
            // e.g. int[4,1], the first column is taken. Otherwise, e.g. int[1,4] or a square 4x4,
            // the first row is taken.
            if (pattern.GetLength(0) > pattern.GetLength(1))
            {
                parent.Dev_SetFpgaValue(REGA_PATTERN0, (ulong)pattern[0,0]);
                parent.Dev_SetFpgaValue(REGA_PATTERN1, (ulong)pattern[1,0]);
                parent.Dev_SetFpgaValue(REGA_PATTERN2, (ulong)pattern[2,0]);
                parent.Dev_SetFpgaValue(REGA_PATTERN3, (ulong)pattern[3,0]);
            }
            else
            {
                // A first row with fewer than four entries throws IndexOutOfRangeException after
                // the earlier registers have already been written.
                parent.Dev_SetFpgaValue(REGA_PATTERN0, (ulong)pattern[0,0]);
                parent.Dev_SetFpgaValue(REGA_PATTERN1, (ulong)pattern[0,1]);
                parent.Dev_SetFpgaValue(REGA_PATTERN2, (ulong)pattern[0,2]);
                parent.Dev_SetFpgaValue(REGA_PATTERN3, (ulong)pattern[0,3]);
            }
        }



    }
}
