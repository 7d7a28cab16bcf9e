/*
 * Saves the active session to a path the user picks, using the shared Save As flow in the base
 * class. Before showing the dialog, it rejects systems that contain unknown components. The
 * attribute exposes it to scripting as SaveSessionAs, and the save command delegates here when a
 * session has no file path yet.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    [TransactionAttribute(IsScriptable = true, ScriptedName = "SaveSessionAs", UpdatesDevice = false, UpdatesHardware = false, HelpText = "Save the current session to a specified path")]
    public sealed class SaveSessionAsCommand : SaveSessionCommandBase
    {
        /// <summary>
        /// Dialog service for saving files
        /// </summary>
        private readonly IFileDialogService dialogService;

        /// <summary>
        /// The Save SessionAs transaction the command will execute
        /// </summary>
        private SaveSessionAsTransaction saveAsTransaction;

        /// <summary>
        /// The system manager used to hold the data
        /// </summary>
        private IEvalSystemManager systemManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public SaveSessionAsCommand(ISessionManager sessionManager, IFileDialogService dialogService, IMessageBoxService messageBoxService,
            SaveSessionAsTransaction saveAsTransaction, EvalSystemManager systemManager) :
            base(sessionManager, messageBoxService)
        {
            // The constructor takes the concrete EvalSystemManager but keeps it as
            // IEvalSystemManager, the type ValidateSave needs.
            systemManager.AssertNotNull("systemManager");
            dialogService.AssertNotNull("dialogService");
            saveAsTransaction.AssertNotNull("saveAsTransaction");

            this.dialogService = dialogService;
            this.saveAsTransaction = saveAsTransaction;
            this.systemManager = systemManager;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void Execute(object parameter)
        {
            this.Abort = false;
            // A failed validation has already shown an error message, and no dialog is opened.
            if (!this.ValidateSave(systemManager))
            {
                return;
            }

            // When CanExecute is false (no active session, disposed, or no transaction), Abort
            // becomes true. Otherwise it is the inverse of the base helper's result, which is
            // false only when the transaction itself reports an exception.
            this.Abort = CanExecute(parameter) ? !this.HandleSaveAsTransaction(this.saveAsTransaction, this.dialogService) : true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.saveAsTransaction = null;
                this.systemManager = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lets the base CanExecute require the Save As transaction, which Dispose clears.
        /// </summary>
        protected override bool CheckContextTransaction()
        {
            return this.saveAsTransaction != null; 
        }
    }
}
