using System;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Enum for MSB (Big endian) and LSB (Little endian) representation
    /// </summary>
    public enum ProtocolByteOrder
    {
        /// <summary>
        /// Legacy packs the bits in order but swaps the byte order of the whole datagram.
        /// </summary>
        LittleEndian,

        BigEndian,

        /// <summary>
        /// Oddball little-endian representation where bits are packed in the correct order but the whole datagram is endian-swapped
        /// </summary>
        Legacy
    }
}
