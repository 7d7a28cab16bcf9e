/*
 * Searches the docking adapter's open tool tabs and work area tabs for a view id and makes the
 * first match the active tab.
 */
namespace DortaTor.Csa.UI.Transactions
{
    using System.Linq;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Makes the open tab with a view id the active tab.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "SelectTab", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Activates the open tab with the given view id.")]
    public class SelectTabTransaction : Transaction
    {
        private readonly IDockingAdapter dockingAdapter;

        public SelectTabTransaction(IDockingAdapter dockingAdapter)
        {
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            this.dockingAdapter = dockingAdapter;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The id of the view whose tab is activated.")]
        public string ViewId { get; set; }

        protected override void DoInvoke()
        {
            // The cast gives the tool tabs the element type of the work area tabs so the two
            // sequences can be concatenated. Tool tabs come first, so a tool tab wins when both
            // kinds share an id.
            var tab = this.dockingAdapter.ToolTabs.Cast<ITab<ITabView>>()
                .Concat(this.dockingAdapter.WorkspaceTabs)
                .FirstOrDefault(t => t.View != null && t.View.ViewId == this.ViewId);
            if (tab == null)
            {
                // A missing tab is an error here, unlike when a tool tab is hidden.
                throw new AceException("No open tab with ViewID=" + this.ViewId);
            }

            this.dockingAdapter.ActiveTab = tab;
        }
    }
}
