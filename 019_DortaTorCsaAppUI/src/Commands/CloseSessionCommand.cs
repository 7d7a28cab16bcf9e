/*
 * Closes the active session after giving the user a chance to save it. When the session has
 * unsaved changes, a close dialog returns the user's choice plus a rating and comments. Yes runs
 * the injected save command and Cancel stops. The outcome is exposed through Abort so callers such
 * as the new-session command can stop their own work. The session manager's ActiveSessionChanged
 * event drives CanExecute refreshes until Dispose removes the handler.
 */
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.UI.Models;
using DortaTor.Csa.App.UI.Views;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.UI.Commands;
using System;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class CloseSessionCommand : CommandBase, IAbortCommand
    {
        private readonly IMessageBoxService messageBoxService;

        /// <summary>
        /// This command can be used to either save or save as a session file
        /// </summary>
        private readonly SaveSessionCommand saveSessionCommand;

        /// <summary>
        /// CanExecute returns false whenever this is null, which is the case after Dispose.
        /// </summary>
        private CloseSessionTransaction closeTransaction;

        private ISessionManager sessionManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public CloseSessionCommand(ISessionManager sessionManager, IMessageBoxService messageBoxService, SaveSessionCommand saveSessionCommand,
           CloseSessionTransaction closeTransaction)
        {
            ExceptionHelpers.AssertParameterNotNull(sessionManager, "sessionManager");
            ExceptionHelpers.AssertParameterNotNull(messageBoxService, "messageBoxService");
            ExceptionHelpers.AssertParameterNotNull(saveSessionCommand, "saveSessionCommand");

            this.sessionManager = sessionManager;
            this.messageBoxService = messageBoxService;
            this.saveSessionCommand = saveSessionCommand;
            this.closeTransaction = closeTransaction;

            // The manager's event keeps a reference to this command until Dispose removes the
            // handler.
            this.sessionManager.ActiveSessionChanged += this.SessionManagerActiveSessionChanged;
        }

        /// <summary>
        /// Set by Execute: true when the user cancels the close dialog or the save it triggered
        /// aborts. Callers read it right after Execute.
        /// </summary>
        public bool Abort { get; set; }

        /// <summary>
        /// Needs both dependencies still set, which Dispose clears, and an active session; with no
        /// session there is nothing to close.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            bool canExecute = false;
            if (sessionManager != null && closeTransaction != null)
            {
                canExecute = sessionManager.HasActiveSession();
            }

            return canExecute;
        }

        public override void Execute(object parameter)
        {
            // Reset on every run so a cancel from a previous run does not carry over.
            this.Abort = false;

            // Usage is logged before the session check, so it is recorded even when there is no
            // session to close.
            CustomMetric metric = new CustomMetric("SessionUsage");
            metric.AddMeasure("Action", "CloseSession");
            UsageLogger.LogUsage(metric);

            ISession session = sessionManager?.ActiveSession;

            if (session == null)
            {
                return;
            }

            // Unchanged sessions skip the dialog and go straight to the close transaction, and no
            // rating is logged for them.
            if (session.HasChanged)
            {
                CloseSessionView view = new CloseSessionView(session.GetTitleString());
                view.ShowDialog();
                var closeSessionResult = view.Result;
                int rating = view.Rating;
                string comments = view.RatingComments;

                // Only Cancel and Yes are handled; any other result, such as No, falls through and
                // closes without saving.
                switch (closeSessionResult)
                {
                    case System.Windows.MessageBoxResult.Cancel:
                        this.Abort = true;
                        return;

                    case System.Windows.MessageBoxResult.Yes:
                        this.saveSessionCommand.Execute(null);
                        // Copying the save command's Abort means a cancelled or failed save keeps
                        // the session open.
                        Abort = this.saveSessionCommand.Abort;
                        break;
                }

                // The dialog's rating and comments are logged only when the close will go ahead
                // and usage logging is enabled.
                if (!Abort && UsageLogger.Enabled)
                {
                    UsageLogger.LogUsage(new ACESessionRatingMetric(rating, comments));
                }
            }

            if (!this.Abort)
            {
                this.closeTransaction.Command.Execute(null);
                // The transaction reports failure through HasException and ErrorCause rather than
                // by throwing here.
                if (this.closeTransaction.HasException)
                {
                    // An error whose message is exactly this cancellation text is treated as a
                    // user cancel and is neither traced nor shown. The comparison is ordinal and
                    // case-sensitive, so any other wording is reported.
                    if (!this.closeTransaction.ErrorCause.Message.Equals("The operation was canceled."))
                    {
                        TraceLogger.WriteLine(string.Format("Error closing the session:\r\n{0}", this.closeTransaction.ErrorCause));
                        this.messageBoxService.Show("An error occurred while closing the session, you may need to retry if the session is still open.",
                            "Closing Session", MessageBoxButton.None, MessageBoxImage.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the handler before nulling the manager; with both fields null, CanExecute
        /// returns false afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (sessionManager != null)
                {
                    sessionManager.ActiveSessionChanged -= this.SessionManagerActiveSessionChanged;
                    this.sessionManager = null;
                }

                this.closeTransaction = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raised whenever the active session changes, so bound UI re-queries CanExecute.
        /// </summary>
        private void SessionManagerActiveSessionChanged(object sender, EventArgs e)
        {
            // The command cannot be executed when there's no active session.
            this.OnCanExecuteChanged();
        }
    }
}
