using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Whether the FPGA of the controller board holds a configuration and, when a chip is named (ChipComponentId), whether
    /// the controller board holds that FPGA chip, which the image load puts there with its image.
    /// </summary>
    [ContextName(typeof(IFpgaImageCheckHandler))]
    public class CsaFpgaCheckHandler : CsaHandlerBase<IFpga>, IFpgaImageCheckHandler
    {
        private bool result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string ImagePath { get; set; }

        public string ChipComponentId { get; set; }

        public string SelectionGroupId { get; set; }

        bool ITransactionResult<bool>.Result => this.result;

        /// <summary>
        /// The controller board of this handler's controller that the context reaches.
        /// </summary>
        protected BoardBase Carrier => this.Context.ResolveControllerComponents(null).Where(p => p.Key.Controller == this.Controller).Select(p => p.Key).OfType<BoardBase>().FirstOrDefault()
            ?? throw new ArgumentException("Could not find an FPGA ControllerBoard from the supplied context.", nameof(this.Context));

        /// <summary>
        /// The controller board's chip named by ChipComponentId (a chip's own id is the last part of its extension id), or null.
        /// </summary>
        protected ChipBase LoadedChip => this.Carrier.Children.OfType<ChipBase>().FirstOrDefault(c => c.Info.ComponentId.EqualsOrdinal(this.ChipComponentId.Split('.').Last(), true));

        protected override void DoProtocolOperation()
        {
            this.result = this.IsConfigured() && (string.IsNullOrWhiteSpace(this.ChipComponentId) || this.LoadedChip != null);
        }

        protected bool IsConfigured()
        {
            bool loaded = false;
            this.Peripheral.fpgaConfigStatus(ref loaded);
            return loaded;
        }
    }
}
