/*
 * Lets a script install the plug-in that matches a hardware id. It runs a named command from the
 * command manager with the id as parameter and reports whether the command ran. The outcome is
 * stored under the base class lock, so both result members can be read from another thread.
 */
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.UI.Transactions
{
    /// <summary>
    /// Installs the plug-in that matches a hardware id, if a feed has one, through the plug-in manager's
    /// "PluginManagement.AutoInstallMatchedIds" command (as the attached-hardware view does).
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "AutoInstallPluginIfAvailable", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Installs the plug-in matching the hardware id, if one is available.")]
    public class AutoInstallPluginIfAvailableTransaction : Transaction, ITransactionResult<bool>, ISerializableResultTransaction
    {
        private readonly CommandManager commandManager;
        /// <summary>
        /// Stays false until an invoke finds the command executable.
        /// </summary>
        private bool result;

        public AutoInstallPluginIfAvailableTransaction(CommandManager commandManager)
        {
            commandManager.AssertNotNull(nameof(commandManager));
            this.commandManager = commandManager;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The hardware id that the plug-in matches.")]
        public string HardwareId { get; set; }

        /// <summary>Gets a value indicating whether the install ran.</summary>
        bool ITransactionResult<bool>.Result
        {
            get
            {
                lock (this.LockObject)
                    return this.result;
            }
        }

        public IResponseItem GetResult()
        {
            // The result is sent as the text of bool.ToString, True or False.
            lock (this.LockObject)
                return new SingleValueResultItem(this.result.ToString());
        }

        protected override void DoInvoke()
        {
            // The command is looked up by name each time the transaction runs.
            CommandBase command = this.commandManager["PluginManagement.AutoInstallMatchedIds"];
            // CanExecute with the id decides both whether Execute is called and what result is
            // reported. If Execute throws, the stored result is not updated.
            bool ran = command.CanExecute(this.HardwareId);
            if (ran)
            {
                command.Execute(this.HardwareId);
            }

            lock (this.LockObject)
            {
                this.result = ran;
            }
        }
    }
}
