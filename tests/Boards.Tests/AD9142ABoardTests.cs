using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class AD9142ABoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.AD9142A", "Board.AD9142A");

        private static ulong Read(StandardMemoryChip chip, ushort address)
        {
            var read = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            read.Context = chip;
            read.Address = address;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();
            return (ulong)read.Result;
        }

        [Fact]
        public void SetupProgramsTheClockDividersAndTheDacInterpolation()
        {
            // The board as a session holds it, on the controller that 167's finder gives for it.
            var factory = this.host.Container.Resolve<IGenericFactory>();
            var finder = new VirtualFinder(this.host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(factory));
            var manager = new ControllerManager(new AggregateFinder(factory, new IControllerFinder[] { finder }, this.host.Repository, TransactionManager.TransactionBroker));
            manager.RefreshControllerList();
            var board = (ControllerBoardBase)((BoardLoader)this.host.Repository.GetComponent("AD9142A")).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(board);
            board.Acquirer.Acquire(manager.ControllerList.Single());
            var chips = board.Children.OfType<StandardMemoryChip>().ToArray();

            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            // The mode and data interface registers as a previous session left them.
            foreach (var address in new[] { 0x01, 0x0A })
            {
                var write = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
                write.Context = chips[1];
                write.Address = address;
                write.Data = 0xFF;
                TransactionManager.ExecuteTransaction(write);
                write.TryThrow();
            }

            // What the wizard hands the sequence (its scriptable properties).
            dynamic properties = setup;
            properties.Interp = 4;
            properties.Fdac = 1000000000m;
            properties.FDci = 250000000m;
            properties.RefDiv = 1;
            properties.VcoDiv = 2;
            properties.PllEnable = true;
            properties.DataBusWidth = 1;
            TransactionManager.ExecuteTransaction(setup);
            setup.TryThrow();

            // AD9516: DAC clock divider bypassed, DCI divided by 4 (word 0x11), reference by 2^(1+1) = 4.
            Assert.Equal(new ulong[] { 0x00, 0x80, 0x11, 0x11 }, new ushort[] { 0x196, 0x197, 0x199, 0x19E }.Select(a => Read(chips[0], a)));
            // AD9142A: interpolation 4; with the DLL off, the delay line of tap 0 (DC filter off).
            Assert.Equal(new ulong[] { 0x02, 0x00, 0x60 }, new ushort[] { 0x28, 0x5E, 0x5F }.Select(a => Read(chips[1], a)));
            // SPI enabled, 16-bit bus, PLL control 0xC0 + (VCO divider << 2) + reference divider, the PLL mode steps
            // ending on 0x80 (no manual band), FIFO status cleared, back to normal mode; of the data interface only
            // bit 6 stays.
            Assert.Equal(new ulong[] { 0x01, 0x01, 0xC9, 0x80, 0x01, 0x00, 0x40 }, new ushort[] { 0x20, 0x26, 0x15, 0x12, 0x25, 0x01, 0x0A }.Select(a => Read(chips[1], a)));
        }
    }
}
