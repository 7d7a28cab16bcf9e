/*
 * Receive JESD204 parameter controller bound to the RX register page, with direction "Rx".
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxJesd204ParamsController : Jesd204ParamsController
    {
        public RxJesd204ParamsController(Ads7FpgaRegIo regIo) : 
            base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address))
        {
            this.direction = "Rx";
        }
    }
}
