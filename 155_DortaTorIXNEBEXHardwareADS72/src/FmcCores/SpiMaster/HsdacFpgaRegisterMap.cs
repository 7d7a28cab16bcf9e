/*
 * Describes an FPGA's register layout as static, pre-built objects: two SPI master bank base
 * constants, a global CSR block with a board-ID register, and an SPI master block of 8-bit
 * registers at offsets 0x00 to 0x6B. Each register is a Register instance with a name, address,
 * width and default. Subclasses add named BitField members that place sub-fields by bit offset and
 * width. BitField.Mask turns that offset and width into a byte mask, and the IsSet extension uses
 * the mask to test a one-bit field against a value read elsewhere. Nothing here performs I/O, and
 * every instance is built once by static initializers and then shared.
 */
using System;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster
{
    internal class HsdacFpgaRegisterMap
    {
        /// <summary>
        /// Typed uint while the two bank bases are int; in C#, adding a uint to an int yields a
        /// long, so arithmetic that mixes them needs a cast to stay in 32 bits.
        /// </summary>
        public const uint GlobalCsrReg = 0x0;
        /// <summary>
        /// The two SPI master bank bases are 0x100 (256) apart, and every SpiMaster register
        /// Address below is at most 0x6B, so each register offset fits inside one bank's span.
        /// </summary>
        public const int SpiMasterFmc1 = 0x500;
        public const int SpiMasterFmc2 = 0x600;

        /// <summary>
        /// The register bank of the SPI master that the unified SPI master drives: the first site's.
        /// </summary>
        public enum AddressBank
        {
            /// <summary>
            /// Has the value 0x500, so (int)AddressBank.SpiMaster equals SpiMasterFmc1; the enum
            /// has no member for SpiMasterFmc2.
            /// </summary>
            SpiMaster = SpiMasterFmc1
        }

        /// <summary>
        /// Holds the global CSR register definitions; BoardId is the only one.
        /// </summary>
        public class GlobalCsr
        {
            /// <summary>
            /// Created once by the static initializer and shared by all users. readonly fixes only
            /// this reference, while Name, Address, Width and DefaultValue keep public setters, so
            /// a change made through one caller is seen by every other. Its Address 0xFF is the
            /// highest single-byte offset.
            /// </summary>
            public static readonly BoardIdRegDef BoardId = new BoardIdRegDef
            {
                Name = "BoardId",
                Address = 0xFF,
                Width = 8,
                DefaultValue = 0
            };

            /// <summary>
            /// Adds no BitFields; it extends Register only to nest BOARD_ID_CODE, so the codes
            /// apply to the whole 8-bit value, since no field narrows it.
            /// </summary>
            public class BoardIdRegDef : Register
            {
                /// <summary>
                /// Each code sets exactly one distinct bit (0x01, 0x02, 0x04), so a value can be
                /// matched by equality or by masking, and a value with two of these bits set equals
                /// none of the codes.
                /// </summary>
                public struct BOARD_ID_CODE
                {
                    public const byte ADS7V1 = 0x01;
                    public const byte ADS7V2 = 0x02;
                    public const byte ADS8 = 0x04;
                }
            }
        }


        /// <summary>
        /// Holds the register definitions of one SPI master bank. Address values are offsets from
        /// 0x00 to 0x6B, with gaps (for example 0x03 and 0x05–0x07) that nothing here defines.
        /// Every register is 8 bits wide, and registers with sub-fields use the RegDef classes
        /// declared in the Custom registers region.
        /// </summary>
        public class SpiMaster
        {
            /// <summary>
            /// The first four registers carry nonzero defaults (0x05, 0x02, 0x20 and 12), while
            /// every later SpiMaster register defaults to zero. DefaultValue is only stored;
            /// nothing here writes it to hardware or compares against it.
            /// </summary>
            public static readonly Register ModuleId = new Register()
            {
                Name = "MODULE_ID",
                Address = 0x00,
                Width = 8,
                DefaultValue = 0x05
            };

            public static readonly Register Version = new Register()
            {
                Name = "VERSION",
                Address = 0x01,
                Width = 8,
                DefaultValue = 0x02
            };

            public static readonly Register ModConfig = new Register()
            {
                Name = "MOD_CONFIG",
                Address = 0x02,
                Width = 8,
                DefaultValue = 0x20
            };

            public static readonly Register BramSize = new Register()
            {
                Name = "BRAM_SIZE",
                Address = 0x04,
                Width = 8,
                DefaultValue = 12
            };

            /// <summary>
            /// M_ENB at 0x08 is typed MEnbRegDef so that callers reach its one field,
            /// SPI_MASTER_ENABLE (bit 0, mask 0x01), through a named BitField rather than a bare
            /// Register.
            /// </summary>
            public static readonly MEnbRegDef MEnb = new MEnbRegDef()
            {
                Name = "M_ENB",
                Address = 0x08,
                Width = 8,
                DefaultValue = 0x00
            };

            #region GPIO
            // - GPIO
            public static readonly GpioModeRegDef GpioMode0011 = new GpioModeRegDef()
            {
                Name = "GPIO_00_01",
                Address = 0x10,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// GpioMode registers run from 0x10 through 0x1F: sixteen consecutive bytes with two
            /// 4-bit mode fields each. All of them share the GpioModeRegDef layout, so the same
            /// GPIO_EVEN and GPIO_ODD masks (0x0F and 0xF0) apply whichever address is used.
            /// </summary>
            public static readonly GpioModeRegDef GpioMode0203 = new GpioModeRegDef()
            {
                Name = "GPIO_02_03",
                Address = 0x11,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode0405 = new GpioModeRegDef()
            {
                Name = "GPIO_04_05",
                Address = 0x12,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode0607 = new GpioModeRegDef()
            {
                Name = "GPIO_06_07",
                Address = 0x13,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode0809 = new GpioModeRegDef()
            {
                Name = "GPIO_08_09",
                Address = 0x14,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode1011 = new GpioModeRegDef()
            {
                Name = "GPIO_10_11",
                Address = 0x15,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode1213 = new GpioModeRegDef()
            {
                Name = "GPIO_12_13",
                Address = 0x16,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode1415 = new GpioModeRegDef()
            {
                Name = "GPIO_14_15",
                Address = 0x17,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode1617 = new GpioModeRegDef()
            {
                Name = "GPIO_16_17",
                Address = 0x18,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode1819 = new GpioModeRegDef()
            {
                Name = "GPIO_18_19",
                Address = 0x19,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode2021 = new GpioModeRegDef()
            {
                Name = "GPIO_20_21",
                Address = 0x1A,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode2223 = new GpioModeRegDef()
            {
                Name = "GPIO_22_23",
                Address = 0x1B,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode2425 = new GpioModeRegDef()
            {
                Name = "GPIO_24_25",
                Address = 0x1C,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode2627 = new GpioModeRegDef()
            {
                Name = "GPIO_26_27",
                Address = 0x1D,
                Width = 8,
                DefaultValue = 0x00
            };
            
            public static readonly GpioModeRegDef GpioMode2829 = new GpioModeRegDef()
            {
                Name = "GPIO_28_29",
                Address = 0x1E,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioModeRegDef GpioMode3010 = new GpioModeRegDef()
            {
                Name = "GPIO_30_31",
                Address = 0x1F,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// Four GpioOut registers at 0x30–0x33 follow, each with eight one-bit OUT fields. Bit
            /// n has mask 1 &lt;&lt; n, so OUT_5 is 0x20 in any of them.
            /// </summary>
            public static readonly GpioOutRegDef GpioOut0007 = new GpioOutRegDef()
            {
                Name = "GPIO_OUT_00_07",
                Address = 0x30,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioOutRegDef GpioOut0815 = new GpioOutRegDef()
            {
                Name = "GPIO_OUT_08_15",
                Address = 0x31,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioOutRegDef Gpioout1623 = new GpioOutRegDef()
            {
                Name = "GPIO_OUT_16_23",
                Address = 0x32,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioOutRegDef GpioOut2421 = new GpioOutRegDef()
            {
                Name = "GPIO_OUT_24_21",
                Address = 0x33,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// The GpioIn registers at 0x38–0x3B mirror the output layout with one-bit IN fields.
            /// Passing a read value to IsSet with IN_3 tests mask 0x08: a value of 0x0A gives true
            /// and 0x04 gives false.
            /// </summary>
            public static readonly GpioInRegDef GpioIn0007 = new GpioInRegDef()
            {
                Name = "GPIO_IN_00_07",
                Address = 0x38,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioInRegDef GpioIn0815 = new GpioInRegDef()
            {
                Name = "GPIO_IN_08_15",
                Address = 0x39,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioInRegDef GpioIn1623 = new GpioInRegDef()
            {
                Name = "GPIO_IN_16_23",
                Address = 0x3A,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly GpioInRegDef GpioIn2431 = new GpioInRegDef()
            {
                Name = "GPIO_IN_24_31",
                Address = 0x3B,
                Width = 8,
                DefaultValue = 0x00
            };
            #endregion

            /// <summary>
            /// MRate at 0x40 is a plain Register with no fields, so the whole byte is handled as
            /// one value.
            /// </summary>
            public static readonly Register MRate = new Register()
            {
                Name = "MRate",
                Address = 0x40,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// M_RUN at 0x41 holds two one-bit fields, SPI_RUN at bit 0 and SPI_READ at bit 4, so a
            /// value with both set is 0x01 | 0x10 = 0x11.
            /// </summary>
            public static readonly MRunRegDef MRun = new MRunRegDef()
            {
                Name = "M_RUN",
                Address = 0x41,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// M_MODE at 0x42 is split by MModeRegDef into seven fields that together cover all
            /// eight bits.
            /// </summary>
            public static readonly MModeRegDef MMode = new MModeRegDef()
            {
                Name = "M_MODE",
                Address = 0x42,
                Width = 8,
                DefaultValue = 0x00
            };

            #region MLATCH
            /// <summary>
            /// Four M_TARGET registers at 0x48–0x4B share the MTargetRegDef layout of eight one-bit
            /// entries.
            /// </summary>
            public static readonly MTargetRegDef MTarget0007 = new MTargetRegDef()
            {
                Name = "M_TARGET_00_07",
                Address = 0x48,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly MTargetRegDef MTarget0815 = new MTargetRegDef()
            {
                Name = "M_TARGET_08_15",
                Address = 0x49,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly MTargetRegDef MTarget1623 = new MTargetRegDef()
            {
                Name = "M_TARGET_16_23",
                Address = 0x4A,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly MTargetRegDef MTarget2431 = new MTargetRegDef()
            {
                Name = "M_TARGET_24_31",
                Address = 0x4B,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// Static field initializers run in textual order, so this array must stay after the
            /// four fields it lists; placed above them, it would capture null references. Index k
            /// holds the register at 0x48 + k, so MTargets[2] is the one at 0x4A, and within it
            /// Targets[i] has mask 1 &lt;&lt; i.
            /// </summary>
            public static readonly MTargetRegDef[] MTargets = new MTargetRegDef[] { 
                SpiMaster.MTarget0007,
                SpiMaster.MTarget0815,
                SpiMaster.MTarget1623,
                SpiMaster.MTarget2431
            };
            #endregion

            public static readonly Register MAsize = new Register()
            {
                Name = "M_ASIZE",
                Address = 0x50,
                Width = 8,
                DefaultValue = 0x00
            };

            #region DSIZE
            /// <summary>
            /// The Name strings give each byte's bit range, with the lowest byte at the lowest
            /// address. A 24-bit size such as 0x012345 splits into 0x45 for 0x54, 0x23 for 0x55 and
            /// 0x01 for 0x56, and the largest value three bytes can hold is 0xFFFFFF (16,777,215).
            /// </summary>
            public static readonly Register MDsize0700 = new Register()
            {
                Name = "M_DSIZE_7_0",
                Address = 0x54,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MDsize1508 = new Register()
            {
                Name = "M_DSIZE_15_8",
                Address = 0x55,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MDsize2316 = new Register()
            {
                Name = "M_DSIZE_23_16",
                Address = 0x56,
                Width = 8,
                DefaultValue = 0x00
            };

            /// <summary>
            /// The S_LENGTH bytes at 0x58–0x5A follow the same low-byte-first naming as the DSIZE
            /// group just above.
            /// </summary>
            public static readonly Register SLength0700 = new Register()
            {
                Name = "S_LENGTH_7_0",
                Address = 0x58,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register SLength1508 = new Register()
            {
                Name = "S_LENGTH_15_8",
                Address = 0x59,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register SLength2316 = new Register()
            {
                Name = "S_LENGTH_23_16",
                Address = 0x5A,
                Width = 8,
                DefaultValue = 0x00
            };
            #endregion

            /// <summary>
            /// I_CYCLES at 0x5C is a single plain byte with no fields.
            /// </summary>
            public static readonly Register ICycles = new Register()
            {
                Name = "I_CYCLES",
                Address = 0x5C,
                Width = 8,
                DefaultValue = 0x00
            };

            #region ADDR DATA
            /// <summary>
            /// Four M_ADDR bytes at 0x60–0x63 and four M_DATA bytes at 0x64–0x67 are plain
            /// Registers with no fields. Only the First to Fourth names order them, so nothing here
            /// fixes how a multi-byte address or data word maps onto them.
            /// </summary>
            public static readonly Register MAddrFirst = new Register()
            {
                Name = "M_ADDR_FIRST",
                Address = 0x60,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MAddrSecond = new Register()
            {
                Name = "M_ADDR_SECOND",
                Address = 0x61,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MAddrThird = new Register()
            {
                Name = "M_ADDR_THIRD",
                Address = 0x62,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MAddrFourth = new Register()
            {
                Name = "M_ADDR_FOURTH",
                Address = 0x63,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MDataFirst = new Register()
            {
                Name = "M_DATA_FIRST",
                Address = 0x64,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MDataSecond = new Register()
            {
                Name = "M_DATA_SECOND",
                Address = 0x65,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MDataThird = new Register()
            {
                Name = "M_DATA_THIRD",
                Address = 0x66,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register MDataFourth = new Register()
            {
                Name = "M_DATA_FOURTH",
                Address = 0x67,
                Width = 8,
                DefaultValue = 0x00
            };
            #endregion

            #region BRAM ADDR
            /// <summary>
            /// BRAM_ADDR is four bytes wide, one more than the DSIZE and S_LENGTH groups. The Name
            /// strings again place bits 7..0 at the lowest address, 0x68, and bits 31..24 at 0x6B.
            /// </summary>
            public static readonly Register BramAddr0700 = new Register()
            {
                Name = "BRAM_ADDR_7_0",
                Address = 0x68,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register BramAddr1508 = new Register()
            {
                Name = "BRAM_ADDR_15_8",
                Address = 0x69,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register BramAddr2316 = new Register()
            {
                Name = "BRAM_ADDR_23_16",
                Address = 0x6A,
                Width = 8,
                DefaultValue = 0x00
            };

            public static readonly Register BramAddr3124 = new Register()
            {
                Name = "BRAM_ADDR_31_24",
                Address = 0x6B,
                Width = 8,
                DefaultValue = 0x00
            };
            #endregion


            #region Custom registers

            /// <summary>
            /// Like every RegDef class here, it builds its BitFields in the constructor. The object
            /// initializer at the use site sets Name, Address, Width and DefaultValue only after
            /// the constructor has run, so the constructor cannot read those values.
            /// </summary>
            public class MEnbRegDef : Register
            {
                public MEnbRegDef()
                {
                    this.SPI_MASTER_ENABLE = new BitField()
                    {
                       Name = "SPI_MASTER_ENABLE",
                       Width = 1,
                       RegOffset = 0,
                       DefaultValue = 0
                    };
                }

                /// <summary>
                /// The private setter keeps the field object from being swapped after construction,
                /// though the BitField's own properties stay settable.
                /// </summary>
                public BitField SPI_MASTER_ENABLE { get; private set; } 
            }

            public class GpioModeRegDef : Register
            {

                /// <summary>
                /// The four MODES values need only two bits, so they never set the upper two bits
                /// of a 4-bit field. A full byte is built by shifting each value by its field's
                /// RegOffset: even OUTPUT (0x1) with odd SPI_CS (0x3) gives 0x1 | (0x3 &lt;&lt; 4)
                /// = 0x31.
                /// </summary>
                public enum MODES
                {
                    INPUT = 0x0,
                    OUTPUT = 0x1,
                    SPI_OE = 0x2,
                    SPI_CS = 0x3
                }

                public GpioModeRegDef()
                {
                   // GPIO_EVEN occupies bits 3..0 (mask 0x0F) and GPIO_ODD bits 7..4 (mask 0xF0),
                   // so the two masks are disjoint and together fill the byte. Both fields are 4
                   // bits wide, so IsSet throws on either of them.
                   this.GPIO_EVEN = new BitField()
                   {
                       Name = "GPIO_EVEN",
                       Width = 4,
                       RegOffset = 0,
                       DefaultValue = 0
                   };

                    this.GPIO_ODD = new BitField()
                    {
                        Name = "GPIO_ODD",
                        Width = 4,
                        RegOffset = 4,
                        DefaultValue = 0
                    };
                }

                public BitField GPIO_EVEN { get; private set; }
                public BitField GPIO_ODD { get; private set; }
        
            }

            /// <summary>
            /// Exposes its eight bits as separate properties rather than an array, so code picks a
            /// bit by name; OUT_n sits at RegOffset n for every n from 0 to 7.
            /// </summary>
            public class GpioOutRegDef : Register
            {
                public GpioOutRegDef()
                {
                   this.OUT_0 = new BitField
                   {
                       Name = "OUT_0",
                       Width = 1,
                       RegOffset = 0,
                       DefaultValue = 0
                   };
                   this.OUT_1 = new BitField
                   {
                       Name = "OUT_1",
                       Width = 1,
                       RegOffset = 1,
                       DefaultValue = 0
                   };
                   this.OUT_2 = new BitField
                   {
                       Name = "OUT_2",
                       Width = 1,
                       RegOffset = 2,
                       DefaultValue = 0
                   };
                   this.OUT_3 = new BitField
                   {
                       Name = "OUT_3",
                       Width = 1,
                       RegOffset = 3,
                       DefaultValue = 0
                   };
                   this.OUT_4 = new BitField
                   {
                       Name = "OUT_4",
                       Width = 1,
                       RegOffset = 4,
                       DefaultValue = 0
                   };
                   this.OUT_5 = new BitField
                   {
                       Name = "OUT_5",
                       Width = 1,
                       RegOffset = 5,
                       DefaultValue = 0
                   };
                   this.OUT_6 = new BitField
                   {
                       Name = "OUT_6",
                       Width = 1,
                       RegOffset = 6,
                       DefaultValue = 0
                   };
                   this.OUT_7 = new BitField
                   {
                       Name = "OUT_7",
                       Width = 1,
                       RegOffset = 7,
                       DefaultValue = 0
                   };
                }

                public BitField OUT_0 { get; private set; }
                public BitField OUT_1 { get; private set; }
                public BitField OUT_2 { get; private set; }
                public BitField OUT_3 { get; private set; }
                public BitField OUT_4 { get; private set; }
                public BitField OUT_5 { get; private set; }
                public BitField OUT_6 { get; private set; }
                public BitField OUT_7 { get; private set; }
            }

            /// <summary>
            /// Same layout as GpioOutRegDef under IN_ names: IN_n sits at RegOffset n with mask 1
            /// &lt;&lt; n, so IN_7 is 0x80.
            /// </summary>
            public class GpioInRegDef : Register
            {
                public GpioInRegDef()
                {
                    this.IN_0 = new BitField
                    {
                        Name = "IN_0",
                        Width = 1,
                        RegOffset = 0,
                        DefaultValue = 0
                    };
                    this.IN_1 = new BitField
                    {
                        Name = "IN_1",
                        Width = 1,
                        RegOffset = 1,
                        DefaultValue = 0
                    };
                    this.IN_2 = new BitField
                    {
                        Name = "IN_2",
                        Width = 1,
                        RegOffset = 2,
                        DefaultValue = 0
                    };
                    this.IN_3 = new BitField
                    {
                        Name = "IN_3",
                        Width = 1,
                        RegOffset = 3,
                        DefaultValue = 0
                    };
                    this.IN_4 = new BitField
                    {
                        Name = "IN_4",
                        Width = 1,
                        RegOffset = 4,
                        DefaultValue = 0
                    };
                    this.IN_5 = new BitField
                    {
                        Name = "IN_5",
                        Width = 1,
                        RegOffset = 5,
                        DefaultValue = 0
                    };
                    this.IN_6 = new BitField
                    {
                        Name = "IN_6",
                        Width = 1,
                        RegOffset = 6,
                        DefaultValue = 0
                    };
                    this.IN_7 = new BitField
                    {
                        Name = "IN_7",
                        Width = 1,
                        RegOffset = 7,
                        DefaultValue = 0
                    };
                }

                public BitField IN_0 { get; private set; }
                public BitField IN_1 { get; private set; }
                public BitField IN_2 { get; private set; }
                public BitField IN_3 { get; private set; }
                public BitField IN_4 { get; private set; }
                public BitField IN_5 { get; private set; }
                public BitField IN_6 { get; private set; }
                public BitField IN_7 { get; private set; }
            }

            public class MRunRegDef : Register
            {
                public MRunRegDef()
                {
                    // SPI_READ is created before SPI_RUN even though it sits higher in the byte;
                    // creation order has no effect, because only RegOffset places a field.
                    this.SPI_READ = new BitField()
                    {
                        Name = "SPI_READ",
                        Width = 1,
                        RegOffset = 4,
                        DefaultValue = 0
                    };

                    this.SPI_RUN = new BitField()
                    {
                        Name = "SPI_RUN",
                        Width = 1,
                        RegOffset = 0,
                        DefaultValue = 0
                    };
                }

                public BitField SPI_READ { get; private set; }
                public BitField SPI_RUN { get; private set; }
            }

            /// <summary>
            /// Field offsets from high to low: CONT_CLK 7 (0x80), MOSI_CTRL 6..5 (0x60),
            /// DIS_AUTOREAD 4 (0x10), CPOL 3 (0x08), CPHA 2 (0x04), THREE_WIRE 1 (0x02) and
            /// RESERVED 0 (0x01). The masks sum to 0xFF with no overlap, so a value can be built by
            /// ORing each field's shifted value.
            /// </summary>
            public class MModeRegDef : Register
            {
                public MModeRegDef()
                {
                    this.CONT_CLK = new BitField()
                    {
                        Name = "CONT_CLK",
                        Width = 1,
                        RegOffset = 7,
                        DefaultValue = 0
                    };

                    // MOSI_CTRL is the only two-bit field here, and it uses MosiCtrlBitDef so that
                    // its allowed values travel with it. Those values must be shifted left by 5
                    // before ORing, so Tristate 0x3 becomes 0x60. Because it is 2 bits wide, IsSet
                    // throws on it.
                    this.MOSI_CTRL = new MosiCtrlBitDef()
                    {
                        Name = "MOSI_CTRL",
                        Width = 2,
                        RegOffset = 5,
                        DefaultValue = 0
                    };

                    this.DIS_AUTOREAD = new BitField()
                    {
                        Name = "DIS_AUTOREAD",
                        Width = 1,
                        RegOffset = 4,
                        DefaultValue = 0
                    };

                    this.CPOL = new BitField()
                    {
                        Name = "CPOL",
                        Width = 1,
                        RegOffset = 3,
                        DefaultValue = 0
                    };

                    this.CPHA = new BitField()
                    {
                        Name = "CPHA",
                        Width = 1,
                        RegOffset = 2,
                        DefaultValue = 0
                    };

                    this.THREE_WIRE = new BitField()
                    {
                        Name = "THREE_WIRE",
                        Width = 1,
                        RegOffset = 1,
                        DefaultValue = 0
                    };

                    // RESERVED is defined as a field at bit 0 so that the seven fields account for
                    // every bit of the byte; like the rest, it defaults to 0.
                    this.RESERVED = new BitField()
                    {
                        Name = "RESERVED",
                        Width = 1,
                        RegOffset = 0,
                        DefaultValue = 0
                    };
                }

                public BitField CONT_CLK { get; private set; }
                public MosiCtrlBitDef MOSI_CTRL { get; private set; }
                public BitField DIS_AUTOREAD { get; private set; }
                public BitField CPOL { get; private set; }
                public BitField CPHA { get; private set; }
                public BitField THREE_WIRE { get; private set; }
                public BitField RESERVED { get; private set; }
            }

            /// <summary>
            /// Adds named values for the two-bit MOSI_CTRL field; all four, 0x0 to 0x3, fit within
            /// a Width of 2. The values are unshifted, so the field's RegOffset still has to be
            /// applied.
            /// </summary>
            public class MosiCtrlBitDef : BitField
            {
                /// <summary>
                /// Each instance sets the same four values in its constructor, and the private
                /// setters keep them from being changed from outside afterwards.
                /// </summary>
                public MosiCtrlBitDef()
                {
                    this.ForceZero = 0x0;
                    this.OutputLastRdWr = 0x1;
                    this.Undefined = 0x2;
                    this.Tristate = 0x3;
                }

                public byte ForceZero { get; private set;}
                public byte OutputLastRdWr { get; private set; }
                public byte Undefined { get; private set; }
                public byte Tristate { get; private set; }
            }

            /// <summary>
            /// Unlike the GPIO classes, it keeps its eight one-bit fields in an array, so a target
            /// number can index them directly.
            /// </summary>
            public class MTargetRegDef : Register
            {
                public MTargetRegDef()
                {
                    // Targets[i] has RegOffset i, so the array index equals the bit position and
                    // Targets[i].Mask is 1 << i; for example, Targets[6].Mask is 0x40. Reordering
                    // the entries would break that match.
                    this.Targets = new BitField[]
                    {
                        new BitField()
                        {
                           Name = "TARGET_0",
                           Width = 1,
                           RegOffset = 0,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_1",
                           Width = 1,
                           RegOffset = 1,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_2",
                           Width = 1,
                           RegOffset = 2,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_3",
                           Width = 1,
                           RegOffset = 3,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_4",
                           Width = 1,
                           RegOffset = 4,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_5",
                           Width = 1,
                           RegOffset = 5,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_6",
                           Width = 1,
                           RegOffset = 6,
                           DefaultValue = 0
                        },
                        new BitField()
                        {
                           Name = "TARGET_7",
                           Width = 1,
                           RegOffset = 7,
                           DefaultValue = 0
                        }
                    };
                }

                /// <summary>
                /// The constructor fixes the array's length at eight. The private setter stops the
                /// array from being replaced, but its elements can still be reassigned.
                /// </summary>
                public BitField[] Targets { get; private set; }
            }
            #endregion
        }

        /// <summary>
        /// Plain data holder used by every register definition; it does no I/O. All four properties
        /// have public setters, so the values given in the initializers hold only as long as no
        /// code reassigns them.
        /// </summary>
        internal class Register
        {
            public string Name { get; set; }
            /// <summary>
            /// The values used here range from 0x00 to 0xFF; bank bases such as SpiMasterFmc1 are
            /// kept as separate constants and are not stored in Address.
            /// </summary>
            public int Address { get; set; }
            public int Width { get; set; }
            public int DefaultValue { get; set; }
        }

        /// <summary>
        /// Locates a sub-field inside an 8-bit register by its lowest bit (RegOffset) and its width
        /// in bits.
        /// </summary>
        internal class BitField
        {
            public string Name { get; set; }
            public int Width { get; set; }
            public int RegOffset { get; set; }
            public int DefaultValue { get; set; }
            /// <summary>
            /// Forms Width low ones, then shifts them up by RegOffset: Width 2 at RegOffset 5 gives
            /// 3 &lt;&lt; 5 = 0x60, and Width 8 at 0 gives 0xFF. The shift runs on an int, and the
            /// outer byte cast drops any bits above bit 7, so Width 4 at RegOffset 6 gives 0x3C0,
            /// truncated to 0xC0. Width 0 gives 0. The mask is computed on every read, so it
            /// follows later changes to Width or RegOffset.
            /// </summary>
            public byte Mask { get { return (byte)((byte)((1 << Width) - 1) << RegOffset); } }
        }
    }


    /// <summary>
    /// Holds helpers that apply BitField masks to register values read elsewhere.
    /// </summary>
    internal static class HsdacFpgaRegisterMapExtension
    {
        /// <summary>
        /// Tests whether a one-bit field is set in regVal. regVal is a uint, so a 32-bit value can
        /// be passed, but the byte mask only examines its low eight bits.
        /// </summary>
        internal static bool IsSet(this HsdacFpgaRegisterMap.BitField regMap, uint regVal)
        {
            // Any width other than 1, including 0, throws ArgumentException before any bit is
            // tested; MOSI_CTRL (Width 2) and the 4-bit GPIO mode fields all hit this.
            if (regMap.Width != 1)
                throw new ArgumentException($"The BitField {regMap.Name} is {regMap.Width} bits wide. Can only test BitFields that are 1 bit wide.");

            // The byte mask widens to uint, and only the masked bit decides the result: CPHA (mask
            // 0x04) with regVal 0x0C gives 0x04 == 0x04, which is true, and with 0x08 it gives 0,
            // which is false.
            return (regMap.Mask & regVal) == regMap.Mask;
        }
    }
}
