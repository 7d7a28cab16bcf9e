/*
 * Removes one entry from the session manager's recent-session list. The entry is passed either as
 * the ISession itself or as its file path, which is then looked up among RecentSessions. After
 * Dispose the manager reference is dropped and the command does nothing.
 */
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.Exceptions;
using System.Diagnostics.Contracts;
using System.Linq;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class RemoveRecentSessionCommand : CommandBase
    {
        #region Public constructors
        public RemoveRecentSessionCommand(ISessionManager sessionManager)
        {
            ExceptionHelpers.AssertParameterNotNull(sessionManager, nameof(sessionManager));
            this.sessionManager = sessionManager;
        }
        #endregion

        #region Public methods and properties
        public override bool CanExecute(object parameter)
        {
            return sessionManager != null;
        }
        public override void Execute(object parameter)
        {
            if (sessionManager == null)
            {
                return;
            }

            // Both casts are tried because the parameter may be either type, so at most one of
            // them is non-null; any other type, or a null parameter, leaves both null and nothing
            // is removed.
            string filePath = parameter as string;
            ISession recentSession = parameter as ISession;

            if (recentSession == null && !string.IsNullOrEmpty(filePath))
            {
                // Only the first recent session whose FilePath matches through EqualsOrdinal is
                // removed; if none matches, recentSession stays null.
                recentSession = sessionManager.RecentSessions.FirstOrDefault(s => s.FilePath.EqualsOrdinal(filePath, true));
            }

            if (recentSession != null)
            {
                sessionManager.RemoveRecentSession(recentSession);
            }
        }
        #endregion

        #region Protected methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                sessionManager = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private fields
        private ISessionManager sessionManager;
        #endregion
    }
}
