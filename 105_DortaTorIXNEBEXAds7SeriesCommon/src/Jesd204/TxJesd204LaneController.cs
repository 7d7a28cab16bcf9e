/*
 * Transmit lane: its mux register is TXMUX_0 plus the logical lane, so lane 2 uses TXMUX_0 + 2.
 * The polarity register is shared, and the physical lane starts equal to the logical lane.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class TxJesd204LaneController : Jesd204LaneController
    {
        public TxJesd204LaneController(Ads7FpgaRegIo regIo, uint logicalLaneNum)
            : base(regIo, logicalLaneNum)
        {
            this.muxRegister = FPGARegisterMap.FMC_JESD204.TXMUX_0.Address + logicalLaneNum;
            this.polarityRegister = FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address;
            this.direction = "Tx";
            this.PhysicalLaneNum = logicalLaneNum;
        }
    }
}
