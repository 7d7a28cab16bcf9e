/*
 * Defines the register addresses and bit masks used to talk to the FPGA. The map has four block
 * base values, three global registers, and three nested groups of per-core registers: DDR,
 * FMC_JESD204 and FMC_LVDS. Each register is a static class: its Address property gives the
 * register's offset, and its int constants give masks for the register's bits or fields. Offsets
 * inside a core stay below 0x100, and each base is a multiple of 0x100, so a block selector ORed
 * with an offset reaches one register, as JESD204LaneX does with fmc_select. Nothing here touches
 * hardware; callers pass these numbers to the device's ReadRegister and WriteRegister.
 */
namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    /// <summary>
    /// Holds only constants and nested types. Masks are int constants while addresses are uint
    /// properties, so a value built from both needs a cast before WriteRegister, as the uint casts
    /// in JESD204LaneX show.
    /// </summary>
    class FPGARegisterMap
    {
        #region Global Control and Status Registers
        /// <summary>
        /// Block bases are 0x100 apart, and each has a zero low byte. Every core offset below is at
        /// most 0xF3, so OR and addition give the same address, e.g. FMC_1 | 0x91 = 0x300 + 0x91 =
        /// 0x391, and no two blocks overlap.
        /// </summary>
        internal const uint DDR_1 = 0x100,
                            DDR_2 = 0x200,
                            FMC_1 = 0x300,
                            FMC_2 = 0x400;

        /// <summary>
        /// The global registers sit at offsets below the lowest block base of 0x100. FAN_TACH spans
        /// all eight low bits, so it is one field with values 0 to 255 rather than a set of flags.
        /// </summary>
        internal static class GCSR_1
        {
            /// <summary>
            /// Address is a get-only property rather than a const, so it cannot appear in a case
            /// label, an attribute or another constant expression; each call returns the same
            /// literal.
            /// </summary>
            internal static uint Address { get { return 0x01; } }
            internal const int FAN_TACH = 0b_1111_1111;
        }

        internal static class GCSR_2
        {
            internal static uint Address { get { return 0x02; } }
            /// <summary>
            /// FAN_POWER is bit 0 alone; no other bit of GCSR_2 has a mask here.
            /// </summary>
            internal const int FAN_POWER = 0b_1;
        }

        internal static class SOFT_RESET
        {
            /// <summary>
            /// RESET covers the whole byte (0xFF), unlike the single-bit masks used elsewhere in
            /// this map.
            /// </summary>
            internal static uint Address { get { return 0x10; } }
            internal const int RESET = 0b_1111_1111;
        }
        #endregion //Global Control and Status Registers

        #region DDR Core Registers
        /// <summary>
        /// DDR core offsets run from 0 to 0xF3. Values split over several addresses put the highest
        /// suffix at the lowest address, e.g. B_WCNTR3 at 8 through B_WCNTR0 at 11.
        /// </summary>
        internal class DDR
        {
            /// <summary>
            /// Bits 0 to 3 carry the MIG_ flags, and bits 4 and 5 hold F_UFLOW (0x10) and F_OFLOW
            /// (0x20); bits 6 and 7 have no mask. Test a flag with (value &amp; mask) != 0.
            /// </summary>
            internal static class CSR_0
            {
                internal static uint Address { get { return 0; } }
                internal const int F_OFLOW          = 0b_0010_0000;
                internal const int F_UFLOW          = 0b_0001_0000;
                internal const int MIG_RST_In       = 0b_0000_1000;
                internal const int MIG_CAL_Done     = 0b_0000_0100;
                internal const int MIG_Cmd_FIFO_Rdy = 0b_0000_0010;
                internal const int MIG_Wr_FIFO_Rdy  = 0b_0000_0001;
            }

            /// <summary>
            /// There is one bit per PBUF group: AINC_PBn is 1 &lt;&lt; n and matches by name the
            /// four PBUF_n_* registers, which start at 0x80 + 4n.
            /// </summary>
            internal static class CSR_1
            {
                internal static uint Address { get { return 1; } }
                internal const int AINC_PB3 = 0b_1000;
                internal const int AINC_PB2 = 0b_0100;
                internal const int AINC_PB1 = 0b_0010;
                internal const int AINC_PB0 = 0b_0001;
            }

            /// <summary>
            /// Masks sit at bit 0 (BIST_RUN), bit 1 (BIST_COUNT), bit 4 (BIST_RO) and bit 7
            /// (BIST_ERROR = 0x80); bits 2, 3, 5 and 6 are not named.
            /// </summary>
            internal static class BIST_CSR
            {
                internal static uint Address { get { return 4; } }
                internal const int BIST_ERROR   = 0b_1000_0000;
                internal const int BIST_RO      = 0b_0001_0000;
                internal const int BIST_COUNT   = 0b_0000_0010;
                internal const int BIST_RUN     = 0b_0000_0001;
            }

            /// <summary>
            /// Declares only an address; no bit fields are named for B_MSize.
            /// </summary>
            internal static class B_MSize
            {
                internal static uint Address { get { return 5; } }
            }

            internal static class B_TYPE
            {
                internal static uint Address { get { return 6; } }
                /// <summary>
                /// BIST_Type is a two-bit field in bits 0 to 1, so it holds values 0 to 3 and needs
                /// no shift: type = value &amp; BIST_Type.
                /// </summary>
                internal const int BIST_Type    = 0b_0000_0011;
            }

            /// <summary>
            /// Addresses 8 to 11 hold B_WCNTR3 to B_WCNTR0. B_RCNTR3..0 follow at 12 to 15 and
            /// BE_ADDR3..0 at 16 to 19, so twelve bytes are contiguous, and Address + i for i =
            /// 0..3 walks one group in suffix order 3 down to 0.
            /// </summary>
            internal static class B_WCNTR3
            {
                internal static uint Address { get { return 8; } }
            }

            internal static class B_WCNTR2
            {
                internal static uint Address { get { return 9; } }
            }

            internal static class B_WCNTR1
            {
                internal static uint Address { get { return 10; } }
            }

            internal static class B_WCNTR0
            {
                internal static uint Address { get { return 11; } }
            }

            internal static class B_RCNTR3
            {
                internal static uint Address { get { return 12; } }
            }

            internal static class B_RCNTR2
            {
                internal static uint Address { get { return 13; } }
            }

            internal static class B_RCNTR1
            {
                internal static uint Address { get { return 14; } }
            }

            internal static class B_RCNTR0
            {
                internal static uint Address { get { return 15; } }
            }

            /// <summary>
            /// BE_ADDR3 to BE_ADDR0 occupy 16 to 19. No register is named at 20 to 31, so the next
            /// group starts at 32.
            /// </summary>
            internal static class BE_ADDR3
            {
                internal static uint Address { get { return 16; } }
            }

            internal static class BE_ADDR2
            {
                internal static uint Address { get { return 17; } }
            }

            internal static class BE_ADDR1
            {
                internal static uint Address { get { return 18; } }
            }

            internal static class BE_ADDR0
            {
                internal static uint Address { get { return 19; } }
            }

            /// <summary>
            /// BE_SYND7 to BE_SYND0 occupy 32 to 39, eight bytes with the highest suffix at the
            /// lowest address, so BE_SYNDk is at 39 - k, e.g. BE_SYND5 is 34.
            /// </summary>
            internal static class BE_SYND7
            {
                internal static uint Address { get { return 32; } }
            }

            internal static class BE_SYND6
            {
                internal static uint Address { get { return 33; } }
            }

            internal static class BE_SYND5
            {
                internal static uint Address { get { return 34; } }
            }

            internal static class BE_SYND4
            {
                internal static uint Address { get { return 35; } }
            }

            internal static class BE_SYND3
            {
                internal static uint Address { get { return 36; } }
            }

            internal static class BE_SYND2
            {
                internal static uint Address { get { return 37; } }
            }

            internal static class BE_SYND1
            {
                internal static uint Address { get { return 38; } }
            }

            internal static class BE_SYND0
            {
                internal static uint Address { get { return 39; } }
            }

            /// <summary>
            /// Sixteen PBUF registers fill 0x80 to 0x8F. Group n starts at 0x80 + 4n with suffix 3,
            /// so PBUF_n_k is at 0x80 + 4n + (3 - k); for example PBUF_2_0 is 0x80 + 8 + 3 = 0x8B.
            /// </summary>
            internal static class PBUF_0_3
            {
                internal static uint Address { get { return 0x80; } }
            }

            internal static class PBUF_0_2
            {
                internal static uint Address { get { return 0x81; } }
            }

            internal static class PBUF_0_1
            {
                internal static uint Address { get { return 0x82; } }
            }

            internal static class PBUF_0_0
            {
                internal static uint Address { get { return 0x83; } }
            }

            internal static class PBUF_1_3
            {
                internal static uint Address { get { return 0x84; } }
            }

            internal static class PBUF_1_2
            {
                internal static uint Address { get { return 0x85; } }
            }

            internal static class PBUF_1_1
            {
                internal static uint Address { get { return 0x86; } }
            }

            internal static class PBUF_1_0
            {
                internal static uint Address { get { return 0x87; } }
            }

            internal static class PBUF_2_3
            {
                internal static uint Address { get { return 0x88; } }
            }

            internal static class PBUF_2_2
            {
                internal static uint Address { get { return 0x89; } }
            }

            internal static class PBUF_2_1
            {
                internal static uint Address { get { return 0x8A; } }
            }

            internal static class PBUF_2_0
            {
                internal static uint Address { get { return 0x8B; } }
            }

            internal static class PBUF_3_3
            {
                internal static uint Address { get { return 0x8C; } }
            }

            internal static class PBUF_3_2
            {
                internal static uint Address { get { return 0x8D; } }
            }

            internal static class PBUF_3_1
            {
                internal static uint Address { get { return 0x8E; } }
            }

            internal static class PBUF_3_0
            {
                internal static uint Address { get { return 0x8F; } }
            }

            /// <summary>
            /// DCNTR3 to DCNTR0 at 0xF0 to 0xF3 are the highest DDR offsets. They are still below
            /// 0x100, so ORing them with a base stays inside that base's block.
            /// </summary>
            internal static class DCNTR3
            {
                internal static uint Address { get { return 0xF0; } }
            }

            internal static class DCNTR2
            {
                internal static uint Address { get { return 0xF1; } }
            }

            internal static class DCNTR1
            {
                internal static uint Address { get { return 0xF2; } }
            }

            internal static class DCNTR0
            {
                internal static uint Address { get { return 0xF3; } }
            }
        }       
        #endregion //DDR Core Registers
        
        #region FMC_JESD204 Core Registers
        /// <summary>
        /// FMC_JESD204 core. Several offsets match FMC_LVDS exactly: MODULE_ID, CSR_0, the RDMA
        /// group, CSR_1, CSR_2, TX_PAGE and PAGE_OP. The same base-plus-offset arithmetic reaches
        /// both cores.
        /// </summary>
        internal class FMC_JESD204
        {
            internal static class MODULE_ID
            {
                internal static uint Address { get { return 0x00; } }
            }

            /// <summary>
            /// Sixteen contiguous bytes from 0x10 to 0x1F hold four counters of four bytes each, in
            /// the order QPLL, CPLL, TX, RX, with suffix 3 at each group's lowest address; for
            /// example TX_CNTR1 is 0x18 + 2 = 0x1A.
            /// </summary>
            internal static class QPLL_CNTR3
            {
                internal static uint Address { get { return 0x10; } }
            }

            internal static class QPLL_CNTR2
            {
                internal static uint Address { get { return 0x11; } }
            }

            internal static class QPLL_CNTR1
            {
                internal static uint Address { get { return 0x12; } }
            }

            internal static class QPLL_CNTR0
            {
                internal static uint Address { get { return 0x13; } }
            }

            internal static class CPLL_CNTR3
            {
                internal static uint Address { get { return 0x14; } }
            }

            internal static class CPLL_CNTR2
            {
                internal static uint Address { get { return 0x15; } }
            }

            internal static class CPLL_CNTR1
            {
                internal static uint Address { get { return 0x16; } }
            }

            internal static class CPLL_CNTR0
            {
                internal static uint Address { get { return 0x17; } }
            }

            internal static class TX_CNTR3
            {
                internal static uint Address { get { return 0x18; } }
            }

            internal static class TX_CNTR2
            {
                internal static uint Address { get { return 0x19; } }
            }

            internal static class TX_CNTR1
            {
                internal static uint Address { get { return 0x1A; } }
            }

            internal static class TX_CNTR0
            {
                internal static uint Address { get { return 0x1B; } }
            }

            internal static class RX_CNTR3
            {
                internal static uint Address { get { return 0x1C; } }
            }

            internal static class RX_CNTR2
            {
                internal static uint Address { get { return 0x1D; } }
            }

            internal static class RX_CNTR1
            {
                internal static uint Address { get { return 0x1E; } }
            }

            internal static class RX_CNTR0
            {
                internal static uint Address { get { return 0x1F; } }
            }

            /// <summary>
            /// Bits 4 to 7 form the RX group (RX_PUSH plus three sticky flags), and bits 0 to 3
            /// form the TX group with the same shape. An RX mask is the matching TX mask shifted
            /// left by 4, e.g. TX_POP 0x01 &lt;&lt; 4 = RX_PUSH 0x10.
            /// </summary>
            internal static class CSR_0
            {
                internal static uint Address { get { return 0x20; } }
                internal const int OFLOW_STKY =     0b_1000_0000;
                internal const int RXPUSH_HI_STKY = 0b_0100_0000;
                internal const int RXPUSH_LO_STKY = 0b_0010_0000;
                internal const int RX_PUSH =        0b_0001_0000;
                internal const int UFLOW_STKY =     0b_0000_1000;
                internal const int TXPOP_HI_STKY =  0b_0000_0100;
                internal const int TXPOP_LO_STKY =  0b_0000_0010;
                internal const int TX_POP =         0b_0000_0001;
            }

            /// <summary>
            /// RDMA_ADDR3..0 sit at 0x40 to 0x43, RDMA_MEM_SELECT at 0x44 and RDMA_BC3..0 at 0x48
            /// to 0x4B; 0x45 to 0x47 are not named.
            /// </summary>
            internal static class RDMA_ADDR3
            {
                internal static uint Address { get { return 0x40; } }
            }

            internal static class RDMA_ADDR2
            {
                internal static uint Address { get { return 0x41; } }
            }

            internal static class RDMA_ADDR1
            {
                internal static uint Address { get { return 0x42; } }
            }

            internal static class RDMA_ADDR0
            {
                internal static uint Address { get { return 0x43; } }
            }

            internal static class RDMA_MEM_SELECT
            {
                internal static uint Address { get { return 0x44; } }
            }

            internal static class RDMA_BC3
            {
                internal static uint Address { get { return 0x48; } }
            }

            internal static class RDMA_BC2
            {
                internal static uint Address { get { return 0x49; } }
            }

            internal static class RDMA_BC1
            {
                internal static uint Address { get { return 0x4A; } }
            }

            internal static class RDMA_BC0
            {
                internal static uint Address { get { return 0x4B; } }
            }

            /// <summary>
            /// The WDMA group repeats the RDMA layout exactly 0x10 higher, so every WDMA_X offset
            /// equals RDMA_X + 0x10, e.g. WDMA_BC0 is 0x4B + 0x10 = 0x5B.
            /// </summary>
            internal static class WDMA_ADDR3
            {
                internal static uint Address { get { return 0x50; } }
            }

            internal static class WDMA_ADDR2
            {
                internal static uint Address { get { return 0x51; } }
            }

            internal static class WDMA_ADDR1
            {
                internal static uint Address { get { return 0x52; } }
            }

            internal static class WDMA_ADDR0
            {
                internal static uint Address { get { return 0x53; } }
            }

            internal static class WDMA_MEM_SELECT
            {
                internal static uint Address { get { return 0x54; } }
            }

            internal static class WDMA_BC3
            {
                internal static uint Address { get { return 0x58; } }
            }

            internal static class WDMA_BC2
            {
                internal static uint Address { get { return 0x59; } }
            }

            internal static class WDMA_BC1
            {
                internal static uint Address { get { return 0x5A; } }
            }

            internal static class WDMA_BC0
            {
                internal static uint Address { get { return 0x5B; } }
            }

            /// <summary>
            /// SERDES at 0x80 declares no masks; FMC_LVDS places MMCM_RESET at the same offset.
            /// </summary>
            internal static class SERDES
            {
                internal static uint Address { get { return 0x80; } }
            }

            /// <summary>
            /// QPLL flags. CSR_2 at 0x88 uses the same bit positions for the matching CPLL names,
            /// e.g. QPLL_LOCK and CPLL_LOCK are both 0x10, and QPLL_RESET and CPLL_RESET are both
            /// 0x80.
            /// </summary>
            internal static class CSR_1
            {
                internal static uint Address { get { return 0x84; } }
                internal const int QPLL_RESET =         0b_1000_0000;
                internal const int QPLL_LOCK_HI_STKY =  0b_0100_0000;
                internal const int QPLL_LOCK_LO_STKY =  0b_0010_0000;
                internal const int QPLL_LOCK =          0b_0001_0000;
                internal const int QPLL_REFLOST_HI_STKY =   0b_0000_1000;
                internal const int QPLL_REFLOST_LO_STKY =   0b_0000_0100;
                internal const int QPLL_REFLOST =       0b_0000_0010;
                /// <summary>
                /// QPLL_REF1 is bit 0 of the same byte that holds the reset and lock flags.
                /// </summary>
                internal const int QPLL_REF1 =          0b_0000_0001;
            }

            internal static class CSR_2
            {
                internal static uint Address { get { return 0x88; } }
                internal const int CPLL_RESET =            0b_1000_0000;
                internal const int CPLL_LOCK_HI_STKY =     0b_0100_0000;
                internal const int CPLL_LOCK_LO_STKY =     0b_0010_0000;
                internal const int CPLL_LOCK =             0b_0001_0000;
                internal const int CPLL_REFLOST_HI_STKY =  0b_0000_1000;
                internal const int CPLL_REFLOST_LO_STKY =  0b_0000_0100;
                internal const int CPLL_REFLOST =          0b_0000_0010;
                internal const int CPLL_REF1 =             0b_0000_0001;
            }

            /// <summary>
            /// The upper nibble holds the TX flags and the lower nibble the RX flags, in the same
            /// order. Each RX mask equals the TX mask shifted right by 4, e.g. TX_RSTDONE 0x20
            /// &gt;&gt; 4 = RX_RSTDONE 0x02.
            /// </summary>
            internal static class CSR_3
            {
                internal static uint Address { get { return 0x8C; } }
                internal const int TX_RSTDONE_HI_STKY = 0b_1000_0000;
                internal const int TX_RSTDONE_LO_STKY = 0b_0100_0000;
                internal const int TX_RSTDONE =         0b_0010_0000;
                internal const int TX_QPLL =            0b_0001_0000;
                internal const int RX_RSTDONE_HI_STKY = 0b_0000_1000;
                internal const int RX_RSTDONE_LO_STKY = 0b_0000_0100;
                internal const int RX_RSTDONE =         0b_0000_0010;
                internal const int RX_QPLL =            0b_0000_0001;
            }

            internal static class REG_LBACK
            {
                internal static uint Address { get { return 0x90; } }
                /// <summary>
                /// GT_Lback is a three-bit field in bits 0 to 2, with values 0 to 7, read as value
                /// &amp; GT_Lback.
                /// </summary>
                internal const int GT_Lback =       0b_0000_0111;
            }

            /// <summary>
            /// REG_TXPOL declares no masks. JESD204LaneX uses it as one bit per lane and rewrites
            /// it by read-modify-write so other lanes keep their bits; REG_RXPOL at 0x95 declares
            /// no masks either.
            /// </summary>
            internal static class REG_TXPOL
            {
                internal static uint Address { get { return 0x91; } }
            }

            internal static class REG_TXPOST
            {
                internal static uint Address { get { return 0x92; } }
                /// <summary>
                /// TX_POSTCURSOR and TX_PRECURSOR are five-bit fields in bits 0 to 4 (0 to 31). The
                /// mask cuts off anything wider, e.g. 33 &amp; 0x1F = 1.
                /// </summary>
                internal const int TX_POSTCURSOR =  0b_0001_1111;
            }

            internal static class REG_TXPRE
            {
                internal static uint Address { get { return 0x93; } }
                internal const int TX_PRECURSOR =   0b_0001_1111;
            }

            internal static class REG_TDCTL
            {
                internal static uint Address { get { return 0x94; } }
                /// <summary>
                /// TX_DIFFCTRL is a four-bit field in bits 0 to 3, with values 0 to 15.
                /// </summary>
                internal const int TX_DIFFCTRL =  0b_0000_1111;
            }

            internal static class REG_RXPOL
            {
                internal static uint Address { get { return 0x95; } }
            }

            internal static class REG_PRBS
            {
                internal static uint Address { get { return 0xA0; } }
                /// <summary>
                /// PRBS_Mode is a three-bit field in bits 0 to 2, with values 0 to 7.
                /// </summary>
                internal const int PRBS_Mode =  0b_0000_0111;
            }

            /// <summary>
            /// PERR0 at 0xA1 and PERR1 at 0xA2 declare no masks; unlike the counter groups, the
            /// suffix 0 here sits at the lower address.
            /// </summary>
            internal static class PERR0
            {
                internal static uint Address { get { return 0xA1; } }
            }

            internal static class PERR1
            {
                internal static uint Address { get { return 0xA2; } }
            }

            /// <summary>
            /// DRP_EN1 and DRP_EN0 together give one enable bit per GT. GT_n_Enable for n = 0..7 is
            /// 1 &lt;&lt; n in DRP_EN0, while GT 8 and 9 use 1 &lt;&lt; (n - 8) in DRP_EN1. The two
            /// common-block enables are bits 4 and 5 of DRP_EN1.
            /// </summary>
            internal static class DRP_EN1
            {
                internal static uint Address { get { return 0xB0; } }
                internal const int GT_Common_Block_1_Enable =   0b_0010_0000;
                internal const int GT_Common_Block_0_Enable =   0b_0001_0000;
                internal const int GT_9_Enable =                0b_0000_0010;
                internal const int GT_8_Enable =                0b_0000_0001;
            }

            internal static class DRP_EN0
            {
                internal static uint Address { get { return 0xB1; } }
                internal const int GT_7_Enable =    0b_1000_0000;
                internal const int GT_6_Enable =    0b_0100_0000;
                internal const int GT_5_Enable =    0b_0010_0000;
                internal const int GT_4_Enable =    0b_0001_0000;
                internal const int GT_3_Enable =    0b_0000_1000;
                internal const int GT_2_Enable =    0b_0000_0100;
                internal const int GT_1_Enable =    0b_0000_0010;
                internal const int GT_0_Enable =    0b_0000_0001;
            }

            /// <summary>
            /// DRP_WE is bit 0 and DRP_ADDR_Bit8 is bit 7 (0x80) of this byte; no other bits are
            /// named.
            /// </summary>
            internal static class DRP_WEA
            {
                internal static uint Address { get { return 0xB2; } }
                internal const int DRP_ADDR_Bit8 =  0b_1000_0000;
                internal const int DRP_WE =         0b_0000_0001;
            }

            internal static class DRP_ADDR
            {
                internal static uint Address { get { return 0xB3; } }
            }

            /// <summary>
            /// DRP write data spans DRP_WDATA1 and DRP_WDATA0 at 0xB4 and 0xB5. Read data spans
            /// DRP_RDATA1 and DRP_RDATA0 at 0xB6 and 0xB7, with suffix 1 at the lower address in
            /// both pairs.
            /// </summary>
            internal static class DRP_WDATA1
            {
                internal static uint Address { get { return 0xB4; } }
            }

            internal static class DRP_WDATA0
            {
                internal static uint Address { get { return 0xB5; } }
            }

            internal static class DRP_RDATA1
            {
                internal static uint Address { get { return 0xB6; } }
            }

            internal static class DRP_RDATA0
            {
                internal static uint Address { get { return 0xB7; } }
            }

            /// <summary>
            /// TX_PAGE at 0xBC, RX_PAGE at 0xBD and PAGE_OP at 0xBE declare no masks. FMC_LVDS has
            /// TX_PAGE and PAGE_OP at the same offsets but no RX_PAGE.
            /// </summary>
            internal static class TX_PAGE
            {
                internal static uint Address { get { return 0xBC; } }
            }

            internal static class RX_PAGE
            {
                internal static uint Address { get { return 0xBD; } }
            }

            internal static class PAGE_OP
            {
                internal static uint Address { get { return 0xBE; } }
            }

            /// <summary>
            /// The upper nibble is the SYNCO group (two sticky flags, SYNCO, ENB_RX), and the lower
            /// nibble is the SYNCI group (two sticky flags, SYNCI, ENB_TX). ENB_TX at bit 0 of 0xC0
            /// matches FMC_LVDS.CSR_3.ENB_TX in both address and bit.
            /// </summary>
            internal static class CSR_4
            {
                internal static uint Address { get { return 0xC0; } }
                internal const int SYNCO_HI_STKY =  0b_1000_0000;
                internal const int SYNCO_LO_STKY =  0b_0100_0000;
                internal const int SYNCO =          0b_0010_0000;
                internal const int ENB_RX =         0b_0001_0000;
                internal const int SYNCI_HI_STKY =  0b_0000_1000;
                internal const int SYNCI_LO_STKY =  0b_0000_0100;
                internal const int SYNCI =          0b_0000_0010;
                internal const int ENB_TX =         0b_0000_0001;
            }

            /// <summary>
            /// RX_CAPTURE alone declares public members. Inside internal classes they are still
            /// reachable only within the assembly. Its masks are bits 0, 1 and 2.
            /// </summary>
            internal static class RX_CAPTURE
            {
                public static uint Address { get { return 0xC1; } }
                public const int SOB_DELAYED =  0b_00000100;
                public const int SOB =          0b_00000010;
                public const int Immediate =    0b_00000001;
            }

            /// <summary>
            /// RX_TRANSPORT is bit 4 and TX_TRANSPORT bit 0, the same RX-high, TX-low split as
            /// ENB_RX and ENB_TX in CSR_4.
            /// </summary>
            internal static class ENB_TRANS
            {
                internal static uint Address { get { return 0xC2; } }
                internal const int RX_TRANSPORT =   0b_0001_0000;
                internal const int TX_TRANSPORT =   0b_0000_0001;
            }

            /// <summary>
            /// FRM_ERR_STKYn is 1 &lt;&lt; n for n = 0..7, so an indexed check can build its mask
            /// as 1 &lt;&lt; n; for example n = 5 gives 0x20, equal to FRM_ERR_STKY5.
            /// </summary>
            internal static class CSR_5
            {
                internal static uint Address { get { return 0xC4; } }
                internal const int FRM_ERR_STKY7 =  0b_1000_0000;
                internal const int FRM_ERR_STKY6 =  0b_0100_0000;
                internal const int FRM_ERR_STKY5 =  0b_0010_0000;
                internal const int FRM_ERR_STKY4 =  0b_0001_0000;
                internal const int FRM_ERR_STKY3 =  0b_0000_1000;
                internal const int FRM_ERR_STKY2 =  0b_0000_0100;
                internal const int FRM_ERR_STKY1 =  0b_0000_0010;
                internal const int FRM_ERR_STKY0 =  0b_0000_0001;
            }

            /// <summary>
            /// ENB_SYNCO is bit 4, SYSREF_TOGLE bit 3 and ENB_SYSREF bit 0; bits 1, 2 and 5 to 7
            /// have no mask.
            /// </summary>
            internal static class CSR_6
            {
                internal static uint Address { get { return 0xC8; } }
                internal const int ENB_SYNCO =  0b_0001_0000;
                internal const int SYSREF_TOGLE =   0b_0000_1000;
                internal const int ENB_SYSREF =     0b_0000_0001;
            }

            /// <summary>
            /// SREF_LOC at 0xC9, SYNC_LOC at 0xCA and BUF_ADJUST at 0xCC declare no masks; 0xCB is
            /// not named.
            /// </summary>
            internal static class SREF_LOC
            {
                internal static uint Address { get { return 0xC9; } }
            }

            internal static class SYNC_LOC
            {
                internal static uint Address { get { return 0xCA; } }
            }

            internal static class BUF_ADJUST
            {
                internal static uint Address { get { return 0xCC; } }
            }

            /// <summary>
            /// Offsets 0xD0 to 0xDF form one contiguous run: REG_L, REG_MODE, then the value
            /// registers REG_MFRM to REG_CF, then REG_TEST. L is a three-bit field with values 0 to
            /// 7.
            /// </summary>
            internal static class REG_L
            {
                internal static uint Address { get { return 0xD0; } }
                internal const int L =  0b_0000_0111;
            }

            /// <summary>
            /// SUBCLASS is a two-bit field in bits 4 to 5, so values are shifted around the mask.
            /// Subclass 1 is written as (1 &lt;&lt; 4) &amp; SUBCLASS = 0x10 and read back as
            /// (value &amp; SUBCLASS) &gt;&gt; 4 = 1. The other five masks are single bits.
            /// </summary>
            internal static class REG_MODE
            {
                internal static uint Address { get { return 0xD1; } }
                internal const int SYSREF_RESYNC =  0b_0100_0000;
                internal const int SUBCLASS =       0b_0011_0000;
                internal const int CS_ALL =   0b_0000_1000;
                internal const int SYSREF_ALWAYS =  0b_0000_0100;
                internal const int SUP_LSYNC =      0b_0000_0010;
                internal const int DIS_ERR_RPTING = 0b_0000_0001;
            }

            /// <summary>
            /// REG_MFRM to REG_CF at 0xD2 to 0xDE declare no masks, so each holds one value in the
            /// whole register.
            /// </summary>
            internal static class REG_MFRM
            {
                internal static uint Address { get { return 0xD2; } }
            }

            internal static class REG_F
            {
                internal static uint Address { get { return 0xD3; } }
            }

            internal static class REG_K
            {
                internal static uint Address { get { return 0xD4; } }
            }

            internal static class REG_SCR
            {
                internal static uint Address { get { return 0xD5; } }
            }

            internal static class REG_N
            {
                internal static uint Address { get { return 0xD6; } }
            }

            internal static class REG_Np
            {
                internal static uint Address { get { return 0xD7; } }
            }

            internal static class REG_DID
            {
                internal static uint Address { get { return 0xD8; } }
            }

            internal static class REG_BID
            {
                internal static uint Address { get { return 0xD9; } }
            }

            internal static class REG_M
            {
                internal static uint Address { get { return 0xDA; } }
            }

            internal static class REG_CS
            {
                internal static uint Address { get { return 0xDB; } }
            }

            internal static class REG_S
            {
                internal static uint Address { get { return 0xDC; } }
            }

            internal static class REG_HD
            {
                internal static uint Address { get { return 0xDD; } }
            }

            internal static class REG_CF
            {
                internal static uint Address { get { return 0xDE; } }
            }

            internal static class REG_TEST
            {
                internal static uint Address { get { return 0xDF; } }
                /// <summary>
                /// TEST_REG is a two-bit field in bits 0 to 1, with values 0 to 3.
                /// </summary>
                internal const int TEST_REG = 0b_0000_0011;
            }

            /// <summary>
            /// TXMUX_0..7 fill 0xE0 to 0xE7, so TXMUX_n = TXMUX_0 + n. JESD204LaneX.LogicalLane
            /// relies on this by adding its lane index to TXMUX_0.Address.
            /// </summary>
            internal static class TXMUX_0
            {
                internal static uint Address { get { return 0xE0; } }
            }

            internal static class TXMUX_1
            {
                internal static uint Address { get { return 0xE1; } }
            }

            internal static class TXMUX_2
            {
                internal static uint Address { get { return 0xE2; } }
            }

            internal static class TXMUX_3
            {
                internal static uint Address { get { return 0xE3; } }
            }

            internal static class TXMUX_4
            {
                internal static uint Address { get { return 0xE4; } }
            }

            internal static class TXMUX_5
            {
                internal static uint Address { get { return 0xE5; } }
            }

            internal static class TXMUX_6
            {
                internal static uint Address { get { return 0xE6; } }
            }

            internal static class TXMUX_7
            {
                internal static uint Address { get { return 0xE7; } }
            }

            /// <summary>
            /// RXMUX_0..7 fill 0xE8 to 0xEF directly after the TX block, so RXMUX_n = 0xE8 + n,
            /// e.g. RXMUX_5 is 0xED.
            /// </summary>
            internal static class RXMUX_0
            {
                internal static uint Address { get { return 0xE8; } }
            }

            internal static class RXMUX_1
            {
                internal static uint Address { get { return 0xE9; } }
            }

            internal static class RXMUX_2
            {
                internal static uint Address { get { return 0xEA; } }
            }

            internal static class RXMUX_3
            {
                internal static uint Address { get { return 0xEB; } }
            }

            internal static class RXMUX_4
            {
                internal static uint Address { get { return 0xEC; } }
            }

            internal static class RXMUX_5
            {
                internal static uint Address { get { return 0xED; } }
            }

            internal static class RXMUX_6
            {
                internal static uint Address { get { return 0xEE; } }
            }

            internal static class RXMUX_7
            {
                internal static uint Address { get { return 0xEF; } }
            }
        }        
        #endregion //FMC_JESD204 Core Registers

        #region FMC_LVDS Core Registers
        /// <summary>
        /// FMC_LVDS core. It is a smaller set that reuses FMC_JESD204 offsets under other names:
        /// RCNTR and FCNTR at 0x10 to 0x17 like the QPLL and CPLL counters, and MMCM_RESET at 0x80
        /// like SERDES. Its CSR_3 sits at 0xC0, the offset of FMC_JESD204.CSR_4, not of
        /// FMC_JESD204.CSR_3.
        /// </summary>
        internal class FMC_LVDS
        {
            internal static class MODULE_ID
            {
                internal static uint Address { get { return 0x00; } }
            }

            /// <summary>
            /// RCNTR3..0 sit at 0x10 to 0x13 and FCNTR3..0 at 0x14 to 0x17, with suffix 3 at each
            /// group's lowest address.
            /// </summary>
            internal static class RCNTR3
            {
                internal static uint Address { get { return 0x10; } }
            }

            internal static class RCNTR2
            {
                internal static uint Address { get { return 0x11; } }
            }

            internal static class RCNTR1
            {
                internal static uint Address { get { return 0x12; } }
            }

            internal static class RCNTR0
            {
                internal static uint Address { get { return 0x13; } }
            }

            internal static class FCNTR3
            {
                internal static uint Address { get { return 0x14; } }
            }

            internal static class FCNTR2
            {
                internal static uint Address { get { return 0x15; } }
            }

            internal static class FCNTR1
            {
                internal static uint Address { get { return 0x16; } }
            }

            internal static class FCNTR0
            {
                internal static uint Address { get { return 0x17; } }
            }

            /// <summary>
            /// Same address and same four low masks as FMC_JESD204.CSR_0; no RX group bits are
            /// named here.
            /// </summary>
            internal static class CSR_0
            {
                internal static uint Address { get { return 0x20; } }
                internal const int UFLOW_STKY =    0b_0000_1000;
                internal const int TXPOP_HI_STKY = 0b_0000_0100;
                internal const int TXPOP_LO_STKY = 0b_0000_0010;
                internal const int TX_POP =        0b_0000_0001;
            }

            /// <summary>
            /// The RDMA group uses the same offsets as in FMC_JESD204; this core declares no WDMA
            /// group.
            /// </summary>
            internal static class RDMA_ADDR3
            {
                internal static uint Address { get { return 0x40; } }
            }

            internal static class RDMA_ADDR2
            {
                internal static uint Address { get { return 0x41; } }
            }

            internal static class RDMA_ADDR1
            {
                internal static uint Address { get { return 0x42; } }
            }

            internal static class RDMA_ADDR0
            {
                internal static uint Address { get { return 0x43; } }
            }

            internal static class RDMA_MEM_SELECT
            {
                internal static uint Address { get { return 0x44; } }
            }

            internal static class RDMA_BC3
            {
                internal static uint Address { get { return 0x48; } }
            }

            internal static class RDMA_BC2
            {
                internal static uint Address { get { return 0x49; } }
            }

            internal static class RDMA_BC1
            {
                internal static uint Address { get { return 0x4A; } }
            }

            internal static class RDMA_BC0
            {
                internal static uint Address { get { return 0x4B; } }
            }

            internal static class MMCM_RESET
            {
                internal static uint Address { get { return 0x80; } }
            }

            /// <summary>
            /// REFCLK_LOST is bit 0, with its sticky flags at bits 1 and 2, a different placement
            /// from FMC_JESD204.CSR_1, where QPLL_REFLOST is bit 1 and its sticky flags are bits 2
            /// and 3.
            /// </summary>
            internal static class CSR_1
            {
                internal static uint Address { get { return 0x84; } }
                internal const int REFLOST_HI_STKY =    0b_0000_0100;
                internal const int REFLOST_LO_STKY =    0b_0000_0010;
                internal const int REFCLK_LOST =        0b_0000_0001;
            }

            internal static class CSR_2
            {
                internal static uint Address { get { return 0x88; } }
                /// <summary>
                /// PLL_LOCK is bit 7 (0x80), whereas the lock flags in FMC_JESD204 sit at bit 4, so
                /// masks from one core do not carry over to the other.
                /// </summary>
                internal const int PLL_LOCK = 0b_1000_0000;
            }

            internal static class TX_PAGE
            {
                internal static uint Address { get { return 0xBC; } }
            }

            internal static class PAGE_OP
            {
                internal static uint Address { get { return 0xBE; } }
            }

            internal static class CSR_3
            {
                internal static uint Address { get { return 0xC0; } }
                /// <summary>
                /// ENB_TX at bit 0 of 0xC0 has the same address and bit as
                /// FMC_JESD204.CSR_4.ENB_TX.
                /// </summary>
                internal const int ENB_TX = 0b_0000_0001;
            }
        }
        #endregion
    }
}
