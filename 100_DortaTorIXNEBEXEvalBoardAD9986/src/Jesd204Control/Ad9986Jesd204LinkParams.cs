/*
 * Maps one JESD204 link's parameters onto bit fields of FPGA registers, reading or writing through
 * the register I/O on every property access, so the object caches nothing. Some parameters use a
 * separate register per link, 1317 for link 0 and 1318 for link 1. The others share one register,
 * with link 1's field 8 bits above link 0's. Most counts are stored as one less than their value,
 * so the getters add one and the setters subtract it.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.IoExtensions;
using DortaTor.HsxEvalPack.Jesd204Lib;
using DortaTor.HsxEvalPack.Jesd204HwCtrl;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Jesd204Control
{
    internal class Ad9986Jesd204LinkParams : IJesd204LinkParams
    {
        private IFpgaRegisterIo fpgaRegIo;
        /// <summary>
        /// Any value other than 0 selects link 1's registers and bit positions.
        /// </summary>
        private int linkNumber;
        
        public Ad9986Jesd204LinkParams(IFpgaRegisterIo fpgaRegIo, int linkNumber)
        {
            this.fpgaRegIo = fpgaRegIo;
            this.linkNumber = linkNumber;
        }

        public uint RegisterBaseAddress { get; set; }

        /// <summary>
        /// BId, DId, MFrames and E have no register mapping here; both their getters and their
        /// setters throw NotSupportedException.
        /// </summary>
        public uint BId
        {
            get
            {
                throw new System.NotSupportedException();
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// CF takes bits 0 to 4 of the per-link register and is stored as given, without the
        /// minus-one offset.
        /// </summary>
        public uint CF
        {
            get
            {
                return fpgaRegIo.ReadBitField(linkNumber == 0 ? 1317u : 1318u, 0, 5);
            }

            set
            {
                fpgaRegIo.ChangeBitField(linkNumber == 0 ? 1317u : 1318u, value, 0, 5);
            }
        }

        /// <summary>
        /// CS is two bits from bit 6, so it holds 0 to 3, again stored as given.
        /// </summary>
        public uint CS
        {
            get
            {
                return fpgaRegIo.ReadBitField(linkNumber == 0 ? 1317u : 1318u, 6, 2);
            }

            set
            {
                fpgaRegIo.ChangeBitField(linkNumber == 0 ? 1317u : 1318u, value, 6, 2);
            }
        }

        public uint DId
        {
            get
            {
                throw new System.NotSupportedException();
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// F shares register 1315 with the other link: link 0 uses the byte from bit 0 and link 1
        /// the byte from bit 8. For example, F = 2 is stored as 1 and read back as 1 + 1 = 2.
        /// </summary>
        public uint F
        {
            get
            {
                return fpgaRegIo.ReadBitField(1315u, linkNumber == 0 ? 0 : 8, 8) + 1;
            }

            set
            {
                // For 0, the uint subtraction wraps to the maximum value before the field write,
                // so every minus-one setter here needs a value of at least 1.
                fpgaRegIo.ChangeBitField(1315u, value - 1, linkNumber == 0 ? 0 : 8, 8);
            }
        }

        /// <summary>
        /// HD is the single bit 8 of the per-link register; true is written as 1 and only a read of
        /// 1 gives true.
        /// </summary>
        public bool HD
        {
            get
            {
                return fpgaRegIo.ReadBitField(linkNumber == 0 ? 1317u : 1318u, 8, 1) == 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(linkNumber == 0 ? 1317u : 1318u, value ? 1u : 0, 8, 1);
            }
        }

        /// <summary>
        /// K is stored minus one in register 1316, at bit 0 for link 0 and bit 8 for link 1.
        /// </summary>
        public uint K
        {
            get
            {
                return fpgaRegIo.ReadBitField(1316u, linkNumber == 0 ? 0 : 8, 5) + 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(1316u, value - 1, linkNumber == 0 ? 0 : 8, 8);
            }
        }

        /// <summary>
        /// L is stored minus one in a five-bit field of register 1312, so 1 to 32 fit; for example,
        /// L = 4 is written as 3.
        /// </summary>
        public uint L
        {
            get
            {
                return fpgaRegIo.ReadBitField(1312u, linkNumber == 0 ? 0 : 8, 5) + 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(1312u, value - 1, linkNumber == 0 ? 0 : 8, 5);
            }
        }

        /// <summary>
        /// M uses a full eight-bit field of register 1314, so values 1 to 256 fit.
        /// </summary>
        public uint M
        {
            get
            {
                return fpgaRegIo.ReadBitField(1314u, linkNumber == 0 ? 0 : 8, 8) + 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(1314u, value - 1, linkNumber == 0 ? 0 : 8, 8);
            }
        }

        public uint MFrames
        {
            get
            {
                throw new System.NotSupportedException();
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// N occupies five bits from bit 9 of the per-link register, holding 1 to 32.
        /// </summary>
        public uint N
        {
            get
            {
                return fpgaRegIo.ReadBitField(linkNumber == 0 ? 1317u : 1318u, 9, 5) + 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(linkNumber == 0 ? 1317u : 1318u, value - 1, 9, 5);
            }
        }

        /// <summary>
        /// Np's field in register 1313 starts at bit 3 for link 0 and bit 11 for link 1, keeping
        /// the same 8-bit spacing between links.
        /// </summary>
        public uint Np
        {
            get
            {
                return fpgaRegIo.ReadBitField(1313u, linkNumber == 0 ? 3 : 11, 5) + 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(1313u, value - 1, linkNumber == 0 ? 3 : 11, 5);
            }
        }

        /// <summary>
        /// S occupies five bits from bit 19 of the per-link register, holding 1 to 32.
        /// </summary>
        public uint S
        {
            get
            {
                return fpgaRegIo.ReadBitField(linkNumber == 0 ? 1317u : 1318u, 19, 5) + 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(linkNumber == 0 ? 1317u : 1318u, value - 1, 19, 5);
            }
        }

        /// <summary>
        /// Scrambling is bit 7 for link 0 and bit 15 for link 1 of register 1312, above each link's
        /// five-bit L field.
        /// </summary>
        public bool Scrambling
        {
            get
            {
                return fpgaRegIo.ReadBitField(1312u, linkNumber == 0 ? 7 : 15, 1) == 1;
            }

            set
            {
                fpgaRegIo.ChangeBitField(1312u, value ? 1u : 0, linkNumber == 0 ? 7 : 15, 1);
            }
        }

        public uint E
        {
            get
            {
                throw new System.NotSupportedException();
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
