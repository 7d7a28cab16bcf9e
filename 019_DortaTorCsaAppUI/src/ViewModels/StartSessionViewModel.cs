/*
 * Start-page view model that lists recent sessions and offers three session commands. Each command
 * is looked up by key from the command manager. The constructor rejects a null session manager or
 * command manager. Dispose releases the new-session and open-session commands before the base
 * cleanup.
 */
using System.Collections.ObjectModel;
using DortaTor.Csa.Enumerations;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public sealed class StartSessionViewModel : ViewModelBase
    {
        #region Private Members

        private readonly ISessionManager sessionManager;
        private readonly CommandBase newSessionCommand;
        private readonly CommandBase openSessionCommand;
        private readonly CommandBase removeRecentSessionCommand;

        #endregion

        #region Constructor

        public StartSessionViewModel(ISessionManager sessionManager, CommandManager commandManager)
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(sessionManager, nameof(sessionManager));
            Exceptions.ExceptionHelpers.AssertParameterNotNull(commandManager, nameof(commandManager));

            this.sessionManager = sessionManager;

            // Looks each command up by its registered name, so these keys must match those used
            // when the commands were registered.
            this.newSessionCommand = commandManager["Sessions.NewSessionCommand"];
            this.openSessionCommand = commandManager["Sessions.OpenSessionCommand"];
            this.removeRecentSessionCommand = commandManager["Sessions.RemoveRecentSessionCommand"];
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Passes through the manager's RecentSessions each time, so the view binds to whatever
        /// collection the manager exposes and sees its changes.
        /// </summary>
        public ObservableCollection<ISession> RecentSessions
        {
            get { return this.sessionManager.RecentSessions; }
        }

        public CommandBase NewSessionCommand
        {
            get { return this.newSessionCommand; }
        }

        public CommandBase OpenSessionCommand
        {
            get { return this.openSessionCommand; }
        }

        public CommandBase RemoveRecentSessionCommand
        {
            get { return this.removeRecentSessionCommand; }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Disposes the new-session and open-session commands, then lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                newSessionCommand.Dispose();
                openSessionCommand.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
