/*
 * Receive mode controller: its base gets a paged accessor on RX_PAGE, and Direction is set to
 * "Rx".
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxJesd204ModeController : Jesd204ModeController
    {
        public RxJesd204ModeController(Ads7FpgaRegIo regIo) : 
            base(regIo, new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address))
        {
            direction = "Rx";
        }
    }
}
