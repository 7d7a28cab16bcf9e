/*
 * Loads the ADRF6780 chip and checks that an enable parameter writes its ENABLE bit. It also
 * checks that the invalid-path flags follow the pairs of enables behind them.
 */
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class ADRF6780Tests
    {
        [Fact]
        public void ChipIsInstalledWithItsMapAndAnEnableWrittenThroughItReadsBack()
        {
            // Each test loads its own host, so one test's enables do not reach the other.
            var host = ChipHost.Load("Chip.ADRF6780", "ADRF6780");
            var ppf = host.Parameter<bool>("LO_PPF_Enable");

            ppf.Data = true;

            // The LO PPF enable alone sets bit 2 of ENABLE, 0x04.
            Assert.Equal(new BigInteger(0x04), host.Read("ENABLE"));
            Assert.True(ppf.Data);
        }

        [Fact]
        public void InvalidPathFlagsAreSetOnlyWhileBothOfTheirEnablesAreOn()
        {
            var host = ChipHost.Load("Chip.ADRF6780", "ADRF6780");
            var invalidLo = host.Parameter<bool>("virtual-parameter-InvalidLOPath");

            host.Parameter<bool>("LO_PPF_Enable").Data = true;
            // One enable is not enough: the flag turns on only with both and turns off as soon as
            // either clears.
            Assert.False(invalidLo.Data);
            host.Parameter<bool>("LO_X2_Enable").Data = true;
            Assert.True(invalidLo.Data);
            host.Parameter<bool>("LO_PPF_Enable").Data = false;
            Assert.False(invalidLo.Data);

            host.Parameter<bool>("IF_Mode_Enable").Data = true;
            host.Parameter<bool>("IQ_Mode_Enable").Data = true;
            // IF and IQ mode together raise the IF path flag in the same way.
            Assert.True(host.Parameter<bool>("virtual-parameter-InvalidIFPath").Data);
        }
    }
}
