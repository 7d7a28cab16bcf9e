/*
 * Provides shared machinery for the save and save-as commands: CanExecute gating, running a save
 * transaction, showing the save-file dialog, prompting about unsaved changes and showing errors in
 * a message box. Derived classes report their transaction through CheckContextTransaction and call
 * the protected helpers from Execute, setting Abort from the bool those helpers return. The
 * save-file dialog parameters are static, so every derived command shares them, including the last
 * folder chosen. Both save helpers log a SaveSession usage metric before doing anything else.
 */
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;
using System;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.App.UI.Commands
{
    public abstract class SaveSessionCommandBase : CommandBase, IAbortCommand
    {
        /// <summary>
        /// Static, so SaveSessionCommand and SaveSessionAsCommand instances share one set. The
        /// folder of the last chosen path becomes the next InitialDirectory.
        /// </summary>
        private static SaveFileDialogParameters dialogParameters = InitializeDialogParameters();

        private readonly IMessageBoxService messageBoxService;
        private ISessionManager sessionManager;

        public SaveSessionCommandBase(ISessionManager sessionManager, IMessageBoxService messageBoxService)
        {
            sessionManager.AssertNotNull("sessionManager");
            messageBoxService.AssertNotNull("messageBoxService");

            this.sessionManager = sessionManager;
            this.messageBoxService = messageBoxService;

            // Keeps CanExecute in step with the active session; Dispose removes the handler.
            this.sessionManager.ActiveSessionChanged += this.SessionManagerActiveSessionChanged;
        }

        /// <summary>
        /// Attribute indicating to the underlying command whether or not the user aborted the command.
        /// </summary>
        public bool Abort { get; set; }

        /// <summary>
        /// Reads through the manager on each access, so it is usable only before Dispose clears the
        /// manager.
        /// </summary>
        protected ISession ActiveSession
        {
            get { return sessionManager.ActiveSession; }
        }

        /// <summary>
        /// True only when the command is not disposed, the derived transaction is present and a
        /// session is active.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            bool ownCanExecute = false;
            if (sessionManager != null && CheckContextTransaction())
            {
                ownCanExecute = sessionManager.HasActiveSession();
            }

            return ownCanExecute;
        }

        /// <summary>
        /// Derived classes return whether their transaction is still set.
        /// </summary>
        protected abstract bool CheckContextTransaction();

        /// <summary>
        /// Runs the transaction as it is, so the caller must have prepared it. Returns false after
        /// showing an error when the transaction reports an exception, and true otherwise.
        /// </summary>
        protected bool HandleSaveTransaction(ISaveSessionTransaction transaction)
        {
            this.LogMetrics();

            transaction.Command.Execute(null);
            if (transaction.HasException)
            {
                string errorMessage;
                // Errors starting with the same unknown-system text that ValidateSave uses are
                // shown unchanged. Any other error gets a generic message about permissions, file
                // locks and disk space.
                if (transaction.ErrorCause.Message.StartsWithOrdinal("Unknown system detected in systems view, the plug-in may not be installed.\nACE sessions can't be saved with unknown systems!"))
                {
                    errorMessage = transaction.ErrorCause.Message;
                }
                else
                {
                    errorMessage = "An error occurred while saving the session. Check you have permissions to save to this path, the file is not in use and there is enough space and try saving again.";
                }
                this.HandleSaveSessionError(errorMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the transaction runs and reports an exception. In every other
        /// case, including a dismissed dialog, it returns true.
        /// </summary>
        protected bool HandleSaveAsTransaction(ISaveSessionAsTransaction saveAsTransaction, IFileDialogService dialogService)
        {
            this.LogMetrics();

            bool dialogResult = dialogService.ShowSaveFileDialog(SaveSessionCommandBase.dialogParameters);
            if (dialogResult)
            {
                string path = SaveSessionCommandBase.dialogParameters.FilePath;
                // Stores the folder for the next dialog before saving, so it changes even if the
                // save then fails.
                SaveSessionCommandBase.dialogParameters.InitialDirectory = Path.GetDirectoryName(path);

                // The transaction reads its target path from this property when executed.
                saveAsTransaction.FilePath = path;
                saveAsTransaction.Command.Execute(null);
                if (saveAsTransaction.HasException)
                {
                    this.HandleSaveSessionError(saveAsTransaction.ErrorCause.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Prompts only when the session has changed, and Yes runs the Save As flow. The prompt's
        /// answer (Yes, No or Cancel, or None when unchanged) is returned unchanged, whatever the
        /// save itself does.
        /// </summary>
        protected MessageBoxResult HandleUnsavedTransaction(ISaveSessionAsTransaction saveAsTransaction, IFileDialogService dialogService)
        {
            MessageBoxResult result = this.DoHandleUnsavedTransaction();

            if (result == MessageBoxResult.Yes)
            {
                this.HandleSaveAsTransaction(saveAsTransaction, dialogService);
            }

            return result;
        }

        /// <summary>
        /// Works like the overload above but saves in place through the save transaction.
        /// </summary>
        protected MessageBoxResult HandleUnsavedTransaction(ISaveSessionTransaction saveTransaction)
        {
            MessageBoxResult result = this.DoHandleUnsavedTransaction();

            if (result == MessageBoxResult.Yes)
            {
                this.HandleSaveTransaction(saveTransaction);
            }

            return result;
        }

        /// <summary>
        /// Any component that is IEvalUnknownComponent blocks the save with an error; a system with
        /// no components passes.
        /// </summary>
        protected bool ValidateSave(IEvalSystemManager systemManager)
        {
            if (systemManager.System.Components.Any(c => c is IEvalUnknownComponent))
            {
                this.HandleSaveSessionError("Unknown system detected in systems view, the plug-in may not be installed.\nACE sessions can't be saved with unknown systems!");
                return false;
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // The null check keeps a second Dispose from removing the handler again or touching a
            // null manager.
            if (disposing && sessionManager != null)
            {
                sessionManager.ActiveSessionChanged -= this.SessionManagerActiveSessionChanged;
                this.sessionManager = null;
            }

            base.Dispose(disposing);
        }

        private static SaveFileDialogParameters InitializeDialogParameters()
        {
            // Configure save file dialog box parameters
            SaveFileDialogParameters dialogParameters = new SaveFileDialogParameters();
            dialogParameters.FilterEntries.Add(FilterEntries.Session);
            dialogParameters.FilterEntries.Add(FilterEntries.All);
            dialogParameters.InitialDirectory = ApplicationDataPathSettings.SessionFolder;
            dialogParameters.Title = "Save Session";
            return dialogParameters;
        }

        /// <summary>
        /// Assumes an active session exists. Returning None without a prompt when nothing changed
        /// lets callers tell "nothing to save" apart from the user's answers.
        /// </summary>
        private MessageBoxResult DoHandleUnsavedTransaction()
        {
            if (sessionManager.ActiveSession.HasChanged)
            {
                string prompt = string.Format("\"{0}\" may have changed.  Would you like to save?", sessionManager.ActiveSession.GetTitleString());
                // Offers Yes, No and Cancel with an empty caption.
                MessageBoxParameters resultParameters = new MessageBoxParameters(prompt, string.Empty, MessageBoxButton.YesNoCancel, MessageBoxImage.None);

                return this.messageBoxService.ShowMessageBox(resultParameters);
            }
            else
            {
                return MessageBoxResult.None;
            }
        }

        private void SessionManagerActiveSessionChanged(object sender, EventArgs e)
        {
            // The command cannot be executed when there's no active session.
            this.OnCanExecuteChanged();
        }

        /// <summary>
        /// ValidateSave and both save helpers all show errors through this one box, titled "Save
        /// Session Error!".
        /// </summary>
        private void HandleSaveSessionError(string errorMessage)
        {
            MessageBoxParameters parameters =
                new MessageBoxParameters(errorMessage,
                                         "Save Session Error!",
                                         MessageBoxButton.None,
                                         MessageBoxImage.Error);
            this.messageBoxService.ShowMessageBox(parameters);
        }

        /// <summary>
        /// Logged on each save attempt before any dialog, so cancelled Save As dialogs are counted
        /// too.
        /// </summary>
        private void LogMetrics()
        {
            CustomMetric metric = new CustomMetric("SessionUsage");
            metric.AddMeasure("Action", "SaveSession");
            UsageLogger.LogUsage(metric);
        }
    }
}
