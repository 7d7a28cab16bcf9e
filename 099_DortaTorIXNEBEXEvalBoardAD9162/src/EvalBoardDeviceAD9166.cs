using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Encapsulate features of the AD9166 evaluation board
    /// </summary>
    public class EvalBoardDeviceAD9166 : EvalBoardDevice
    {
        /// <summary>
        /// Gets a value indicating whether [supports external sysref].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports external sysref]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsExternalSysref => true;

        /// <summary>
        /// Gets a value indicating whether the default setting for the autoPLLselect option should be true.
        /// </summary>
        /// <value>
        /// <c>true</c> if the default setting should be true; otherwise, <c>false</c>.
        /// </value>
        public override bool IntialAutoPllSelect => false;

        /// <summary>
        /// Gets the number of milliseconds between GUI updates.
        /// </summary>
        /// <value>
        /// The number of milliseconds between GUI updates.
        /// </value>
        public override int RefreshInterval => 1000;

        /// <summary>
        /// Configure mapping between logical and physical lanes of JESD204b core.
        /// This eval board takes the lanes out of order.  Utilize the maping capability
        /// in the JESD204Core to account for this.
        /// </summary>
        /// <param name="jesd204Core">The JESD204b core used for configuration.</param>
        public override void ConfigureJESDLanes(IJESD204Core jesd204Core)
        {
            // Tx.Lanes index is the logical lane and LaneNumber the physical lane it is routed to.
            // Logical lanes 4 to 7 go to physical 5, 7, 6, 4, so all eight physical lanes 0 to 7
            // are used exactly once. Changing one value means swapping it with another to keep
            // that one-to-one mapping.
            jesd204Core.Tx.Lanes[0].LaneNumber = 0;
            jesd204Core.Tx.Lanes[1].LaneNumber = 1;
            jesd204Core.Tx.Lanes[2].LaneNumber = 2;
            jesd204Core.Tx.Lanes[3].LaneNumber = 3;
            jesd204Core.Tx.Lanes[4].LaneNumber = 5;
            jesd204Core.Tx.Lanes[5].LaneNumber = 7;
            jesd204Core.Tx.Lanes[6].LaneNumber = 6;
            jesd204Core.Tx.Lanes[7].LaneNumber = 4;

            // Polarity is set per logical lane index, not per physical lane. Logical lanes 4 to 7
            // are inverted, the same group that is reordered above, so a change to the lane order
            // usually needs a matching change to these flags.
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
