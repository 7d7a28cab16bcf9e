/*
 * Opens the tool view named by a fixed id at a fixed dock position. It fills in a
 * ShowToolTabTransaction from the broker, runs it through the TransactionManager and then calls
 * TryThrow on it. The parameter of Execute is ignored.
 */
namespace DortaTor.Csa.UI.Commands
{
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Transactions;

    /// <summary>
    /// Shows one tool view, e.g. the system tree, through <see cref="ShowToolTabTransaction"/>.
    /// </summary>
    public class ShowToolViewCommand : CommandBase
    {
        private readonly string toolViewId;
        private readonly TabDockPosition position;

        public ShowToolViewCommand(string toolViewId, TabDockPosition position)
        {
            toolViewId.AssertNotNullOrEmpty(nameof(toolViewId));
            this.toolViewId = toolViewId;
            this.position = position;
        }

        public override void Execute(object parameter)
        {
            var show = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
            show.ViewId = this.toolViewId;
            // The transaction takes the position as its enum member name; for example,
            // TabDockPosition.Middle becomes "Middle".
            show.Position = this.position.ToString();
            TransactionManager.ExecuteTransaction(show);
            show.TryThrow();
        }
    }
}
