/*
 * Chooses the byte order: least significant first (0) or most significant first (1).
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiByteFirst
    {
        Lsb,
        Msb
    }
}
