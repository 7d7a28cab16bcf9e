using System;
using System.Linq;
using Xunit;

namespace DortaTor.HSC.SPI.Backend.Tests
{
    /// <summary>
    /// The board list and chip XML as InitializeApp loads them from the program folder, with the AD9144 board
    /// that the setting attaches through the Evaluation Board Service stand-in (a register memory); the board's
    /// registers are read back through the program.
    /// </summary>
    public sealed class BoardTests
    {
        private readonly InitializeApp app;
        private readonly Board board;
        private readonly Chip dac;

        public BoardTests()
        {
            // InitializeApp reads its board list and chip files relative to the current directory,
            // so it is pointed at the test binaries folder first.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.app = new InitializeApp();
            this.board = this.app.GetListOfBoards().Single(b => b.Name == "AD9144-EBZ");
            // Setting the active board attaches it, so register reads and writes reach the
            // register memory.
            this.app.ActiveBoard = this.board;
            this.dac = this.board.GetChip("AD9144");
        }

        [Fact]
        public void ABitFieldIsWrittenOverSpiWithTheRestOfItsRegisterAndReadBack()
        {
            // 0x81 sets bits 7 and 0 of 0x011, and 0x02 in 0x084 makes PLL_LOCK read 1 after
            // ReadAllRegisters refreshes the cached values.
            this.dac.WriteAddress(0x011, 0x81);
            this.dac.WriteAddress(0x084, 0x02);
            this.board.ReadAllRegisters();
            Parameter pdDac = this.dac.GetParameterByName("PD_DAC");
            Parameter pllLock = this.dac.GetParameterByName("PLL_LOCK");
            Assert.Equal(0UL, pdDac.CurrentValue);
            Assert.Equal(1UL, pllLock.CurrentValue);
            this.dac.WriteAddress(0x084, 0x00);

            // PD_DAC sits in bits 6 to 3 of 0x011, so 0xA shifts to 0x50 and ORs with the kept
            // 0x81 to give 0xD1.
            pdDac.WriteParameter(0xA);

            // a continuous-read register is read again after every write
            Assert.Equal(0UL, pllLock.CurrentValue);
            // bits 7 and 0 kept
            Assert.Equal(0xD1, this.dac.ReadAddress(0x011));
            Assert.Equal(0xAUL, pdDac.CurrentValue);

            // The field spans two registers: the low byte 0xA5 goes to 0x040 and the upper bits
            // 0x02 go to 0x041.
            this.dac.GetParameterByName("IDAC_FS_ADJ").WriteParameter(0x2A5);
            Assert.Equal(0xA5, this.dac.ReadAddress(0x040));
            Assert.Equal(0x02, this.dac.ReadAddress(0x041));

            // A second chip on the same board; DIVIDER_1 fills all of 0x199.
            this.board.GetChip("AD9516").GetParameterByName("DIVIDER_1").WriteParameter(0x33);
            Assert.Equal(0x33, this.board.GetChip("AD9516").ReadAddress(0x199));
        }

        [Fact]
        public void ARegisterRangeIsReadPastTheAddressesTheChipLeavesUndefined()
        {
            this.dac.WriteAddress(0x084, 0x02);

            // 0x012 to 0x03F are not registers of the chip
            this.dac.ReadRegisterRange(new[] { "011-084" });

            Assert.Equal(1UL, this.dac.GetParameterByName("PLL_LOCK").CurrentValue);
            this.dac.WriteAddress(0x084, 0x00);
        }

        [Fact]
        public void ConstraintsRefuseValuesOutOfRangeOrNotAmongTheOptions()
        {
            this.dac.WriteAddress(0x304, 0x05);
            this.dac.WriteAddress(0x112, 0x01);

            // Both writes are refused with ArgumentException before anything is sent, so the
            // values seeded above stay in 0x304 and 0x112.
            Assert.Throws<ArgumentException>(() => this.dac.GetParameterByName("LMFC_DELAY_0").WriteParameter(32));
            Assert.Throws<ArgumentException>(() => this.dac.GetParameterByName("INTERP_MODE").WriteParameter(2));
            Assert.Equal(0x05, this.dac.ReadAddress(0x304));
            Assert.Equal(0x01, this.dac.ReadAddress(0x112));

            this.dac.GetParameterByName("INTERP_MODE").WriteParameter(3);
            Assert.Equal(0x03, this.dac.ReadAddress(0x112));
        }

        [Fact]
        public void RegistersSavedToAFileAreWrittenBackOnLoad()
        {
            string file = System.IO.Path.GetTempFileName();
            try
            {
                this.dac.GetParameterByName("PD_DAC").WriteParameter(0x5);
                this.board.SaveToFile(file);
                // Saved lines take the form chip,address,value in hex; PD_DAC 0x5 shifted by 3
                // gives 0x28 in 0x011.
                Assert.Contains("AD9144,11,28", System.IO.File.ReadAllLines(file));
                this.dac.GetParameterByName("PD_DAC").WriteParameter(0);

                // Loading writes the saved values back to the chip, which restores 0x28 after
                // PD_DAC was cleared.
                this.board.LoadFromFile(file);

                Assert.Equal(0x28, this.dac.ReadAddress(0x011));
                Assert.Equal(0x5UL, this.dac.GetParameterByName("PD_DAC").CurrentValue);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void BoardsCanBeChosenAgainAfterAnUnattachedOne()
        {
            Board fmc = this.app.GetListOfBoards().Single(b => b.Name == "AD9144-FMC-EBZ");
            // The FMC board is not attached, so its writes do not reach the register memory used
            // by this board.
            Assert.False(fmc.IsAttached);
            this.dac.WriteAddress(0x011, 0x00);

            this.app.ActiveBoard = fmc;
            fmc.GetChip("AD9144").GetParameterByName("PD_DAC").WriteParameter(1);
            this.app.ActiveBoard = this.board;

            Assert.Equal(0x00, this.dac.ReadAddress(0x011));
            this.board.GetChip("AD9144").GetParameterByName("PD_DAC").WriteParameter(1);
            // PD_DAC 1 shifted to bit 3 gives 0x08, which shows the attached board works again
            // after the switch back.
            Assert.Equal(0x08, this.dac.ReadAddress(0x011));
        }
    }
}
