/*
 * Describes a JESD204 framer by its sync state, enable flag, index and the lanes it is currently
 * using.
 */
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Interfaces
{
    public interface IJESD204CoreFramer
    {
        SyncState SyncState { get; }
        bool IsEnabled { get; }
        int FramerIndex { get; }       
        List<IJESD204CoreLane> ActiveLanes { get; }
    }
}
