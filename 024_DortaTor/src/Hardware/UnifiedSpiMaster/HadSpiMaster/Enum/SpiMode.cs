/*
 * Buffer (0) or Fifo (1) mode; these are plain values, not single bits like its siblings.
 */
using System;

namespace Hardware.UnifiedSpiMaster.HadSpiMaster.Enum
{
    internal enum SpiMode
    {
        Buffer = 0,
        Fifo = 1
    }
}
