/*
 * Builds JESD204 FMC controllers over in-memory registers and memories. It checks how the FMC
 * number splits the two DDR memories between play and capture, and how configuring the transmit
 * side spreads links over the lanes. The Fmc helper passes one RegisterFile as the base and both
 * JESD204 register sets, so every register write lands in one log.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using Xunit;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Tests
{
    public class Jesd204SubSystemTests
    {
        private static Ads7SeriesJesd204Fmc Fmc(int fmcNum, RegisterFile regs) =>
            new Ads7SeriesJesd204Fmc(fmcNum, new Ads7SeriesJesd204Io { BaseRegs = regs, Jesd2041Regs = regs, Jesd2042Regs = regs, Memory1Io = new Memory(), Memory2Io = new Memory() });

        [Fact]
        public void ResetSourcesSysrefAndSplitsPlayAndCaptureMemoriesByFmc()
        {
            var fmc0 = Fmc(0, new RegisterFile());
            Assert.True(fmc0.EnableSysRefSourcing);
            Assert.Equal(0, fmc0.TxSubSystemController.DdrSelect);
            Assert.Equal(1, fmc0.RxSubSystemController.DdrSelect);

            var fmc1 = Fmc(1, new RegisterFile());
            Assert.Equal(1, fmc1.TxSubSystemController.DdrSelect);
            Assert.Equal(0, fmc1.RxSubSystemController.DdrSelect);
        }

        [Fact]
        public void LinksShareTheEightLanesAndABadLinkCountIsRefusedBeforeAnyWrite()
        {
            var regs = new RegisterFile();
            var fmc = Fmc(0, regs);
            var tx = fmc.TxSubSystemController;

            tx.Configure(2, new Jesd204Params { L = 4 });
            Assert.Equal(2, tx.Links.Count);
            // Two links of 4 lanes use all eight, and link 1 takes lanes 4 to 7 after link 0's.
            Assert.Equal(new uint[] { 4, 5, 6, 7 }, tx.Links[1].ActiveLanes.ConvertAll(l => l.LaneNumber).ToArray());

            int writes = regs.Writes.Count;
            Assert.Throws<ArgumentException>(() => tx.Configure(3, new Jesd204Params { L = 1 }));
            Assert.Throws<ArgumentException>(() => tx.Configure(2, new Jesd204Params { L = 5 }));
            // An unchanged write count shows both calls were refused before any register write.
            // Three links are over the limit, and 2 links of 5 lanes would need 10 lanes.
            Assert.Equal(writes, regs.Writes.Count);
            Assert.Equal(2, tx.Links.Count);
        }
    }
}
