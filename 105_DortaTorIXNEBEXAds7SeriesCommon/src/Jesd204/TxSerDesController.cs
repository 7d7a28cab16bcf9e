/*
 * Transmit SerDes controller that uses the high nibble of CSR_3 for status flags, the same
 * register the receive side uses in its low nibble, and TX_CNTR3 for its counter.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class TxSerDesController : SerDesController
    {
        public TxSerDesController(Ads7FpgaRegIo regIo)
            : base()
        {
            this.regIo = regIo;
            this.CsrAddress = FPGARegisterMap.FMC_JESD204.CSR_3.Address;
            this.RSTDONE_HI_STKY = 0x80;
            this.RSTDONE_LO_STKY = 0x40;
            this.RSTDONE = 0x20;
            this.QPLL = 0x10;
            this.CntrAddress = FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address;
        }
    }
}
