/*
 * Interface state as bit 0x100: set means Enable, clear means Disable.
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiInterfaceState
    {
        Disable = 0x00,
        Enable = 0x100,
    }
}
