/*
 * Loads a new firmware image onto a TinyiiodBoard once the user confirms a warning dialog, taking
 * the file path from the delegate passed to the constructor. Initialize must run first, because it
 * stores the board that ExecuteWizardAction uses and rejects any other device. Whether the flash
 * succeeds, fails or is cancelled, a "PostFirmwareUpdate" transaction runs afterwards if the board
 * resolves one.
 */
using System;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using Support.IIO.Boards;

namespace Support.IIO.Controllers
{
    public class FirmwareWizardController : IWizardController
    {
        TinyiiodBoard board;
        Func<string> firmwareFileSelector;

        public FirmwareWizardController(Func<string> firmwareFileSelector)
        {
            this.firmwareFileSelector = firmwareFileSelector;
        }

        public void Initialize(WizardViewModel wizard)
        {
            // The as cast yields null for any other device type, and that case is rejected here.
            board = wizard.Device as TinyiiodBoard;
            if (board == null)
            {
                throw new NotSupportedException("Firmware Wizard is only supported on TinyIIOd boards!!");
            }
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            try
            {
                var message = new MessageBoxParameters("ACE is about to load a new firmware image on to the SDP-K1.\n" +
                    "This process will take 30-40 seconds during which time ACE will be unresponsive.\n" +
                    "Click OK if you want to continue.",
                    "Firmware Load Warning",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question);
                var confirmation = board.MessageBox.ShowMessageBox(message);
                // Any answer other than OK skips flashing, but the finally block still runs and
                // the method returns true.
                if (confirmation == MessageBoxResult.OK)
                {
                    // The file selector is called only after the user confirms.
                    string firmwareLocation = firmwareFileSelector.Invoke();
                    if (!board.TryFlashFirmware(firmwareLocation, true, out Exception exception))
                    {
                        TraceLogger.WriteLine("Failed to flash firmware! The device might not function as expected!");
                        // Throws the exception that TryFlashFirmware reported; the catch below
                        // logs it again and rethrows it.
                        throw exception;
                    }
                }
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine($"Failed to load firmware with execption {e}");
                throw;
            }
            finally
            {
                // If TryThrow here throws, its exception replaces any exception still propagating
                // from the try block.
                if(((IContextTransactionResolver)board).TryResolve("PostFirmwareUpdate", out Transaction postFirmwareUpdateTransaction))
                {
                    TransactionManager.ExecuteTransaction(postFirmwareUpdateTransaction);
                    postFirmwareUpdateTransaction.TryThrow();
                }
            }
            return true;
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }
    }
}
