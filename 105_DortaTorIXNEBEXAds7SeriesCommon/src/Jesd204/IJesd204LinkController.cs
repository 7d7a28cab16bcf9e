/*
 * Extends IController with read-only link state: a sync state, an enabled flag, a framer index and
 * a mutable List of active lanes.
 */
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public interface IJesd204LinkController : IController
    {
        SyncState SyncState { get; }
        bool IsEnabled { get; }
        int FramerIndex { get; }

        List<IJESD204CoreLane> ActiveLanes { get; }
    }
}
