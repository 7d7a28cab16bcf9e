/*
 * Transmit SerDes: its masks are in the high nibble of CSR_3 and its counter is at TX_CNTR3. The
 * receive side uses the low nibble of the same register.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class TxSerDesController : SerDesController
    {
        public TxSerDesController(Ads7FpgaRegIo regIo)
        {
            this.regIo = regIo;

            this.CsrAddress = (uint)FPGARegisterMap.FMC_JESD204.CSR_3.Address;

            CntrAddress = (uint)FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address;

            RSTDONE_HI_STKY = 0x80;
            RSTDONE_LO_STKY = 0x40;
            RSTDONE = 0x20;
            QPLL = 0x10;
        }
    }
}
