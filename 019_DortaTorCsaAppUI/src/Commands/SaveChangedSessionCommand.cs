/*
 * Saves the changed active session in place when it already has a file path. Otherwise it hands
 * off to SaveChangedSessionAsCommand and copies that command's Abort value. The prompt and the
 * save run through the base class's HandleUnsavedTransaction with the plain save transaction.
 * Abort tells a caller whether to stop: it is set when the user answers No or Cancel, or when the
 * save throws.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Validation;
using System.Diagnostics.Contracts;

namespace DortaTor.Csa.App.UI.Commands
{
    public class SaveChangedSessionCommand : SaveSessionCommandBase
    {
        #region Public constructors
        public SaveChangedSessionCommand(ISessionManager sessionManager, IMessageBoxService messageBoxService, IFileDialogService dialogService, SaveChangedSessionAsCommand saveChangedSessionAsCommand, SaveSessionTransaction saveSessionTransaction) :
             base(sessionManager, messageBoxService)
        {
            dialogService.AssertNotNull(nameof(dialogService));
            saveSessionTransaction.AssertNotNull(nameof(saveSessionTransaction));
            saveChangedSessionAsCommand.AssertNotNull(nameof(saveChangedSessionAsCommand));

            this.saveSessionTransaction = saveSessionTransaction;
            this.saveChangedSessionAsCommand = saveChangedSessionAsCommand;
            this.dialogService = dialogService;
        }
        #endregion

        #region Public methods and properties
        public override void Execute(object parameter)
        {
            Abort = false;

            // When the session has no changes, or the base CanExecute refuses, nothing happens and
            // Abort stays false.
            if (ActiveSession.HasChanged && CanExecute(parameter))
            {
                if (!string.IsNullOrEmpty(ActiveSession.FilePath))
                {
                    MessageBoxResult result = HandleUnsavedTransaction(saveSessionTransaction);

                    // Example: the user picks Yes and the transaction records an exception, so
                    // Abort is true; Yes followed by a save without error leaves it false.
                    if (result == MessageBoxResult.No || result == MessageBoxResult.Cancel
                        || (result == MessageBoxResult.Yes && saveSessionTransaction.HasException))
                    {
                        Abort = true;
                    }
                }
                else
                {
                    // An empty or null FilePath means the session was never saved, so a file name
                    // must first be chosen through the save-as command.
                    saveChangedSessionAsCommand.Execute(null);
                    Abort = saveChangedSessionAsCommand.Abort;
                }
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Reports whether the save transaction is still held; it is null after Dispose.
        /// </summary>
        protected override bool CheckContextTransaction() => saveSessionTransaction != null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                saveSessionTransaction = null;
                saveChangedSessionAsCommand = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private fields
        private SaveSessionTransaction saveSessionTransaction;
        private SaveChangedSessionAsCommand saveChangedSessionAsCommand;
        private IFileDialogService dialogService;
        #endregion
    }
}
