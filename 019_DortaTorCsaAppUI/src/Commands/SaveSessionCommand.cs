/*
 * Saves the active session to its existing file, or hands off to the Save As command when the
 * session has never been saved. Either way the outcome ends up in Abort for callers such as the
 * close command.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class SaveSessionCommand : SaveSessionCommandBase
    {
        /// <summary>
        /// This command is executed to save the session as another name/location
        /// </summary>
        private readonly SaveSessionAsCommand saveSessionAsCommand;

        /// <summary>
        /// The SaveSession transaction the command will execute
        /// </summary>
        private SaveSessionTransaction saveTransaction;

        /// <summary>
        /// Constructor
        /// </summary>
        public SaveSessionCommand(ISessionManager sessionManager, IMessageBoxService messageBoxService, SaveSessionAsCommand saveSessionAsCommand,
            SaveSessionTransaction saveTransaction)
            : base(sessionManager, messageBoxService)
        {
            saveSessionAsCommand.AssertNotNull("saveSessionAsCommand");
            saveTransaction.AssertNotNull("saveTransaction");

            this.saveSessionAsCommand = saveSessionAsCommand;
            this.saveTransaction = saveTransaction;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(object parameter)
        {
            // Reset first, so the early return below leaves Abort false.
            this.Abort = false;

            // ActiveSession is read through the base class from the session manager.
            if (!this.CanExecute(parameter) || this.ActiveSession == null)
            {
                return;
            }

            // A session with a stored path is saved in place, and Abort is true when the save
            // transaction reports an error.
            if (!string.IsNullOrEmpty(this.ActiveSession.FilePath))
            {
                this.Abort = !this.HandleSaveTransaction(this.saveTransaction);
            }
            else
            {
                // A null or empty path means the session has no file yet, so the user must pick
                // one; the Save As command's Abort is copied through.
                this.saveSessionAsCommand.Execute(null);
                this.Abort = this.saveSessionAsCommand.Abort;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.saveTransaction = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The base CanExecute requires this transaction, which Dispose sets to null.
        /// </summary>
        protected override bool CheckContextTransaction()
        {
            return this.saveTransaction != null;
        }
    }
}
