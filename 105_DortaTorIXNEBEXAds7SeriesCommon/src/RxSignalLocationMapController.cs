/*
 * Receive signal map on RX_PAGE: Reset routes SYNC0 to location 1 and SYSREF to location 0.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxSignalLocationMapController : SignalLocationMapController
    {
        public RxSignalLocationMapController(Ads7FpgaRegIo regIo) : 
            base(regIo, new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address))
        {
        }

        public override void Reset()
        {
            SetSignalMapping("SYNC0", 1);
            SetSignalMapping("SYSREF", 0);
        }
    }
}
