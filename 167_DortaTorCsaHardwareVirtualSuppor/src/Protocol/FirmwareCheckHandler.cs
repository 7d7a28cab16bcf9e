namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    using System.Linq;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A transaction handler that determines if firmware has been re-loaded on the firmware
    /// device.  This is necessary so that the software doesn't always assume that a certain
    /// state is valid.
    /// </summary>
    [ContextName(typeof(IFirmwareCheckHandler))]
    public class FirmwareCheckHandler : VirtualProtocolHandlerBase, IFirmwareCheckHandler
    {
        /// <summary>
        /// Hols the value of whether the expected image was loaded on the controller/firmware device
        /// </summary>
        private bool match;

        /// <summary>
        /// Gets or sets the path to the expected EBF or other image file.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string FirmwarePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the version of the firmware
        /// running must match the <see cref="FirmwarePath"/> exactly.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ExactMatch { get; set; }

        /// <summary>
        /// Gets or sets the firmware version contained in the binary image to match
        /// against. If not specified, uses the value from the given file.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public string Version { get; set; }

        /// <inheritdoc />
        bool ITransactionResult<bool>.Result => this.match;
        /// <inheritdoc />
        protected override void OnLocked()
        {
        }

        /// <inheritdoc />
        protected override void OnUnlocking()
        {
        }

        /// <inheritdoc />
        protected override void DoVirtualProtocolOperation()
        {
            if (!Controller.TryGetInterface(out IVirtualControllerState state))
            {
                // Without the virtual state interface the result keeps its previous value, false
                // on a new handler, so the check reports no match.
                return;
            }

            // since we don't really "load" firmware into the virtual context, but rather
            // make sure it's loaded before we do anything, the 'match' is really just saying
            // whether nor not the virtual machine has been "reset" or "power-cycled".
            this.match = state.WasReset;
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
        }
    }
}
