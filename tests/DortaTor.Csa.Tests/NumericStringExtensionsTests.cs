/*
 * Checks the engineering-notation string helpers. They parse a number into a chosen prefix, format
 * a value with its unit and prefix, and read the decimal places of such text. Formatting follows
 * the decimal separator of the thread's current culture.
 */
using System.Globalization;
using System.Threading;
using DortaTor.Csa.Numerics;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class NumericStringExtensionsTests
    {
        [Fact]
        public void AnIntegerReadIntoALargerPrefixKeepsItsWholePart()
        {
            // "2000" has no prefix, so read as kilo it is 2000 / 1000 = 2.
            Assert.True("2000".TryParseEngineeringNotation("", Prefixes.Kilo, out int kilo));
            Assert.Equal(2, kilo);
        }

        [Fact]
        public void KmgTextOfADecimalAndItsDecimalPlaces()
        {
            Assert.Matches(@"^1\.50* V$", 1.5m.ToKmgString("V", -1));

            "20.50MHz".GetKmgInfo(out _, out _, out int places);
            Assert.Equal(2, places);
        }

        [Fact]
        public void KmgTextUsesTheCommaOfTheCurrentCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1,25 V", 1.25.ToKmgString("V", 2));
                // A whole value shows no decimal part, even though two places are asked for.
                Assert.Equal("20 MHz", 20e6.ToKmgString("Hz", 2));
            }
            finally
            {
                // Restoring the culture keeps later tests on this thread unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
