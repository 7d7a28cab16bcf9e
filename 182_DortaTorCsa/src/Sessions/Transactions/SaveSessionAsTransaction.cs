/*
 * Saves the active session to a path given by the caller, as a scriptable transaction, and then
 * confirms that a file exists at that path. The path defaults to an empty string and may be set to
 * any non-null value.
 */
using System.IO;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// Encapsulates the logic for saving a session file to specified path.
    /// </summary>
    [TransactionAttribute(IsScriptable = true, ScriptedName = "SaveSessionAs", UpdatesDevice = false,
        UpdatesHardware = false,
        HelpText =
            "Save the current session to the specified file. Place file path in double quotes E.g (\"filepath\")")]
    public sealed class SaveSessionAsTransaction : Transaction, ISaveSessionAsTransaction
    {
        private readonly ISessionManager sessionManager;
        private string filePath = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveSessionAsTransaction"/> class.
        /// </summary>
        /// <param name="sessionManager">An <see cref="ISessionManager"/> to save session file.</param>
        public SaveSessionAsTransaction(ISessionManager sessionManager)
        {
            this.sessionManager = sessionManager;
        }

        /// <inheritdoc />
        [TransactionProperties(IsScriptable = true, HelpText = "Sets the session file path")]
        public string FilePath
        {
            get => filePath;
            set
            {
                // Only null is rejected here, so an empty or otherwise unusable path still reaches
                // the save.
                value.AssertParameterNotNull("value", "Session file path must not be null.");
                filePath = value;
            }
        }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // An IOException from the save is wrapped in a new IOException whose message adds
            // context, and the original is kept as the inner exception.
            ExceptionExtensions.ThrowOnError<IOException>(
                () => { sessionManager.SaveActiveSessionAs(filePath); },
                ex => new IOException($"Error occurred saving session: {ex.Message}", ex));

            // A save that returns without error but leaves no file at the path still fails, with
            // FileNotFoundException.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("Failed to save session to: " + filePath);
            }
        }
    }
}
