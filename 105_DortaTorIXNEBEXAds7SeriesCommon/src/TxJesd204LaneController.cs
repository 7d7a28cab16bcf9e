/*
 * Transmit lane: each lane's mux register is TXMUX_0 plus the lane number, so lane 3 uses TXMUX_0
 * + 3. All lanes share REG_TXPOL.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class TxJesd204LaneController : Jesd204LaneController
    {
        public TxJesd204LaneController(Ads7FpgaRegIo regIo, uint logicalLaneNum) : 
            base(regIo, logicalLaneNum)
        {
            muxRegister = FPGARegisterMap.FMC_JESD204.TXMUX_0.Address + logicalLaneNum;
            polarityRegister = FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address;
            direction = "Tx";
            this.PhysicalLaneNum = logicalLaneNum;
        }
    }
}
