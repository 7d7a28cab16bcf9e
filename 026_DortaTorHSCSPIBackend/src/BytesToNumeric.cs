/*
 * Folds a byte sequence into an unsigned 32-bit number, with the first byte as the most
 * significant; empty input yields 0.
 */
using System.Collections.Generic;

namespace DortaTor.HSC.SPI.Backend
{
    public static class BytesToNumeric
    {
        public static uint BigEndianArrayToUInt32(IEnumerable<byte> ba)
        {
            uint v = 0;
            foreach(byte b in ba) {
                // Each new byte pushes the earlier ones left, so {0x12, 0x34} gives 0x1234; past
                // four bytes, the earliest ones drop off.
                v = v << 8;
                v |= b;
            }
            return v;
        }
    }
}
