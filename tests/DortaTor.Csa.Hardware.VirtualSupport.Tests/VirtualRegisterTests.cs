/*
 * Checks that a register written on a chip, whose register controller hangs below a virtual
 * board's controller, reads back the written value. The test builds the same virtual finder setup
 * as VirtualFinderTests, acquires the one board's controller, parents a
 * RaldarenSpiRegisterController under a ControllerNode that exposes it, and wraps that in
 * VirtualRegisterController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.VirtualSupport.Tests
{
    public class VirtualRegisterTests
    {
        /// <summary>
        /// A chip's register controller sits below the controller component of its board; the chip's
        /// map gets it wrapped in a VirtualRegisterController (as MemoryMapProxy does).
        /// </summary>
        [Fact]
        public void RegisterWriteOnAChipOfAVirtualBoardReadsBack()
        {
            var boards = new BoardList();
            boards.Boards.Add(new BoardInfo { ComponentId = "Board.EvalController", Name = "Board.EvalController", IsInstalled = true, VirtualSubsystem = "Board.EvalController" });
            var handlers = new NamedFactory();
            foreach (var type in new[] { typeof(GpioWriteHandler), typeof(GpioReadHandler), typeof(GpioDirectionHandler), typeof(FirmwareLoadHandler), typeof(FirmwareCheckHandler) })
            {
                handlers.Add("Hardware.VirtualSupport." + type.Name.Replace("Handler", string.Empty), type);
            }

            var broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            var finder = new AcquiringFinder(boards, broker, new VirtualizerExtensionPoint(new NamedFactory()));
            finder.Refresh();
            // Single also asserts that the one installed board got exactly one controller.
            var controller = finder.Acquire(finder.ControllerList.Single().HardwareId);

            var spi = new RaldarenSpiRegisterController(8, 8) { Parent = new ControllerNode(controller) };
            var registers = new VirtualRegisterController(spi);
            var register = new Register("reg-gain", "GAIN", 8, 0x10, BigInteger.Zero);

            register.Data = 0x5A;
            registers.WriteRegisters(register);
            // Clearing Data after the write means the read must return the value held by the
            // virtual controller, not what the Register object still holds.
            register.Data = 0;

            Assert.Equal(new BigInteger(0x5A), registers.ReadRegisters(register).Single());
        }

        /// <summary>
        /// A minimal IControllerComponent parent: it carries the acquired controller and forwards
        /// SystemInfo to it, has no connectors, acquirer or info, and does nothing on refresh or
        /// dispose.
        /// </summary>
        private sealed class ControllerNode : ObjectNode<IObjectNode, IObjectNode>, IControllerComponent
        {
            public ControllerNode(IController controller)
            {
                this.Controller = controller;
                this.SetName("Controller");
            }

            public event EventHandler SystemInfoChanged;

            public IController Controller { get; }

            public IControllerAcquirer Acquirer => null;

            public IEnumerable<IEvalConnector> Connectors => Enumerable.Empty<IEvalConnector>();

            public IComponentInfo Info => null;

            public IEvalSystemInfo SystemInfo => this.Controller.SystemInfo;

            public void RefreshSystemInfo()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
