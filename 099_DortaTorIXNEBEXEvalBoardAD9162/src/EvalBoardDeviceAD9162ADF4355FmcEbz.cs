using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Encapsulate features of the AD9162-FMC-EBZ evaluation board
    /// </summary>
    public class EvalBoardDeviceAD9162ADF4355FmcEbz : EvalBoardDevice
    {
        /// <summary>
        /// Gets a value indicating whether [supports external sysref].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports external sysref]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsExternalSysref => true;

        /// <summary>
        /// Configure mapping between logical and physical lanes of JESD204b core.
        /// This eval board takes the lanes out of order.  Utilize the maping capability
        /// in the JESD204Core to account for this.
        /// </summary>
        /// <param name="jesd204Core">The JESD204b core used for configuration.</param>
        public override void ConfigureJESDLanes(IJESD204Core jesd204Core)
        {
            // Logical lanes 0 to 3 pass straight through, and logical lanes 4 to 7 go to physical
            // lanes 5, 7, 6, 4. This is the same table the AD9166, DRFV1 and AD9162FmcEbz boards
            // use, so an edit here is not applied to them.
            jesd204Core.Tx.Lanes[0].LaneNumber = 0;
            jesd204Core.Tx.Lanes[1].LaneNumber = 1;
            jesd204Core.Tx.Lanes[2].LaneNumber = 2;
            jesd204Core.Tx.Lanes[3].LaneNumber = 3;
            jesd204Core.Tx.Lanes[4].LaneNumber = 5;
            jesd204Core.Tx.Lanes[5].LaneNumber = 7;
            jesd204Core.Tx.Lanes[6].LaneNumber = 6;
            jesd204Core.Tx.Lanes[7].LaneNumber = 4;

            // Every logical lane from index 4 upward is inverted, matching the group that is
            // remapped above.
            jesd204Core.Tx.Lanes[0].IsInverted = false;
            jesd204Core.Tx.Lanes[1].IsInverted = false;
            jesd204Core.Tx.Lanes[2].IsInverted = false;
            jesd204Core.Tx.Lanes[3].IsInverted = false;
            jesd204Core.Tx.Lanes[4].IsInverted = true;
            jesd204Core.Tx.Lanes[5].IsInverted = true;
            jesd204Core.Tx.Lanes[6].IsInverted = true;
            jesd204Core.Tx.Lanes[7].IsInverted = true;
        }
    }
}
