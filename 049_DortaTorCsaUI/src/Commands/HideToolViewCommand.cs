/*
 * Hides the tool view whose id was given at construction by running a hide-tool-tab transaction
 * created by the transaction broker.
 */
namespace DortaTor.Csa.UI.Commands
{
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Transactions;

    /// <summary>
    /// Hides one tool view, e.g. the system tree, through <see cref="HideToolTabTransaction"/>.
    /// </summary>
    public class HideToolViewCommand : CommandBase
    {
        private readonly string toolViewId;

        public HideToolViewCommand(string toolViewId)
        {
            toolViewId.AssertNotNullOrEmpty(nameof(toolViewId));
            this.toolViewId = toolViewId;
        }

        public override void Execute(object parameter)
        {
            var hide = TransactionManager.TransactionBroker.Create<HideToolTabTransaction>();
            // The id was checked to be neither null nor empty in the constructor, and it is set
            // before the transaction runs.
            hide.ViewId = this.toolViewId;
            TransactionManager.ExecuteTransaction(hide);
            hide.TryThrow();
        }
    }
}
