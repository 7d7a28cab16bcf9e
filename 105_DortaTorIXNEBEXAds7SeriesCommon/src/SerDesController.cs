/*
 * Shared control of one transceiver side. The subclass supplies the register accessor, the CSR and
 * counter addresses, and the bit masks. These methods then select the PLL through the QPLL bit,
 * convert the counter reading into a frequency, and issue a reset.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public abstract class SerDesController
    {
        public enum PllSelect { QPll, CPll };

        public void SetPllSelect(PllSelect pll)
        {
            int val = regIo.ReadRegister((uint)CsrAddress);
            // The QPLL bit is set for QPll and cleared for CPll. The read-modify-write keeps the
            // other CSR bits, including the other direction's nibble.
            val = (pll == PllSelect.QPll) ? (val | QPLL) : (val & ~QPLL);
            regIo.WriteRegister((uint)CsrAddress, (byte)val);
        }

        public PllSelect GetPllSelect()
        {
            int val = regIo.ReadRegister((uint)CsrAddress);
            if ((val & QPLL) == 0)
            {
                return PllSelect.CPll;
            }
            else
            {
                return PllSelect.QPll;
            }
        }

        public double GetTranceiverFreq()
        {
            double freq;
            uint div = regIo.ReadRegister32(CntrAddress);
            // An all-ones counter reading gives 0. Any other value is multiplied by 10, so
            // 15625000 becomes 156250000.
            if (div != 0xffffffff)
            {
                freq = div * 10;
            }
            else
            {
                freq = 0;
            }

            return freq;
        }

        public void Reset()
        {
            // Both subclasses write 0xaa to the same SERDES register, whatever their direction.
            regIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.SERDES.Address, 0xaa);
        }

        protected Ads7FpgaRegIo regIo;
        protected uint CsrAddress;
        protected int RSTDONE_HI_STKY;
        protected int RSTDONE_LO_STKY;
        protected int RSTDONE;
        protected int QPLL;

        protected uint CntrAddress;
    }
}
