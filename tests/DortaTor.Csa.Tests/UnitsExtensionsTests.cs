/*
 * Checks that the TryGetUnits string extension maps unit abbreviations to Units members, and keeps
 * letter case where case alone tells two units apart.
 */
using DortaTor.Csa.Numerics;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class UnitsExtensionsTests
    {
        [Fact]
        public void AbbreviationsThatDifferOnlyInCaseFindTheirOwnUnit()
        {
            Assert.True("Bps".TryGetUnits(out var bytesPerSecond));
            Assert.Equal(Units.Bps, bytesPerSecond);
            Assert.True("sps".TryGetUnits(out var samplesPerSecond));
            Assert.Equal(Units.sps, samplesPerSecond);
            // Lower-case "hz" must still find Hz, while "Bps" and "sps" above must keep their
            // exact-case units.
            Assert.True("hz".TryGetUnits(out var hertz));
            Assert.Equal(Units.Hz, hertz);
        }
    }
}
