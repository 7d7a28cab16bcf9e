using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// Encapsulates the logic for new sesion.
    /// </summary>
    [TransactionAttribute(IsScriptable = true, ScriptedName = "CreateNewSession", UpdatesDevice = false,
        UpdatesHardware = false, HelpText = "Create a new session")]
    public sealed class CreateNewSessionTransaction : Transaction
    {
        /// <summary>
        /// Manager used to open a new, unnamed session.
        /// </summary>
        private readonly ISessionManager sessionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateNewSessionTransaction"/> class.
        /// </summary>
        /// <param name="sessionManager">An <see cref="ISessionManager"/> to open a new session.</param>
        public CreateNewSessionTransaction(ISessionManager sessionManager)
        {
            // Not checked for null; a null manager fails only on invoke.
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Gets or sets whether to skip creating new session if another already exist.
        /// </summary>
        [TransactionProperties(DefaultValue = "false", IsScriptable = true,
            HelpText = "Do not create a session if one is already open")]
        public bool SkipOnExisting { get; set; }

        /// <summary>
        /// Processes the transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            // With SkipOnExisting false, a new session is opened even when one is already active.
            if (SkipOnExisting && sessionManager.ActiveSession != null)
            {
                return;
            }

            // The parameterless overload opens a session with no file path.
            sessionManager.OpenSession();
        }
    }
}
