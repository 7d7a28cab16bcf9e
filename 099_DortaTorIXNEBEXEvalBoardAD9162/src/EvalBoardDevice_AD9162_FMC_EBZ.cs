/*
 * Describes one evaluation board to the EvalBoardDevice base, reporting no external SYSREF
 * support. When ConfigureJESDLanes is called, it writes the same eight-lane transmit map and
 * polarity pattern as the ADF4355 variant into the JESD204 core of the device given to the
 * constructor.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public class EvalBoardDevice_AD9162_FMC_EBZ : EvalBoardDevice
    {
        private IHardwareDevice ixnebexDevice;
        /// <summary>
        /// The device is stored without a null check, so a missing device surfaces only inside
        /// ConfigureJESDLanes.
        /// </summary>
        public EvalBoardDevice_AD9162_FMC_EBZ(IHardwareDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public override bool SupportsExternalSysref => false;

        public override void ConfigureJESDLanes()
        {
            JESD204Core jesdCore = this.ixnebexDevice.Jesd204Core;
            // Every call rewrites all eight lanes, so calling again restores the same state; lanes
            // 4–7 map to 5, 7, 6, 4.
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
            // Lanes 4–7 are inverted and 0–3 keep normal polarity.
            jesdCore.Tx.Lanes[4].InvertPolarity = true;
            jesdCore.Tx.Lanes[5].InvertPolarity = true;
            jesdCore.Tx.Lanes[6].InvertPolarity = true;
            jesdCore.Tx.Lanes[7].InvertPolarity = true;
        }
    }
}
