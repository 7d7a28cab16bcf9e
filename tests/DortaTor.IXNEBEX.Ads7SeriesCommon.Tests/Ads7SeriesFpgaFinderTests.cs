/*
 * Checks how Ads7SeriesFpgaFinder.GetInfo turns a register file into a board name, FMC module
 * names, a build date, a file name assignment and a validity flag. Board writes the board id, the
 * two FMC ids and a fixed date into the registers, so each case varies only the values under test.
 */
using System.Collections.Generic;
using Xunit;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Tests
{
    public class Ads7SeriesFpgaFinderTests
    {
        private static RegisterFile Board(byte boardId, byte fmc1, byte fmc2)
        {
            var regs = new RegisterFile();
            regs.Regs[0xFF] = boardId;
            regs.Regs[0x300] = fmc1;
            regs.Regs[0x400] = fmc2;
            // The three date bytes, read as hex digits, become the fields of "04/29/16".
            regs.Regs[0xFC] = 0x04;
            regs.Regs[0xFD] = 0x29;
            regs.Regs[0xFE] = 0x16;
            return regs;
        }

        [Fact]
        public void IdentityRegistersNameTheBoardItsModulesAndTheBuild()
        {
            var info = Ads7SeriesFpgaFinder.GetInfo(Board(0x02, 0x01, 0x00));

            Assert.True(info.IsValid);
            Assert.Equal("ADS7-V2", info.BoardId);
            Assert.Equal("JESD204B", info.FmcConfig1);
            Assert.Equal("04/29/16", info.BuildDate);
            Assert.Equal("JESD204B.B.ADS7V2", info.FileNameAssignment);
        }

        [Fact]
        public void EachBoardHasItsOwnValidityRule()
        {
            // ADS7-V1 needs both FMC modules known; ADS8-V1 needs the FX3 register block on the second.
            Assert.False(Ads7SeriesFpgaFinder.GetInfo(Board(0x01, 0x01, 0x00)).IsValid);
            Assert.True(Ads7SeriesFpgaFinder.GetInfo(Board(0x04, 0x02, 0x04)).IsValid);
            Assert.False(Ads7SeriesFpgaFinder.GetInfo(Board(0x04, 0x02, 0x01)).IsValid);
            Assert.False(Ads7SeriesFpgaFinder.GetInfo(Board(0x08, 0x01, 0x01)).IsValid);

            var noDate = Board(0x02, 0x01, 0x00);
            // Changing one date byte to 0x99 gives "unknown" and makes the info invalid even
            // though the board id and modules are known.
            noDate.Regs[0xFE] = 0x99;
            Assert.Equal("unknown", Ads7SeriesFpgaFinder.GetInfo(noDate).BuildDate);
            Assert.False(Ads7SeriesFpgaFinder.GetInfo(noDate).IsValid);

            // A null register file does not throw; GetInfo returns invalid info that carries the
            // message.
            var none = Ads7SeriesFpgaFinder.GetInfo(null);
            Assert.False(none.IsValid);
            Assert.Equal("regIo is null", none.Msg);
        }
    }
}
