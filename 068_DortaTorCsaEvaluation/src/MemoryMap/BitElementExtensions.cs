/*
 * Bit-level helpers for IBitElement, built on the bit operations in DortaTor.Csa.Numerics.
 * Overloads with a DeviceDataLevel read that level through GetData. The others work on the current
 * Data value. Setters are read-modify-write: they read Data, change the requested bits, and assign
 * the whole value back through the Data setter.
 */
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public static class BitElementExtensions
    {
        public static bool IsDataEqualTo(this IBitElement element, DeviceDataLevel level)
        {
            // True when the current value equals the value stored at the given level.
            return element.Data.Equals(element.GetData(level));
        }

        public static bool IsDataEqualTo(this IBitElement element, DeviceDataLevel level, int bitPosition)
        {
            // Compares a single bit only, so the other bits may differ.
            return element.Data.IsBitSet(bitPosition) == element.GetData(level).IsBitSet(bitPosition);
        }

        public static BigInteger GetDataBit(this IBitElement element, DeviceDataLevel level, int bitPosition)
        {
            return element.GetData(level).GetBit(bitPosition);
        }

        public static BigInteger GetDataBits(this IBitElement element, DeviceDataLevel level, int highBitPosition, int lowBitPosition)
        {
            return element.GetData(level).GetBits(highBitPosition, lowBitPosition);
        }

        public static BigInteger GetDataBit(this IBitElement element, int bitPosition)
        {
            return element.Data.GetBit(bitPosition);
        }

        public static BigInteger GetDataBits(this IBitElement element, int highBitPosition, int lowBitPosition)
        {
            return element.Data.GetBits(highBitPosition, lowBitPosition);
        }

        public static void SetDataBit(this IBitElement element, int bitPosition, BigInteger bitValue)
        {
            // The Data getter and setter are two separate accesses, so each is access-checked on
            // its own. Any change notification comes from the setter.
            element.Data = element.Data.SetBit(bitPosition, bitValue);
        }

        public static void SetDataBits(this IBitElement element, int highBitPosition, int lowBitPosition, BigInteger bitValue)
        {
            element.Data = element.Data.SetBits(highBitPosition, lowBitPosition, bitValue);
        }

        public static void InvertDataBit(this IBitElement element, int bitPosition)
        {
            element.Data = element.Data.InvertBit(bitPosition);
        }

        public static void InvertDataBits(this IBitElement element, int highBitPosition, int lowBitPosition)
        {
            element.Data = element.Data.InvertBits(highBitPosition, lowBitPosition);
        }

        public static void AssertDataBits(this IBitElement element, int highBitPosition, int lowBitPosition)
        {
            // Uses the library's AssertBits on the selected range of the current value and writes
            // the result back.
            element.Data = element.Data.AssertBits(highBitPosition, lowBitPosition);
        }

        public static void ClearDataBits(this IBitElement element, int highBitPosition, int lowBitPosition)
        {
            element.Data = element.Data.ClearBits(highBitPosition, lowBitPosition);
        }

        public static bool IsDataRangeEqualTo(this IBitElement element, BigInteger compared, int highBitPosition, int lowBitPosition)
        {
            // Compares the range against compared through IsRangeEqualTo on the current value;
            // stored levels are not consulted.
            return element.Data.IsRangeEqualTo(compared, highBitPosition, lowBitPosition);
        }
    }
}
