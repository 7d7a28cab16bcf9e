using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    /// <summary>
    /// Encapsulate features of the DRF-L0010 and DRF4-L0010 evaluation boards.
    /// </summary>
    public class EvalBoardDeviceDRFV1 : EvalBoardDevice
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
            // The mapping is the same as the AD9162-family boards: 0 to 3 unchanged, then 4 to 7
            // go to 5, 7, 6, 4.
            jesd204Core.Tx.Lanes[0].LaneNumber = 0;
            jesd204Core.Tx.Lanes[1].LaneNumber = 1;
            jesd204Core.Tx.Lanes[2].LaneNumber = 2;
            jesd204Core.Tx.Lanes[3].LaneNumber = 3;
            jesd204Core.Tx.Lanes[4].LaneNumber = 5;
            jesd204Core.Tx.Lanes[5].LaneNumber = 7;
            jesd204Core.Tx.Lanes[6].LaneNumber = 6;
            jesd204Core.Tx.Lanes[7].LaneNumber = 4;

            // The inversion pattern is the same as the AD9162-family boards: logical lanes 4 to 7
            // are inverted.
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
