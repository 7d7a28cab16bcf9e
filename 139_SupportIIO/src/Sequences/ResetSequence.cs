/*
 * Resets a TinyiiodBoard and its IIO capture chips. On real hardware with a firmware mismatch, the
 * first invoke only shows the firmware prompt and returns. Later invokes go on to handle the
 * system config, run each chip's Reset transaction, mark the board initialized and remove unused
 * init wizards. A non-board context does nothing.
 */
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport;
using Support.IIO.Boards;
using Support.IIO.Chips;
using System;
using System.Linq;
namespace Support.IIO.Sequences
{
    [ContextName("Reset")]
    public class ResetSequence : DeviceSequenceTransaction
    {
        #region fields

        /// <summary>
        /// True while DoInvoke runs; a call arriving meanwhile returns with no effect, and finally
        /// clears it even on an exception or early return.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Set when the prompt is shown and never cleared, so each instance prompts at most once
        /// and later invokes reset even if the firmware still mismatches.
        /// </summary>
        private bool isMsgShown;

        #endregion

        protected override void DoInvoke()
        {
            var board = Context as TinyiiodBoard;

            if (!isRunning)
            {
                isRunning = true;
                try
                {
                    if (board != null)
                    {
                        var isFirmWareMatchParam = board.Parameters.FindVirtualParameter<bool>("firmwarematch", false);
                        // Virtual hardware skips the firmware prompt; a StateControl that is not
                        // an IVirtualStateControl makes this line throw.
                        var isFirmwareState = (board.StateControl as IVirtualStateControl)!.IsVirtual != HardwareVirtualState.Virtual;

                        if (!isFirmWareMatchParam.Data && isFirmwareState && !isMsgShown)
                        {
                            PromptToFlashCorrectFirmware(board);
                            // Returning here skips the chip resets and the initialized flag until
                            // a later invoke.
                            return;
                        }
                        board.HandleSystemConfigFoundInContext();
                        RunChipResetSeqences(board);
                        // Reached only when every chip reset succeeded, since a thrown transaction
                        // leaves before this line.
                        board.Parameters.FindVirtualParameter<bool>("isinitialized", true).Data = true;
                        board.RemoveUnusedInitWizard();
                    }
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine("Error in Reset: ");
                    throw;
                }
                finally
                {
                    // Cleared in finally so a failed reset does not block later invokes.
                    isRunning=false;
                }
            }
        }
        protected virtual void RunChipResetSeqences(TinyiiodBoard board)
        {
            board.ChildDevices.OfType<IIOCaptureChip>().ForEach(chip =>
            {
                // A chip that is not a resolver, or has no "@Reset" handler, is skipped without
                // error.
                if ((chip as IContextTransactionResolver)?.TryResolve("@" + nameof(SupportedIIOHandlers.Reset), out Transaction transaction) == true)
                {
                    TransactionManager.ExecuteTransaction(transaction);
                    // A failing chip's exception leaves the loop, so chips after it are not reset.
                    transaction.TryThrow();
                }
            });
        }

        protected virtual void PromptToFlashCorrectFirmware(TinyiiodBoard board)
        {
            string firmwareName;
            // The controller board's component id picks the name shown in the prompt; no
            // controller board, or an unlisted id, gives the default text.
            var controllerBoard = board.Parent.Components.OfType<ControllerBoardBase>().FirstOrDefault()?.Info.ComponentId;
            switch (controllerBoard)
            {
                case "ADIIOSDPK1Board":
                    firmwareName = "SDP-K1";
                    break;
                case "ADIIOH563Board":
                    firmwareName = "Nucleo-H563ZI";
                    break;
                default:
                    firmwareName = "Unknown Controller Board";
                    break;
            }

            var param = new MessageBoxParameters($"ACE has detected a mis-match between the version of firmware on " +
                              $"the {firmwareName} and the firmware version expected by the plug in.\n" +
                              $"ACE will load a new firmware image on to the {firmwareName}.\n" +
                              $"This process can take 30-40 seconds during which time ACE will be unresponsive.\n", "Firmware Load Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Set before the box is shown, so declining or a failed flash still counts as
            // prompted.
            isMsgShown = true;
            //Show the message box and handle the user input automatically while loading the firmware
            if (board.MessageBox.ShowMessageBox(param) == MessageBoxResult.Yes)
            {
                //User has opted for the correct firmware. Try flashing it
                if (!board.TryFlashFirmware(false, out Exception? flashException))
                {
                    TraceLogger.WriteLine("Failed to flash firmware! The device might not function as expected!");
                    // The exception passes through DoInvoke's catch, so the reset is not run.
                    throw flashException;
                }
            }
            else
            {
                //User wants to move forward on a non-standard/unexpected firmware. Accept the user's wish and inform a warning. The plug-in might not function as expected
                //This is an override option to whatsoever version of firmware the plug-in would seem to fit.
                board.Parameters.FindVirtualParameter<bool>("firmwarenonstandard", false).Data = true;
                // Either answer ends the prompt, and DoInvoke then returns without resetting.
                board.MessageBox.ShowMessageBox(new MessageBoxParameters("Continuing with non-standard firmware. The plugin might not function as expected.",
                            "Non-Standard firmware", MessageBoxButton.OK, MessageBoxImage.Warning));
                TraceLogger.WriteLine($"INFO {board.Name}: User has opted to use non-standard firmware!");
            }
        }
    }
}
