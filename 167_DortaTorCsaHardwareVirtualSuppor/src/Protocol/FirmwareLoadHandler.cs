namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    using System.Linq;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A transaction handler that reloads the firmware onto the firmware device if necessary, or does nothing
    /// if the current firmware is identical to the one being requested.
    /// </summary>
    [ContextName(typeof(IFirmwareLoadHandler))]
    public class FirmwareLoadHandler : VirtualProtocolHandlerBase, IFirmwareLoadHandler
    {
        /// <summary>
        /// Indicates whether firmware was actually loaded
        /// </summary>
        private bool wasReloaded;

        /// <summary>
        /// Gets or sets the path to the firmware image to be verified or loaded.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string FirmwarePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the <see cref="FirmwarePath"/> image
        /// is re-loaded, regardless of whether the current loaded firmware is identical.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        /// <summary>
        /// Gets or sets the firmware version contained in the binary image to match
        /// against. If not specified, uses the value from the given file.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public string Version { get; set; }

        /// <inheritdoc />
        bool ITransactionResult<bool>.Result => this.wasReloaded;

        /// <inheritdoc />
        protected override void OnLocked()
        {
        }

        /// <inheritdoc />
        protected override void DoVirtualProtocolOperation()
        {
            // The flag is cleared first so a run that returns early never reports a reload left
            // over from an earlier run.
            this.wasReloaded = false;

            if (!Controller.TryGetInterface(out IVirtualControllerState state))
            {
                // Without the virtual state interface no load is simulated and the result stays
                // false.
                return;
            }

            // if the virtual machine was reset, but we were not asked to check if firmware is reloaded, just return
            if (ForceReload || !state.WasReset)
            {
                // A load is simulated when it is forced or when no load has happened since the
                // virtual state was created or reset; otherwise the current firmware is treated as
                // already present.
                this.wasReloaded = true;

                // since we don't really "load" firmware into the virtual context, but rather
                // make sure it's loaded before we do anything, the 'match' is really just saying
                // whether nor not the virtual machine has been "reset" or "power-cycled".
                state.WasReset = true;

                // simulate what firmware load would do to the IO pin state
                state.ClearGpios();
            }
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
        }

        /// <inheritdoc />
        protected override void OnUnlocking()
        {
        }
    }
}
