/*
 * Checks InputRange ordering: with equal lower bounds the smaller upper is less, with equal upper
 * bounds the larger lower is greater, and equal bounds give 0.
 */
using DortaTor.Csa.Numerics;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class InputRangeTests
    {
        [Fact]
        public void ASmallerRangeComparesAsLess()
        {
            Assert.True(new InputRange<int>(1, 2).CompareTo(new InputRange<int>(1, 3)) < 0);
            Assert.True(new InputRange<int>(2, 5).CompareTo(new InputRange<int>(1, 5)) > 0);
            Assert.Equal(0, new InputRange<int>(1, 5).CompareTo(new InputRange<int>(1, 5)));
        }
    }
}
