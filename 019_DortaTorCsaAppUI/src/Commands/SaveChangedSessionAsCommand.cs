/*
 * Offers to save the changed active session under a new file name and records in Abort whether the
 * surrounding flow should stop. It runs only when the session has changes and ValidateSave accepts
 * the evaluation system. It then hands prompting and saving to the base class's
 * HandleUnsavedTransaction, together with the save-as transaction and the file dialog.
 * SaveChangedSessionCommand calls it for sessions that have no file path yet.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Validation;
using System.Diagnostics.Contracts;

namespace DortaTor.Csa.App.UI.Commands
{
    public class SaveChangedSessionAsCommand : SaveSessionCommandBase
    {
        #region Public constructors
        public SaveChangedSessionAsCommand(ISessionManager sessionManager, IFileDialogService dialogService, 
            IMessageBoxService messageBoxService, SaveSessionAsTransaction saveSessionAsTransaction, 
            EvalSystemManager systemManager) : base(sessionManager, messageBoxService)
        {
            saveSessionAsTransaction.AssertNotNull(nameof(saveSessionAsTransaction));
            dialogService.AssertNotNull(nameof(dialogService));
            systemManager.AssertNotNull(nameof(systemManager));

            this.dialogService = dialogService;
            this.saveSessionAsTransaction = saveSessionAsTransaction;
            this.systemManager = systemManager;
        }
        #endregion

        #region Public methods and properties
        public override void Execute(object parameter)
        {
            // Reset first so a value left over from an earlier run is not reported when the method
            // returns early.
            Abort = false;

            // An unchanged session or a failed validation returns with Abort still false, so
            // callers carry on as if nothing needed saving.
            if (!ActiveSession.HasChanged || !ValidateSave(systemManager))
            {
                return;
            }

            var result = HandleUnsavedTransaction(saveSessionAsTransaction, dialogService);

            // The user declining or cancelling the prompt, or a save that did not complete, sets
            // Abort, so a caller such as a close or open flow can stop.
            if (result == MessageBoxResult.No || result == MessageBoxResult.Cancel
                || (result == MessageBoxResult.Yes && (ActiveSession.HasChanged || saveSessionAsTransaction.HasException)))
            {
                Abort = true;
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Reports whether the save-as transaction is still held; it is null after Dispose.
        /// </summary>
        protected override bool CheckContextTransaction() => saveSessionAsTransaction != null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                saveSessionAsTransaction = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private fields
        private SaveSessionAsTransaction saveSessionAsTransaction;
        private IFileDialogService dialogService;
        private IEvalSystemManager systemManager;
        #endregion
    }
}
