/*
 * Returns the names of all data sets held in a data store's history. DoInvoke resolves the store
 * from the context and fills Result. GetResult turns the outcome into a remoting response: an
 * error item carrying the cause when execution failed, otherwise a multi-value item of names.
 * Clones start with no result.
 */
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ListDataSets",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "List all datasets in the DataStore.")]
    public class ListDataSetsTransaction : Transaction, IContextAware, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets the result list of data set names
        /// </summary>
        public IEnumerable<string> Result { get; private set; }

        public IResponseItem GetResult()
        {
            // Checked first because Result may be unset when DoInvoke did not complete.
            if (HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, ErrorCause);
            }
            else
            {
                return new MultiValueResultItem(Result);
            }
        }

        protected override void DoInvoke()
        {
            // The Context itself, or its first IDataStore sub-node. The assertion fails when
            // neither exists.
            var store = Context as IDataStore ??
                Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();

            store.AssertNotNull("store", "The Context must be an IDataStore!");
            // ToList snapshots the names, so later store changes do not alter the result.
            Result = store.History.Select(d => d.Name).ToList();
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            clone.RunIfType<ListDataSetsTransaction>(t => 
            {
                // Clears the result copied from the original, so a clone reports only its own run.
                t.Result = null;
            });
        }
    }
}
