/*
 * Reads and writes the mode bits of the Tx or Rx JESD204 core through a paged register accessor
 * chosen at construction. Every setter reads the register, changes only its own bit or bits, and
 * writes the byte back, so settings made through separate properties accumulate. REG_MODE holds
 * the subclass in bits 4–5 and single flags at 0x40, 0x08, 0x04, 0x02 and 0x01. CSR_6 holds SYSREF
 * sourcing at 0x01 and SYNC sourcing at 0x10. Every access is a live register read or write;
 * nothing is cached.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class Jesd204ModeController : IJesd204ModeController
    {
        private ControllerDirection direction;
        private IAds7FpgaRegIo jesdRegIo;
        private Ads7FpgaPagedRegIo jesdPagedRegIo;

        public Jesd204ModeController(ControllerDirection direction, IAds7FpgaRegIo jesdRegIo)
        {
            this.direction = direction;
            this.jesdRegIo = jesdRegIo;

            // The direction picks which register page every later access goes through.
            switch (direction)
            {
                case ControllerDirection.Tx:
                    jesdPagedRegIo = new Ads7FpgaPagedRegIo(this.jesdRegIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
                    break;
                case ControllerDirection.Rx:
                    jesdPagedRegIo = new Ads7FpgaPagedRegIo(this.jesdRegIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address);
                    break;
            }
        }

        public SubclassMode Subclass
        {
            get
            {
                // The subclass is bits 4–5 of REG_MODE. For example, 0x25 & 0x30 = 0x20, and
                // shifting right by 4 gives 2, so Two. A field value of 3 throws.
                byte subclass = (byte)((jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x30) >> 4);
                if (subclass == 0)
                    return SubclassMode.Zero;
                else if (subclass == 1)
                    return SubclassMode.One;
                else if (subclass == 2)
                    return SubclassMode.Two;
                else
                    throw new ArgumentOutOfRangeException("Unknown subclass: " + subclass);
            }

            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // 0xCF clears bits 4–5 and keeps the other mode flags. Each case then ORs in its
                // subclass code. For example, 0x7F with One becomes 0x4F | 0x10 = 0x5F. An
                // unlisted value throws before anything is written.
                reg = (byte)(reg & 0xCF);
                switch(value)
                {
                    case SubclassMode.Zero:
                        reg = (byte)((reg & 0xCF) | 0x00);
                        break;
                    case SubclassMode.One:
                        reg = (byte) ((reg & 0xCF) | 0x10);
                        break;
                    case SubclassMode.Two:
                        reg = (byte) ((reg & 0xCF) | 0x20);
                        break;
                    default:
                        throw new ArgumentException("Invalid Subclass");
                }

                // The whole byte goes back, so the flags read at the start of the setter are
                // preserved.
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }

        public bool EnableSysRefSourcing
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address) & 0x1) != 0;
            }

            set
            {
                // Read-modify-write on bit 0x01 only. For example, 0x13 set to false becomes 0x12,
                // leaving SYNC sourcing at 0x10 untouched.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                if (value)
                    reg = (byte)(reg | 0x01);
                else
                    reg = (byte)(reg & ~0x01);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address, reg);
            }
        }

        public bool EnableSyncSourcing
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address) & 0x10) != 0;
            }

            set
            {
                // Same pattern as SYSREF sourcing, but on bit 0x10 of the same CSR_6 byte.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                if (value)
                    reg = (byte)(reg | 0x10);
                else
                    reg = (byte)(reg & ~0x10);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address, reg);
            }
        }

        public bool RequireSysrefToGainSync
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x40) != 0;
            }

            set
            {
                // Bit 0x40 of REG_MODE, next to the subclass field, which the subclass setter
                // keeps intact.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg = (byte)(reg | 0x40);
                else
                    reg = (byte)(reg & ~0x40);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }

        public bool ConfigChecksumSelection
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x08) != 0;
            }

            set
            {
                // Bit 0x08 of REG_MODE. Each flag setter touches one bit, so these setters can be
                // called in any order.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg = (byte)(reg | 0x08);
                else
                    reg = (byte)(reg & ~0x08);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }

        public bool SysrefAlways
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x04) != 0;
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg = (byte)(reg | 0x04);
                else
                    reg = (byte)(reg & ~0x04);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }

        public bool SupportLaneSync
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x02) != 0;
            }

            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg = (byte)(reg | 0x02);
                else
                    reg = (byte)(reg & ~0x02);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }

        public bool DisableErrorReporting
        {
            get
            {
                return (jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x01) != 0;
            }

            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // Bit 0x01 of REG_MODE. Setting it true ORs in the bit and setting it false masks
                // it out with ~0x01.
                if (value)
                    reg = (byte)(reg | 0x01);
                else
                    reg = (byte)(reg & ~0x01);
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }

        /// <summary>
        /// The body is empty, so calling Reset changes no register.
        /// </summary>
        public void Reset()
        {
        }

        public ControllerDirection Direction { get { return direction; } }
    }
}
