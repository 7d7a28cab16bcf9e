using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// Encapsulates the logic for saving a session file.
    /// </summary>
    [TransactionAttribute(IsScriptable = true, ScriptedName = "SaveSession", UpdatesDevice = false,
        UpdatesHardware = false, HelpText = "Save the current session")]
    public sealed class SaveSessionTransaction : Transaction, ISaveSessionTransaction
    {
        /// <summary>
        /// Manager whose active session is saved on invoke.
        /// </summary>
        private readonly ISessionManager sessionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveSessionTransaction"/> class.
        /// </summary>
        /// <param name="sessionManager">An <see cref="ISessionManager"/> to save session file.</param>
        public SaveSessionTransaction(ISessionManager sessionManager)
        {
            // Not checked for null; a null manager fails only on invoke.
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Processes the transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            // Saving to the session's current path is left to the manager.
            sessionManager.SaveActiveSession();
        }
    }
}
