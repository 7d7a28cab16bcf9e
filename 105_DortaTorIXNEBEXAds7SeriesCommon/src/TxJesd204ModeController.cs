/*
 * Transmit mode controller: its base gets a paged accessor on TX_PAGE, and Direction is set to
 * "Tx".
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class TxJesd204ModeController : Jesd204ModeController
    {
        public TxJesd204ModeController(Ads7FpgaRegIo regIo) : 
            base(regIo, new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.TX_PAGE.Address))
        {
            direction = "Tx";
        }
    }
}
