/*
 * Receive signal map whose Reset routes SYNC0 to port 1 and SYSREF to port 0, and leaves SYNC1 as
 * it is.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxSignalLocationMapController : SignalLocationMapController
    {
        public RxSignalLocationMapController(Ads7FpgaRegIo regIo)
            : base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address))
        {
        }

        public override void Reset()
        {
            this.SetSignalMapping("SYNC0", 1);
            this.SetSignalMapping("SYSREF", 0);
        }
    }
}
