/*
 * Exposes the JESD204 parameters as properties backed directly by FPGA registers, so each get or
 * set is one register access. The count fields (MFrames, L, F, K, N, Np, M, S) are stored minus
 * one: setters subtract 1 and getters add 1. DId, BId, CS and CF are stored as given, and
 * Scrambling and HD are stored as 0 or 1. MFrames goes through the unpaged accessor, while all the
 * others use the Tx or Rx page chosen at construction. SetJesd204Params writes all fifteen values,
 * and GetJesd204Params reads them back into a detached Jesd204Params.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class Jesd204ParamsController : IJesd204Params
    {
        private ControllerDirection direction;
        private IAds7FpgaRegIo jesdRegIo;
        private Ads7FpgaPagedRegIo jesdPagedRegIo;

        public Jesd204ParamsController(ControllerDirection direction, IAds7FpgaRegIo jesdRegIo)
        {
            this.direction = direction;
            this.jesdRegIo = jesdRegIo;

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

        public SubclassMode SubClass
        {
            // Bits 4–5 of REG_MODE are cast straight to SubclassMode, with no check for the value
            // 3, unlike the mode controller's getter.
            get { return (SubclassMode)((jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address) & 0x30) >> 4); }

            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // Clearing bits 4–5 first keeps the other mode flags. Zero writes the cleared byte
                // as it is.
                reg = (byte)(reg & 0xCF);
                switch (value)
                {
                    case SubclassMode.Zero:
                        jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
                        break;
                    case SubclassMode.One:
                        // The shift binds tighter than |, so this is reg | ((int)value << 4),
                        // which places the subclass code in bits 4–5.
                        jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(reg | (int)value << 4));
                        break;
                    case SubclassMode.Two:
                        jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(reg | (int)value << 4));
                        break;
                    default:
                        throw new ArgumentException("Invalid Subclass");
                }
            }
        }
        public byte MFrames
        {
            // This uses the unpaged accessor, so the same register serves Tx and Rx. The count is
            // stored minus one: setting 4 writes 3, and reading 3 returns 4. Setting 0 writes
            // (byte)(0 - 1) = 255, and reading 255 gives (byte)256 = 0, so the round trip still
            // holds.
            get { return (byte)(jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MFRM.Address) + 1); }
            set { jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MFRM.Address, (byte)(value - 1)); }
        }

        public byte L
        {
            // L is stored minus one, so the values 1 to 8 that the validator allows become 0 to 7
            // in the register.
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_L.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_L.Address, (byte)(value - 1)); }
        }

        public byte F
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_F.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_F.Address, (byte)(value - 1)); }
        }

        public byte K
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_K.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_K.Address, (byte)(value - 1)); }
        }

        public bool Scrambling
        {
            // Any nonzero register value reads as true. The setter writes only 1 or 0.
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_SCR.Address) == 0 ? false : true; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_SCR.Address, (byte)(value == true ? 1 : 0)); }
        }

        public byte N
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_N.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_N.Address, (byte)(value - 1)); }
        }

        public byte Np
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_Np.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_Np.Address, (byte)(value - 1)); }
        }

        public byte DId
        {
            // DId, BId, CS and CF have no offset; the byte is written and read unchanged.
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_DID.Address); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_DID.Address, value); }
        }

        public byte BId
        {
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_BID.Address); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_BID.Address, value); }
        }

        public byte M
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_M.Address) + 1); }
            // The value 0 wraps to 255 on write, the same as the other minus-one fields.
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_M.Address, (byte)(value -1)); }
        }

        public byte CS
        {
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_CS.Address); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_CS.Address, value); }
        }

        public byte S
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_S.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_S.Address, (byte)(value - 1)); }
        }

        public bool HD
        {
            // The same 0 or 1 encoding as Scrambling.
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_HD.Address) == 0 ? false : true; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_HD.Address, (byte)(value == true ? 1 : 0)); }
        }

        public byte CF
        {
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_CF.Address); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_CF.Address, value); }
        }

        public ControllerDirection Direction { get { return direction; } }

        public void SetJesd204Params(IJesd204Params jesd204Params)
        {
            // The fields are written one at a time in this order, so a failure partway through
            // leaves the earlier registers already changed.
            SubClass = jesd204Params.SubClass;
            MFrames = jesd204Params.MFrames;
            L = jesd204Params.L;
            F = jesd204Params.F;
            K = jesd204Params.K;
            Scrambling = jesd204Params.Scrambling;
            N = jesd204Params.N;
            Np = jesd204Params.Np;
            DId = jesd204Params.DId;
            BId = jesd204Params.BId;
            M = jesd204Params.M;
            CS = jesd204Params.CS;
            S = jesd204Params.S;
            HD = jesd204Params.HD;
            CF = jesd204Params.CF;
        }

        public IJesd204Params GetJesd204Params()
        {
            // Each initializer entry is a separate register read, fifteen in all.
            Jesd204Params j = new Jesd204Params
            {
                SubClass = SubClass,
                MFrames = MFrames,
                L = L,
                F = F,
                K = K,
                Scrambling = Scrambling,
                N = N,
                Np = Np,
                DId = DId,
                BId = BId,
                M = M,
                CS = CS,
                S = S,
                HD = HD,
                CF = CF
            };
            return j;
        }
    }
}
