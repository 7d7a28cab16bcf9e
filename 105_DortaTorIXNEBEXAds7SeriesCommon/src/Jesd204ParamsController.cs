/*
 * Reads and writes one direction's JESD204 link parameters, with one FPGA register for each field.
 * Each property does its own register access at the moment it is read or set. MFrames goes through
 * the plain accessor, and every other field goes through the paged accessor that the Rx or Tx
 * subclass supplies. Most counts are stored minus one, so callers see natural values while the
 * register holds zero-based ones. SetJesd204Params pushes a whole parameter object one field at a
 * time, and GetJesd204Params builds a new object by reading every field back.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public abstract class Jesd204ParamsController : IJesd204Params
    {
        public Jesd204ParamsController(Ads7FpgaRegIo jesdRegIo, Ads7FpgaPagedRegIo jesdPagedRegIo)
        {
            this.jesdRegIo = jesdRegIo;
            this.jesdPagedRegIo = jesdPagedRegIo;
        }

        public byte SubClass
        {
            get
            {
                // SubClass sits in bits 4..5 of REG_MODE. For example, 0x25 reads as (0x25 & 0x30)
                // >> 4 = 2. A raw 3 in those bits reads back as 3 even though the setter only
                // accepts 0..2.
                byte mode = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                return (byte)((mode & 0x30) >> 4);
            }
            set
            {
                byte mode = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // This is a read-modify-write, so the other REG_MODE bits are kept. Masking with
                // 0xcf clears bits 4 and 5, so 0x35 becomes 0x05, and setting SubClass 1 then
                // writes 0x15.
                mode &= 0xcf;

                switch (value)
                {
                    case 0:
                        jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, mode);
                        break;
                    case 1:
                        jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(mode | 0x10));
                        break;
                    case 2:
                        jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, (byte)(mode | 0x20));
                        break;
                    // Values above 2 throw before anything is written, so REG_MODE is left
                    // unchanged.
                    default:
                        throw new ArgumentException("Invalid Subclass");
                }
            }
        }

        public byte MFrames
        {
            // MFrames uses the plain accessor, not the paged one. It is stored minus one, so a
            // register value of 31 reads as 32.
            get { return (byte)(jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MFRM.Address) + 1); }
            set { jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MFRM.Address, (byte)(value-1)); }
        }

        public byte L
        {
            // The offset is one in each direction: L = 4 writes 3. A value of 0 wraps to 0xFF in
            // the default unchecked context and reads back as 0 again.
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
            // Any nonzero register value reads as true. The setter writes exactly 1 or 0.
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_SCR.Address) != 0; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_SCR.Address, value ? (byte)1 : (byte)0); }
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
            // DId, BId, CS and CF are stored exactly as given, with no minus-one offset.
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_DID.Address); ; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_DID.Address, value); }
        }

        public byte BId
        {
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_BID.Address); ; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_BID.Address, value); }
        }

        public byte M
        {
            get { return (byte)(jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_M.Address) + 1); }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_M.Address, (byte)(value - 1)); }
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
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_HD.Address) != 0; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_HD.Address, value ? (byte)1 : (byte)0); }
        }

        public byte CF
        {
            get { return jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_CF.Address); ; }
            set { jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_CF.Address, value); }
        }
        
        /// <summary>
        /// There is no cross-field validation here; callers validate first. SubClass is written
        /// first, so an invalid subclass throws before any other register changes. An exception
        /// from a later write leaves the earlier registers already written.
        /// </summary>
        public void SetJesd204Params(IJesd204Params jesd204Params)
        {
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

        /// <summary>
        /// Every field is a fresh hardware read, so the result reflects the registers at call time,
        /// with counts decoded back to natural values.
        /// </summary>
        public Jesd204Params GetJesd204Params()
        {
            Jesd204Params rVal;

            rVal = new Jesd204Params()
            {
                SubClass = this.SubClass,
                MFrames = this.MFrames,
                L = this.L,
                F = this.F,
                K = this.K,
                Scrambling = this.Scrambling,
                N = this.N,
                Np = this.Np,
                DId = this.DId,
                BId = this.BId,
                M = this.M,
                CS = this.CS,
                S = this.S,
                HD = this.HD,
                CF = this.CF
            };

            return rVal;
        }

        /// <summary>
        /// This stays null unless a subclass assigns direction. The Rx and Tx parameter controllers
        /// set it to "Rx" and "Tx".
        /// </summary>
        public string Direction
        {
            get { return direction; }
        }

        protected string direction;

        Ads7FpgaRegIo jesdRegIo { get; set; }
        Ads7FpgaPagedRegIo jesdPagedRegIo { get; set; }
    }
}
