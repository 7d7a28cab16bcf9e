using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    /// <summary>
    /// Scriptable as SetActiveData; makes one named data set in the store's history the active
    /// data.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "SetActiveData",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Sets the Active dataset in the DataStore.")]
    public class SetActiveDataTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets or sets the name of the data set to set as the active data.
        /// </summary>
        /// <value>The name of the data set to set as the active data.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The name of the data set to set as the Active Data.")]
        public string DataSetName { get; set; }

        /// <summary>
        /// Performs the transaction
        /// </summary>
        protected override void DoInvoke()
        {
            // Accepts either the store itself or a parent node, taking the first store among its
            // sub nodes.
            var dataStore = (Context as IDataStore) ?? Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();
            dataStore.AssertNotNull("store", "The Context must be an IDataStore!");
            // Ordinal, case-insensitive match; with duplicate names the first entry in history
            // wins.
            var set = dataStore.History.FirstOrDefault(ds => ds.Name.EqualsOrdinal(DataSetName, true));
            if(set != null)
            {
                dataStore.ActiveData = set;
            }
            else
            {
                // An unknown name throws, leaving the current active data unchanged.
                throw new InvalidOperationException($"DataSet {DataSetName} was not found in the store {Context.Name}");
            }
        }
    }
}
