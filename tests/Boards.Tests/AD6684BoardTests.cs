using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Transactions;
using Chips.Tests;
using Xunit;

namespace Boards.Tests
{
    public class AD6684BoardTests
    {
        // BoardRepository builds the FMC board with the AD6684 chip and its Reset sequence. Reset has the controller
        // reset itself (not forced) and load the firmware again when the reset says it reloaded, then resets the chip.
        [Fact]
        public void ResetReloadsTheFirmwareWhenTheControllerResetSaysSoThenResetsTheChip()
        {
            var host = BoardHost.Load("Chip.AD6684", "Board.AD6684");
            var controller = new ResetController { Reloaded = true };
            var board = host.Board("AD6684", controller);
            Assert.Equal("AD6684", board.Children.OfType<ChipBase>().Single().Info.Name);

            BoardHost.Run(board, "Reset");

            Assert.Equal(new[] { "ResetController", "FirmwareLoad" }, controller.Calls.Select(c => c.Id));
            Assert.True(controller.Calls.Last().ForceReload);
        }

        // Without the controller's reset handler (the virtual controller has none) nothing is loaded.
        [Fact]
        public void ResetIsRefusedWithoutTheControllerResetHandler()
        {
            var board = BoardHost.Load("Chip.AD6684", "Board.AD6684").Board("AD6684");

            var error = Assert.ThrowsAny<Exception>(() => BoardHost.Run(board, "Reset"));
            Assert.Contains("Could not execute firmware load handler", error.InnerException?.Message ?? error.Message);
        }

        /// <summary>
        /// A controller with a firmware loader and a controller reset, which record their runs; the reset answers
        /// <see cref="Reloaded"/>.
        /// </summary>
        private sealed class ResetController : StandInController
        {
            public ResetController()
                : base("Test", "reset-1", typeof(IFirmwareLoadHandler).ContextComponentName(), StandardHandlerId.ResetController.ToString())
            {
            }

            public bool Reloaded { get; set; }

            public List<Handler> Calls { get; } = new List<Handler>();

            protected override object CreateHandler(string id) => new Handler(this, id.Substring("Test.".Length));
        }

        private sealed class Handler : ProtocolHandler, IFirmwareLoadHandler
        {
            private readonly ResetController controller;

            public Handler(ResetController controller, string id)
            {
                this.controller = controller;
                this.Id = id;
            }

            public string Id { get; }

            public string FirmwarePath { get; set; }

            public string Version { get; set; }

            [TransactionProperties(IsScriptable = true)]
            public bool ForceReload { get; set; }

            bool ITransactionResult<bool>.Result => this.controller.Reloaded;

            protected override void OnLocked()
            {
            }

            protected override void OnUnlocking()
            {
            }

            protected override void CreateValidators()
            {
            }

            protected override void DoProtocolOperation() => this.controller.Calls.Add(this);
        }
    }
}
