namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A control class for the BIG FPGA Image Load sequence.
    /// </summary>
    [ContextName(typeof(IFpgaImageCheckHandler))]
    public class FpgaImageCheckHandler : VirtualProtocolHandlerBase, IFpgaImageCheckHandler
    {
        /// <summary>
        /// Holds the loaded state of the FPGA Image, loaded or not loaded?
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Gets or sets the path of the FPGA file to load.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string ImagePath { get; set; }

        /// <summary>
        /// Gets or sets the ID of the chip component to hand over to
        /// this handler for the sequence. Used to execute the
        /// FPGA Image Load sequence of the given
        /// FPGA chip component.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "")]
        public string ChipComponentId { get; set; }

        /// <summary>
        /// Gets or sets the selection group ID of the chip selector
        /// to use between multiple different devices.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "")]
        public string SelectionGroupId { get; set; }

        /// <inheritdoc />
        bool ITransactionResult<bool>.Result => this.isLoaded;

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
            // If this has been tried but there is no chip component, then an additional
            // match operation will be done during the main part of the handler, so there is
            // no need to stop the teardown and transaction results now.
            if (string.IsNullOrWhiteSpace(ChipComponentId))
            {
                // With no chip component the handler does nothing and leaves the loaded flag at
                // its previous value, false on a new handler.
                return;
            }

            // A component ID without a selection group is rejected, because the chip selector is
            // found by the group suffix.
            SelectionGroupId.AssertNotNullOrEmpty(nameof(SelectionGroupId));

            // Only a board component owned by this same controller counts; the first one found is
            // used.
            var board = this.Context.ResolveControllerComponents(null).Where(p => p.Key.Controller == this.Controller).
                Select(p => p.Key).OfType<BoardBase>().FirstOrDefault();

            if (board is null)
            {
                throw new System.ArgumentException("Could not find an FPGA ControllerBoard from the supplied context.", nameof(Context));
            }

            // The selector is matched by a case-insensitive ordinal suffix of its unique ID, so
            // two selectors whose IDs end the same way resolve to the first one.
            var chipSelector = board.ChipSelectorParameters.OfType<IDeviceParameter<int>>().FirstOrDefault(
                s => s.UniqueId.EndsWithOrdinal(this.SelectionGroupId, true));

            // If this handler is being run, but still waiting for the FPGA image, then the chip selector may not have been
            // added yet.  Just return if this is the case.
            if (chipSelector is null)
            {
                this.isLoaded = false;
                return;
            }

            // The cast requires the selector validator to be an integer enumeration validator, and
            // First throws if the selected value is not one of its elements.
            var elements = (EnumerationValidator<int>)chipSelector.Validator;
            var element = elements.Elements.First(e => e.Value == chipSelector.Data);

            // The selected chip is found by matching the element display name exactly against
            // child chip names.
            var chip = board.Children.OfType<ChipBase>().FirstOrDefault(c => c.Name == element.DisplayName);

            // If the selected chip is missing or is a different component than requested, the
            // image is reported as not loaded.
            if (chip is null || !chip.Info.ComponentId.EqualsOrdinal(ChipComponentId, true))
            {
                this.isLoaded = false;
                return;
            }

            // Make sure sequence is preloaded on the chip component
            DeviceSequenceTransaction sequence = null;
            // When the chip has no image load sequence nothing runs and the loaded flag keeps its
            // previous value.
            if (chip.Sequences.TryGetSequence(DeviceSequenceId.FpgaImageLoad, out sequence))
            {
                TransactionManager.ExecuteTransaction(sequence);

                // something went wrong with being able to check the device.
                if (sequence.HasException)
                {
                    this.isLoaded = false;
                    // The flag is set to false before rethrowing so a failed sequence never leaves
                    // a stale true result; a sequence that succeeds sets the flag to true.
                    sequence.TryThrow();
                }
                else
                {
                    this.isLoaded = true;
                }
            }
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
            ApplyValidator(() => ImagePath, item =>
            {
                // An empty path passes validation, and a path to a missing file only raises a
                // warning, so the transaction can still run.
                return string.IsNullOrWhiteSpace(item.Value) || File.Exists(item.Value)
                    ? ValidationResult.Success
                    : new ValidationResult(
                        ValidationMessageType.Warning,
                        ValidationMessageCode.ParameterValue,
                        "Fpga Image file was not found at the location " + item.Value);
            });
        }
    }
}
