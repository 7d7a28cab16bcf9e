/*
 * Loads the board's FPGA image. It looks up the board's FpgaImageLoad handler and sets its chip
 * component id from the controller type. It then resets the controller with ForceReload=False and
 * copies that reset's result into the loader's ForceReload flag. Finally it runs the load under a
 * wait cursor and calls TryThrow on the handler. A missing handler or a failed reset raises
 * InvalidOperationException.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Evaluation;

namespace Board.AD9689.Sequences
{
    /// <summary>
    /// Loads the FPGA image of the evaluation board.
    /// </summary>
    public static class FpgaProgrammer
    {
        /// <summary>
        /// Program FPGA
        /// </summary>
        /// <param name="board">Board to program FPGA</param>
        public static void Program(BoardBase board)
        {
            // Stays false unless the controller reset handler returns a result.
            bool reloadResult = false;

            // Determine if the controller is an ADS8
            bool isADS8 = board.Parent.Children.OfType<ControllerBoardBase>().First().Name.Contains("ADS8");

            ProtocolHandler handler;
            if (board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out handler))
            {
                // For AD9689
                handler.TryConfigure<IFpgaImageLoadHandler>(
                    fc =>
                    {
                        fc.ChipComponentId = "Chip.AD9689.AD9689Fpga{0}".FormatCurrent(isADS8 ? "ADS8" : string.Empty);
                    });

                // The handler must itself implement IFpgaImageLoadHandler; if it does not, this
                // cast throws InvalidCastException.
                IFpgaImageLoadHandler fpgaLoader = (IFpgaImageLoadHandler)(object)handler;

                // Reset the controller
                if (!board.TryExecuteHandler(StandardHandlerId.ControllerReset, "ForceReload=False", null, out reloadResult))
                {
                    throw new InvalidOperationException("Could not reset controller and load firmware!");
                }

                // Force a reload
                fpgaLoader.ForceReload = reloadResult;

                // The using block disposes the wait cursor even if the load throws.
                using (new WaitCursor())
                {
                    TransactionManager.ExecuteTransaction(handler);
                }

                handler.TryThrow();
            }
            else
            {
                throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
            }
        }
    }
}
