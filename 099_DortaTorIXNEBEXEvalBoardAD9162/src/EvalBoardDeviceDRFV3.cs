using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Encapsulate features of the DRF3-L0030 evaluation board.
    /// </summary>
    public class EvalBoardDeviceDRFV3 : EvalBoardDevice
    {
        /// <summary>
        /// Gets a value indicating whether [supports external sysref].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports external sysref]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsExternalSysref => false;

        /// <summary>
        /// Gets a value indicating whether the autoPLLselect option should appear in the GUI.
        /// Default behavior is to display this option.
        /// </summary>
        /// <value>
        /// <c>true</c> if the option should be shown; otherwise, <c>false</c>.
        /// </value>
        public override bool EnableAutoPllSelectOption => true;

        /// <summary>
        /// Gets a value indicating whether the default setting for the autoPLLselect option should be true.
        /// </summary>
        /// <value>
        /// <c>true</c> if the default setting should be true; otherwise, <c>false</c>.
        /// </value>
        public override bool IntialAutoPllSelect => false;

        /// <summary>
        /// Configure mapping between logical and physical lanes of JESD204b core.
        /// This eval board takes the lanes out of order.  Utilize the maping capability
        /// in the JESD204Core to account for this.
        /// </summary>
        /// <param name="jesd204Core">The JESD204b core used for configuration.</param>
        public override void ConfigureJESDLanes(IJESD204Core jesd204Core)
        {
            // Physical lanes are swapped in pairs, 0 with 1 and 2 with 3. Logical lanes 4 to 7 go
            // to 4, 6, 7, 5. The result is still a full permutation of 0 to 7.
            jesd204Core.Tx.Lanes[0].LaneNumber = 1;
            jesd204Core.Tx.Lanes[1].LaneNumber = 0;
            jesd204Core.Tx.Lanes[2].LaneNumber = 3;
            jesd204Core.Tx.Lanes[3].LaneNumber = 2;
            jesd204Core.Tx.Lanes[4].LaneNumber = 4;
            jesd204Core.Tx.Lanes[5].LaneNumber = 6;
            jesd204Core.Tx.Lanes[6].LaneNumber = 7;
            jesd204Core.Tx.Lanes[7].LaneNumber = 5;

            // As on the other boards, logical lanes 4 to 7 are inverted. Their physical positions
            // here, however, differ from the 5, 7, 6, 4 order used by the AD9162-family boards.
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
