/*
 * Describes one evaluation board to the EvalBoardDevice base: no external SYSREF, auto PLL
 * selection offered but initially off. When ConfigureJESDLanes runs, it writes the same lane map
 * and polarity pattern as the FMC_EBZ boards into the JESD204 transmit lanes of the device given
 * to the constructor.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public class EvalBoardDevice_DRFV1 : EvalBoardDevice
    {
        private IHardwareDevice ixnebexDevice;
        public EvalBoardDevice_DRFV1(IHardwareDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public override bool SupportsExternalSysref => false;

        public override bool EnableAutoPllSelectOption => true;

        /// <summary>
        /// Starting value for the auto PLL select option that EnableAutoPllSelectOption makes
        /// available.
        /// </summary>
        public override bool IntialAutoPllSelect => false;

        public override void ConfigureJESDLanes()
        {
            JESD204Core jesdCore = this.ixnebexDevice.Jesd204Core;
            // Indices 0–3 pass through; 4–7 take 5, 7, 6, 4, so each logical lane is used once,
            // and Tx.Lanes needs at least eight entries.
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
            // Inversion covers lanes 4–7 only.
            jesdCore.Tx.Lanes[4].InvertPolarity = true;
            jesdCore.Tx.Lanes[5].InvertPolarity = true;
            jesdCore.Tx.Lanes[6].InvertPolarity = true;
            jesdCore.Tx.Lanes[7].InvertPolarity = true;
        }
    }
}
