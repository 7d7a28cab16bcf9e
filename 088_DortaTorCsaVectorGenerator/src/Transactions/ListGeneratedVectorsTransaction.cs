/*
 * Answers the scripted ListGeneratedVectors request with the names of the vectors held by the
 * manager's current vector generator system. DoInvoke fills Result, and GetResult then wraps
 * either Result or the recorded error into a response item, so GetResult is meant to be called
 * after the transaction has run.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// Transaction for listing generated vectors.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "ListGeneratedVectors",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Lists all the generated vectors by name")]
    public class ListGeneratedVectorsTransaction : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        /// <summary>
        /// The manager is kept rather than its system, so the list reflects whichever system is
        /// current when the transaction runs, not when it was built.
        /// </summary>
        private IVectorGeneratorManager vectorGeneratorManager;

        /// <summary>
        /// Initializes a new instance of the ListGeneratedVectorsTransaction class.
        /// </summary>
        /// <param name="vectorGeneratorManager">The object responsible for handling the vector generator system.</param>
        public ListGeneratedVectorsTransaction(IVectorGeneratorManager vectorGeneratorManager)
        {
            ExceptionHelpers.AssertParameterNotNull(vectorGeneratorManager, "vectorGeneratorManager");
            this.vectorGeneratorManager = vectorGeneratorManager;
        }

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1721", Justification = "Result and GetResult serve different puposes")]
        public IEnumerable<string> Result { get; private set; }

        /// <inheritdoc/>
        public IResponseItem GetResult()
        {
            // An error recorded during invocation takes precedence, and Result is not wrapped.
            if (this.HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, this.ErrorCause);
            }
            else
            {
                return new MultiValueResultItem(this.Result);
            }
        }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            IVectorGeneratorSystem system = vectorGeneratorManager.VectorGenerator;
            if (system == null || system.VectorBuilders == null)
            {
                // With no session open, the result is an empty sequence rather than null, so the
                // response carries zero names.
                this.Result = Enumerable.Empty<string>();
            }
            else
            {
                // The query is deferred: names are read from VectorBuilders when the result is
                // enumerated, so builders added or removed in between change what is returned.
                this.Result = from v in system.VectorBuilders select v.Name;
            }
        }
    }
}
