using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// ListVectorExtensionIdsTransaction has a IEnumerable of extension id contains the IDs of all the available vector extensions.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "ListVectorExtensionIds",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Lists the IDs of all the available vector extensions")]
    public sealed class ListVectorExtensionIdsTransaction : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        private IVectorRepository repo;

        /// <summary>
        /// Initializes a new instance of the ListVectorExtensionIdsTransaction class.
        /// </summary>
        /// <param name="repository">Vector repository that holds all available vector extensions.</param>
        public ListVectorExtensionIdsTransaction(IVectorRepository repository)
        {
            ExceptionHelpers.AssertParameterNotNull(repository, "repository");
            this.repo = repository;
        }

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1721", Justification = "Result and GetResult serve different puposes")]
        public IEnumerable<string> Result { get; private set; }

        /// <inheritdoc/>
        public IResponseItem GetResult()
        {
            // If the invoke failed, the client receives an error item carrying ErrorCause.
            if (this.HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, this.ErrorCause);
            }
            else
            {
                // The IDs come from the repository passed in at construction, not from a session,
                // so they can be listed with no session open.
                return new MultiValueResultItem(this.Result);
            }
        }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // This query is deferred, so the repository's collection is read only when the result
            // is enumerated.
            this.Result = from i in this.repo.VectorInfoCollection select i.ComponentId;
        }
    }
}
