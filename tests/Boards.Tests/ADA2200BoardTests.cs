using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class ADA2200BoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.ADA2200", "Board.ADA2200");

        [Fact]
        public void BoardHoldsTheDemodulatorAndRefusesABootEepromAddressOutsideItsRange()
        {
            var board = this.host.Board("ADA2200");

            Assert.Equal("Chip.ADA2200.ADA2200Chip", board.Children.OfType<ChipBase>().Single().GetType().FullName);
            var address = (IDeviceParameter<byte>)board.Parameters["virtual-parameter-BootEepromAddress"];
            Assert.Equal(0x51, address.Data);
            Assert.False(address.TrySetData(0x58, out var result));
            Assert.True(result.IsError);
        }

        [Fact]
        public void WriteBootLeavesTheEepromAloneUnlessAskedAndNeedsAnI2cController()
        {
            var board = this.host.Board("ADA2200");
            BoardHost.Run(board, "@WriteBoot");

            var update = (IDeviceParameter<int>)board.Parameters["virtual-parameter-UpdateWriteBootEeprom"];
            update.Data = 1;
            Assert.True(board.Sequences.TryGetSequence("@WriteBoot", out var writeBoot));
            TransactionManager.ExecuteTransaction(writeBoot);

            // The virtual controller has no I2C interface of the SDP kind; the request stays set.
            Assert.Equal("Could not retrieve an I2C interface!", writeBoot.ErrorCause.Message);
            Assert.Equal(1, update.Data);
        }
    }
}
