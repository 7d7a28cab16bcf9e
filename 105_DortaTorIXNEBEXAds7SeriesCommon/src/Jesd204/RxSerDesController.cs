/*
 * Receive SerDes controller that uses the low nibble of CSR_3 for status flags and RX_CNTR3 for
 * its counter.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxSerDesController : SerDesController
    {
        public RxSerDesController(Ads7FpgaRegIo regIo)
            : base()
        {
            this.regIo = regIo;
            this.CsrAddress = FPGARegisterMap.FMC_JESD204.CSR_3.Address;
            // Bits 3 to 0 are reserved for receive; the transmit controller uses 0x80 to 0x10 of
            // the same CSR_3 byte.
            this.RSTDONE_HI_STKY = 0x08;
            this.RSTDONE_LO_STKY = 0x04;
            this.RSTDONE = 0x02;
            this.QPLL = 0x01;
            this.CntrAddress = FPGARegisterMap.FMC_JESD204.RX_CNTR3.Address;
        }
    }
}
