/*
 * Clock polarity as bit 0x10: clear means Low, set means High.
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiClockPolarity
    {
        Low = 0x00,
        High = 0x10,
    }
}
