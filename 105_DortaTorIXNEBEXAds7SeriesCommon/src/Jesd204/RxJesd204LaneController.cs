/*
 * Receive lane: its mux register is RXMUX_0 plus the logical lane, so lane 3 uses RXMUX_0 + 3.
 * Every lane shares one polarity register, and the physical lane starts equal to the logical lane.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class RxJesd204LaneController : Jesd204LaneController
    {
        public RxJesd204LaneController(Ads7FpgaRegIo regIo, uint logicalLaneNum)
            : base(regIo, logicalLaneNum)
        {
            this.muxRegister = FPGARegisterMap.FMC_JESD204.RXMUX_0.Address + logicalLaneNum;
            this.polarityRegister = FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address;
            this.direction = "Rx";
            this.PhysicalLaneNum = logicalLaneNum;
        }
    }
}
