using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    /// <summary>
    /// Scriptable as RemoveDataSet; removes one named data set from the store's history and fails
    /// loudly when no match exists.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "RemoveDataSet",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Remove a data set from the DataStore.")]
    public class RemoveDataSetTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets or sets the name of the data set to remove.
        /// </summary>
        /// <value>The name of the data set to remove.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the data set to remove.")]
        public string DataSetName { get; set; }

        /// <summary>
        /// Performs the transaction
        /// </summary>
        protected override void DoInvoke()
        {
            // The context may be the store itself or a node holding one; only the first store
            // found among sub nodes is used.
            var dataStore = (Context as IDataStore) ?? Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();
            dataStore.AssertNotNull("store", "The Context must be an IDataStore!");
            // Names match ordinally ignoring case, and only the first match is removed when
            // several share a name.
            var set = dataStore.History.FirstOrDefault(ds => ds.Name.EqualsOrdinal(DataSetName, true));
            if(set != null)
            {
                dataStore.Remove(set);
            }
            else
            {
                // A missing name throws instead of doing nothing, so a script cannot silently skip
                // the removal.
                throw new InvalidOperationException($"DataSet {DataSetName} was not found in the store {Context.Name}");
            }
        }
    }
}
