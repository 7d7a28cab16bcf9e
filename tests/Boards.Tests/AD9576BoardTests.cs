/*
 * Builds the AD9576 board on a virtual controller, runs its @SetupSPI sequence on the chip, and
 * reads register 0x00 back to check the value the sequence leaves there.
 */
using System.Linq;
using System.Numerics;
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
    public class AD9576BoardTests
    {
        [Fact]
        public void SetupSpiPutsTheChipOfTheShippedBoardInFourWireMode()
        {
            // The board of plug-in Board.AD9576 as a session holds it, on the controller that 167's finder gives for it.
            var host = BoardHost.Load("Chip.AD9576", "Board.AD9576");
            ((BoardInfo)host.Repository.ComponentInfoCollection.Single(i => i.ComponentId == "AD9576")).VirtualSubsystem = "AD9576";
            var factory = host.Container.Resolve<IGenericFactory>();
            var finder = new VirtualFinder(host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(factory));
            var manager = new ControllerManager(new AggregateFinder(factory, new IControllerFinder[] { finder }, host.Repository, TransactionManager.TransactionBroker));
            manager.RefreshControllerList();
            var board = (ControllerBoardBase)((BoardLoader)host.Repository.GetComponent("AD9576")).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(board);
            // Single requires the refresh to have found exactly one controller, which the board
            // then acquires.
            board.Acquirer.Acquire(manager.ControllerList.Single());
            // Single requires the board to hold exactly one standard memory chip.
            var chip = board.Children.OfType<StandardMemoryChip>().Single();

            // The sequence acts only on the chip of the board named "AD9576 Board".
            BoardHost.Run(chip, "@SetupSPI");

            // A raw read on the chip at address 0x00. TryThrow turns a failed transaction into an
            // exception before the value is compared.
            var read = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            read.Context = chip;
            read.Address = 0x00;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();
            Assert.Equal(new BigInteger(0x24), read.Result);
        }
    }
}
