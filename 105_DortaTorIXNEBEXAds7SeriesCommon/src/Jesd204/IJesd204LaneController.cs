/*
 * Lane controller contract with a fixed logical lane number, a settable physical lane, a polarity
 * inversion flag and a read-only direction.
 */
using System;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204LaneController : IController
    {
        UInt32 LogicalLaneNum { get; }
        UInt32 PhysicalLaneNum { get; set; }
        bool IsInverted { get; set; }
        ControllerDirection Direction { get; }
    }

}
