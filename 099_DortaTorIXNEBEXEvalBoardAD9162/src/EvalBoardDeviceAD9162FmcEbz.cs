using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Encapsulate features of the AD9162-FMC-EBZ evaluation board
    /// </summary>
    public class EvalBoardDeviceAD9162FmcEbz : EvalBoardDevice
    {
        /// <summary>
        /// Gets a value indicating whether [supports external sysref].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports external sysref]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsExternalSysref => false;

        /// <summary>
        /// Configure mapping between logical and physical lanes of JESD204b core.
        /// This eval board takes the lanes out of order.  Utilize the maping capability
        /// in the JESD204Core to account for this.
        /// </summary>
        /// <param name="jesd204Core">The JESD204b core used for configuration.</param>
        public override void ConfigureJESDLanes(IJESD204Core jesd204Core)
        {
            // This is the same lane table as the ADF4355 variant. The two classes differ only in
            // SupportsExternalSysref.
            jesd204Core.Tx.Lanes[0].LaneNumber = 0;
            jesd204Core.Tx.Lanes[1].LaneNumber = 1;
            jesd204Core.Tx.Lanes[2].LaneNumber = 2;
            jesd204Core.Tx.Lanes[3].LaneNumber = 3;
            jesd204Core.Tx.Lanes[4].LaneNumber = 5;
            jesd204Core.Tx.Lanes[5].LaneNumber = 7;
            jesd204Core.Tx.Lanes[6].LaneNumber = 6;
            jesd204Core.Tx.Lanes[7].LaneNumber = 4;

            // Logical lanes 4 to 7 are inverted. The values are set explicitly on each call, so
            // they override whatever the core held before.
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
