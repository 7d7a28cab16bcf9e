/*
 * Checks how a node in the object tree finds protocol handlers by StandardHandlerId. The lookup
 * asks a controller, which is either held by a ControllerNode above the node or reached through a
 * board's connection to a controller node. Each test builds its controller through
 * ClockHandlerController, which registers the five clock handler types in a named factory and
 * lists the handler names the controller offers. A handler that is found gets the node that asked
 * as its Context. The tests also cover refusals for handlers the controller lacks, for custom ids
 * and for nodes with no controller, and what detaching a controller does to locking and to its
 * handler manager.
 */
using System;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Events;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.ClockSupport.Protocol;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Hardware.Tests
{
    public class HandlerResolverTests
    {
        /// <summary>
        /// A controller with the clock board's handlers, named as ClockHardwareInstaller registers them.
        /// </summary>
        private static TestController ClockHandlerController()
        {
            // Each key joins the controller name later passed to TestController with the handler
            // type's component name, so the factory holds names such as the controller prefix plus
            // a dot plus the component name.
            var factory = new NamedFactory();
            foreach (var type in new[] { typeof(ClockSpiWriteReadHandler), typeof(ClockI2CWriteReadHandler), typeof(ClockGpioReadHandler), typeof(ClockGpioWriteHandler), typeof(ClockGpioDirectionHandler) })
            {
                factory.Add("ClockController." + type.ComponentName(), type);
            }

            // The broker creates handlers through this named factory, so only the five registered
            // types can come out of it.
            var broker = new TransactionBroker(factory, null, new TransactionPropertyParser());
            // The handler names are listed in a different order from the factory registrations, so
            // lookup goes by name and not by position.
            return new TestController("clock-1", broker, "ClockController", "SpiWriteRead", "GpioDirection", "GpioWrite", "GpioRead", "I2CWriteRead");
        }

        /// <summary>
        /// A bare node type with no behaviour of its own, standing in for a chip; any handler it
        /// gets must come from a node above it or from a board it sits on.
        /// </summary>
        private sealed class ChipNode : ObjectNode<IObjectNode, IObjectNode>
        {
        }

        [Fact]
        public void StandardIdsFindTheHandlersOfTheControllerAboveANode()
        {
            // The chip's parent is a ControllerNode wrapping the clock controller, the shortest
            // path a lookup can take.
            var chip = new ChipNode { Parent = new ControllerNode(ClockHandlerController()) };

            // LookupHandler returns the handler directly, while TryLookupHandler reports success
            // through its result; the test uses both forms.
            var spi = chip.LookupHandler(StandardHandlerId.SpiWriteRead);
            Assert.True(chip.TryLookupHandler(StandardHandlerId.I2CWriteRead, out var i2c));
            Assert.True(chip.TryLookupHandler(StandardHandlerId.GpioRead, out var read));
            Assert.True(chip.TryLookupHandler(StandardHandlerId.GpioWrite, out var write));
            Assert.True(chip.TryLookupHandler(StandardHandlerId.GpioDirection, out var direction));

            Assert.IsType<ClockSpiWriteReadHandler>(spi);
            Assert.IsType<ClockI2CWriteReadHandler>(i2c);
            Assert.IsType<ClockGpioReadHandler>(read);
            Assert.IsType<ClockGpioWriteHandler>(write);
            Assert.IsType<ClockGpioDirectionHandler>(direction);
            // The handler's Context is the chip that asked, not the controller node that supplied
            // the handler.
            Assert.Same(chip, spi.Context);
        }

        [Fact]
        public void AChipOnABoardFindsTheHandlersOfTheControllerWiredToTheBoard()
        {
            var controllerOut = new TestConnector(ConnectorDirection.Source);
            var boardIn = new TestConnector(ConnectorDirection.Target);
            var controller = new ControllerNode(ClockHandlerController(), controllerOut);
            var board = new TestBoard(boardIn);
            // Both components join one evaluation subsystem, because CreateConnection on that
            // subsystem wires their connectors later.
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(controller);
            subsystem.AddComponent(board);
            var chip = new ChipNode { Parent = board };

            // Before the connection the board has neither a parent controller nor a wired source,
            // so the lookup fails.
            Assert.False(chip.TryLookupHandler(StandardHandlerId.SpiWriteRead, out _));

            subsystem.CreateConnection(controllerOut, boardIn);
            var spi = chip.LookupHandler(StandardHandlerId.SpiWriteRead);

            Assert.IsType<ClockSpiWriteReadHandler>(spi);
            Assert.Same(chip, spi.Context);
            // ResolveController also hands back, through its out parameter, the source connector
            // it reached the controller through.
            Assert.Same(controller.Controller, board.ResolveController(null, out var source));
            Assert.Same(controllerOut, source);
        }

        [Fact]
        public void HandlersTheControllerLacksAndCustomIdsAreRefused()
        {
            var node = new ControllerNode(ClockHandlerController());

            // SpiWrite is a standard id but is not among the names the clock controller offers,
            // and the failed try leaves the out value null.
            Assert.False(node.TryLookupHandler(StandardHandlerId.SpiWrite, out var none));
            Assert.Null(none);
            // LookupHandler reports the same kind of refusal as Exception<ProtocolExceptionArgs>
            // instead of returning null.
            Assert.Throws<Exception<ProtocolExceptionArgs>>(() => node.LookupHandler(StandardHandlerId.FirmwareLoad));
            // The Custom id is refused by both the try form and the throwing form.
            Assert.False(node.TryLookupHandler(StandardHandlerId.Custom, out _));
            Assert.Throws<Exception<ProtocolExceptionArgs>>(() => node.LookupHandler(StandardHandlerId.Custom));
        }

        [Fact]
        public void NodeWithNoControllerAboveItResolvesNoHandler()
        {
            // A chip with no parent has no controller to ask.
            var chip = new ChipNode();

            Assert.False(chip.TryLookupHandler(StandardHandlerId.SpiWriteRead, out _));
            Assert.Throws<Exception<ProtocolExceptionArgs>>(() => chip.LookupHandler(StandardHandlerId.SpiWriteRead));
        }

        [Fact]
        public void AHandlerLocksTheAttachedControllerAndNotADetachedOneFoundFirst()
        {
            var attached = ClockHandlerController();
            var detached = ClockHandlerController();
            // Walking up from the chip reaches the detached controller's node first and the
            // attached controller's node above it.
            var chip = new ChipNode { Parent = new ControllerNode(detached) { Parent = new ControllerNode(attached) } };
            detached.Detach();

            // The handler comes from the attached controller's own manager; with Context set to
            // the chip, locking must lock the attached controller and leave the detached one
            // unlocked.
            var spi = attached.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
            spi.Context = chip;
            spi.Locker.Lock(1000);

            Assert.True(attached.IsLocked);
            Assert.False(detached.IsLocked);
            // Unlocking at the end releases the attached controller so the lock is not left held.
            spi.Locker.Unlock();
        }

        [Fact]
        public void DetachedControllerHandsOutNoMoreHandlers()
        {
            var controller = ClockHandlerController();
            // The manager is taken before the detach to show that an instance already handed out
            // also stops serving handlers.
            var manager = controller.ProtocolHandlerManager;
            Assert.True(manager.TryGetHandler("GpioWrite", null, out _));

            controller.Detach();

            // After Detach, the try form returns false and the throwing form raises
            // InvalidOperationException, not the protocol exception that node lookups use.
            Assert.False(manager.TryGetHandler("GpioWrite", null, out _));
            Assert.Throws<InvalidOperationException>(() => manager.GetHandler("GpioWrite", null));
        }
    }
}
