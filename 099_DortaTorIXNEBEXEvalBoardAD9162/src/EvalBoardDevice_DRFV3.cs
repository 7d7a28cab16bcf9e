/*
 * Describes one evaluation board to the EvalBoardDevice base: no external SYSREF, auto PLL
 * selection offered but initially off. When ConfigureJESDLanes runs, it writes a lane map that
 * differs from the other boards, with polarity inverted on the upper four lanes, into the JESD204
 * transmit lanes of the device given to the constructor.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public class EvalBoardDevice_DRFV3 : EvalBoardDevice
    {
        private IHardwareDevice ixnebexDevice;
        public EvalBoardDevice_DRFV3(IHardwareDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public override bool SupportsExternalSysref => false;

        public override bool EnableAutoPllSelectOption => true;

        public override bool IntialAutoPllSelect => false;

        public override void ConfigureJESDLanes()
        {
            JESD204Core jesdCore = this.ixnebexDevice.Jesd204Core;
            // Lanes 0/1 and 2/3 swap logical numbers, and 4–7 take 4, 6, 7, 5; the result is still
            // a permutation of 0–7.
            jesdCore.Tx.Lanes[0].LogicalLane = 1;
            jesdCore.Tx.Lanes[1].LogicalLane = 0;
            jesdCore.Tx.Lanes[2].LogicalLane = 3;
            jesdCore.Tx.Lanes[3].LogicalLane = 2;
            jesdCore.Tx.Lanes[4].LogicalLane = 4;
            jesdCore.Tx.Lanes[5].LogicalLane = 6;
            jesdCore.Tx.Lanes[6].LogicalLane = 7;
            jesdCore.Tx.Lanes[7].LogicalLane = 5;

            jesdCore.Tx.Lanes[0].InvertPolarity = false;
            jesdCore.Tx.Lanes[1].InvertPolarity = false;
            jesdCore.Tx.Lanes[2].InvertPolarity = false;
            jesdCore.Tx.Lanes[3].InvertPolarity = false;
            // Lanes 4–7 are inverted and 0–3 keep normal polarity.
            jesdCore.Tx.Lanes[4].InvertPolarity = true;
            jesdCore.Tx.Lanes[5].InvertPolarity = true;
            jesdCore.Tx.Lanes[6].InvertPolarity = true;
            jesdCore.Tx.Lanes[7].InvertPolarity = true;
        }
    }
}
