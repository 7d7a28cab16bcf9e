/*
 * Wraps a lane controller as a generic JESD204 lane and forwards polarity and lane mapping to it;
 * the creator assigns the index.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    public class Ads7SeriesJesd204Lane : JESD204Lane
    {
        IJesd204LaneController jesd204LaneController;

        public Ads7SeriesJesd204Lane(IJesd204LaneController jesd204LaneController, int index) : base(index)
        {
            this.jesd204LaneController = jesd204LaneController;
        }

        public override bool InvertPolarity
        {
            get
            {
                return jesd204LaneController.IsInverted;
            }

            set
            {
                jesd204LaneController.IsInverted = value;
            }
        }

        /// <summary>
        /// Reads and writes the controller's physical lane number through int and uint casts, so a
        /// negative value wraps to a large unsigned number.
        /// </summary>
        public override int LogicalLane
        {
            get
            {
                return (int)jesd204LaneController.PhysicalLaneNum;
            }

            set
            {
                jesd204LaneController.PhysicalLaneNum = (uint)value;
            }
        }
    }
}
