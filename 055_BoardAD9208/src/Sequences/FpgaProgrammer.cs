/*
 * Configures and runs the FPGA image handlers of an AD9208 board. The controller used is the first
 * ControllerBoardBase among the children of the board's parent, and its name selects the ADS8 FPGA
 * variant. The image check handler, when present, gets the FPGA chip component id and is stored on
 * the board for CheckState to run. The image load handler must exist; it runs after the controller
 * is recycled, and any failure it recorded is rethrown.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Utilities;

namespace Board.AD9208.Sequences
{
    /// <summary>
    /// Utility class to resolve and configure Fpga image programmer
    /// </summary>
    public static class FpgaProgrammer
    {
        public static void Program(BoardBase board)
        {
            var configSuccessful = false;
            var isADS8 = false;
            // First() throws if the board's parent has no controller board.
            var connector = board.Parent.Children.OfType<ControllerBoardBase>().First();
            if (connector.Name.Contains("ADS8"))
            {
                isADS8 = true;
            }

            // Both handlers receive the same component id. For example, a controller name
            // containing "ADS8" gives "Chip.AD9208.AD9208FpgaADS8", and any other name gives
            // "Chip.AD9208.AD9208Fpga".
            if (board.TryLookupHandler(StandardHandlerId.FpgaImageCheck, out var handler))
            {
                // override Chip component id using connector name for finding the chip
                handler.TryConfigure<IFpgaImageCheckHandler>(fc =>
                    fc.ChipComponentId = string.Format("Chip.{0}.{0}Fpga{1}", "AD9208", (isADS8 ? "ADS8" : string.Empty)));

                (board as AD9208Board).ImageCheckHandler = handler;
            }

            if (board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out handler))
            {
                // override Chip component id using connector name for finding the chip
                handler.TryConfigure<IFpgaImageLoadHandler>(fc =>
                    fc.ChipComponentId = $"Chip.AD9208.AD9208Fpga{(isADS8 ? "ADS8" : string.Empty)}");

                var fpg = (IFpgaImageLoadHandler)handler;

                // The recycle is requested with ForceReload=False, and its boolean result becomes
                // the load handler's ForceReload flag. So a successful recycle makes the image
                // load again. If the recycle handler cannot be executed, the method throws.
                if (!board.TryExecuteHandler(StandardHandlerId.ControllerRecycle, "ForceReload=False", null, out configSuccessful))
                {
                    throw new InvalidOperationException("Could not reset controller and load firmware!");
                }

                fpg.ForceReload = configSuccessful;

                // The wait cursor is shown only while the load handler runs, and the using block
                // releases it even if the handler throws.
                using (new WaitCursor())
                {
                    TransactionManager.ExecuteTransaction(handler);
                }

                handler.TryThrow(); // exception throws here
            }
            else
            {
                throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
            }
        }
    }
}
