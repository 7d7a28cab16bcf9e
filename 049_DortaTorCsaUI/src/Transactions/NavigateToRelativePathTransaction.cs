/*
 * Builds a full path from the current view's node and a relative path given by the script, then
 * asks the navigation service to open it in a new tab.
 */
namespace DortaTor.Csa.UI.Transactions
{
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Navigation;

    /// <summary>
    /// Shows the work view of an object below the object of the current view, e.g. a chip's memory map.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "NavigateToRelativePath", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Shows the view of the object at a path below the current view's object.")]
    public class NavigateToRelativePathTransaction : Transaction
    {
        private readonly NavigationService navigationService;

        public NavigateToRelativePathTransaction(NavigationService navigationService)
        {
            navigationService.AssertNotNull(nameof(navigationService));
            this.navigationService = navigationService;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The path below the current view's object.")]
        public string RelativePath { get; set; }

        protected override void DoInvoke()
        {
            // Read at invoke time, so the base is whichever view is current when the transaction
            // runs.
            var current = this.navigationService.CurrentObjectNode;
            if (current == null)
            {
                // Without a current view there is no base path, so the call fails instead of
                // navigating.
                throw new AceException("There is no current view to navigate from.");
            }

            // The parts are joined with a dot: current path Root::System and relative path
            // Chip.Map give Root::System.Chip.Map.
            this.navigationService.NavigateTo($"{current.GetPath()}.{this.RelativePath}", NavigationMode.NewTab);
        }
    }
}
