/*
 * Receive mode controller bound to the RX register page, with direction set to "Rx".
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxJesd204ModeController : Jesd204ModeController
    {
        public RxJesd204ModeController(Ads7FpgaRegIo regIo)
            : base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address))
        {
            this.direction = "Rx";
        }
    }
}
