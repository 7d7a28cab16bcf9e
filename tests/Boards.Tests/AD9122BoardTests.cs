/*
 * Loads the board with its chip, hands the @Setup sequence its properties by reflection as the
 * wizard would, runs it, then reads four registers back from the first standard memory chip with
 * one reused raw read transaction. The registers are read only after the whole sequence has run
 * and its error has been checked.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class AD9122BoardTests
    {
        [Fact]
        public void SetupDividesTheAD9516ClockForTheDacDciAndReference()
        {
            var board = BoardHost.Load("Chip.AD9122", "Board.AD9122").Board("AD9122");
            // The divider registers read below belong to this chip, so the test depends on it
            // being the first StandardMemoryChip child.
            var ad9516 = board.Children.OfType<StandardMemoryChip>().First();

            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            // What the wizard hands the sequence (its scriptable properties).
            foreach (var property in new (string Name, object Value)[] { ("Fad9516", 1000000000m), ("Fdac", 1000000000m), ("FDci", 250000000m), ("DivN1", 1), ("Interp", 2) })
            {
                // Each value must already have its property's exact type (decimal or int), because
                // reflection's SetValue does not convert to decimal.
                setup.GetType().GetProperty(property.Name).SetValue(setup, property.Value);
            }

            TransactionManager.ExecuteTransaction(setup);
            // TryThrow after the run makes a failed sequence fail here, before any register is
            // read.
            setup.TryThrow();

            // DAC divider bypassed; DCI divided by 4 and reference by 2^(1+1): divider word 0x11 (low and high cycles).
            var read = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            read.Context = ad9516;
            // Select is lazy, so the reads run while Assert.Equal enumerates, in address order:
            // 0x194 is paired with 0x80, 0x19E with 0x11, and so on.
            Assert.Equal(new ulong[] { 0x80, 0x11, 0x11, 0x20 }, new ushort[] { 0x194, 0x19E, 0x199, 0x1A1 }.Select(a =>
            {
                read.Address = a;
                TransactionManager.ExecuteTransaction(read);
                read.TryThrow();
                return (ulong)read.Result;
            }));
        }
    }
}
