/*
 * Transmit JESD204 parameter controller bound to the TX register page, with direction "Tx".
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class TxJesd204ParamsController : Jesd204ParamsController
    {
        public TxJesd204ParamsController(Ads7FpgaRegIo regIo) :  
            base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address))
        {
            this.direction = "Tx";
        }
    }
}
