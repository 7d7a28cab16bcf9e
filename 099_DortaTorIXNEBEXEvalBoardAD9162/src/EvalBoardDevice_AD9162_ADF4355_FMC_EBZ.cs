/*
 * Describes one evaluation board to the shared EvalBoardDevice base. It reports that an external
 * SYSREF is supported. When ConfigureJESDLanes is called, it writes a fixed logical-lane map and
 * polarity setting into the eight transmit lanes of the JESD204 core on the device given to the
 * constructor.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public class EvalBoardDevice_AD9162_ADF4355_FMC_EBZ : EvalBoardDevice
    {
        /// <summary>
        /// Kept only for ConfigureJESDLanes; a null device is not rejected here and fails only when
        /// lanes are configured.
        /// </summary>
        private IHardwareDevice ixnebexDevice;
        public EvalBoardDevice_AD9162_ADF4355_FMC_EBZ(IHardwareDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public override bool SupportsExternalSysref => true;

        public override void ConfigureJESDLanes()
        {
            JESD204Core jesdCore = this.ixnebexDevice.Jesd204Core;
            // Indices 0–3 pass straight through and 4–7 take 5, 7, 6, 4, so each logical lane 0–7
            // appears once; Tx.Lanes must hold at least eight entries.
            jesdCore.Tx.Lanes[0].LogicalLane = 0;
            jesdCore.Tx.Lanes[1].LogicalLane = 1;
            jesdCore.Tx.Lanes[2].LogicalLane = 2;
            jesdCore.Tx.Lanes[3].LogicalLane = 3;
            jesdCore.Tx.Lanes[4].LogicalLane = 5;
            jesdCore.Tx.Lanes[5].LogicalLane = 7;
            jesdCore.Tx.Lanes[6].LogicalLane = 6;
            jesdCore.Tx.Lanes[7].LogicalLane = 4;

            jesdCore.Tx.Lanes[0].InvertPolarity = false;
            jesdCore.Tx.Lanes[1].InvertPolarity = false;
            jesdCore.Tx.Lanes[2].InvertPolarity = false;
            jesdCore.Tx.Lanes[3].InvertPolarity = false;
            // Only the upper four lanes (4–7) are inverted, matching the group whose logical order
            // is permuted.
            jesdCore.Tx.Lanes[4].InvertPolarity = true;
            jesdCore.Tx.Lanes[5].InvertPolarity = true;
            jesdCore.Tx.Lanes[6].InvertPolarity = true;
            jesdCore.Tx.Lanes[7].InvertPolarity = true;
        }
    }
}
