/*
 * Base class for PLL controllers. Derived classes fill the protected address and bit-mask fields,
 * and the shared members here read the control/status byte at CsrAddress and test or change those
 * bits. Reset and SetRefClk are read-modify-write operations on that byte. GetInputFreq reads a
 * separate 32-bit counter at CntrAddress. IsSelectedTx and IsSelectedRx are left to the derived
 * class.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public abstract class PllController
    {
        protected IAds7FpgaRegIo regIo;
        protected uint CsrAddress;          // CSR register 
        protected int RESET;
        protected int LOCK_HI_STKY;
        protected int LOCK_LO_STKY;
        protected int LOCK;
        protected int REFLOST_HI_STKY;
        protected int REFLOST_LO_STKY;
        protected int REFLOST;
        protected int REF1;
        protected uint CntrAddress;

        public void Reset()
        {
            int csr = regIo.ReadRegister(CsrAddress);
            // Reset ORs the RESET bit into the byte and writes it back; nothing in this class
            // clears that bit again.
            csr = csr | RESET;
            regIo.WriteRegister(CsrAddress, (byte)csr);
        }

        public void SetRefClk(RefClk refClk)
        {
            int csr = regIo.ReadRegister(CsrAddress);
            // RefClk0 clears REF1, and any other RefClk value sets it. GetRefClk reads the same
            // bit back.
            csr = refClk == RefClk.RefClk0 ? csr & ~REF1 : csr | REF1;
            regIo.WriteRegister(CsrAddress, (byte)csr);
        }

        public RefClk GetRefClk()
        {
            int csr = regIo.ReadRegister(CsrAddress);
            return (csr & REF1) != 0 ? RefClk.RefClk1 : RefClk.RefClk0;
        }

        public double GetInputFreq()
        {
            uint control;
            double frequency;

            control = regIo.ReadRegister32(CntrAddress);
            // An all-ones counter value reads as 0.0. Otherwise the count is multiplied by 10; for
            // example, 20,000,000 gives 200,000,000.0.
            if (control != 0xFFFFFFFF)
                frequency = control * 10.0;
            else
                frequency = 0.0;
            return frequency;
        }

        public double MaxInputFreq { get; protected set; }
        public bool SuppportsDrpRegsiters { get; protected set; }

        public string Name { get; protected set; }

        public bool IsLocked { get { return (regIo.ReadRegister(CsrAddress) & LOCK) != 0; } }
        public bool IsLockedHiSticky { get { return (regIo.ReadRegister(CsrAddress) & LOCK_HI_STKY) != 0; } }
        public bool IsLockedLoSticky { get { return (regIo.ReadRegister(CsrAddress) & LOCK_LO_STKY) != 0; } }
        public bool IsRefLost { get { return (regIo.ReadRegister(CsrAddress) & REFLOST) != 0; } }
        public bool IsRefLostHiSticky { get { return (regIo.ReadRegister(CsrAddress) & REFLOST_HI_STKY) != 0; } }
        public bool IsRefLostLoSticky { get { return (regIo.ReadRegister(CsrAddress) & REFLOST_LO_STKY) != 0; } }
        /// <summary>
        /// One register read feeds every flag, so the flags agree with each other. Each separate
        /// Is… property does its own read, so several of them together can come from different
        /// moments.
        /// </summary>
        public PllControlStatusSnapshot GetStatusSnapshot()
        {
            PllControlStatusSnapshot s = new PllControlStatusSnapshot();
            byte status = regIo.ReadRegister(CsrAddress);
            s.IsLock = (status & LOCK) != 0;
            s.IsLockHiStky = (status & LOCK_HI_STKY) != 0;
            s.IsLockLoStky = (status & LOCK_LO_STKY) != 0;
            s.IsRefLostHiStky = (status & REFLOST_HI_STKY) != 0;
            s.IsRefLostLoStky = (status & REFLOST_LO_STKY) != 0;
            // This is the masked bit itself (0 or the REF1 mask), not a 0/1 index. IsRefLost,
            // IsSelectedTx and IsSelectedRx are left unset.
            s.RefSource = (status & REF1);
            return s;
        }

        public abstract bool IsSelectedTx { get; }

        public abstract bool IsSelectedRx { get; }
    }
}
