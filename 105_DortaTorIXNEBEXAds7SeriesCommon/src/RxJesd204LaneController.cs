/*
 * Receive lane: each logical lane has its own mux register at RXMUX_0 plus the lane number, so
 * lane 3 uses RXMUX_0 + 3. All lanes share REG_RXPOL.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxJesd204LaneController : Jesd204LaneController
    {
        public RxJesd204LaneController(Ads7FpgaRegIo regIo, uint logicalLaneNum) :
            base(regIo, logicalLaneNum)
        {
            muxRegister = FPGARegisterMap.FMC_JESD204.RXMUX_0.Address + logicalLaneNum;
            polarityRegister = FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address;
            direction = "Rx";

            this.PhysicalLaneNum = logicalLaneNum;
        }
    }
}
