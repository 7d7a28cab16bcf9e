using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// Encapsulates the logic for opening a session.
    /// </summary>
    [TransactionAttribute(IsScriptable = true, ScriptedName = "OpenSession", UpdatesHardware = false,
        UpdatesDevice = false, HelpText = "Opens a session")]
    public class OpenSessionTransaction : Transaction, IOpenSessionTransaction
    {
        /// <summary>
        /// Defaults to empty, so invoking without setting a path passes an empty string to the
        /// manager.
        /// </summary>
        private string filePath = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenSessionTransaction"/> class.
        /// </summary>
        /// <param name="sessionManager">An <see cref="ISessionManager"/> to open session files.</param>
        public OpenSessionTransaction(ISessionManager sessionManager)
        {
            // Not checked for null; kept in a protected property so derived transactions share it.
            this.SessionManager = sessionManager;
        }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, HelpText = "Sets the session file path")]
        public string FilePath
        {
            get => filePath;
            set
            {
                // Null is rejected, but an empty string is accepted.
                value.AssertParameterNotNull("value", "Session file path must not be null.");
                filePath = value;
            }
        }

        protected ISessionManager SessionManager { get; private set; }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // Uses the path exactly as set, without checking it.
            SessionManager.OpenSession(filePath);
        }
    }
}
