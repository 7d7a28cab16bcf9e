/*
 * Transmit signal map whose Reset routes SYNC0 to port 1, SYNC1 to port 2 and SYSREF to port 0, so
 * all three registered signals are rewritten.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class TxSignalLocationMapController : SignalLocationMapController
    {
        public TxSignalLocationMapController(Ads7FpgaRegIo regIo)
            : base(regIo, new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address))
        {
        }

        public override void Reset()
        {
            this.SetSignalMapping("SYNC0", 1);
            this.SetSignalMapping("SYNC1", 2);
            this.SetSignalMapping("SYSREF", 0);
        }
    }
}
