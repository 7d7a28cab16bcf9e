using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// Encapsulates logic for closing an existing session file.
    /// </summary>
    [TransactionAttribute(IsScriptable = true, ScriptedName = "CloseSession", UpdatesDevice = false,
        UpdatesHardware = false, HelpText = "Close current session")]
    public sealed class CloseSessionTransaction : Transaction
    {
        /// <summary>
        /// Manager whose active session is closed on invoke.
        /// </summary>
        private readonly ISessionManager sessionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseSessionTransaction"/> class.
        /// </summary>
        /// <param name="sessionManager">An <see cref="ISessionManager"/> to close current session.</param>
        public CloseSessionTransaction(ISessionManager sessionManager)
        {
            // Not checked for null; a null manager fails only on invoke.
            this.sessionManager = sessionManager;
        }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // Whatever the manager does when no session is active applies here.
            sessionManager.CloseActiveSession();
        }
    }
}
