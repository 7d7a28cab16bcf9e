/*
 * Asks the shared navigation service to step back through its history and show the resulting view
 * in the current tab.
 */
namespace DortaTor.Csa.UI.Transactions
{
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Navigation;

    /// <summary>
    /// Goes back one step in the navigation history of the current tab ("navigate.backward").
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "NavigateBackward", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Shows the previous view of the current tab.")]
    public class NavigateBackwardTransaction : Transaction
    {
        private readonly NavigationService navigationService;

        public NavigateBackwardTransaction(NavigationService navigationService)
        {
            navigationService.AssertNotNull(nameof(navigationService));
            this.navigationService = navigationService;
        }

        protected override void DoInvoke()
        {
            // The first argument asks for a single step. CurrentTab replaces the tab's view
            // instead of opening a new tab.
            this.navigationService.NavigateTo(1, NavigationDirection.Back, NavigationMode.CurrentTab);
        }
    }
}
