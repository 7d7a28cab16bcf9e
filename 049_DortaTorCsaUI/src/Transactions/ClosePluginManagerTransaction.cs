/*
 * Removes the plug-in manager's tool tab, found by its fixed view id, and reports through both
 * result members whether a tab was there to remove. Closing when none is open raises no error and
 * gives false.
 */
using System.Linq;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.UI.Transactions
{
    /// <summary>
    /// Closes the plug-in manager tool-view ("tool.pluginmanager") that OpenPluginManager shows.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ClosePluginManager", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Closes the plug-in manager tool-view.")]
    public class ClosePluginManagerTransaction : Transaction, ITransactionResult<bool>, ISerializableResultTransaction
    {
        private const string PluginManagerViewId = "tool.pluginmanager";
        private readonly IDockingAdapter dockingAdapter;
        private bool result;

        public ClosePluginManagerTransaction(IDockingAdapter dockingAdapter)
        {
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            this.dockingAdapter = dockingAdapter;
        }

        /// <summary>Gets a value indicating whether the plug-in manager was open and is closed now.</summary>
        bool ITransactionResult<bool>.Result
        {
            get
            {
                lock (this.LockObject)
                    return this.result;
            }
        }

        public IResponseItem GetResult()
        {
            // Sends True or False as text.
            lock (this.LockObject)
                return new SingleValueResultItem(this.result.ToString());
        }

        protected override void DoInvoke()
        {
            // The id comparison is ordinal, tabs without a view are passed over, and only the
            // first matching tab is removed.
            var tab = this.dockingAdapter.ToolTabs.FirstOrDefault(t => t.View != null && t.View.ViewId == PluginManagerViewId);
            if (tab != null)
            {
                this.dockingAdapter.RemoveToolTab(tab.View);
            }

            // Stored under the base class lock so the result getters, which take the same lock,
            // read a finished value.
            lock (this.LockObject)
            {
                this.result = tab != null;
            }
        }
    }
}
