using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.UI.Transactions
{
    /// <summary>
    /// Shows the updates of the core plug-ins in the plug-in manager, through the "Csa.CorePluginUpdates" command.
    /// </summary>
    public class OpenCorePluginUpdatesTransaction : Transaction
    {
        private readonly CommandManager commandManager;

        public OpenCorePluginUpdatesTransaction(CommandManager commandManager)
        {
            commandManager.AssertNotNull(nameof(commandManager));
            this.commandManager = commandManager;
        }

        protected override void DoInvoke()
        {
            var command = this.commandManager["Csa.CorePluginUpdates"];
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
