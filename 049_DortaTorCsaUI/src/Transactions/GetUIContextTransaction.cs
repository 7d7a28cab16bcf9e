/*
 * Reads the object node that the navigation service reports as current and returns its path. The
 * path is given both through the Result property and as a single value response item.
 */
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Navigation;

namespace DortaTor.Csa.UI.Transactions
{
    /// <summary>
    /// Returns the path of the object node whose view the user has navigated to (the UI's current context).
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetUIContext", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Returns the path of the context shown in the user interface.")]
    public class GetUIContextTransaction : Transaction, ITransactionResult<string>, ISerializableResultTransaction
    {
        private readonly NavigationService navigationService;
        /// <summary>
        /// Empty until the transaction is invoked, so reading the result before it runs yields an
        /// empty string.
        /// </summary>
        private string result = string.Empty;

        public GetUIContextTransaction(NavigationService navigationService)
        {
            navigationService.AssertNotNull(nameof(navigationService));
            this.navigationService = navigationService;
        }

        public string Result => this.result;

        public IResponseItem GetResult()
        {
            return new SingleValueResultItem(this.result);
        }

        protected override void DoInvoke()
        {
            // With no current node the result is an empty string rather than null, so GetResult
            // always has text to send.
            this.result = this.navigationService.CurrentObjectNode?.GetPath() ?? string.Empty;
        }
    }
}
