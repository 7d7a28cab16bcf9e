using System;
using System.Linq;
using DortaTor.IXNEBEX.EvaluationBoards;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DortaTor.HSC.SPI.Backend.Tests
{
    /// <summary>
    /// The board list and chip XML as InitializeApp loads them from the program folder, with the AD9144 board
    /// attached through the Evaluation Board Service stand-in (a register memory).
    /// </summary>
    public sealed class BoardTests
    {
        private readonly EvalBoardReference usb = Client.Attach("AD9144-EBZ");
        private readonly InitializeApp app;
        private readonly Board board;
        private readonly Chip dac;

        public BoardTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.app = new InitializeApp();
            this.board = this.app.GetListOfBoards().Single(b => b.Name == "AD9144-EBZ");
            this.app.ActiveBoard = this.board;
            this.dac = this.board.GetChip("AD9144");
        }

        [Fact]
        public void ABitFieldIsWrittenOverSpiWithTheRestOfItsRegisterAndReadBack()
        {
            this.usb.Registers[0x011] = new byte[] { 0x81 };
            this.usb.StatusRegisters[0x084] = new byte[] { 0x02 };
            this.board.ReadAllRegisters();
            Parameter pdDac = this.dac.GetParameterByName("PD_DAC");
            Parameter pllLock = this.dac.GetParameterByName("PLL_LOCK");
            Assert.Equal(0UL, pdDac.CurrentValue);
            this.usb.StatusRegisters[0x084] = new byte[] { 0x00 };

            pdDac.WriteParameter(0xA);

            // chip select and address width from the board's SPI settings; bits 7 and 0 kept
            Assert.Equal(new byte[] { 0x00, 0x11, 0xD1 }, this.usb.Writes.Last().Value);
            Assert.Equal(0, this.usb.Writes.Last().Key);
            Assert.Equal(0xAUL, pdDac.CurrentValue);
            // a continuous-read register is read again after every write
            Assert.Equal(0UL, pllLock.CurrentValue);

            this.dac.GetParameterByName("IDAC_FS_ADJ").WriteParameter(0x2A5);
            Assert.Equal(new byte[] { 0xA5 }, this.usb.Registers[0x040]);
            Assert.Equal(new byte[] { 0x02 }, this.usb.Registers[0x041]);
            Assert.Equal(0x2A5UL, this.dac.GetParameterByName("IDAC_FS_ADJ").CurrentValue);

            this.board.GetChip("AD9516").GetParameterByName("DIVIDER_1").WriteParameter(0x33);
            Assert.Equal(1, this.usb.Writes.Last().Key);
            Assert.Equal(new byte[] { 0x01, 0x99, 0x33 }, this.usb.Writes.Last().Value);
        }

        [Fact]
        public void ConstraintsRefuseValuesOutOfRangeOrNotAmongTheOptions()
        {
            int writes = this.usb.Writes.Count;

            Assert.Throws<ArgumentException>(() => this.dac.GetParameterByName("LMFC_DELAY_0").WriteParameter(32));
            Assert.Throws<ArgumentException>(() => this.dac.GetParameterByName("INTERP_MODE").WriteParameter(2));
            Assert.Equal(writes, this.usb.Writes.Count);

            this.dac.GetParameterByName("INTERP_MODE").WriteParameter(3);
            Assert.Equal(new byte[] { 0x03 }, this.usb.Registers[0x112]);
        }

        [Fact]
        public void RegistersSavedToAFileAreWrittenBackOnLoad()
        {
            string file = System.IO.Path.GetTempFileName();
            try
            {
                this.dac.GetParameterByName("PD_DAC").WriteParameter(0x5);
                this.board.SaveToFile(file);
                Assert.Contains("AD9144,11,28", System.IO.File.ReadAllLines(file));
                this.dac.GetParameterByName("PD_DAC").WriteParameter(0);

                this.board.LoadFromFile(file);

                Assert.Equal(new byte[] { 0x28 }, this.usb.Registers[0x011]);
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
            Assert.False(fmc.IsAttached);

            this.app.ActiveBoard = fmc;
            fmc.GetChip("AD9144").GetParameterByName("PD_DAC").WriteParameter(1);
            this.app.ActiveBoard = this.board;

            Assert.DoesNotContain(this.usb.Writes, w => w.Value.SequenceEqual(new byte[] { 0x00, 0x11, 0x08 }));
            this.board.GetChip("AD9144").GetParameterByName("PD_DAC").WriteParameter(1);
            Assert.Equal(new byte[] { 0x00, 0x11, 0x08 }, this.usb.Writes.Last().Value);
        }
    }
}
