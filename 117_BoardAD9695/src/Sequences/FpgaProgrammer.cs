/*
 * Loads the AD9695 FPGA image through the board's handlers. The image component id gets an ADS8
 * suffix when the first controller board's name contains ADS8. If the board has an image check
 * handler, it is configured and stored on the board for later checks. The image load handler then
 * runs, with its ForceReload flag taken from the result of the ResetController handler. A board
 * without a load handler throws.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Hardware.Protocol;
using System.Numerics;

namespace Board.AD9695.Sequences
{
    public static class FpgaProgrammer
    {
        public static void Program(BoardBase board)
        {
            bool resetControllerAndLoadFpga = false;
            // First throws if the parent has no controller board. For example, an ADS8 controller
            // yields "Chip.AD9695.AD9695FpgaADS8", while any other controller yields
            // "Chip.AD9695.AD9695Fpga".
            var isADS8 = board.Parent.Children.OfType<ControllerBoardBase>().First().Name.Contains("ADS8"); 

            if (board.TryLookupHandler(StandardHandlerId.FpgaImageCheck, out var fpgaHandler))
            {
                fpgaHandler.TryConfigure<IFpgaImageCheckHandler>(fc => fc.ChipComponentId = $"Chip.AD9695.AD9695Fpga{(isADS8 ? "ADS8" : String.Empty)}");
                (board as AD9695Board).ImageCheckHandler = fpgaHandler;
            }

            if (board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out fpgaHandler))
            {
                fpgaHandler.TryConfigure<IFpgaImageLoadHandler>(fc => fc.ChipComponentId = $"Chip.AD9695.AD9695Fpga{(isADS8 ? "ADS8" : String.Empty)}");

                var loadHandler = (IFpgaImageLoadHandler)fpgaHandler;

                // If the ResetController handler cannot be executed, this throws before any image
                // load is attempted.
                if (!board.TryExecuteHandler(StandardHandlerId.ResetController, "ForceReload=False", null, out resetControllerAndLoadFpga))
                {
                    throw new InvalidOperationException("Could not reset controller and load firmware!");
                }

                loadHandler.ForceReload = resetControllerAndLoadFpga;

                using (new WaitCursor())
                {
                    TransactionManager.ExecuteTransaction(fpgaHandler);
                }

                // TryThrow rethrows a failed load. The return then skips the final throw, which is
                // reached only when no image load handler exists.
                fpgaHandler.TryThrow();
                return;
            }
            throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
        }
    }
}
