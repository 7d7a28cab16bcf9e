/*
 * Receive SerDes: its masks are in the low nibble of CSR_3 and its counter is at RX_CNTR3. The
 * transmit side uses the high nibble of the same register.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxSerDesController : SerDesController
    {
        public RxSerDesController(Ads7FpgaRegIo regIo)
        {
            this.regIo = regIo;

            this.CsrAddress = (uint)FPGARegisterMap.FMC_JESD204.CSR_3.Address;

            RSTDONE_HI_STKY = 0x08;
            RSTDONE_LO_STKY = 0x04;
            RSTDONE = 0x02;
            QPLL = 0x01;

            CntrAddress = (uint)FPGARegisterMap.FMC_JESD204.RX_CNTR3.Address;
        }
    }
}
