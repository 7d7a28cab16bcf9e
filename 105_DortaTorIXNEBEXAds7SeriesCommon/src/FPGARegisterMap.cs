/*
 * Holds the FPGA's register addresses and bit masks as nested static classes: a few top-level
 * registers, four block base constants, and register sets grouped as FMC_LVDS, DDR and
 * FMC_JESD204. Each register class exposes a uint Address, and where bits are named it also holds
 * int constants that are masks within that byte. Callers test a read byte with (value & MASK) !=
 * 0, or OR masks together to build a value to write. Offsets inside the three groups restart at
 * 0x00, so the same number recurs across groups and only the class path tells two registers apart.
 * Nothing here keeps state or performs I/O.
 */
using System;


namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// Holds only constants and fixed getters, so it is used through its type name, for example
    /// FPGARegisterMap.DDR.BIST_CSR.Address. Masks are int while a register byte is byte, so a
    /// masked byte promotes to int and must be cast back to byte before it is written.
    /// </summary>
    public static class FPGARegisterMap
    {
        /// <summary>
        /// The block bases sit 0x100 apart, and every offset in the nested groups is at most 0xFF.
        /// Adding any offset to a base therefore stays below the next base: 0x200 + 0x04 gives
        /// 0x204, still under 0x300. The register I/O interface in this document describes its
        /// BaseAddress as something added to a 0-based register map.
        /// </summary>
        public const uint DDR_1 = 0x100;
        public const uint DDR_2 = 0x200;
        /// <summary>
        /// Nothing in this class ties FMC_1 or FMC_2 to FMC_LVDS or FMC_JESD204, so the class alone
        /// does not fix which group sits under which base.
        /// </summary>
        public const uint FMC_1 = 0x300;
        public const uint FMC_2 = 0x400;

        public static class GCSR1
        {
            /// <summary>
            /// The mask covers all eight bits, so masking a read with it leaves the value unchanged
            /// and the whole byte is a single field.
            /// </summary>
            public const int FANTACH = 0xFF;

            /// <summary>
            /// Address is a static read-only property rather than a const, so it cannot appear in
            /// const expressions or switch case labels. Each access runs a getter that returns the
            /// same fixed number.
            /// </summary>
            public static uint Address
            {
                get { return 0x1; }

            }
        }

        public static class GCSR2
        {
            /// <summary>
            /// Occupies bit 0 only, so (value &amp; FANPOWER) is already 0 or 1 and needs no shift.
            /// </summary>
            public const int FANPOWER = 1;

            public static uint Address
            {
                get { return 0x2; }

            }
        }

        /// <summary>
        /// Its one named mask, RESET, is 0xFF and so spans every bit of the byte at 0x10.
        /// </summary>
        public static class SOFTRESET
        {
            //default 0x0
            public const int RESET = 0xFF;

            public static uint Address
            {
                get { return 0x10; }

            }
        }

        /// <summary>
        /// The named values 1, 2 and 4 each use a different single bit, so they stay distinct both
        /// as whole values and as masks. For example, a read of 0x06 matches ADS7V2 and ADS8
        /// bitwise but matches neither by equality.
        /// </summary>
        public static class BoardId
        {
            //default 0x0
            public const int ADS7V1 = 1;
            public const int ADS7V2 = 2;
            public const int ADS8 = 4;
      
            public static uint Address
            {
                // The top-level addresses 0x1, 0x2, 0x10 and 0xFF all lie below the lowest block
                // base, DDR_1 at 0x100.
                get { return 0xFF; }

            }
        }

    #region FMC_LVDS
    /// <summary>
    /// Declared internal, so unlike DDR and FMC_JESD204 these registers are reachable only from
    /// inside this assembly. Its nested classes and Address getters are internal as well.
    /// </summary>
    internal class FMC_LVDS
        {
            internal static class MODULE_ID
            {
                //default 0x1
                internal static uint Address
                {
                    // Offset 0 in this group; FMC_JESD204.MODULE_ID uses the same offset and
                    // carries the same noted default of 0x1.
                    get { return 0x00; }

                }
            }

            /// <summary>
            /// RCNTR3 to RCNTR0 take consecutive offsets 0x10 to 0x13, with the suffix falling as
            /// the address rises, so RCNTRn sits at 0x13 - n. For example, RCNTR1 is at 0x12.
            /// </summary>
            internal static class RCNTR3  //Byte base cnt
            {
                internal static uint Address
                {
                    get { return 0x10; }

                }
            }

            internal static class RCNTR2
            {
                internal static uint Address
                {
                    get { return 0x11; }

                }
            }

            internal static class RCNTR1
            {
                internal static uint Address
                {
                    get { return 0x12; }

                }
            }

            internal static class RCNTR0
            {
                internal static uint Address
                {
                    get { return 0x13; }

                }
            }

            /// <summary>
            /// The FCNTR bytes follow straight after the RCNTR group in the same descending-suffix
            /// order, so FCNTRn is at 0x17 - n.
            /// </summary>
            internal static class FCNTR3
            {
                internal static uint Address
                {
                    get { return 0x14; }

                }
            }

            internal static class FCNTR2
            {
                internal static uint Address
                {
                    get { return 0x15; }

                }
            }

            internal static class FCNTR1
            {
                internal static uint Address
                {
                    get { return 0x16; }

                }
            }

            internal static class FCNTR0
            {
                internal static uint Address
                {
                    get { return 0x17; }

                }
            }

            /// <summary>
            /// Only bits 0 to 3 are named here, and they equal bits 0 to 3 of FMC_JESD204.CSR_0 by
            /// both name and value, at the same offset 0x20. Code testing these four flags can
            /// therefore use the same masks in either group.
            /// </summary>
            internal static class CSR_0
            {
                //default 0x0
                internal const int UFLOW_STKY = 0x8;
                internal const int TXPOP_HI_STKY = 0x4;
                internal const int TXPOP_LO_STKY = 0x2;
                internal const int TX_POP = 0x1;

                internal static uint Address
                {
                    get { return 0x20; }

                }
            }

            /// <summary>
            /// RDMA_ADDRn sits at 0x43 - n and RDMA_BCn at 0x4B - n, with RDMA_MEM_SELECT at 0x44
            /// between them. No register in this group uses 0x45 to 0x47. FMC_JESD204 repeats these
            /// exact offsets.
            /// </summary>
            internal static class RDMA_ADDR3
            {
                internal static uint Address
                {
                    get { return 0x40; }

                }
            }

            internal static class RDMA_ADDR2
            {
                internal static uint Address
                {
                    get { return 0x41; }

                }
            }

            internal static class RDMA_ADDR1
            {
                internal static uint Address
                {
                    get { return 0x42; }

                }
            }

            internal static class RDMA_ADDR0
            {
                internal static uint Address
                {
                    get { return 0x43; }

                }
            }

            internal static class RDMA_MEM_SELECT
            {
                internal static uint Address
                {
                    get { return 0x44; }

                }
            }
            /// <summary>
            /// Opens the four-byte RDMA_BC run at 0x48, which RDMA_BC0 closes at 0x4B.
            /// </summary>
            internal static class RDMA_BC3
            {
                internal static uint Address
                {
                    get { return 0x48; }

                }
            }

            internal static class RDMA_BC2
            {
                internal static uint Address
                {
                    get { return 0x49; }

                }
            }
            internal static class RDMA_BC1
            {
                internal static uint Address
                {
                    get { return 0x4A; }

                }
            }
            internal static class RDMA_BC0
            {
                internal static uint Address
                {
                    get { return 0x4B; }

                }
            }

            /// <summary>
            /// SOB_ENABLE is bit 0 of offset 0x60; FMC_JESD204.SMA_CTRL names the same bit at the
            /// same offset SOB_OUT_EN.
            /// </summary>
            internal static class SMA_CTRL
            {
                //default 0x0
                internal const int SOB_ENABLE = 0x1;

                internal static uint Address
                {
                    get { return 0x60; }

                }
            }

            /// <summary>
            /// No masks are named for this byte at 0x64, which is the only register between
            /// SMA_CTRL and MMCM_RESET.
            /// </summary>
            internal static class SOB_DELAY
            {
                //default 0x0
                internal static uint Address
                {
                    get { return 0x64; }

                }
            }

            /// <summary>
            /// Offset 0x80 here is also FMC_JESD204.SERDES in the other group, so the number alone
            /// cannot say which register is meant.
            /// </summary>
            internal static class MMCM_RESET
            {
                //defaut 0x0
                internal static uint Address
                {
                    get { return 0x80; }

                }
            }

            /// <summary>
            /// Only bits 0 to 2 are named. FMC_JESD204.CSR_1 at the same offset 0x84 uses this same
            /// REFLOST trio layout shifted up one bit, as 0x08, 0x04 and 0x02.
            /// </summary>
            internal static class CSR_1
            {
                //default 0x0
                internal const int REFLOST_HI_STKY = 0x4;
                internal const int REFLOST_LO_STKY = 0x2;
                internal const int REFCLK_LOST = 0x1;
                internal static uint Address
                {
                    get { return 0x84; }

                }
            }

            /// <summary>
            /// PLL_LOCK is bit 7 and the only named bit at 0x88, so any read of 0x80 or higher has
            /// it set.
            /// </summary>
            internal static class CSR_2
            {
                //default 0x0
                internal const int PLL_LOCK = 0x80;
                internal static uint Address
                {
                    get { return 0x88; }

                }
            }

            /// <summary>
            /// ENB_TX is bit 0 at 0xC0, the same offset and value as FMC_JESD204.CSR_4.ENB_TX.
            /// </summary>
            internal static class CSR_3
            {
                internal const int ENB_TX = 0x1;

                internal static uint Address
                {
                    get { return 0xC0; }

                }
            }

        }
        #endregion
        #region DDR
        /// <summary>
        /// Public group whose offsets run from 0x00 to 0xF3 without repeating within the group. It
        /// has four multi-byte runs ordered with suffix 3 at the lowest address, plus a 4 by 4 PBUF
        /// grid.
        /// </summary>
        public static class DDR
        {

            /// <summary>
            /// Bits 0 to 5 are named and bits 6 and 7 are not. For example, a read of 0x05 has
            /// MIG_CAL_Done (0x04) and MIG_Wr_FIFO_Rdy (0x01) set and nothing else.
            /// </summary>
            public static class CSR_0
            {
                //default 0x0
                public const int F_OFLOW = 0x20;
                public const int F_UFLOW = 0x10;
                public const int MIG_RST_In = 0x08;
                public const int MIG_CAL_Done = 0x04;
                public const int MIG_Cmd_FIFO_Rdy = 0x02;
                public const int MIG_Wr_FIFO_Rdy = 0x01;

                public static uint Address
                {
                    get { return 0x00; }

                }
            }

            /// <summary>
            /// AINC_PBn is 1 &lt;&lt; n for n from 0 to 3, filling bits 0 to 3, so setting all four
            /// gives 0x0F. FMC_MEM_PRIORITY alone uses bit 7, and bits 4 to 6 are unnamed.
            /// </summary>
            public static class CSR_1
            {
                //default 0x0
                public const int FMC_MEM_PRIORITY = 0x80;
                public const int AINC_PB3 = 0x08;
                public const int AINC_PB2 = 0x04;
                public const int AINC_PB1 = 0x02;
                public const int AINC_PB0 = 0x01;

                public static uint Address
                {
                    get { return 0x01; }

                }
            }

            /// <summary>
            /// The noted default 0x2 is exactly the BIST_COUNT bit with every other named bit
            /// clear. BIST_ERROR is bit 7 and BIST_RO is bit 4, while bits 2, 3, 5 and 6 carry no
            /// names.
            /// </summary>
            public static class BIST_CSR
            {
                //defaut 0x2
                public const int BIST_ERROR = 0x80;
                public const int BIST_RO = 0x10;
                public const int BIST_COUNT = 0x02;
                public const int BIST_RUN = 0x01;
                public static uint Address
                {
                    get { return 0x04; }

                }
            }

            /// <summary>
            /// No masks are named; this byte at 0x05 sits between BIST_CSR at 0x04 and B_TYPE at
            /// 0x06.
            /// </summary>
            public static class B_MSize
            {
                //default 0x00
                public static uint Address
                {
                    get { return 0x05; }

                }
            }
            /// <summary>
            /// BIST_Type is a two-bit field in bits 0 and 1, so (value &amp; 0x03) yields 0 to 3.
            /// For example, a read of 0x06 gives 2.
            /// </summary>
            public static class B_TYPE
            {
                //default 0x00
                public const int BIST_Type = 0x03;
                public static uint Address
                {
                    get { return 0x06; }

                }
            }

            /// <summary>
            /// B_WCNTRn is at 0x0B - n, and each four-byte run here puts its suffix 3 byte at the
            /// lowest address.
            /// </summary>
            public static class B_WCNTR3
            {
                public static uint Address
                {
                    get { return 0x08; }

                }
            }
            public static class B_WCNTR2
            {
                public static uint Address
                {
                    get { return 0x09; }

                }
            }
            public static class B_WCNTR1
            {
                public static uint Address
                {
                    get { return 0x0A; }

                }
            }
            public static class B_WCNTR0
            {
                public static uint Address
                {
                    get { return 0x0B; }

                }
            }

            /// <summary>
            /// B_RCNTRn is at 0x0F - n, directly after the B_WCNTR run with no gap.
            /// </summary>
            public static class B_RCNTR3
            {
                public static uint Address
                {
                    get { return 0x0C; }

                }
            }
            public static class B_RCNTR2
            {
                public static uint Address
                {
                    get { return 0x0D; }

                }
            }
            public static class B_RCNTR1
            {
                public static uint Address
                {
                    get { return 0x0E; }

                }
            }
            public static class B_RCNTR0
            {
                public static uint Address
                {
                    get { return 0x0F; }

                }
            }

            /// <summary>
            /// BE_ADDRn is at 0x13 - n. Offsets 0x14 to 0x1F stay unused before the BE_SYND run.
            /// </summary>
            public static class BE_ADDR3
            {
                public static uint Address
                {
                    get { return 0x10; }

                }
            }
            public static class BE_ADDR2
            {
                public static uint Address
                {
                    get { return 0x11; }

                }
            }
            public static class BE_ADDR1
            {
                public static uint Address
                {
                    get { return 0x12; }

                }
            }
            public static class BE_ADDR0
            {
                public static uint Address
                {
                    get { return 0x13; }

                }
            }

            /// <summary>
            /// Eight byte registers with BE_SYNDn at 0x27 - n, so BE_SYND7 is at 0x20 and BE_SYND0
            /// at 0x27.
            /// </summary>
            public static class BE_SYND7
            {
                public static uint Address
                {
                    get { return 0x20; }

                }
            }
            public static class BE_SYND6
            {
                public static uint Address
                {
                    get { return 0x21; }

                }
            }
            public static class BE_SYND5
            {
                public static uint Address
                {
                    get { return 0x22; }

                }
            }
            public static class BE_SYND4
            {
                public static uint Address
                {
                    get { return 0x23; }

                }
            }
            public static class BE_SYND3
            {
                public static uint Address
                {
                    get { return 0x24; }

                }
            }
            public static class BE_SYND2
            {
                public static uint Address
                {
                    get { return 0x25; }

                }
            }
            public static class BE_SYND1
            {
                public static uint Address
                {
                    get { return 0x26; }

                }
            }
            public static class BE_SYND0
            {
                public static uint Address
                {
                    get { return 0x27; }

                }
            }

            /// <summary>
            /// The sixteen PBUF_i_j registers fill 0x80 to 0x8F at address 0x80 + 4 * i + (3 - j).
            /// For example, PBUF_2_1 is 0x80 + 8 + 2 = 0x8A. Each i gets its own four-byte run
            /// ordered from suffix 3 down to 0.
            /// </summary>
            public static class PBUF_0_3
            {
                public static uint Address
                {
                    get { return 0x80; }

                }
            }

            public static class PBUF_0_2
            {
                public static uint Address
                {
                    get { return 0x81; }

                }
            }

            public static class PBUF_0_1
            {
                public static uint Address
                {
                    get { return 0x82; }

                }
            }

            public static class PBUF_0_0
            {
                public static uint Address
                {
                    get { return 0x83; }

                }
            }

            public static class PBUF_1_3
            {
                public static uint Address
                {
                    get { return 0x84; }

                }
            }

            public static class PBUF_1_2
            {
                public static uint Address
                {
                    get { return 0x85; }

                }
            }

            public static class PBUF_1_1
            {
                public static uint Address
                {
                    get { return 0x86; }

                }
            }

            public static class PBUF_1_0
            {
                public static uint Address
                {
                    get { return 0x87; }

                }
            }

            public static class PBUF_2_3
            {
                public static uint Address
                {
                    get { return 0x88; }

                }
            }

            public static class PBUF_2_2
            {
                public static uint Address
                {
                    get { return 0x89; }

                }
            }

            public static class PBUF_2_1
            {
                public static uint Address
                {
                    get { return 0x8A; }

                }
            }

            public static class PBUF_2_0
            {
                public static uint Address
                {
                    get { return 0x8B; }

                }
            }

            public static class PBUF_3_3
            {
                public static uint Address
                {
                    get { return 0x8C; }

                }
            }

            public static class PBUF_3_2
            {
                public static uint Address
                {
                    get { return 0x8D; }

                }
            }

            public static class PBUF_3_1
            {
                public static uint Address
                {
                    get { return 0x8E; }

                }
            }

            public static class PBUF_3_0
            {
                public static uint Address
                {
                    get { return 0x8F; }

                }
            }
            /// <summary>
            /// DCNTRn is at 0xF3 - n, and these are the highest offsets in this group.
            /// </summary>
            public static class DCNTR3
            {
                public static uint Address
                {
                    get { return 0xF0; }

                }
            }
            public static class DCNTR2
            {
                public static uint Address
                {
                    get { return 0xF1; }

                }
            }
            public static class DCNTR1
            {
                public static uint Address
                {
                    get { return 0xF2; }

                }
            }
            public static class DCNTR0
            {
                public static uint Address
                {
                    get { return 0xF3; }

                }
            }
        }
        #endregion

        #region FMC_JESD204

        /// <summary>
        /// Public group with no repeated offsets inside it. It keeps the FMC_LVDS positions for
        /// MODULE_ID (0x00), CSR_0 (0x20), the RDMA run (0x40 to 0x4B), SMA_CTRL (0x60), CSR_1
        /// (0x84) and CSR_2 (0x88). On top of these it adds WDMA, SERDES, DRP, REG_ and mux
        /// registers up to 0xEF.
        /// </summary>
        public static class FMC_JESD204
        {
            public static class MODULE_ID
            {
                //default 0x1
                public static uint Address
                {
                    get { return 0x00; }

                }
            }

            /// <summary>
            /// Four four-byte counters fill 0x10 to 0x1F in the order QPLL, CPLL, TX, RX. Within
            /// each one, suffix n sits at the counter's start + 3 - n; for example, TX_CNTR1 is at
            /// 0x18 + 2 = 0x1A.
            /// </summary>
            public static class QPLL_CNTR3  //Byte base cnt
            {
                public static uint Address
                {
                    get { return 0x10; }

                }
            }

            public static class QPLL_CNTR2
            {
                public static uint Address
                {
                    get { return 0x11; }

                }
            }

            public static class QPLL_CNTR1
            {
                public static uint Address
                {
                    get { return 0x12; }

                }
            }

            public static class QPLL_CNTR0
            {
                public static uint Address
                {
                    get { return 0x13; }

                }
            }

            public static class CPLL_CNTR3
            {
                public static uint Address
                {
                    get { return 0x14; }

                }
            }

            public static class CPLL_CNTR2
            {
                public static uint Address
                {
                    get { return 0x15; }

                }
            }

            public static class CPLL_CNTR1
            {
                public static uint Address
                {
                    get { return 0x16; }

                }
            }

            public static class CPLL_CNTR0
            {
                public static uint Address
                {
                    get { return 0x17; }

                }
            }

            public static class TX_CNTR3
            {
                public static uint Address
                {
                    get { return 0x18; }

                }
            }

            public static class TX_CNTR2
            {
                public static uint Address
                {
                    get { return 0x19; }

                }
            }

            public static class TX_CNTR1
            {
                public static uint Address
                {
                    get { return 0x1A; }

                }
            }

            public static class TX_CNTR0
            {
                public static uint Address
                {
                    get { return 0x1B; }

                }
            }

            public static class RX_CNTR3
            {
                public static uint Address
                {
                    get { return 0x1C; }

                }
            }

            public static class RX_CNTR2
            {
                public static uint Address
                {
                    get { return 0x1D; }

                }
            }

            public static class RX_CNTR1
            {
                public static uint Address
                {
                    get { return 0x1E; }

                }
            }

            public static class RX_CNTR0
            {
                public static uint Address
                {
                    get { return 0x1F; }

                }
            }

            /// <summary>
            /// The high nibble repeats the low nibble's layout, so each RX-side mask is its TX-side
            /// counterpart shifted left four. For example, RXPUSH_HI_STKY 0x40 = TXPOP_HI_STKY 0x04
            /// &lt;&lt; 4, and OFLOW_STKY 0x80 pairs with UFLOW_STKY 0x08.
            /// </summary>
            public static class CSR_0
            {
                //default 0x0
                public const int OFLOW_STKY = 0x80;
                public const int RXPUSH_HI_STKY = 0x40;
                public const int RXPUSH_LO_STKY = 0x20;
                public const int RX_PUSH = 0x10;
                public const int UFLOW_STKY = 0x8;
                public const int TXPOP_HI_STKY = 0x4;
                public const int TXPOP_LO_STKY = 0x2;
                public const int TX_POP = 0x1;

                public static uint Address
                {
                    get { return 0x20; }

                }
            }

            /// <summary>
            /// Each WDMA register below sits exactly 0x10 above its RDMA namesake. For example,
            /// WDMA_BC2 is at 0x49 + 0x10 = 0x59.
            /// </summary>
            public static class RDMA_ADDR3
            {
                public static uint Address
                {
                    get { return 0x40; }

                }
            }

            public static class RDMA_ADDR2
            {
                public static uint Address
                {
                    get { return 0x41; }

                }
            }

            public static class RDMA_ADDR1
            {
                public static uint Address
                {
                    get { return 0x42; }

                }
            }

            public static class RDMA_ADDR0
            {
                public static uint Address
                {
                    get { return 0x43; }

                }
            }

            public static class RDMA_MEM_SELECT
            {
                public static uint Address
                {
                    get { return 0x44; }

                }
            }
            public static class RDMA_BC3
            {
                public static uint Address
                {
                    get { return 0x48; }

                }
            }

            public static class RDMA_BC2
            {
                public static uint Address
                {
                    get { return 0x49; }

                }
            }
            public static class RDMA_BC1
            {
                public static uint Address
                {
                    get { return 0x4A; }

                }
            }
            public static class RDMA_BC0
            {
                public static uint Address
                {
                    get { return 0x4B; }

                }
            }

            /// <summary>
            /// WDMA_ADDRn is at 0x53 - n, WDMA_MEM_SELECT at 0x54 and WDMA_BCn at 0x5B - n. Offsets
            /// 0x55 to 0x57 are unused.
            /// </summary>
            public static class WDMA_ADDR3
            {
                public static uint Address
                {
                    get { return 0x50; }

                }
            }

            public static class WDMA_ADDR2
            {
                public static uint Address
                {
                    get { return 0x51; }

                }
            }

            public static class WDMA_ADDR1
            {
                public static uint Address
                {
                    get { return 0x52; }

                }
            }

            public static class WDMA_ADDR0
            {
                public static uint Address
                {
                    get { return 0x53; }

                }
            }

            public static class WDMA_MEM_SELECT
            {
                public static uint Address
                {
                    get { return 0x54; }

                }
            }
            public static class WDMA_BC3
            {
                public static uint Address
                {
                    get { return 0x58; }

                }
            }

            public static class WDMA_BC2
            {
                public static uint Address
                {
                    get { return 0x59; }

                }
            }
            public static class WDMA_BC1
            {
                public static uint Address
                {
                    get { return 0x5A; }

                }
            }
            public static class WDMA_BC0
            {
                public static uint Address
                {
                    get { return 0x5B; }

                }
            }

            /// <summary>
            /// SOB_OUT_EN is bit 0 at 0x60, the same position FMC_LVDS.SMA_CTRL names SOB_ENABLE.
            /// </summary>
            public static class SMA_CTRL
            {
                //default 0x0
                public const int SOB_OUT_EN = 0x1;

                public static uint Address
                {
                    get { return 0x60; }

                }
            }


            /// <summary>
            /// No masks are named for this byte at 0x80, which precedes the CSR_1, CSR_2 and CSR_3
            /// bytes at 0x84, 0x88 and 0x8C.
            /// </summary>
            public static class SERDES
            {
                //default 0x0
            public static uint Address
                { get { return 0x80; } }
            }

            /// <summary>
            /// Every bit is named, and CSR_2 uses the identical layout under CPLL_ names, so the
            /// two registers differ only in address. For example, a read of 0x12 means the LOCK bit
            /// (0x10) and the REFLOST bit (0x02) are set in either one.
            /// </summary>
            public static class CSR_1
            {
                //default 0x0
               
                public const int QPLL_RESET = 0x80;
                public const int QPLL_LOCK_HI_STKY = 0x40;
                public const int QPLL_LOCK_LO_STKY = 0x20;
                public const int QPLL_LOCK = 0x10;
                public const int QPLL_REFLOST_HI_STKY = 0x08;
                public const int QPLL_REFLOST_LO_STKY = 0x04;
                public const int QPLL_REFLOST = 0x02;
                public const int QPLL_REF1 = 0x01;

                public static uint Address
                {
                    get { return 0x84; }

                }
            }

            /// <summary>
            /// Bit-for-bit twin of CSR_1, running from CPLL_RESET at bit 7 down to CPLL_REF1 at bit
            /// 0.
            /// </summary>
            public static class CSR_2
            {
                //default 0x0
                public const int CPLL_RESET = 0x80;
                public const int CPLL_LOCK_HI_STKY = 0x40;
                public const int CPLL_LOCK_LO_STKY = 0x20;
                public const int CPLL_LOCK = 0x10;
                public const int CPLL_REFLOST_HI_STKY = 0x08;
                public const int CPLL_REFLOST_LO_STKY = 0x04;
                public const int CPLL_REFLOST = 0x02;
                public const int CPLL_REF1 = 0x01;
                public static uint Address
                {
                    get { return 0x88; }

                }
            }

            /// <summary>
            /// Each TX mask is the matching RX mask shifted left four: TX_RSTDONE 0x20 = RX_RSTDONE
            /// 0x02 &lt;&lt; 4, and TX_QPLL 0x10 pairs with RX_QPLL 0x01. A read of 0x22 therefore
            /// has both RSTDONE bits set.
            /// </summary>
            public static class CSR_3
            {
                //default 0x0
                public const int TX_RSTDONE_HI_STKY = 0x80;
                public const int TX_RSTDONE_LO_STKY = 0x40;
                public const int TX_RSTDONE = 0x20;
                public const int TX_QPLL = 0x10;
                public const int RX_RSTDONE_HI_STKY = 0x08;
                public const int RX_RSTDONE_LO_STKY = 0x04;
                public const int RX_RSTDONE = 0x02;
                public const int RX_QPLL = 0x01;


                public static uint Address
                {
                    get { return 0x8C; }

                }
            }
            public static class REG_LBACK
            {
                /// <summary>
                /// A three-bit field in bits 0 to 2, so values 0 to 7 fit and (value &amp; 0x7)
                /// ignores bits 3 to 7.
                /// </summary>
                public const int GT_Lback = 0x7;

                public static uint Address
                {
                    get { return 0x90; }
               }
            }

            /// <summary>
            /// No masks are named for this byte at 0x91, and REG_RXPOL at 0x95 names none either.
            /// </summary>
            public static class REG_TXPOL
            {
                public static uint Address
                {
                    get { return 0x91; }
                }
            }

            /// <summary>
            /// TX_POSTCURSOR keeps bits 0 to 4, so only 0x00 to 0x1F pass the mask unchanged. For
            /// example, 0x2A &amp; 0x1F is 0x0A.
            /// </summary>
            public static class REG_TXPOST
            {
                /// Bits 0-4 are valid
                ///  PreCursor = 0aH  (01h-1fH)
                ///  tx_diffctrl = 07h (also 01h-1fH)
                public const int TX_POSTCURSOR = 0x1f;  

                public static uint Address
                {
                    get { return 0x92; }
                }
            }

            /// <summary>
            /// Uses the same five-bit mask width as REG_TXPOST, one address higher at 0x93.
            /// </summary>
            public static class REG_TXPRE
            {
                /// Bits 0-4 are valid
                ///  PreCursor = 0aH  (01h-1fH)
                ///  tx_diffctrl = 07h (also 01h-1fH)
                public const int TX_PRECURSOR = 0x1f;  

                public static uint Address
                {
                    get { return 0x93; }
                }
            }

            /// <summary>
            /// TX_DIFFCTRL keeps bits 0 to 3, so the largest value that passes the mask unchanged
            /// is 0x0F. For example, 0x12 &amp; 0x0F gives 0x02.
            /// </summary>
            public static class REG_TDCTL
            {
                /// Bits 0-3 are valid
                ///  PreCursor = 0aH  (01h-1fH)
                ///  tx_diffctrl = 07h (also 01h-1fH)

                public const int TX_DIFFCTRL = 0x0f;  

                public static uint Address
                {
                    get { return 0x94; }
                }
            }

            public static class REG_RXPOL
            {
                public static uint Address
                {
                    get { return 0x95; }
                }
            }

            /// <summary>
            /// RX_LPM_EN is bit 0 of the byte at 0x98, and offsets 0x96 and 0x97 are unused.
            /// </summary>
            public static class REG_RXEQU
            {
                public const int RX_LPM_EN = 0x01;

                public static uint Address
                {
                    get { return 0x98; }
                }
            }

            /// <summary>
            /// PRBS_Mode is a three-bit field in bits 0 to 2, the same width as REG_LBACK.GT_Lback.
            /// </summary>
            public static class REG_PRBS
            {
                public const int PRBS_Mode = 0x07;

                public static uint Address
                {
                    get { return 0xA0; }
                }
            }

            /// <summary>
            /// Suffix 0 sits at the lower address here, the reverse of the counter and DMA runs, so
            /// the byte order of one run cannot be inferred from another.
            /// </summary>
            public static class PERR0
            {
                public static uint Address
                {
                    get { return 0xA1; }
                }
            }

            public static class PERR1
            {
                public static uint Address
                {
                    get { return 0xA2; }
                }
            }

            /// <summary>
            /// The GT enable bits are split over two bytes. GT_n for n below 8 is 1 &lt;&lt; n in
            /// DRP_EN0, while GT_8 and GT_9 are 1 &lt;&lt; (n - 8) here, so GT_9 is 0x02. The two
            /// GT_Common_Block bits use 0x10 and 0x20, and this register sits one address below
            /// DRP_EN0.
            /// </summary>
            public static class DRP_EN1
            {
                public const int GT_Common_Block_1_Enable = 0x20;
                public const int GT_Common_Block_0_Enable = 0x10;
                public const int GT_9_Enable = 0x02;
                public const int GT_8_Enable = 0x01;

                public static uint Address
                {
                    get { return 0xB0; }
                }
            }

            /// <summary>
            /// All eight bits are GT enables in rising order, so enabling GT_0 through GT_7
            /// together writes 0xFF.
            /// </summary>
            public static class DRP_EN0
            {
                public const int GT_7_Enable = 0x80;
                public const int GT_6_Enable = 0x40;
                public const int GT_5_Enable = 0x20;
                public const int GT_4_Enable = 0x10;
                public const int GT_3_Enable = 0x08;
                public const int GT_2_Enable = 0x04;
                public const int GT_1_Enable = 0x02;
                public const int GT_0_Enable = 0x01;

                public static uint Address
                {
                    get { return 0xB1; }
                }
            }

            /// <summary>
            /// DRP_ADDR_Bit8 (bit 7) and DRP_WE (bit 0) share this byte. A write of DRP_WE alone
            /// (0x01) leaves bit 7 at 0, and setting both gives 0x81.
            /// </summary>
            public static class DRP_WEA
            {

                public const int DRP_ADDR_Bit8 = 0x80;
                public const int DRP_WE = 0x01;

                public static uint Address
                {
                    get { return 0xB2; }
                }
            }

            public static class DRP_ADDR
            {
                public static uint Address
                {
                    get { return 0xB3; }
                }
            }

            /// <summary>
            /// The write-data pair puts suffix 1 at 0xB4 and suffix 0 at 0xB5, and DRP_RDATA1 and
            /// DRP_RDATA0 follow the same order at 0xB6 and 0xB7.
            /// </summary>
            public static class DRP_WDATA1
            {
                public static uint Address
                {
                    get { return 0xB4; }
                }
            }

            public static class DRP_WDATA0
            {
                public static uint Address
                {
                    get { return 0xB5; }
                }
            }

            public static class DRP_RDATA1
            {
                public static uint Address
                {
                    get { return 0xB6; }
                }
            }

            public static class DRP_RDATA0
            {
                public static uint Address
                {
                    get { return 0xB7; }
                }
            }

            /// <summary>
            /// TX_PAGE, RX_PAGE and PAGE_OP take 0xBC to 0xBE without named masks, and SYNC_CTRL
            /// follows at 0xBF.
            /// </summary>
            public static class TX_PAGE
            {
                public static uint Address
                {
                    get { return 0xBC; }
                }
            }

            public static class RX_PAGE
            {
                public static uint Address
                {
                    get { return 0xBD; }
                }
            }

            public static class PAGE_OP
            {
                public static uint Address
                {
                    get { return 0xBE; }
                }
            }

            /// <summary>
            /// All eight bits are named, each a single-bit mask rising from RESTART_ON_SYNC_LOSS at
            /// 0x01 to TRIG_STATE_POST_POLARITY at 0x80. For example, TRIG_ENABLE | TRIG_ONESHOT is
            /// 0x06.
            /// </summary>
            public static class SYNC_CTRL
            {
                public const int RESTART_ON_SYNC_LOSS = 0x01;
                public const int TRIG_ENABLE = 0x02;
                public const int TRIG_ONESHOT = 0x04;
                public const int TRIG_POLARITY = 0x08;
                public const int TRIG_IN_STATE = 0x10;
                public const int TRIG_LO_STICKY = 0x20;
                public const int TRIG_HI_STICKY = 0x40;
                public const int TRIG_STATE_POST_POLARITY = 0x80;


                public static uint Address
                {
                    get { return 0xBF; }
                }

            }

            /// <summary>
            /// The SYNCO trio in bits 5 to 7 is the SYNCI trio in bits 1 to 3 shifted left four, so
            /// SYNCO 0x20 = SYNCI 0x02 &lt;&lt; 4. ENB_RX is bit 4 and ENB_TX is bit 0.
            /// </summary>
            public static class CSR_4
            {
                //default 0x0
                public const int SYNCO_HI_STKY = 0x80;
                public const int SYNCO_LO_STKY = 0x40;
                public const int SYNCO = 0x20;
                public const int ENB_RX = 0x10;
                public const int SYNCI_HI_STKY = 0x08;
                public const int SYNCI_LO_STKY = 0x04;
                public const int SYNCI = 0x02;
                public const int ENB_TX = 0x01;
                public static uint Address
                {
                    get { return 0xC0; }

                }
            }
	        /// <summary>
	        /// The noted default 0x7 is SOB_DELAYED | SOB | Immediate, that is, all three named
	        /// bits set. Clearing SOB alone from it gives 0x5.
	        /// </summary>
	        public static class RX_CAPTURE
            {
                //default 0x7
                public const int SOB_DELAYED = 0x04;
                public const int SOB       = 0x02;
                public const int Immediate = 0x01;
                public static uint Address
                {
                    get { return 0xC1; }

                }
            }

            /// <summary>
            /// RX_TRANSPORT is bit 4 and TX_TRANSPORT is bit 0, so setting both writes 0x11.
            /// </summary>
            public static class ENB_TRANS
            {
                //default 0x0
                public const int RX_TRANSPORT = 0x10;
                public const int TX_TRANSPORT = 0x01;
                public static uint Address
                {
                    get { return 0xC2; }

                }
            }

            /// <summary>
            /// FRM_ERR_STKYn is 1 &lt;&lt; n for n from 0 to 7, so n = 3 gives 0x08 and a read of
            /// 0xFF has every flag set.
            /// </summary>
            public static class CSR_5
            {
                //default 0x0
                public const int FRM_ERR_STKY7 = 0x80;
                public const int FRM_ERR_STKY6 = 0x40;
                public const int FRM_ERR_STKY5 = 0x20;
                public const int FRM_ERR_STKY4 = 0x10;
                public const int FRM_ERR_STKY3 = 0x08;
                public const int FRM_ERR_STKY2 = 0x04;
                public const int FRM_ERR_STKY1 = 0x02;
                public const int FRM_ERR_STKY0 = 0x01;

                public static uint Address
                {
                    get { return 0xC4; }

                }
            }

             /// <summary>
             /// Only bits 0, 3 and 4 are named (ENB_SYSREF, SYSREF_TOGLE, ENB_SYNCO); bits 1, 2 and
             /// 5 to 7 have no names.
             /// </summary>
             public static class CSR_6
            {
                //default 0x0
                public const int ENB_SYNCO   = 0x10;
                public const int SYSREF_TOGLE = 0x08;
                public const int ENB_SYSREF   = 0x01;
                public static uint Address
                {
                    get { return 0xC8; }

                }
            }

            /// <summary>
            /// SREF_LOC and SYNC_LOC at 0xC9 and 0xCA name no masks, nor does BUF_ADJUST at 0xCC,
            /// and 0xCB is unused.
            /// </summary>
            public static class SREF_LOC
            {
                public static uint Address
                {
                    get { return 0xC9; }

                }
            }

            public static class SYNC_LOC
            {
                public static uint Address
                {
                    get { return 0xCA; }

                }
            }

            public static class BUF_ADJUST
            {
                public static uint Address 
                {
                    get { return 0xCC; }
                }
            }

            /// <summary>
            /// Starts the run of REG_ bytes at 0xD0 to 0xDF, whose names closely parallel the
            /// IJesd204Params properties (L, MFrames, F, K, Scrambling, N, Np, DId, BId, M, CS, S,
            /// HD, CF). The L mask keeps bits 0 to 2, so values 0 to 7.
            /// </summary>
            public static class REG_L
            {
                public const int L = 0x07;
                public static uint Address
                {
                    get { return 0xD0; }

                }
            }

            /// <summary>
            /// SUBCLASS (0x30) is a two-bit field in bits 4 and 5. A value v goes in as (v &lt;&lt;
            /// 4) &amp; 0x30 and comes back out as (reg &amp; 0x30) &gt;&gt; 4; for example, v = 1
            /// gives 0x10. The other named masks are single bits 0, 1, 2, 3 and 6, and bit 7 is
            /// unnamed.
            /// </summary>
            public static class REG_MODE
            {
                public const int SYSREF_RESYNC = 0x40;
                public const int SUBCLASS = 0x30;
                public const int CS_ALL = 0x08;
                public const int SYSREF_ALWAYS = 0x04;
                public const int SUP_LSYNC = 0x02;
                public const int DIS_ERR_RPTING = 0x01;

                public static uint Address
                {
                    get { return 0xD1; }

                }
            }

            /// <summary>
            /// None of the registers from REG_MFRM through REG_CF name any mask.
            /// </summary>
            public static class REG_MFRM
            {
                public static uint Address
                {
                    get { return 0xD2; }

                }
            }

            public static class REG_F
            {
                public static uint Address
                {
                    get { return 0xD3; }

                }
            }

            public static class REG_K
            {
                public static uint Address
                {
                    get { return 0xD4; }

                }
            }
            /// <summary>
            /// Scrambling and HD are bools in IJesd204Params, yet REG_SCR and REG_HD name no bit
            /// mask for them.
            /// </summary>
            public static class REG_SCR
            {
                public static uint Address
                {
                    get { return 0xD5; }

                }
            }

            public static class REG_N
            {
                public static uint Address
                {
                    get { return 0xD6; }

                }
            }

            public static class REG_Np
            {
                public static uint Address
                {
                    get { return 0xD7; }

                }
            }

            public static class REG_DID
            {
                public static uint Address
                {
                    get { return 0xD8; }

                }
            }

            public static class REG_BID
            {
                public static uint Address
                {
                    get { return 0xD9; }

                }
            }

            public static class REG_M
            {
                public static uint Address
                {
                    get { return 0xDA; }

                }
            }

            public static class REG_CS
            {
                public static uint Address
                {
                    get { return 0xDB; }

                }
            }

            public static class REG_S
            {
                public static uint Address
                {
                    get { return 0xDC; }

                }
            }

            public static class REG_HD
            {
                public static uint Address
                {
                    get { return 0xDD; }

                }
            }

            public static class REG_CF
            {
                public static uint Address
                {
                    get { return 0xDE; }

                }
            }

            /// <summary>
            /// TEST_REG keeps bits 0 and 1, so values 0 to 3. This is the last byte of the 0xD0 to
            /// 0xDF REG_ run.
            /// </summary>
            public static class REG_TEST
            {
                public const int TEST_REG = 0x03;
                public static uint Address
                {
                    get { return 0xDF; }

                }
            }

            /// <summary>
            /// TXMUX_n is at 0xE0 + n for n from 0 to 7. For example, TXMUX_5 is at 0xE5.
            /// </summary>
            public static class TXMUX_0
            {
                public static uint Address
                {
                    get { return 0xE0; }

                }
            }

            public static class TXMUX_1
            {
                public static uint Address
                {
                    get { return 0xE1; }

                }
            }

            public static class TXMUX_2
            {
                public static uint Address
                {
                    get { return 0xE2; }

                }
            }

            public static class TXMUX_3
            {
                public static uint Address
                {
                    get { return 0xE3; }

                }
            }

            public static class TXMUX_4
            {
                public static uint Address
                {
                    get { return 0xE4; }

                }
            }
            public static class TXMUX_5
            {
                public static uint Address
                {
                    get { return 0xE5; }

                }
            }

            public static class TXMUX_6
            {
                public static uint Address
                {
                    get { return 0xE6; }

                }
            }

            public static class TXMUX_7
            {
                public static uint Address
                {
                    get { return 0xE7; }

                }
            }

            /// <summary>
            /// RXMUX_n is at 0xE8 + n, always exactly 0x08 above TXMUX_n, and RXMUX_7 at 0xEF is
            /// the highest offset in this group.
            /// </summary>
            public static class RXMUX_0
            {
                public static uint Address
                {
                    get { return 0xE8; }

                }
            }

            public static class RXMUX_1
            {
                public static uint Address
                {
                    get { return 0xE9; }

                }
            }

            public static class RXMUX_2
            {
                public static uint Address
                {
                    get { return 0xEA; }

                }
            }

            public static class RXMUX_3
            {
                public static uint Address
                {
                    get { return 0xEB; }

                }
            }

            public static class RXMUX_4
            {
                public static uint Address
                {
                    get { return 0xEC; }

                }
            }
            public static class RXMUX_5
            {
                public static uint Address
                {
                    get { return 0xED; }

                }
            }

            public static class RXMUX_6
            {
                public static uint Address
                {
                    get { return 0xEE; }

                }
            }

            public static class RXMUX_7
            {
                public static uint Address
                {
                    get { return 0xEF; }

                }
            }
            #endregion FMC_JESD204
        }
    }
}
