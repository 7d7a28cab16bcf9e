/*
 * Chooses the chip-select polarity: active low (0) or active high (1).
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiChipSelectPolarity
    {
        ActiveLow,
        ActiveHigh
    }
}
