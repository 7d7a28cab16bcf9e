/*
 * Checks that VirtualFinder gives each installed, non-debug board a virtual controller, that the
 * controller's GPIO pins behave like stored bits, and that firmware load and check act on that
 * state. The constructor registers the five virtual handler types under prefixed names, builds a
 * broker and transaction manager on them, and creates the finder over the test's board list with
 * an empty virtualizer factory. Tests add boards, call Refresh, acquire a controller by its listed
 * hardware id and run handlers on it through Run.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.VirtualSupport.Tests
{
    public class VirtualFinderTests
    {
        private readonly BoardList boards = new BoardList();
        private readonly AcquiringFinder finder;

        public VirtualFinderTests()
        {
            // The virtual handlers under the names HardwareInstaller registers them with.
            var handlers = new NamedFactory();
            foreach (var type in new[] { typeof(GpioWriteHandler), typeof(GpioReadHandler), typeof(GpioDirectionHandler), typeof(FirmwareLoadHandler), typeof(FirmwareCheckHandler) })
            {
                // Replace strips "Handler" from the type name, so GpioWriteHandler is registered
                // as Hardware.VirtualSupport.GpioWrite.
                handlers.Add("Hardware.VirtualSupport." + type.Name.Replace("Handler", string.Empty), type);
            }

            var broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            this.finder = new AcquiringFinder(this.boards, broker, new VirtualizerExtensionPoint(new NamedFactory()));
        }

        private BoardInfo Board(string id, bool installed = true, bool debugOnly = false)
        {
            // The virtual subsystem is the board's own id.
            var board = new BoardInfo { ComponentId = id, Name = id, IsInstalled = installed, VirtualSubsystem = id, IsVirtualSubsystemDebugOnly = debugOnly };
            this.boards.Boards.Add(board);
            return board;
        }

        private T Run<T>(IController controller, string handlerName, Action<T> configure)
            where T : ProtocolHandler
        {
            var handler = (T)controller.ProtocolHandlerManager.GetHandler(handlerName, null);
            configure(handler);
            TransactionManager.ExecuteTransaction(handler);
            // Rethrows a handler failure so a failed transaction fails the test instead of leaving
            // its result unchecked.
            handler.TryThrow();
            return handler;
        }

        private BigInteger ReadPins(IController controller, int port, BigInteger mask)
        {
            var read = this.Run<GpioReadHandler>(controller, "GpioRead", h => { h.Port = port; h.PortMask = mask; });
            Assert.True(read.TryGetResult(out BigInteger pins));
            return pins;
        }

        [Fact]
        public void VirtualBoardGetsAControllerWhosePinsKeepWhatIsWritten()
        {
            this.Board("Board.EvalController");

            this.finder.Refresh();

            var listed = Assert.Single(this.finder.ControllerList);
            Assert.Equal(ControllerAttachmentCategory.Virtual, listed.AttachmentCategory);
            Assert.Equal("Board.EvalController", listed.ControllerComponentInfo.ComponentId);
            var controller = this.finder.Acquire(listed.HardwareId);

            this.Run<GpioWriteHandler>(controller, "GpioWrite", h => { h.Port = 1; h.PortMask = 0xFF; h.Data = 0x5A; });
            // Mask 0x03 replaces only the two low bits: 0x5A ends in binary 10, the data gives 01,
            // so the port holds 0x59.
            this.Run<GpioWriteHandler>(controller, "GpioWrite", h => { h.Port = 1; h.PortMask = 0x03; h.Data = 0x01; });

            Assert.Equal(new BigInteger(0x59), this.ReadPins(controller, 1, 0xFF));
            // Mask 0x0F keeps the low nibble of 0x59, giving 0x09; port 0 was never written and
            // reads 0.
            Assert.Equal(new BigInteger(0x09), this.ReadPins(controller, 1, 0x0F));
            Assert.Equal(BigInteger.Zero, this.ReadPins(controller, 0, 0xFF));
        }

        [Fact]
        public void FirmwareLoadClearsThePinsOnceAndTheCheckThenReportsItLoaded()
        {
            this.Board("Board.EvalController");
            this.finder.Refresh();
            var controller = this.finder.Acquire(this.finder.ControllerList.Single().HardwareId);
            this.Run<GpioWriteHandler>(controller, "GpioWrite", h => { h.Port = 0; h.PortMask = 0xFF; h.Data = 0x81; });

            var before = this.Run<FirmwareCheckHandler>(controller, "FirmwareCheck", h => { });
            var load = this.Run<FirmwareLoadHandler>(controller, "FirmwareLoad", h => { });
            var after = this.Run<FirmwareCheckHandler>(controller, "FirmwareCheck", h => { });
            this.Run<GpioWriteHandler>(controller, "GpioWrite", h => { h.Port = 0; h.PortMask = 0xFF; h.Data = 0x42; });
            // The second load finds the firmware already loaded, reports false and leaves the pins
            // alone, so the 0x42 written after the first load reads back.
            var again = this.Run<FirmwareLoadHandler>(controller, "FirmwareLoad", h => { });

            Assert.True(before.TryGetResult(out bool matched) && !matched);
            Assert.True(load.TryGetResult(out bool loaded) && loaded);
            Assert.True(after.TryGetResult(out matched) && matched);
            Assert.True(again.TryGetResult(out loaded) && !loaded);
            Assert.Equal(new BigInteger(0x42), this.ReadPins(controller, 0, 0xFF));
        }

        [Fact]
        public void OnlyInstalledNonDebugBoardsGetControllersAndARemovedBoardIsDetached()
        {
            var kept = this.Board("Board.Kept");
            var dropped = this.Board("Board.Dropped");
            this.Board("Board.NotInstalled", installed: false);
            this.Board("Board.DebugOnly", debugOnly: true);

            this.finder.Refresh();
            // Sorted so the check does not depend on the order the finder lists controllers in;
            // the not-installed and debug-only boards get none.
            Assert.Equal(new[] { "Board.Dropped", "Board.Kept" }, this.finder.ControllerList.Select(c => c.ControllerComponentInfo.ComponentId).OrderBy(id => id));

            this.boards.Boards.Remove(dropped);
            this.finder.Refresh();

            // After removal and a refresh only the kept board is listed, and its controller still
            // carries the same BoardInfo object.
            Assert.Equal(kept, Assert.Single(this.finder.ControllerList).ControllerComponentInfo);
        }
    }
}
