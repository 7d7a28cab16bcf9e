using DortaTor.Csa.Hardware.UI.Windows;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Behind the "add subsystem" tile: the user picks one of the listed controllers in the
    /// subsystem chooser, and it is added to the session as attached hardware is.
    /// </summary>
    public sealed class ManuallyAddSubsystemTransaction : Transaction
    {
        private readonly ControllerManager controllerManager;
        private readonly ITransactionBroker transactionBroker;

        public ManuallyAddSubsystemTransaction(ControllerManager controllerManager, ITransactionBroker transactionBroker)
        {
            controllerManager.AssertNotNull(nameof(controllerManager));
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            this.controllerManager = controllerManager;
            this.transactionBroker = transactionBroker;
        }

        protected override void DoInvoke()
        {
            var window = new SelectControllerWindow(this.controllerManager.ControllerList, null, false);
            if (window.ShowDialog() != true || window.SelectedController == null)
            {
                return;
            }

            var add = this.transactionBroker.Create<AddAttachedHardwareTransaction>();
            add.Controller = window.SelectedController;
            add.Command.Execute(null);
            add.TryThrow();
        }
    }
}
