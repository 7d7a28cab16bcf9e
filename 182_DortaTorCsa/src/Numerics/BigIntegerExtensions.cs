/*
 * Bit-field helpers for BigInteger: each reads, writes, flips, sets or clears one bit or an
 * inclusive run of bits and returns a new value, because BigInteger is immutable. Range methods
 * take an inclusive highPosition and lowPosition and build a mask of width high − low + 1 as
 * 2^width − 1. For example, high 4 and low 2 give width 3 and mask 7 (binary 111). If high is less
 * than low − 1, the width is negative and BigInteger.Pow throws. Shifts and masks on a negative
 * value act on its infinite two's-complement form.
 */
namespace DortaTor.Csa.Numerics
{
    using System.Numerics;

    public static class BigIntegerExtensions
    {
        #region Public Methods and Operators

        public static BigInteger GetBit(this BigInteger original, int position)
        {
            // In C#, >> binds tighter than &, so the value is shifted first and then masked to its
            // lowest bit, giving 0 or 1.
            return original >> position & BigInteger.One;
        }

        public static BigInteger GetBits(this BigInteger original, int highPosition, int lowPosition)
        {
            // For 54 (binary 110110) with high 4 and low 2: 54 >> 2 is 13 (1101), and 13 & 7 is 5
            // (101).
            return (original >> lowPosition) & (BigInteger.Pow(2, highPosition - lowPosition + 1) - 1);
        }

        public static BigInteger GetBits(this BigInteger original, BigInteger bitMask)
        {
            return original & bitMask;
        }

        public static BigInteger SetBit(this BigInteger original, int position, BigInteger bitValue)
        {
            var bitMask = ~(BigInteger.One << position);
            // Only the lowest bit of bitValue is used, so any odd value sets the bit and any even
            // value clears it.
            return (original & bitMask) | ((bitValue & BigInteger.One) << position);
        }

        public static BigInteger SetBits(this BigInteger original, int highPosition, int lowPosition, BigInteger bitValue)
        {
            var bitMask = BigInteger.Pow(2, highPosition - lowPosition + 1) - 1;
            var clearMask = ~(bitMask << lowPosition);
            // bitValue is cut to the field width before the shift, so it cannot reach other bits:
            // SetBits(0, 3, 2, 7) gives (7 & 3) << 2 = 12.
            return (original & clearMask) | ((bitValue & bitMask) << lowPosition);
        }

        public static BigInteger SetBits(this BigInteger original, BigInteger bitMask, BigInteger bitValue)
        {
            var clearMask = ~bitMask;
            // Only bits where bitMask is 1 are taken from bitValue; every other bit keeps its
            // value in original.
            return (original & clearMask) | (bitValue & bitMask);
        }

        public static BigInteger InvertBit(this BigInteger original, int position)
        {
            // << binds tighter than ^, so this flips only the bit at position.
            return original ^ BigInteger.One << position;
        }

        public static BigInteger InvertBits(this BigInteger original, int highPosition, int lowPosition)
        {
            return original ^ ((BigInteger.Pow(2, highPosition - lowPosition + 1) - 1) << lowPosition);
        }

        /// <summary>
        /// Assert a range of bits in the BigInteger <paramref name="original"/>.
        /// </summary>
        /// <param name="original">
        /// Original value of type <see cref="BigInteger"/>.
        /// </param>
        /// <param name="highPosition">
        /// Last High Position (inclusive).
        /// </param>
        /// <param name="lowPosition">
        /// First Low Position (inclusive).
        /// </param>
        /// <returns>
        /// The original value of type <see cref="BigInteger"/> with bits set to {@code highPosition} through {@code lowPosition}, inclusively.
        /// </returns>
        public static BigInteger AssertBits(this BigInteger original, int highPosition, int lowPosition)
        {
            return original | (((BigInteger.Pow(2, highPosition - lowPosition + 1) - 1) << lowPosition));
        }

        public static BigInteger ClearBits(this BigInteger original, int highPosition, int lowPosition)
        {
            return original & ~((BigInteger.Pow(2, highPosition - lowPosition + 1) - 1) << lowPosition);
        }

        public static bool IsBitSet(this BigInteger original, int position)
        {
            // The masked value is 0 or 1, so the cast to int cannot overflow.
            return ((int)(original >> position & BigInteger.One) != 0);
        }

        public static bool IsRangeEqualTo(
            this BigInteger original, BigInteger compared, int highPosition, int lowPosition)
        {
            // Both values are cut to the same range before the comparison, so bits outside it play
            // no part.
            return (original.GetBits(highPosition, lowPosition) == compared.GetBits(highPosition, lowPosition))
                   ? true
                   : false;
        }

        #endregion
    }
}
