using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Requeries the list of controllers and their system information.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "RefreshControllers",
        UpdatesDevice = false,
        HelpText = "Refresh the list of controllers and their system information")]
    public sealed class RefreshControllersTransaction : Transaction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshControllersTransaction"/> class.
        /// </summary>
        /// <param name="controllerManager">The controller manager.</param>
        public RefreshControllersTransaction(ControllerManager controllerManager)
        {
            // A null manager is rejected at construction instead of failing in DoInvoke.
            controllerManager.AssertNotNull(nameof(controllerManager));
            this.controllerManager = controllerManager;
        }

        /// <summary>
        /// Refreshes the list of controllers.
        /// </summary>
        protected override void DoInvoke()
        {
            this.controllerManager.RefreshControllerList();
        }

        private readonly ControllerManager controllerManager;
    }
}
