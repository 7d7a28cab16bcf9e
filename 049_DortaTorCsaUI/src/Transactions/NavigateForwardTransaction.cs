/*
 * Asks the shared navigation service to step forward through its history and show the resulting
 * view in the current tab.
 */
namespace DortaTor.Csa.UI.Transactions
{
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Navigation;

    /// <summary>
    /// Goes forward one step in the navigation history of the current tab ("navigate.forward").
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "NavigateForward", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Shows the next view of the current tab.")]
    public class NavigateForwardTransaction : Transaction
    {
        private readonly NavigationService navigationService;

        public NavigateForwardTransaction(NavigationService navigationService)
        {
            navigationService.AssertNotNull(nameof(navigationService));
            this.navigationService = navigationService;
        }

        protected override void DoInvoke()
        {
            // The first argument asks for a single step. CurrentTab replaces the tab's view
            // instead of opening a new tab.
            this.navigationService.NavigateTo(1, NavigationDirection.Forward, NavigationMode.CurrentTab);
        }
    }
}
