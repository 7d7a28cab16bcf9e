/*
 * Describes FPGA registers as a tree of maps, so a caller can name a register and get its absolute
 * address, width, default value and bit layout. Four shared static maps each carry a base offset.
 * Their properties pass a name and a local address to RegisterMapBase.GetRegister, which builds
 * the register on first access, adds the base offset and caches the result by name. Later reads of
 * the same property return that cached instance, so each map holds one Register object per name,
 * and changes to its settable properties are seen by every caller. Typed register classes add bit
 * masks, either as BitField objects whose Mask is computed from width and position, or as plain
 * integer masks.
 */
namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.HsdacSpiMaster
{
    /// <summary>
    /// Holds no instance state; everything is reached through its constant, static fields and
    /// nested types.
    /// </summary>
    internal class HsdacFpgaRegisterMap
    {
        /// <summary>
        /// A plain constant; GlobalCsr below builds its addresses from its own offset argument, not
        /// from this value.
        /// </summary>
        public const uint GlobalCsrReg = 0x0000;

        // offsets for the registers are from the Master/Slave Interactive Block Diagram IPBD_000.096.012
        // e.g. GLOBAL_CSR starts at offset Zero and SPI0 CORE registers start at offset 0x500 and are spaced incrementally
        // every 0x100 until the last one in SPI7. Once offsets are set they only required updating if modules are changed or added, etc

        public static readonly Register BramAddress = new Register { Name = "BRAM_ADDRESS", Address = 0x708, Width = 32, DefaultValue = 0 };

        /// <summary>
        /// Each map is created once, when the class is first used, and shared by all callers; an
        /// absolute address is the offset plus the local address, so SpiMasterFmc2.MRun resolves to
        /// 0x600 + 0x41 = 0x641.
        /// </summary>
        public static readonly GlobalCsrMap GlobalCsr = new GlobalCsrMap(offset: 0000);
        /// <summary>
        /// The shown local addresses stop at 0x6B, so this map spans 0x500 to 0x56B and stays below
        /// the 0x600 base of the second map.
        /// </summary>
        public static readonly SpiMasterMap SpiMasterFmc1 = new SpiMasterMap(offset: 0x500);
        public static readonly SpiMasterMap SpiMasterFmc2 = new SpiMasterMap(offset: 0x600);
        /// <summary>
        /// Placed after the global block, whose highest shown register, BoardId, is at 0xFF; local
        /// DDR addresses run to 0x0F3, ending at absolute 0x1F3.
        /// </summary>
        public static readonly DDRMap DDR = new DDRMap(offset: 0x100);

        /// <summary>
        /// DDR registers take the default width of 8, and their nested classes give bits as integer
        /// masks rather than BitField objects.
        /// </summary>
        public class DDRMap : RegisterMapBase
        {
            public DDRMap(int offset)
                : base(offset)
            {
            }

            //Memory Control Registers
            public CSR_0RegDef CSR_0 { get { return GetRegister<CSR_0RegDef>("CSR_0", 0x000); } }
            /// <summary>
            /// Local addresses here are added to 0x100, so CSR_1 is at 0x101 and BIST_CSR at 0x104.
            /// </summary>
            public CSR_1RegDef CSR_1 { get { return GetRegister<CSR_1RegDef>("CSR_1", 0x001); } }
            //BIST registers
            public BIST_CSRRegDef BIST_CSR { get { return GetRegister<BIST_CSRRegDef>("BIST_CSR", 0x004); } }
            /// <summary>
            /// Typed as plain Register, so it has no named bits.
            /// </summary>
            public Register B_MSize { get { return GetRegister("B_MSize", 0x005); } }
            public B_TYPERegDef B_TYPE { get { return GetRegister<B_TYPERegDef>("B_TYPE", 0x006); } }
            /// <summary>
            /// Four-byte counters and addresses are split over consecutive byte registers, with the
            /// highest suffix at the lowest address, e.g. B_WCNTR3 at 0x008 down to B_WCNTR0 at
            /// 0x00B; a caller combining them has to follow this address order.
            /// </summary>
            public Register B_WCNTR3 { get { return GetRegister("B_WCNTR3", 0x008); } }
            public Register B_WCNTR2 { get { return GetRegister("B_WCNTR2", 0x009); } }
            public Register B_WCNTR1 { get { return GetRegister("B_WCNTR1", 0x00A); } }
            public Register B_WCNTR0 { get { return GetRegister("B_WCNTR0", 0x00B); } }
            public Register B_RCNTR3 { get { return GetRegister("B_RCNTR3", 0x00C); } }
            public Register B_RCNTR2 { get { return GetRegister("B_RCNTR2", 0x00D); } }
            public Register B_RCNTR1 { get { return GetRegister("B_RCNTR1", 0x00E); } }
            public Register B_RCNTR0 { get { return GetRegister("B_RCNTR0", 0x00F); } }
            public Register BE_ADDR3 { get { return GetRegister("BE_ADDR3", 0x010); } }
            public Register BE_ADDR2 { get { return GetRegister("BE_ADDR2", 0x011); } }
            public Register BE_ADDR1 { get { return GetRegister("BE_ADDR1", 0x012); } }
            public Register BE_ADDR0 { get { return GetRegister("BE_ADDR0", 0x013); } }
            /// <summary>
            /// Eight syndrome bytes, suffix 7 at 0x020 down to suffix 0 at 0x027; this class maps
            /// nothing at 0x014 to 0x01F.
            /// </summary>
            public Register BE_SYND7 { get { return GetRegister("BE_SYND7", 0x020); } }
            public Register BE_SYND6 { get { return GetRegister("BE_SYND6", 0x021); } }
            public Register BE_SYND5 { get { return GetRegister("BE_SYND5", 0x022); } }
            public Register BE_SYND4 { get { return GetRegister("BE_SYND4", 0x023); } }
            public Register BE_SYND3 { get { return GetRegister("BE_SYND3", 0x024); } }
            public Register BE_SYND2 { get { return GetRegister("BE_SYND2", 0x025); } }
            public Register BE_SYND1 { get { return GetRegister("BE_SYND1", 0x026); } }
            public Register BE_SYND0 { get { return GetRegister("BE_SYND0", 0x027); } }
            //DDR buffers
            public Register PBUF_0_3 { get { return GetRegister("PBUF_0_3", 0x080); } }
            /// <summary>
            /// Four buffers of four bytes each. Buffer n starts at 0x080 + 4n with its suffix-3
            /// byte, so PBUF_2_3 is at 0x088 and PBUF_2_0 at 0x08B.
            /// </summary>
            public Register PBUF_0_2 { get { return GetRegister("PBUF_0_2", 0x081); } }
            public Register PBUF_0_1 { get { return GetRegister("PBUF_0_1", 0x082); } }
            public Register PBUF_0_0 { get { return GetRegister("PBUF_0_0", 0x083); } }
            public Register PBUF_1_3 { get { return GetRegister("PBUF_1_3", 0x084); } }
            public Register PBUF_1_2 { get { return GetRegister("PBUF_1_2", 0x085); } }
            public Register PBUF_1_1 { get { return GetRegister("PBUF_1_1", 0x086); } }
            public Register PBUF_1_0 { get { return GetRegister("PBUF_1_0", 0x087); } }
            public Register PBUF_2_3 { get { return GetRegister("PBUF_2_3", 0x088); } }
            public Register PBUF_2_2 { get { return GetRegister("PBUF_2_2", 0x089); } }
            public Register PBUF_2_1 { get { return GetRegister("PBUF_2_1", 0x08A); } }
            public Register PBUF_2_0 { get { return GetRegister("PBUF_2_0", 0x08B); } }
            public Register PBUF_3_3 { get { return GetRegister("PBUF_3_3", 0x08C); } }
            public Register PBUF_3_2 { get { return GetRegister("PBUF_3_2", 0x08D); } }
            public Register PBUF_3_1 { get { return GetRegister("PBUF_3_1", 0x08E); } }
            public Register PBUF_3_0 { get { return GetRegister("PBUF_3_0", 0x08F); } }
            /// <summary>
            /// Same descending layout as the other counters, at 0x0F0 to 0x0F3.
            /// </summary>
            public Register DCNTR3 { get { return GetRegister("DCNTR3", 0x0F0); } }
            public Register DCNTR2 { get { return GetRegister("DCNTR2", 0x0F1); } }
            public Register DCNTR1 { get { return GetRegister("DCNTR1", 0x0F2); } }
            public Register DCNTR0 { get { return GetRegister("DCNTR0", 0x0F3); } }

            /// <summary>
            /// Each property is a one-bit mask for the byte in CSR_0, e.g. F_OFLOW 0x20 is bit 5;
            /// test a flag with (value &amp; mask) != 0.
            /// </summary>
            public class CSR_0RegDef : Register
            {
                public int F_OFLOW { get; } = 0x20;
                public int F_UFLOW { get; } = 0x10;
                public int MIG_RST_In { get; } = 0x08;
                public int MIG_CAL_Done { get; } = 0x04;
                public int MIG_Cmd_FIFO_Rdy { get; } = 0x02;
                public int MIG_Wr_FIFO_Rdy { get; } = 0x01;
            }

            /// <summary>
            /// FMC_MEM_PRIORITY is bit 7 and the four AINC masks are bits 3 to 0; this class gives
            /// no mask for bits 4 to 6.
            /// </summary>
            public class CSR_1RegDef : Register
            {
                public int FMC_MEM_PRIORITY { get; } = 0x80;
                public int AINC_PB3 { get; } = 0x08;
                public int AINC_PB2 { get; } = 0x04;
                public int AINC_PB1 { get; } = 0x02;
                public int AINC_PB0 { get; } = 0x01;
            }

            /// <summary>
            /// BIST_ERROR is bit 7, BIST_RO bit 4, BIST_COUNT bit 1 and BIST_RUN bit 0.
            /// </summary>
            public class BIST_CSRRegDef : Register
            {
                public int BIST_ERROR { get; } = 0x80;
                public int BIST_RO { get; } = 0x10;
                public int BIST_COUNT { get; } = 0x02;
                public int BIST_RUN { get; } = 0x01;
            }

            public class B_TYPERegDef : Register
            {
                /// <summary>
                /// Unlike the other DDR masks, this one spans two bits, 0 and 1, so the field value
                /// is (value &amp; 0x03).
                /// </summary>
                public int BIST_Type { get; } = 0x03;
            }
        }

        /// <summary>
        /// Base offset is zero, so local addresses in this map are already absolute.
        /// </summary>
        public class GlobalCsrMap : RegisterMapBase
        {
            public GlobalCsrMap(int offset)
                : base(offset)
            {
            }

            /// <summary>
            /// Not part of the Unified SPI master definition. This register is Depracated
            /// </summary>
            [System.Obsolete("This register is not part of the Unified SPI Master definition")]
            public BoardIdRegDef BoardId { get { return GetRegister<BoardIdRegDef>("BoardId", 0xFF); } }

            /// <summary>
            /// Adds no bit layout, only the nested byte codes to compare with a value read from
            /// BoardId at 0xFF.
            /// </summary>
            public class BoardIdRegDef : Register
            {
                /// <summary>
                /// 0x05 has no name here, so a read of 0x05 matches none of these codes.
                /// </summary>
                public struct BOARD_ID_CODE
                {
                    public const byte ADS7V1 = 0x01;
                    public const byte ADS7V2 = 0x02;
                    public const byte KCU105 = 0x03;
                    public const byte ADS8 = 0x04;
                    public const byte SDPH1 = 0x06;
                }
            }
        }

        /// <summary>
        /// Local addresses for one SPI master block; both FMC instances use this class and differ
        /// only in the base offset passed in.
        /// </summary>
        public class SpiMasterMap : RegisterMapBase
        {
            public SpiMasterMap(int offset)
                : base(offset)
            {
            }

            /// <summary>
            /// Only the first call's arguments take effect, since later reads return the cached
            /// instance; the default of 5 is stored as DefaultValue.
            /// </summary>
            public Register ModuleId { get { return GetRegister("MODULE_ID", 0x00, defaultValue: 5); } }

            public Register Version { get { return GetRegister("VERSION", 0x01, defaultValue: 2); } }

            public Register ModConfig { get { return GetRegister("MOD_CONFIG", 0x05, defaultValue: 32); } }
            public Register BramSize { get { return GetRegister("BRAM_SIZE", 0x06, defaultValue: 12); } }
            /// <summary>
            /// M_ENB has one named bit, SPI_MASTER_ENABLE, at bit 0.
            /// </summary>
            public MEnbRegDef MEnb { get { return GetRegister<MEnbRegDef>("M_ENB", 0x08); } }

            /// <summary>
            /// Sixteen registers at 0x10 to 0x1F, each holding the modes of two GPIO pins in two
            /// four-bit fields; by the register names, pin 2k is in the low nibble and pin 2k+1 in
            /// the high nibble of the register at 0x10 + k.
            /// </summary>
            public GpioModeRegDef GpioMode0011 { get { return GetRegister<GpioModeRegDef>("GPIO_00_01", 0x10); } }
            public GpioModeRegDef GpioMode0203 { get { return GetRegister<GpioModeRegDef>("GPIO_02_03", 0x11); } }
            public GpioModeRegDef GpioMode0405 { get { return GetRegister<GpioModeRegDef>("GPIO_04_05", 0x12); } }
            public GpioModeRegDef GpioMode0607 { get { return GetRegister<GpioModeRegDef>("GPIO_06_07", 0x13); } }
            public GpioModeRegDef GpioMode0809 { get { return GetRegister<GpioModeRegDef>("GPIO_08_09", 0x14); } }
            public GpioModeRegDef GpioMode1011 { get { return GetRegister<GpioModeRegDef>("GPIO_10_11", 0x15); } }
            public GpioModeRegDef GpioMode1213 { get { return GetRegister<GpioModeRegDef>("GPIO_12_13", 0x16); } }
            public GpioModeRegDef GpioMode1415 { get { return GetRegister<GpioModeRegDef>("GPIO_14_15", 0x17); } }
            public GpioModeRegDef GpioMode1617 { get { return GetRegister<GpioModeRegDef>("GPIO_16_17", 0x18); } }
            public GpioModeRegDef GpioMode1819 { get { return GetRegister<GpioModeRegDef>("GPIO_18_19", 0x19); } }
            public GpioModeRegDef GpioMode2021 { get { return GetRegister<GpioModeRegDef>("GPIO_20_21", 0x1A); } }
            public GpioModeRegDef GpioMode2223 { get { return GetRegister<GpioModeRegDef>("GPIO_22_23", 0x1B); } }
            public GpioModeRegDef GpioMode2425 { get { return GetRegister<GpioModeRegDef>("GPIO_24_25", 0x1C); } }
            public GpioModeRegDef GpioMode2627 { get { return GetRegister<GpioModeRegDef>("GPIO_26_27", 0x1D); } }
            public GpioModeRegDef GpioMode2829 { get { return GetRegister<GpioModeRegDef>("GPIO_28_29", 0x1E); } }
            public GpioModeRegDef GpioMode3010 { get { return GetRegister<GpioModeRegDef>("GPIO_30_31", 0x1F); } }

            /// <summary>
            /// Output bits for 32 pins in four registers at 0x30 to 0x33, eight pins per register,
            /// with OUT_n at bit n.
            /// </summary>
            public GpioOutRegDef GpioOut0007 { get { return GetRegister<GpioOutRegDef>("GPIO_OUT_00_07", 0x30); } }
            public GpioOutRegDef GpioOut0815 { get { return GetRegister<GpioOutRegDef>("GPIO_OUT_08_15", 0x31); } }
            public GpioOutRegDef Gpioout1623 { get { return GetRegister<GpioOutRegDef>("GPIO_OUT_16_23", 0x32); } }
            public GpioOutRegDef GpioOut2421 { get { return GetRegister<GpioOutRegDef>("GPIO_OUT_24_21", 0x33); } }

            /// <summary>
            /// Same eight-bit layout as the output registers, at 0x38 to 0x3B.
            /// </summary>
            public GpioInRegDef GpioIn0007 { get { return GetRegister<GpioInRegDef>("GPIO_IN_00_07", 0x38); } }
            public GpioInRegDef GpioIn0815 { get { return GetRegister<GpioInRegDef>("GPIO_IN_08_15", 0x39); } }
            public GpioInRegDef GpioIn1623 { get { return GetRegister<GpioInRegDef>("GPIO_IN_16_23", 0x3A); } }
            public GpioInRegDef GpioIn2431 { get { return GetRegister<GpioInRegDef>("GPIO_IN_24_31", 0x3B); } }
            /// <summary>
            /// MRate has no named bits and keeps the default width of 8 and default value of 0.
            /// </summary>
            public Register MRate { get { return GetRegister("MRate", 0x40); } }
            /// <summary>
            /// SPI_RUN is at bit 0 and SPI_READ at bit 4; see MRunRegDef.
            /// </summary>
            public MRunRegDef MRun { get { return GetRegister<MRunRegDef>("M_RUN", 0x41); } }
            /// <summary>
            /// M_MODE packs settings into all eight bits; see MModeRegDef.
            /// </summary>
            public MModeRegDef MMode { get { return GetRegister<MModeRegDef>("M_MODE", 0x42); } }

            /// <summary>
            /// Four registers with one bit per target, covering targets 0 to 31 in groups of eight.
            /// </summary>
            public MTargetRegDef MTarget0007 { get { return GetRegister<MTargetRegDef>("M_TARGET_00_07", 0x48); } }
            public MTargetRegDef MTarget0815 { get { return GetRegister<MTargetRegDef>("M_TARGET_08_15", 0x49); } }
            public MTargetRegDef MTarget1623 { get { return GetRegister<MTargetRegDef>("M_TARGET_16_23", 0x4A); } }
            public MTargetRegDef MTarget2431 { get { return GetRegister<MTargetRegDef>("M_TARGET_24_31", 0x4B); } }
            /// <summary>
            /// Builds a new array on every access, but its elements are the cached register
            /// instances; index i holds targets 8i to 8i+7, so target 13 is bit 5 of MTargets[1],
            /// at local 0x49.
            /// </summary>
            public MTargetRegDef[] MTargets => new MTargetRegDef[] { MTarget0007, MTarget0815, MTarget1623, MTarget2431 };

            /// <summary>
            /// A single byte register with no named bits.
            /// </summary>
            public Register MAsize { get { return GetRegister("M_ASIZE", 0x50); } }
            /// <summary>
            /// Three byte registers at consecutive addresses, each named for its bit range: bits
            /// 7..0 at 0x54, 15..8 at 0x55 and 23..16 at 0x56.
            /// </summary>
            public Register MDsize0700 { get { return GetRegister("M_DSIZE_7_0", 0x54); } }
            public Register MDsize1508 { get { return GetRegister("M_DSIZE_15_8", 0x55); } }
            public Register MDsize2316 { get { return GetRegister("M_DSIZE_23_16", 0x56); } }

            /// <summary>
            /// Same three-byte split as M_DSIZE, at 0x58 to 0x5A; I_CYCLES stands alone at 0x5C.
            /// </summary>
            public Register SLength0700 { get { return GetRegister("S_LENGTH_7_0", 0x58); } }
            public Register SLength1508 { get { return GetRegister("S_LENGTH_15_8", 0x59); } }
            public Register SLength2316 { get { return GetRegister("S_LENGTH_23_16", 0x5A); } }
            public Register ICycles { get { return GetRegister("I_CYCLES", 0x5C); } }

            /// <summary>
            /// Four address bytes and four data bytes at 0x60 to 0x67, ordered first to fourth by
            /// ascending address.
            /// </summary>
            public Register MAddrFirst { get { return GetRegister("M_ADDR_FIRST", 0x60); } }
            public Register MAddrSecond { get { return GetRegister("M_ADDR_SECOND", 0x61); } }
            public Register MAddrThird { get { return GetRegister("M_ADDR_THIRD", 0x62); } }
            public Register MAddrFourth { get { return GetRegister("M_ADDR_FOURTH", 0x63); } }
            public Register MDataFirst { get { return GetRegister("M_DATA_FIRST", 0x64); } }
            public Register MDataSecond { get { return GetRegister("M_DATA_SECOND", 0x65); } }
            public Register MDataThird { get { return GetRegister("M_DATA_THIRD", 0x66); } }
            public Register MDataFourth { get { return GetRegister("M_DATA_FOURTH", 0x67); } }

            /// <summary>
            /// Four byte registers named for the bit ranges of a 32-bit value, with the lowest bits
            /// at 0x68; in the map based at 0x500 they sit at 0x568 to 0x56B.
            /// </summary>
            public Register BramAddr0700 { get { return GetRegister("BRAM_ADDR_7_0", 0x68); } }
            public Register BramAddr1508 { get { return GetRegister("BRAM_ADDR_15_8", 0x69); } }
            public Register BramAddr2316 { get { return GetRegister("BRAM_ADDR_23_16", 0x6A); } }
            public Register BramAddr3124 { get { return GetRegister("BRAM_ADDR_31_24", 0x6B); } }

            public class MEnbRegDef : Register
            {
                /// <summary>
                /// Mask is ((1 &lt;&lt; 1) - 1) &lt;&lt; 0 = 0x01.
                /// </summary>
                public BitField SPI_MASTER_ENABLE { get; } = new BitField { Name = "SPI_MASTER_ENABLE", Width = 1, RegOffset = 0x00, DefaultValue = 0 };
            }

            public class GpioModeRegDef : Register
            {
                /// <summary>
                /// Values 0 to 3 fit in either four-bit field; to put pin 3 in SPI_CS mode, write 3
                /// &lt;&lt; GPIO_ODD.RegOffset = 0x30 into GPIO_02_03 and keep the low nibble as it
                /// is.
                /// </summary>
                public enum MODES
                {
                    INPUT = 0, OUTPUT = 1, SPI_OE = 2, SPI_CS = 3
                }

                /// <summary>
                /// Mask is ((1 &lt;&lt; 4) - 1) &lt;&lt; 0 = 0x0F.
                /// </summary>
                public BitField GPIO_EVEN { get; } = new BitField { Name = "GPIO_EVEN", Width = 4, RegOffset = 0x0, DefaultValue = 0 };
                /// <summary>
                /// Mask is 0x0F &lt;&lt; 4 = 0xF0, so the two fields cover the whole byte without
                /// overlap.
                /// </summary>
                public BitField GPIO_ODD { get; } = new BitField { Name = "GPIO_ODD", Width = 4, RegOffset = 0x4, DefaultValue = 0 };
            }

            /// <summary>
            /// Eight one-bit fields with OUT_n at bit n, so the masks run from 0x01 for OUT_0 to
            /// 0x80 for OUT_7.
            /// </summary>
            public class GpioOutRegDef : Register
            {
                public BitField OUT_0 { get; } = new BitField { Name = "OUT_0", Width = 1, RegOffset = 0x00, DefaultValue = 0 };
                public BitField OUT_1 { get; } = new BitField { Name = "OUT_1", Width = 1, RegOffset = 0x01, DefaultValue = 0 };
                public BitField OUT_2 { get; } = new BitField { Name = "OUT_2", Width = 1, RegOffset = 0x02, DefaultValue = 0 };
                public BitField OUT_3 { get; } = new BitField { Name = "OUT_3", Width = 1, RegOffset = 0x03, DefaultValue = 0 };
                public BitField OUT_4 { get; } = new BitField { Name = "OUT_4", Width = 1, RegOffset = 0x04, DefaultValue = 0 };
                public BitField OUT_5 { get; } = new BitField { Name = "OUT_5", Width = 1, RegOffset = 0x05, DefaultValue = 0 };
                public BitField OUT_6 { get; } = new BitField { Name = "OUT_6", Width = 1, RegOffset = 0x06, DefaultValue = 0 };
                public BitField OUT_7 { get; } = new BitField { Name = "OUT_7", Width = 1, RegOffset = 0x07, DefaultValue = 0 };
            }

            /// <summary>
            /// Same layout as GpioOutRegDef, with IN_n at bit n.
            /// </summary>
            public class GpioInRegDef : Register
            {
                public BitField IN_0 { get; } = new BitField { Name = "IN_0", Width = 1, RegOffset = 0x00, DefaultValue = 0 };
                public BitField IN_1 { get; } = new BitField { Name = "IN_1", Width = 1, RegOffset = 0x01, DefaultValue = 0 };
                public BitField IN_2 { get; } = new BitField { Name = "IN_2", Width = 1, RegOffset = 0x02, DefaultValue = 0 };
                public BitField IN_3 { get; } = new BitField { Name = "IN_3", Width = 1, RegOffset = 0x03, DefaultValue = 0 };
                public BitField IN_4 { get; } = new BitField { Name = "IN_4", Width = 1, RegOffset = 0x04, DefaultValue = 0 };
                public BitField IN_5 { get; } = new BitField { Name = "IN_5", Width = 1, RegOffset = 0x05, DefaultValue = 0 };
                public BitField IN_6 { get; } = new BitField { Name = "IN_6", Width = 1, RegOffset = 0x06, DefaultValue = 0 };
                public BitField IN_7 { get; } = new BitField { Name = "IN_7", Width = 1, RegOffset = 0x07, DefaultValue = 0 };
            }

            /// <summary>
            /// SPI_READ is declared first but sits at bit 4 (mask 0x10); SPI_RUN is at bit 0 (mask
            /// 0x01).
            /// </summary>
            public class MRunRegDef : Register
            {
                public BitField SPI_READ { get; } = new BitField { Name = "SPI_READ", Width = 1, RegOffset = 0x04, DefaultValue = 0 };
                public BitField SPI_RUN { get; } = new BitField { Name = "SPI_RUN", Width = 1, RegOffset = 0x00, DefaultValue = 0 };
            }

            /// <summary>
            /// The seven fields cover every bit exactly once: CONT_CLK 0x80, MOSI_CTRL 0x60,
            /// DIS_AUTOREAD 0x10, CPOL 0x08, CPHA 0x04, THREE_WIRE 0x02 and RESERVED 0x01.
            /// </summary>
            public class MModeRegDef : Register
            {
                public BitField CONT_CLK { get; } = new BitField { Name = "CONT_CLK", Width = 1, RegOffset = 0x07, DefaultValue = 0 };
                /// <summary>
                /// Typed as MosiCtrlBitDef, so callers get the named two-bit values along with the
                /// field's mask.
                /// </summary>
                public MosiCtrlBitDef MOSI_CTRL { get; } = new MosiCtrlBitDef { Name = "MOSI_CTRL", Width = 2, RegOffset = 0x05, DefaultValue = 0 };
                public BitField DIS_AUTOREAD { get; } = new BitField { Name = "DIS_AUTOREAD", Width = 1, RegOffset = 0x04, DefaultValue = 0 };
                public BitField CPOL { get; } = new BitField { Name = "CPOL", Width = 1, RegOffset = 0x03, DefaultValue = 0 };
                public BitField CPHA { get; } = new BitField { Name = "CPHA", Width = 1, RegOffset = 0x02, DefaultValue = 0 };
                public BitField THREE_WIRE { get; } = new BitField { Name = "THREE_WIRE", Width = 1, RegOffset = 0x01, DefaultValue = 0 };
                public BitField RESERVED { get; } = new BitField { Name = "RESERVED", Width = 1, RegOffset = 0x00, DefaultValue = 0 };
            }

            /// <summary>
            /// A BitField that also carries named values for its two-bit field.
            /// </summary>
            public class MosiCtrlBitDef : BitField
            {
                /// <summary>
                /// Values are unshifted field values; ForceZero shifted to bit 5 leaves both bits
                /// clear.
                /// </summary>
                public byte ForceZero { get; } = 0;
                public byte OutputLastRdWr { get; } = 1;

                public byte Undefined { get; } = 2;
                /// <summary>
                /// To place a value, shift it by RegOffset: Tristate gives 3 &lt;&lt; 5 = 0x60,
                /// which equals the field's full mask.
                /// </summary>
                public byte Tristate { get; } = 3;
            }

            /// <summary>
            /// Each instance gets its own array of eight one-bit fields, TARGET_n at bit n.
            /// </summary>
            public class MTargetRegDef : Register
            {
                /// <summary>
                /// Targets[n].Mask is 1 &lt;&lt; n, so the array index and the bit number always
                /// match.
                /// </summary>
                public BitField[] Targets { get; } = new BitField[]
                {
                    new BitField { Name = "TARGET_0", Width = 1, RegOffset = 0x00, DefaultValue = 0 },
                    new BitField { Name = "TARGET_1", Width = 1, RegOffset = 0x01, DefaultValue = 0 },
                    new BitField { Name = "TARGET_2", Width = 1, RegOffset = 0x02, DefaultValue = 0 },
                    new BitField { Name = "TARGET_3", Width = 1, RegOffset = 0x03, DefaultValue = 0 },
                    new BitField { Name = "TARGET_4", Width = 1, RegOffset = 0x04, DefaultValue = 0 },
                    new BitField { Name = "TARGET_5", Width = 1, RegOffset = 0x05, DefaultValue = 0 },
                    new BitField { Name = "TARGET_6", Width = 1, RegOffset = 0x06, DefaultValue = 0 },
                    new BitField { Name = "TARGET_7", Width = 1, RegOffset = 0x07, DefaultValue = 0 }
                };
            }
        }

        /// <summary>
        /// Creates registers on demand for one map and caches them, so each name yields one shared
        /// object.
        /// </summary>
        public abstract class RegisterMapBase
        {
            /// <summary>
            /// Added to every local address; fixed when the map is constructed.
            /// </summary>
            private readonly int offset;
            /// <summary>
            /// Keyed by register name alone, so names must be unique within a map: the first call
            /// with a name fixes that entry's type, address, width and default.
            /// </summary>
            private readonly StringKeyDictionary<Register> registers = new StringKeyDictionary<Register>();

            public RegisterMapBase(int offset)
            {
                this.offset = offset;
            }

            /// <summary>
            /// Untyped entry point; it delegates with T = Register, so the cached object is a plain
            /// Register.
            /// </summary>
            internal Register GetRegister(string name, int address, int width = 8, int defaultValue = 0)
            {
                return GetRegister<Register>(name, address, width, defaultValue);
            }

            /// <summary>
            /// The new() constraint lets the method create the requested register subclass when the
            /// cache has no entry.
            /// </summary>
            internal T GetRegister<T>(string name, int address, int width = 8, int defaultValue = 0) where T : Register, new()
            {
                Register register;
                // On a cache hit, the stored object is reused and the address, width and default
                // passed in this call are ignored.
                if (!registers.TryGetValue(name, out register))
                {
                    var typedRegister = new T();
                    typedRegister.Name = name;
                    // The local address becomes absolute here, e.g. DDR offset 0x100 plus BIST_CSR
                    // 0x004 gives 0x104.
                    typedRegister.Address = this.offset + address;
                    typedRegister.Width = width;
                    typedRegister.DefaultValue = defaultValue;
                    register = typedRegister;
                    // Storing the register before returning it is what makes later reads of the
                    // property return the same instance, including any values set on it.
                    this.registers.Add(name, register);
                }
                // "as" gives null instead of throwing when the object cached under this name is
                // not a T, so reusing a name with a different type yields null.
                return register as T;
            }
        }

        /// <summary>
        /// A plain holder with settable properties; instances handed out by the maps are shared, so
        /// setting one changes it for every caller.
        /// </summary>
        internal class Register
        {
            public string Name { get; set; }

            public int Address { get; set; }

            public int Width { get; set; }

            public int DefaultValue { get; set; }
        }

        /// <summary>
        /// Describes a field inside an eight-bit register by its width and its lowest bit position.
        /// </summary>
        internal class BitField
        {
            public string Name { get; set; }

            public int Width { get; set; }

            public int RegOffset { get; set; }

            public int DefaultValue { get; set; }

            /// <summary>
            /// Builds Width one-bits and moves them up to RegOffset; the outer byte cast drops
            /// anything above bit 7. Width 2 at RegOffset 5 gives (4 - 1) &lt;&lt; 5 = 0x60, and
            /// Width 4 at RegOffset 4 gives 0xF0.
            /// </summary>
            public byte Mask { get { return (byte)((byte)((1 << Width) - 1) << RegOffset); } }
        }
    }
}
