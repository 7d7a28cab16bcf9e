/*
 * Receive parameter controller: the inherited fields are paged through RX_PAGE, and Direction is
 * "Rx".
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxJesd204ParamsController : Jesd204ParamsController
    {
        public RxJesd204ParamsController(Ads7FpgaRegIo regIo) :
            base(regIo, new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address))
        {
            direction = "Rx";
        }
    }
}
