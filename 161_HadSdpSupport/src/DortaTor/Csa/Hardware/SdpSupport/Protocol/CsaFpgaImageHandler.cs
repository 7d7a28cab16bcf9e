using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Loads the FPGA chip named by ChipComponentId onto the controller board and programs its image (ImagePath, else the
    /// one the chip gives for this controller and board) into the controller's FPGA, unless the FPGA is configured and no
    /// reload is asked for.
    /// </summary>
    [ContextName(typeof(IFpgaImageLoadHandler))]
    public class CsaFpgaImageHandler : CsaFpgaCheckHandler, IFpgaImageLoadHandler
    {
        private bool loaded;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        bool ITransactionResult<bool>.Result => this.loaded;

        protected override void DoProtocolOperation()
        {
            var imagePath = this.ImagePath;
            if (!string.IsNullOrWhiteSpace(this.ChipComponentId))
            {
                var chip = this.LoadedChip ?? this.Carrier.LoadChip(this.ChipComponentId, this.SelectionGroupId, false);
                if (string.IsNullOrWhiteSpace(imagePath) && chip is IFpgaImageProvider provider && this.Context is IEvalComponent board)
                {
                    provider.TryGetImagePath(this.Controller.ControllerComponentInfo.ComponentId, board.Info.ComponentId, out imagePath);
                }
            }

            if (!this.ForceReload && this.IsConfigured())
            {
                this.loaded = true;
                return;
            }

            this.loaded = this.Peripheral.programFpga(imagePath) == 0 && this.IsConfigured();
        }
    }
}
