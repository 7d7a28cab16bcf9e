/*
 * Loads the FPGA image for the AD9680 chip component onto a board. It first runs the board's
 * FpgaReset handler and passes its reload flag as ForceReload to the FpgaLoad handler. It then
 * executes that handler under a wait cursor and calls TryThrow on it afterwards. A board without
 * an FpgaLoad handler, or a failed FpgaReset call, raises InvalidOperationException.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;

namespace Board.AD9680.Sequences
{
    /// <summary>
    /// Class for loading firmware
    /// </summary>
    public static class FpgaProgrammer
    {
        /// <summary>
        /// Method to program fpga
        /// </summary>
        /// <param name="board">Board</param>
        public static void Program(BoardBase board)
        {
            var isBoardReloaded = false;
            // First() throws if the board's parent has no ControllerBoardBase child, so that
            // sibling must exist.
            var isV2Fmc = board.Parent.Children.OfType<ControllerBoardBase>().First().Name.Contains("ADS7-V2");

            //Programming the board fpga with required imagge            
            if (board.TryLookupHandler(StandardHandlerId.FpgaLoad,
                    out ProtocolHandler fpgaImageLoadHandler))
            {
                fpgaImageLoadHandler.TryConfigure<IFpgaImageLoadHandler>(fc =>
                    fc.ChipComponentId = "Chip.AD9680.AD9680FpgaChip");

                // This is a direct cast, so a handler that does not implement
                // IFpgaImageLoadHandler throws InvalidCastException here.
                IFpgaImageLoadHandler fpgaImageLoader = (IFpgaImageLoadHandler)fpgaImageLoadHandler;

                if (!board.TryExecuteHandler(StandardHandlerId.FpgaReset,
                        "ForceReload=False", null, out isBoardReloaded))
                {
                    throw new InvalidOperationException("Could not reset controller and load firmware!");
                }

                fpgaImageLoader.ForceReload = isBoardReloaded;
                 
                using (new WaitCursor())
                    TransactionManager.ExecuteTransaction(fpgaImageLoadHandler);
                // Runs after the using block, so the wait cursor is already disposed at this
                // point.
                fpgaImageLoadHandler.TryThrow();
            }
            else
            {
                throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
            }
        }
    }
}
