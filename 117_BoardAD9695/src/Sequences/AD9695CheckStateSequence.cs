using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace Board.AD9695.Sequences
{
    /// <summary>
    /// Programs the FPGA on first use and checks that the board's FPGA image is loaded.
    /// </summary>
    [ContextName("CheckState")]
    public class AD9695CheckStateSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Kept as a single instance and thrown whenever hardware is not detected.
        /// </summary>
        readonly AssertExceptionArgs<HardwareState> unknownState = new AssertExceptionArgs<HardwareState>(HardwareState.Unknown);

        /// <summary>
        /// Per-instance flag, so the FPGA is programmed only on the first run of this sequence
        /// object.
        /// </summary>
        bool isFirstTime = true;

        protected override void DoInvoke()
        {
            if (Context is BoardBase board)
            {
                if (isFirstTime)
                {
                    isFirstTime = false;
                    FpgaProgrammer.Program(board);
                }

                // assert the board is indeed connected to a supported controller board
                bool isFpgaConfigured;
                // The result is ignored; isFpgaConfigured keeps whatever value the handler leaves,
                // and a false value fails the check below.
                board.TryExecuteHandler(StandardHandlerId.FpgaCheck, out isFpgaConfigured);

                bool isImageLoaded;
                // Prefers the handler configured with the AD9695 component id.
                if (((AD9695Board)board).ImageCheckHandler is ProtocolHandler fpgaHander)
                {
                    TransactionManager.ExecuteTransaction(fpgaHander);
                    fpgaHander.TryGetResult<bool>(out isImageLoaded);
                }
                else
                {
                    board.TryExecuteHandler(StandardHandlerId.FpgaImageCheck, out isImageLoaded);
                }

                // this is the point where we can report undetected hardware by thowing an
                // exception if nothing is detected at this point in time
                if (!(isFpgaConfigured && isImageLoaded))
                {
                    throw new Exception<AssertExceptionArgs<HardwareState>>(unknownState);
                }

                // Reads register 0x56F on the first chip; the read value is not used here.
                var deviceList = board.Children.OfType<ChipBase>();
                var setup8BitADSPart = deviceList.FirstOrDefault();
                if (setup8BitADSPart != null)
                {
                    var verify8 = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
                    verify8.Context = setup8BitADSPart;
                    verify8.Address = 0x0000056F;

                    TransactionManager.ExecuteTransaction(verify8);
                }

                return;
            }

            // Reached only when the context is not a board.
            throw new InvalidOperationException("Could not resolve the board!");
        }
    }
}
