/*
 * Checks that the board's hardware can be reached. On the first run of an instance it loads the
 * FPGA image through FpgaProgrammer, then runs the board's hardware-detection handler and, if the
 * board has one, the FPGA image check handler set for the controller type. If detection or the
 * image check does not report success, it throws an assertion carrying HardwareState.Unknown.
 * Otherwise it reads one register from the first chip on the board.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.AD9689.Sequences
{
    /// <summary>
    /// Board check state handler
    /// </summary>
    [ContextName("CheckState")]
    public class AD9689CheckStateSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Unknown state assertion
        /// </summary>
        private readonly AssertExceptionArgs<HardwareState> unknownState = new AssertExceptionArgs<HardwareState>(HardwareState.Unknown);

        /// <summary>
        /// Flag indicating if this is the first time this sequence is executed.
        /// </summary>
        private bool isFirstTime = true;

        /// <summary>
        /// Execute this transaction
        /// </summary>
        protected override void DoInvoke()
        {
            BoardBase board = this.Context as BoardBase;
            if (board != null)
            {
                // Both flags start false, so a handler that is missing or gives no result leads to
                // the Unknown-state exception below.
                bool detected = false;
                bool fpgaFound = false;

                if (this.isFirstTime)
                {
                    // The flag is cleared only after Program returns, so if programming throws,
                    // the next run of this instance tries again.
                    FpgaProgrammer.Program(board);

                    this.isFirstTime = false;
                }

                board.TryExecuteHandler(StandardHandlerId.DetectHardware, out detected);

                // Determine if the controller is an ADS8
                bool isADS8 = board.Parent.Children.OfType<ControllerBoardBase>().First().Name.Contains("ADS8");

                ProtocolHandler handler;
                // Without an FpgaImageCheck handler, fpgaFound stays false and the check fails.
                if (board.TryLookupHandler(StandardHandlerId.FpgaImageCheck, out handler))
                {
                    // For AD9689
                    handler.TryConfigure<IFpgaImageCheckHandler>(
                        fc =>
                        {
                            // A controller named, for example, "ADS8-x" gives
                            // "Chip.AD9689.AD9689FpgaADS8"; any other name gives
                            // "Chip.AD9689.AD9689Fpga".
                            fc.ChipComponentId = string.Format("Chip.AD9689.AD9689Fpga{0}", isADS8 ? "ADS8" : string.Empty);
                        });

                    TransactionManager.ExecuteTransaction(handler);
                    handler.TryGetResult(out fpgaFound);
                }

                // Controller or FPGA is not found
                if (!detected || !fpgaFound)
                {
                    throw new Exception<AssertExceptionArgs<HardwareState>>(this.unknownState);
                }

                // Let's read some register
                ChipBase chip = board.Children.OfType<ChipBase>().FirstOrDefault();
                // A board with no chip skips the read without raising an error.
                if (chip != null)
                {
                    ReadRegisterTransaction readTransation = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
                    readTransation.Context = chip;
                    readTransation.Address = 0x000056F;
                    // The value read is not used here.
                    TransactionManager.ExecuteTransaction(readTransation);
                }
            }
            else
            {
                throw new InvalidOperationException("Could not resolve the board!");
            }
        }
    }
}
