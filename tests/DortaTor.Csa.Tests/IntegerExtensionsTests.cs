/*
 * Checks that InvertBits(high, low) flips bits low through high inclusive.
 */
using DortaTor.Csa.Numerics;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class IntegerExtensionsTests
    {
        [Fact]
        public void InvertingTheFullWidthInvertsEveryBit()
        {
            Assert.Equal(0xFFFFFFFFFFFFFF00UL, 0xFFUL.InvertBits(63, 0));
            Assert.Equal(0xFFFFFF00UL, 0xFFU.InvertBits(31, 0));
            // Flipping bits 2 through 5 of 11111111 gives 11000011, which is 0xC3.
            Assert.Equal(0xC3UL, 0xFFU.InvertBits(5, 2));
        }
    }
}
