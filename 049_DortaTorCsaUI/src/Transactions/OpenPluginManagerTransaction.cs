/*
 * Opens the plug-in manager by running a command looked up by name in the command manager, passing
 * PluginSearchId as the command parameter. Invocation records whether the command finished without
 * an abort. That flag is exposed both through the typed Result and, as text, through GetResult.
 * Every read and write of the flag takes the transaction's lock object.
 */
using DortaTor.Csa;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.UI.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "OpenPluginManager", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Opens the plug-in manager tool-view.")]
    public class OpenPluginManagerTransaction : Transaction, ITransactionResult<bool>, ISerializableResultTransaction
    {
        private readonly CommandManager commandManager;
        private bool result;

        /// <summary>Initializes a new instance of the OpenPluginManagerTransaction class.</summary>
        public OpenPluginManagerTransaction(CommandManager commandManager)
        {
            ValidationExtensions.AssertNotNull(commandManager, "commandManager", null);
            this.commandManager = commandManager;
        }

        /// <summary>Gets a value indicating whether the function completed successfully.</summary>
        bool ITransactionResult<bool>.Result
        {
            get
            {
                lock (this.LockObject)
                    return this.result;
            }
        }

        [TransactionProperties(IsScriptable = true, HelpText = "Sets the Plug-in ID to filter search results in the plug-in manager. Leave this value null to not filter search results.")]
        public string PluginSearchId { get; set; }

        /// <summary>Gets the bool if the module manager opened successfully.</summary>
        public IResponseItem GetResult()
        {
            // bool.ToString turns the flag into "True" or "False" for the response item.
            lock (this.LockObject)
                return new SingleValueResultItem(this.result.ToString());
        }

        protected override void DoInvoke()
        {
            CommandBase command = this.commandManager["Csa.ManagePlugins"];
            // When the command cannot run, DoInvoke returns early and result keeps its default of
            // false.
            if (!command.CanExecute(null))
            {
                return;
            }

            bool aborted = false;
            command.Execute(this.PluginSearchId);

            // Only commands that implement IAbortCommand can report an abort; any other command
            // counts as a success once Execute returns.
            CommonExtensions.RunIfType<IAbortCommand>(command, c =>
            {
                aborted = c.Abort;
            });

            lock (this.LockObject)
            {
                this.result = !aborted;
            }
        }
    }
}
