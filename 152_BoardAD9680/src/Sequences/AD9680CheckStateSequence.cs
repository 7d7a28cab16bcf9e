/*
 * Checks that a board's FPGA is present and carries the expected image. The board is first
 * programmed through FpgaProgrammer.Program. The hardware detection handler and the FPGA image
 * check handler then each yield a flag. Both flags must be true, or an assertion exception
 * carrying HardwareState.Unknown is thrown. Only after that check passes is one register read
 * issued on the board's first chip child.
 */
using System;
using System.Linq;
using System.Numerics;

using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.AD9680.Sequences
{
    [ContextName("CheckState")]
    public class AD9680CheckStateSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            if (!(Context is BoardBase board))
            {
                throw new InvalidOperationException("Could not resolve the board!");
            }

            bool isFpgaPresent = false;
            // Both flags start false. If no image check handler is found, isFpgaWithExpectedImage
            // keeps that value and the check below throws.
            bool isFpgaWithExpectedImage = false;

            FpgaProgrammer.Program(board);

            board.TryExecuteHandler(StandardHandlerId.HardwareDetection, out isFpgaPresent);
            if (board.TryLookupHandler(StandardHandlerId.FpgaImageCheck, out ProtocolHandler fpgaImageCheckHandler))
            {
                // Points the image check at the same chip component id that FpgaProgrammer uses
                // when loading the image.
                fpgaImageCheckHandler.TryConfigure<IFpgaImageCheckHandler>(fc => fc.ChipComponentId = "Chip.AD9680.AD9680FpgaChip");
                TransactionManager.ExecuteTransaction(fpgaImageCheckHandler);
                fpgaImageCheckHandler.TryGetResult(out isFpgaWithExpectedImage);
            }

            if (!isFpgaPresent || !isFpgaWithExpectedImage)
            {
                throw new Exception<AssertExceptionArgs<HardwareState>>(unknownState);
            }
            var rwTransactionContext = board.Children.OfType<ChipBase>().FirstOrDefault();
            // When the board has no ChipBase child, the read is skipped without error.
            if (rwTransactionContext != null)
            {
                var t = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
                t.Context = rwTransactionContext;
                t.Address = 0x056F;
                TransactionManager.ExecuteTransaction(t);
            }
        }

        /// <summary>
        /// A single readonly instance is reused for every thrown assertion.
        /// </summary>
        private readonly AssertExceptionArgs<HardwareState>
            unknownState = new AssertExceptionArgs<HardwareState>(HardwareState.Unknown);
    }        
}
