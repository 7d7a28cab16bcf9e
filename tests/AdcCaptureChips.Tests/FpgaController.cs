using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace AdcCaptureChips.Tests
{
    /// <summary>
    /// An FPGA carrier controller (ADS7-V2 / ADS8-V1) with the SPI bus to the converter (the chip tests' SPI device), whose
    /// other protocol handlers record what the board sequences hand them: the handler, the FPGA chip component id and whether the image load is forced. Each handler answers
    /// <see cref="Answer"/> (true unless a test sets another answer for it).
    /// </summary>
    internal sealed class FpgaController : Chips.Tests.StandInController
    {
        public FpgaController()
            : base("Fpga", "fpga-1", new[] { typeof(IFpgaImageCheckHandler).ContextComponentName(), typeof(IFpgaImageLoadHandler).ContextComponentName(), typeof(ISpiWriteReadHandler).ContextComponentName() }
                .Concat(Enum.GetNames(typeof(StandardHandlerId)).Skip(12)).ToArray())
        {
        }

        /// <summary>
        /// The handlers run, in order.
        /// </summary>
        public List<FpgaHandler> Calls { get; } = new List<FpgaHandler>();

        public Dictionary<string, bool> Answer { get; } = new Dictionary<string, bool>();

        protected override object CreateHandler(string id) => id == "Fpga." + typeof(ISpiWriteReadHandler).ContextComponentName()
            ? new Chips.Tests.GpioSpiDevice()
            : (object)new FpgaHandler(this, id.Substring("Fpga.".Length));
    }

    /// <summary>
    /// A handler of <see cref="FpgaController"/>.
    /// </summary>
    internal sealed class FpgaHandler : ProtocolHandler, IFpgaImageLoadHandler, IFpgaImageCheckHandler
    {
        private readonly FpgaController controller;

        public FpgaHandler(FpgaController controller, string id)
        {
            this.controller = controller;
            this.Id = id;
        }

        public string Id { get; }

        public string ImagePath { get; set; }

        [TransactionProperties(IsScriptable = true)]
        public bool ForceReload { get; set; }

        public string ChipComponentId { get; set; }

        public string SelectionGroupId { get; set; }

        bool ITransactionResult<bool>.Result => !this.controller.Answer.TryGetValue(this.Id, out var answer) || answer;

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

    /// <summary>
    /// The FPGA carrier's controller board: named as the carrier (the boards tell ADS7 from ADS8 by it), with the
    /// FPGA chip that it holds, on the recording controller.
    /// </summary>
    internal sealed class FpgaControllerBoard : ControllerBoardBase, IControllerComponent
    {
        public FpgaControllerBoard(IChipFactory chips, string name, FpgaController controller)
            : base(chips)
        {
            this.FpgaController = controller;
            this.AllowsRename = true;
            this.SetName(name);
        }

        public FpgaController FpgaController { get; }

        IController IControllerComponent.Controller => this.FpgaController;

        IControllerAcquirer IControllerComponent.Acquirer => null;

        public void Add(ChipBase chip) => this.AddChild(chip);
    }
}
