/*
 * Describes one evaluation board to the EvalBoardDevice base: no external SYSREF, the automatic
 * PLL selection option shown but initially off. When ConfigureJESDLanes is called, it writes an
 * identity lane map and its own polarity pattern into the JESD204 transmit lanes of the device
 * passed in.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public class EvalBoardDevice_ADEXR : EvalBoardDevice
    {
        private IHardwareDevice ixnebexDevice;
        public EvalBoardDevice_ADEXR(IHardwareDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public override bool SupportsExternalSysref => false;

        /// <summary>
        /// Enables the auto PLL select option, while IntialAutoPllSelect below keeps it off at
        /// start.
        /// </summary>
        public override bool EnableAutoPllSelectOption => true;

        public override bool IntialAutoPllSelect => false;

        public override void ConfigureJESDLanes()
        {
            JESD204Core jesdCore = this.ixnebexDevice.Jesd204Core;
            // Unlike the other boards, every Tx lane index carries the same logical lane number, 0
            // through 7.
            jesdCore.Tx.Lanes[0].LogicalLane = 0;
            jesdCore.Tx.Lanes[1].LogicalLane = 1;
            jesdCore.Tx.Lanes[2].LogicalLane = 2;
            jesdCore.Tx.Lanes[3].LogicalLane = 3;
            jesdCore.Tx.Lanes[4].LogicalLane = 4;
            jesdCore.Tx.Lanes[5].LogicalLane = 5;
            jesdCore.Tx.Lanes[6].LogicalLane = 6;
            jesdCore.Tx.Lanes[7].LogicalLane = 7;

            jesdCore.Tx.Lanes[0].InvertPolarity = false;
            // Only lanes 1 and 3 are inverted; every other lane, including 4–7, stays at normal
            // polarity.
            jesdCore.Tx.Lanes[1].InvertPolarity = true;
            jesdCore.Tx.Lanes[2].InvertPolarity = false;
            jesdCore.Tx.Lanes[3].InvertPolarity = true;
            jesdCore.Tx.Lanes[4].InvertPolarity = false;
            jesdCore.Tx.Lanes[5].InvertPolarity = false;
            jesdCore.Tx.Lanes[6].InvertPolarity = false;
            jesdCore.Tx.Lanes[7].InvertPolarity = false;
        }
    }
}
