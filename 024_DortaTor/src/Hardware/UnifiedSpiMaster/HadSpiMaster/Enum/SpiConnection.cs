/*
 * Wiring as bit 0x80: clear means four-wire, set means three-wire.
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiConnection
    {
        FourWire = 0x00,
        ThreeWire = 0x80
    }
}
