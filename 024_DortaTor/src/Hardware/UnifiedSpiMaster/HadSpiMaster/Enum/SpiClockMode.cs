/*
 * Clock mode as bit 0x40: clear means Continuous, set means Burst; its sibling enums use separate
 * single bits.
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiClockMode
    {
        Continuous = 0x00,
        Burst = 0x40,
    }
}
