using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Output format of the results returned for a request.
    /// </summary>
    public enum RequestExecutorOutput
    {
        /// <summary>Returns request results in plain text format</summary>
        Text,
        /// <summary>Returns request results in an Xml format</summary>
        Xml
    }

    /// <summary>
    /// Custom error codes that can be returned by the ACE remoting implementation.
    /// </summary>
    public enum RemotingErrorCode
    {
        /// <summary>
        /// Client not registered with WCF remoting
        /// </summary>
        ClientNotRegistered,

        /// <summary>
        /// Communication with evaluation software failed.
        /// </summary>
        CommunicationFailed,

        /// <summary>
        /// Command is not recognized by the executor
        /// </summary>
        UnrecognizedCommand,

        /// <summary>
        /// Option passed along with the command is not valid.
        /// </summary>
        InvalidOptionValue,

        /// <summary>
        /// Context value specified doesn't exist in the software
        /// </summary>
        InvalidContext,

        /// <summary>
        /// Transaction not found by name in the transaction processor
        /// </summary>
        InvalidTransactionName,

        /// <summary>
        /// Exception occurred with a transaction
        /// </summary>
        TransactionParseError,

        /// <summary>
        /// Exception occurred with a transaction
        /// </summary>
        TransactionExecutionError,

        /// <summary>
        /// Unhandled Exception
        /// </summary>
        UnhandledException,

        /// <summary>
        /// Lost connection
        /// </summary>
        LostConnection
    }
}
