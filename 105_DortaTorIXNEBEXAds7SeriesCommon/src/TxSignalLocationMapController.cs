/*
 * Transmit signal map on TX_PAGE: Reset routes SYNC0 to location 1, SYNC1 to location 2 and SYSREF
 * to location 0, one more sync signal than the receive map.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class TxSignalLocationMapController : SignalLocationMapController
    {
        public TxSignalLocationMapController(Ads7FpgaRegIo regIo) : 
            base(regIo, new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.TX_PAGE.Address))
        {
        }

        public override void Reset()
        {
            SetSignalMapping("SYNC0", 1);
            SetSignalMapping("SYNC1", 2);
            SetSignalMapping("SYSREF", 0);
        }
    }
}
