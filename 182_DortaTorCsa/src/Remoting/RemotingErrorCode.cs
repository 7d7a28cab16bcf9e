/*
 * Lists the errors a remoting request or response can report: client registration, lost
 * communication, bad commands, contexts, options and transactions, execution failures, and
 * malformed or missing requests.
 */
namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Represents the most common issues for an HTTP and Tcp request/response.
    /// </summary>
    public enum RemotingErrorCode
    {
        /// <summary>
        /// Values are implicit and count from zero in declaration order, so ClientNotRegistered is
        /// 0 and ResultUndefined is 19; inserting or reordering a member renumbers every member
        /// after it.
        /// </summary>
        ClientNotRegistered,
        CommunicationFailed,
        UnrecognizedCommand,
        InvalidOptionValue,
        InvalidContext,
        InvalidTransactionName,
        TransactionParseError,
        TransactionExecutionError,
        UnhandledException,
        LostConnection,
        ContextNotFound,
        ConversionResultError,
        ErrorWhileProcessingRequest,
        InternalFailure,
        InvalidAccess,
        InvalidInputValue,
        InvalidRequest,
        MissingRequest,
        ProcessingError,
        ResultUndefined,
    }
}
