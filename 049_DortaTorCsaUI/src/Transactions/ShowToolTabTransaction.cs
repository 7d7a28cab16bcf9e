/*
 * Gets a tool view from the tool view store by its id and hands it to the docking adapter, with a
 * dock position parsed from the script's text.
 */
namespace DortaTor.Csa.UI.Transactions
{
    using System;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Opens a tool view by its id, docked at a position.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ShowToolTab", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Shows the tool view with the given id.")]
    public class ShowToolTabTransaction : Transaction
    {
        private readonly ToolViewStore toolViewStore;
        private readonly IDockingAdapter dockingAdapter;

        public ShowToolTabTransaction(ToolViewStore toolViewStore, IDockingAdapter dockingAdapter)
        {
            toolViewStore.AssertNotNull(nameof(toolViewStore));
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            this.toolViewStore = toolViewStore;
            this.dockingAdapter = dockingAdapter;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The id of the tool view, e.g. tool.acehelp.")]
        public string ViewId { get; set; }

        /// <summary>
        /// Gets or sets the name of a <see cref="TabDockPosition"/>; the adapter's default place is used when empty.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Where the tool view is docked, e.g. Right.")]
        public string Position { get; set; }

        protected override void DoInvoke()
        {
            var toolView = this.toolViewStore.GetToolView(this.ViewId);
            // An unknown id raises an error rather than opening nothing.
            if (toolView == null)
            {
                throw new AceException("Could not show tool tab with ViewID=" + this.ViewId);
            }

            // Parsing ignores case, so right gives Right. When the text is null, empty or not a
            // member name, TryParse leaves the default value, Center, which is then passed on. The
            // boolean result of TryParse is not checked.
            Enum.TryParse(this.Position, true, out TabDockPosition position);
            this.dockingAdapter.AddToolTab(toolView, position);
        }
    }
}
