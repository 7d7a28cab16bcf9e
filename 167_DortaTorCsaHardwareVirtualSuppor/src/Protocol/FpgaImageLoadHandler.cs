/*
 * Selects, and loads if needed, the FPGA chip on this controller's board when the controller is
 * virtual, then checks that an FPGA image file can be found. DoVirtualProtocolOperation finds the
 * board that belongs to Controller and reads its chip-selector parameter for SelectionGroupId to
 * see which chip is selected. If no chip is selected, or the selected chip is not ChipComponentId,
 * it loads that chip and writes the new selection back to the selector. Only when ForceReload is
 * set does it go on to find an image path, either from ImagePath or from the chip itself.
 */
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    [ContextName(typeof(IFpgaImageLoadHandler))]
    public class FpgaImageLoadHandler
        : VirtualProtocolHandlerBase, IFpgaImageLoadHandler, ITransactionResult<bool>
    {
        #region Constructor

        public FpgaImageLoadHandler()
            : base()
        {
        }

        #endregion

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string ImagePath { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, DefaultValue = "")]
        public string ChipComponentId { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, DefaultValue = "")]
        public string SelectionGroupId { get; set; }

        private bool wasReloaded = false;
        /// <summary>
        /// Explicit interface member, so the result is seen only through
        /// ITransactionResult&lt;bool&gt;.
        /// </summary>
        bool ITransactionResult<bool>.Result
        {
            get { return wasReloaded; }
        }

        protected override void OnLocked()
        {

        }

        protected override void OnUnlocking()
        {

        }

        protected override void DoVirtualProtocolOperation()
        {
            var evalComponent = Context as IEvalComponent;

            // A blank ChipComponentId ends the operation before the board lookup, so
            // SelectionGroupId is not checked at all.
            if (string.IsNullOrWhiteSpace(ChipComponentId))
            {
                return;
            }

            // SelectionGroupId is needed from here on, both to match the selector and as the group
            // passed to LoadChip.
            SelectionGroupId.AssertNotNullOrEmpty("SelectionGroupId");

            ChipBase fpgaChip = null;
            // Takes the first BoardBase among the context's controller components whose key's
            // Controller is this handler's Controller.
            var fpgaBoard = Context.ResolveControllerComponents(null).Where(p => p.Key.Controller == Controller).Select(p => p.Key).OfType<BoardBase>().FirstOrDefault();
            if (fpgaBoard == null)
            {
                throw new ArgumentException("Could not find an FPGA ControllerBoard from the supplied context.", "Context");
            }

            // The selector is the first int parameter whose UniqueId ends with SelectionGroupId.
            // If the board has no such parameter, the chip is loaded directly.
            var chipSelector = fpgaBoard.ChipSelectorParameters.OfType<IDeviceParameter<int>>().FirstOrDefault(s => s.UniqueId.EndsWithOrdinal(SelectionGroupId, true));
            if (chipSelector == null)
            {
                fpgaChip = fpgaBoard.LoadChip(ChipComponentId, SelectionGroupId, false);
            }
            else
            {
                // The cast requires an EnumerationValidator<int>. The element whose Value equals
                // the selector's Data gives the display name of the selected chip, and First
                // throws if no element matches.
                EnumerationValidator<int> chipSelectorValidator = (EnumerationValidator<int>)chipSelector.Validator;
                var element = chipSelectorValidator.Elements.First(e => e.Value == chipSelector.Data);
                fpgaChip = fpgaBoard.Children.OfType<ChipBase>()
                    .FirstOrDefault(c => c.Name == element.DisplayName);

                // Reloads when no child chip has that name or its component id differs. The
                // selector is then moved to the element whose DisplayName equals the new chip's
                // Name.
                if (fpgaChip == null || !fpgaChip.Info.ComponentId.EqualsOrdinal(ChipComponentId, true))
                {
                    fpgaChip = fpgaBoard.LoadChip(ChipComponentId, SelectionGroupId, false);

                    element = chipSelectorValidator.Elements.First(e => e.DisplayName == fpgaChip.Name);
                    chipSelector.Data = element.Value;
                }
            }

            // Without ForceReload the operation ends once the chip is selected, and no image path
            // is checked.
            if (!ForceReload)
            {
                return;
            }

            var imagePath = ImagePath;
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                // With a blank ImagePath, the chip may supply a path keyed by the controller's and
                // eval component's component ids. A successful lookup ends the operation.
                var imageProvider = fpgaChip as IFpgaImageProvider;
                if (imageProvider != null && evalComponent != null && 
                    imageProvider.TryGetImagePath(Controller.ControllerComponentInfo.ComponentId, evalComponent.Info.ComponentId, out imagePath))
                {
                    return;
                }
            }

            // Reached with an explicit ImagePath or after a failed provider lookup. A null or
            // blank path fails File.Exists and throws.
            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException("Could not find a valid FPGA image at the specified path.", imagePath);
            }
        }

        protected override void CreateValidators()
        {
            // Blank paths pass, in line with the provider fallback used at run time. Any other
            // path must name an existing file.
            ApplyValidator(() => ImagePath, item =>
                string.IsNullOrWhiteSpace(item.Value) || File.Exists(item.Value)
                    ? ValidationResult.Success
                    : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.General, "Fpga Image file was not found at the location " + item.Value)
            );
        }
    }
}
