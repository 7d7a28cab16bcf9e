/*
 * Checks the state of a physical tinyiiod board. It runs the board's firmware check and records
 * the result, then resets the board if it is not yet initialized, or otherwise runs each child
 * device's own CheckState transaction. A firmware mismatch then fails the sequence unless the
 * board is flagged as running non-standard firmware. Child devices that resolve no CheckState
 * transaction are remembered per instance and skipped on later invocations. Any exception is
 * traced and rethrown.
 */
using Support.IIO.Boards;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Support.IIO.Chips;

namespace Support.IIO.Sequences
{
    [ContextName("CheckState")]
    public class CheckStateSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Grows across invocations of this sequence instance, so a device added here is not
        /// retried by the same sequence object.
        /// </summary>
        private List<IDevice> devicesWithoutCheckState = new List<IDevice>();
        protected override void DoInvoke()
        {
            var tinyiiodBoard = this.Context as TinyiiodBoard;
            // True only when the state control reports Virtual; a state control that does not
            // implement IVirtualStateControl counts as physical.
            var isVirtual = (tinyiiodBoard?.StateControl as IVirtualStateControl)?.IsVirtual == HardwareVirtualState.Virtual;
            // Virtual boards and contexts that are not a TinyiiodBoard leave the sequence with
            // nothing done.
            if (tinyiiodBoard is not null && !isVirtual)
            {

                try
                {
                    var isInitializedParameter = tinyiiodBoard.Parameters.FindVirtualParameter<bool>("isinitialized");
                    var isNonStandardParameter = tinyiiodBoard.Parameters.FindVirtualParameter<bool>("firmwarenonstandard");

                    var nonStandardFirmware = isNonStandardParameter.Data;

                    // Runs before the initialization test, so the firmwarematch parameter is
                    // updated even when the board is about to be reset.
                    var firmwareMatch = GetFirmwareCheckResult(tinyiiodBoard);

                    // An uninitialized board is only reset and the sequence returns, so neither
                    // the child checks nor the firmware mismatch error happen in that pass.
                    if (!isInitializedParameter.Data)
                    {
                        this.RunResetSequence(tinyiiodBoard);
                        return;
                    }
                    else
                    {
                        // Children run in ChildDevices order; once a child's TryThrow raises its
                        // failure, the remaining children are not checked.
                        tinyiiodBoard.ChildDevices.Except(devicesWithoutCheckState).ForEach(c => RunCheckStateSequence(c));
                    }

                    // A mismatch is an error only when the board is not marked as running
                    // non-standard firmware.
                    if (!firmwareMatch && !nonStandardFirmware)
                    {
                        string foundVersion = string.Empty;
                        DortaTor.Csa.Hardware.ProtocolHandler fwCheckHandler;
                        tinyiiodBoard.TryLookupHandler(StandardHandlerId.FirmwareCheck, out fwCheckHandler);
                        // foundVersion receives the fw_version attribute of the first capture chip
                        // that has one, for use in the error message.
                        var capChip = tinyiiodBoard.ChildDevices.OfType<IIOCaptureChip>().FirstOrDefault(c => c.ContextAttributes.TryGetValue("fw_version", out foundVersion));
                        // The expected version can be reported only when the registered handler
                        // implements IFirmwareCheckHandler.
                        if (fwCheckHandler is IFirmwareCheckHandler h)
                        {
                            throw new InvalidOperationException($"Firmware Check Failed. Found firmware version {foundVersion} but expected {h.Version}");
                        }
                        else
                        {
                            throw new InvalidOperationException($"Firmware Check Failed. Found firmware version {foundVersion}.");
                        }
                    }

                }
                catch (Exception ex)
                {
                    DortaTor.Csa.Logging.TraceLogger.WriteLine($"Error in Check State: {ex.Message}");
                    throw;
                }

            }
        }

        /// <summary>
        /// Executes the board's FirmwareCheck handler as a transaction and raises its failure
        /// through TryThrow. It then reads the boolean result and mirrors it into the firmwarematch
        /// virtual parameter before returning it.
        /// </summary>
        private bool GetFirmwareCheckResult(TinyiiodBoard board)
        {
            var fwCheckTransaction = board.LookupHandler(StandardHandlerId.FirmwareCheck) as Transaction;
            TransactionManager.ExecuteTransaction(fwCheckTransaction);
            fwCheckTransaction.TryThrow();
            var firmwareMatch = (fwCheckTransaction as DortaTor.Csa.Transactions.ITransactionResult<bool>).Result;
            var firmwareMatchParam = board.Parameters.FindVirtualParameter<bool>("firmwarematch");
            firmwareMatchParam.Data = firmwareMatch;
            return firmwareMatch;
        }

        /// <summary>
        /// Resolves the device's Reset transaction by context name; unlike CheckState, a device
        /// that cannot resolve one is an error.
        /// </summary>
        private void RunResetSequence(IDevice device)
        {
            Transaction transaction = null;
            if (device is IContextTransactionResolver resolver)
            {
                resolver.TryResolve("Reset", out transaction);
            }
            if (transaction == null)
            {
                throw new InvalidOperationException("Could not resolve the Board Reset transaction");
            }
            TransactionManager.ExecuteTransaction(transaction);
            transaction.TryThrow();
        }
        /// <summary>
        /// Runs the device's CheckState transaction when it resolves; otherwise the device is
        /// logged and recorded so later invocations skip it instead of failing.
        /// </summary>
        private void RunCheckStateSequence(IDevice device)
        {
            Transaction transaction = null;
            if (device is IContextTransactionResolver resolver)
            {
                resolver.TryResolve("CheckState", out transaction);
            }
            if (transaction != null)
            {

                TransactionManager.ExecuteTransaction(transaction);
                transaction.TryThrow();
            }
            else
            {
                this.devicesWithoutCheckState.Add(device);
                DortaTor.Csa.Logging.TraceLogger.WriteLine($"Could not resolve CheckState for {device.Name}");
            }
        }
    }
}
