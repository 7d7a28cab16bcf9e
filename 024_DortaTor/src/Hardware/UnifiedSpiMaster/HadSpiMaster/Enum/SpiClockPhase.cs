/*
 * Clock phase as bit 0x20: clear means LeadingEdge, set means TrailingEdge.
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiClockPhase
    {
        LeadingEdge = 0x00,
        TrailingEdge = 0x20
    }
}
