/*
 * Looks up the tool tab whose view id matches and asks the docking adapter to remove that view.
 */
namespace DortaTor.Csa.UI.Transactions
{
    using System.Linq;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Closes the open tool tab of a view id; a tool that is not shown stays hidden.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "HideToolTab", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Hides the tool view with the given id.")]
    public class HideToolTabTransaction : Transaction
    {
        private readonly IDockingAdapter dockingAdapter;

        public HideToolTabTransaction(IDockingAdapter dockingAdapter)
        {
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            this.dockingAdapter = dockingAdapter;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The id of the tool view, e.g. tool.acehelp.")]
        public string ViewId { get; set; }

        protected override void DoInvoke()
        {
            // The comparison is ordinal, so ids that differ in case do not match. Tabs without a
            // view are skipped and only the first match is removed.
            var tab = this.dockingAdapter.ToolTabs.FirstOrDefault(t => t.View != null && t.View.ViewId == this.ViewId);
            // No matching tab means there is nothing to do, and no error is raised.
            if (tab != null)
            {
                this.dockingAdapter.RemoveToolTab(tab.View);
            }
        }
    }
}
