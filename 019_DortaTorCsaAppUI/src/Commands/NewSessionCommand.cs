/*
 * Starts a new session, first closing any active one through the close command so the user can
 * save or cancel. If that close reports Abort, no new session is created; otherwise the create
 * transaction runs. CanExecute depends only on the manager and transaction still being set, so
 * Dispose disables the command.
 */
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class NewSessionCommand : CommandBase
    {
        /// <summary>
        /// This command is executed if the current session is to be closed
        /// </summary>
        private readonly CloseSessionCommand closeSessionCommand;

        /// <summary>
        /// Cleared by Dispose, after which CanExecute is false and Execute does nothing.
        /// </summary>
        private CreateNewSessionTransaction createNewTransaction;

        private ISessionManager sessionManager;

        /// <summary>
        /// Constructor
        /// </summary>
        public NewSessionCommand(ISessionManager sessionManager, CloseSessionCommand closeSessionCommand,
            CreateNewSessionTransaction createNewTransaction)
        {
            ExceptionHelpers.AssertParameterNotNull(sessionManager, "sessionManager");
            ExceptionHelpers.AssertParameterNotNull(closeSessionCommand, "closeSessionCommand");
            ExceptionHelpers.AssertParameterNotNull(createNewTransaction, "createNewTransaction");

            this.sessionManager = sessionManager;
            this.closeSessionCommand = closeSessionCommand;
            this.createNewTransaction = createNewTransaction;
        }

        public override bool CanExecute(object parameter)
        {
            // Unlike the close command, this does not need an active session.
            return sessionManager != null && createNewTransaction != null;
        }

        public override void Execute(object parameter)
        {
            // Execute re-checks CanExecute so calls after Dispose are ignored.
            if (this.CanExecute(parameter))
            {
                CustomMetric metric = new CustomMetric("SessionUsage");
                metric.AddMeasure("Action", "NewSession");
                UsageLogger.LogUsage(metric);

                // Close the active session down before creating a new one
                if (this.closeSessionCommand.CanExecute(null))
                {
                    // Runs only when there is an active session to close. A cancelled dialog or
                    // failed save sets Abort and leaves the current session in place.
                    this.closeSessionCommand.Execute(null);
                    if (this.closeSessionCommand.Abort)
                    {
                        return;
                    }
                }

                // Reached when there was no session or the close went ahead. Close-transaction
                // errors do not set Abort, so creation proceeds even then.
                this.createNewTransaction.Command.Execute(null);
            }
        }

        /// <summary>
        /// Clearing these makes CanExecute false, which turns later Execute calls into no-ops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.sessionManager = null;
                this.createNewTransaction = null;
            }

            base.Dispose(disposing);
        }
    }
}
