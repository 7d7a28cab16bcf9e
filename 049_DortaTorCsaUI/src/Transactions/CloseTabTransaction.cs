/*
 * Removes a docked tab: the caller or script first sets ViewId, then invocation passes that id to
 * the docking adapter's RemoveTab.
 */
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.UI.Transactions
{
    public class CloseTabTransaction : Transaction
    {
        private readonly IDockingAdapter dockingAdaptor;
        private string viewId;

        public CloseTabTransaction(IDockingAdapter dockingAdaptor)
        {
            this.dockingAdaptor = dockingAdaptor;
        }

        /// <summary>
        /// ScriptOrder 1 gives ViewId's place among scripted arguments; DoInvoke reads it with no
        /// null check.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public string ViewId
        {
            get { return this.viewId; }
            set { this.viewId = value; }
        }

        protected override void DoInvoke()
        {
            this.dockingAdaptor.RemoveTab(this.viewId);
        }
    }
}
