using System;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Utilities;

namespace Board.AD9208.Sequences
{
    /// <summary>
    /// CheckState transaction for AD9208Board
    /// </summary>
    /// <remarks>
    /// This class carries out the system check transaction for AD9208 on the Board.AD9208 board.
    /// </remarks>
    [ContextName("CheckState")]
    public class AD9208CheckStateSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// A failed power or image check is reported as hardware state Uninitialised.
        /// </summary>
        private readonly AssertExceptionArgs<HardwareState> unknownState = new AssertExceptionArgs<HardwareState>(HardwareState.Uninitialised);

        private bool isFirstTime = true;

        /// <summary>
        /// Actual handler for the DoInvoke method
        /// </summary>
        protected override void DoInvoke()
        {
			if (!(Context is BoardBase boardBase))
            {
                throw new InvalidOperationException("Could not resolve the board!");
			}
            // The FPGA image is programmed only on the first check by this instance; later checks
            // only verify it.
            if (isFirstTime)
            {
                FpgaProgrammer.Program(boardBase);
                isFirstTime = false;
            }
            // check for controller supply
            boardBase.TryExecuteHandler(StandardHandlerId.ControllerPowerCheck, out bool controllerSupplied);

            // check for on-board FPGA loading
            bool fpgaImageLoaded;
            // A handler stored by FpgaProgrammer already has the chip component id overridden, so
            // it is preferred over the standard lookup.
            if ((boardBase as AD9208Board).ImageCheckHandler is ProtocolHandler imageCheckHandler)
            {
                TransactionManager.ExecuteTransaction(imageCheckHandler);
                imageCheckHandler.TryGetResult(out fpgaImageLoaded);
            }
            else
            {
                boardBase.TryExecuteHandler(StandardHandlerId.FpgaImageCheck, out fpgaImageLoaded);
            }

            // If either check's handler is missing, its flag stays false, so this still throws.
            if (!(controllerSupplied && fpgaImageLoaded))
            {
                throw new Exception<AssertExceptionArgs<HardwareState>>(unknownState);
            }

            // ensure that the chip is responsive by reading a register
            var chip = boardBase.Children.OfType<ChipBase>().FirstOrDefault();
            if (chip != null)
            {
                // Any register read proves the chip answers on the bus; the value read is not
                // used.
                var readTrans = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
                readTrans.Context = chip;
                readTrans.Address = 0x056F;

                TransactionManager.ExecuteTransaction(readTrans);
            }
        }
    }
}
