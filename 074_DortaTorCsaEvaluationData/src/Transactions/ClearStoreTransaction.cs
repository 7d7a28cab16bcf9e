/*
 * A scriptable transaction that clears the history of the data store found from its context. It
 * then forces a garbage collection so the released data is reclaimed before the call returns.
 */
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ClearStore",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Clear all data in the DataStore.")]
    public class ClearStoreTransaction: Transaction, IContextAware
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Performs the transaction
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "May be a lot of history to junk")]
        protected override void DoInvoke()
        {
            // The context is used directly if it is the store; otherwise the first store among its
            // sub nodes is used, or null if there is none.
            var dataStore = (Context as IDataStore) ?? Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();
            dataStore.AssertNotNull("store", "The Context must be an IDataStore!");
            dataStore.ClearHistory();
            // GetTotalMemory(true) asks for another full collection and waits for it before it
            // returns.
            GC.Collect();
            GC.GetTotalMemory(true);
        }
    }
}
