using System.Linq;
using System.Numerics;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class AD9162BoardTests
    {
        // The virtual controller's GPIO handlers under the names that its handler manager asks for.
        private readonly BoardHost host = BoardHost.Load(
            c => c.Register(
                Component.For<ProtocolHandler>().ImplementedBy<GpioWriteHandler>().Named("Hardware.VirtualSupport.GpioWrite").LifestyleTransient(),
                Component.For<ProtocolHandler>().ImplementedBy<GpioReadHandler>().Named("Hardware.VirtualSupport.GpioRead").LifestyleTransient()),
            "Chip.AD9163",
            "Chip.ADF4355",
            "Board.AD9162");

        /// <summary>
        /// The board as a session holds it, on the controller that 167's finder gives for it.
        /// </summary>
        private ControllerBoardBase Board()
        {
            var factory = this.host.Container.Resolve<IGenericFactory>();
            var finder = new VirtualFinder(this.host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(factory));
            var manager = new ControllerManager(new AggregateFinder(factory, new IControllerFinder[] { finder }, this.host.Repository, TransactionManager.TransactionBroker));
            manager.RefreshControllerList();
            var board = (ControllerBoardBase)((BoardLoader)this.host.Repository.GetComponent("AD9162")).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(board);
            board.Acquirer.Acquire(manager.ControllerList.Single());
            return board;
        }

        private static BigInteger Gpio(ControllerBoardBase board)
        {
            Assert.True(board.TryLookupHandler(StandardHandlerId.GpioRead, out var handler));
            handler.TryConfigure<IGpioReadHandler>(h => h.Port = 0, h => h.PortMask = 0xFF);
            TransactionManager.ExecuteTransaction(handler);
            handler.TryThrow();
            return ((IGpioReadHandler)handler).Result;
        }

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
        public void ChangedClockAndSwitchParametersRunWriteGpioOnPortLines3And0()
        {
            var board = this.Board();

            // The external clock (line 3) with Tx on (line 0, the default), then Tx off.
            ((IDeviceParameter<int>)board.Parameters["virtual-parameter-clockControl"]).Data = 1;
            Assert.Equal(new BigInteger(0x9), Gpio(board));
            ((IDeviceParameter<int>)board.Parameters["virtual-parameter-dacSwitch"]).Data = 0;
            Assert.Equal(new BigInteger(0x8), Gpio(board));
        }

        [Fact]
        public void SetupProgramsTheSynthesizerTheClockDividerAndTheDacNco()
        {
            var board = this.Board();
            var adf4355 = board.Children.OfType<WriteOnlyMemoryChip>().Single();
            var chips = board.Children.OfType<StandardMemoryChip>().Except(new[] { adf4355 }).ToArray();
            Assert.Equal(new[] { "AD9508", "AD9163" }, chips.Select(c => c.Info.ComponentId));

            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            // What the wizard hands the sequence: 5 GHz DAC clock from the ADF4355 on the external-clock line, interpolation 6
            // on 8 lanes (5e9 / 6 / 8 * 40 b/s a lane), SYSREF divided by 513, the NCO on.
            dynamic properties = setup;
            properties.clockSource = true;
            properties.Fdac = 5e9;
            properties.Interp = (byte)6;
            properties.Lanes = (byte)8;
            properties.LaneLineRate = 5e9 / 6 / 8 * 40;
            properties.Sysref1div = 513;
            properties.ncoEN = true;
            properties.ncoFTW = 0x123456789ABCUL;
            TransactionManager.ExecuteTransaction(setup);
            setup.TryThrow();

            // Clock select line 3 with line 0 (Tx on).
            Assert.Equal(new BigInteger(0x9), Gpio(board));
            // ADF4355 R0: INT = 5 GHz / (120 MHz / 4) = 166 with the 0x20000 word bit, above the 4 address bits.
            var r0 = adf4355.MemoryMap.RegisterMaps.SelectMany(m => m.Registers).Single(r => r.Address == 0);
            Assert.Equal(new BigInteger((0x20000 + 166) << 4), r0.GetData(DeviceDataLevel.Device));
            // AD9508: output divider 6 * 8 / 4 - 1, SYSREF divider 512 (low and high bits), subclass 0 outputs.
            Assert.Equal(new ulong[] { 11, 0, 2, 0x98, 0x98 }, new ushort[] { 0x15, 0x21, 0x22, 0x25, 0x2B }.Select(a => Read(chips[0], a)));
            // AD9163 (revision register 0: the newer path): NCO enable, the tuning word low byte first, link enabled.
            Assert.Equal(new ulong[] { 0x40, 0xBC, 0x9A, 0x78, 0x56, 0x34, 0x12, 1 }, new ushort[] { 0x111, 0x114, 0x115, 0x116, 0x117, 0x118, 0x119, 0x300 }.Select(a => Read(chips[1], a)));
        }
    }
}
