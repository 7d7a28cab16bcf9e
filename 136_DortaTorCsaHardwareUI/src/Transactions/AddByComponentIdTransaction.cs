/*
 * Scriptable transaction that adds the controllers the ControllerManager finds for a component id,
 * either all of them or only the first, and returns their subsystem names.
 */
using System.Collections.Generic;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Extensions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Exposes the transaction to scripts as AddByComponentId; ComponentId and AddAll are its
    /// script arguments, in ScriptOrder 0 then 1.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "AddByComponentId",
        UpdatesDevice = false,
        HelpText = "Load Plug-in by Component Id")]
    public sealed class AddByComponentIdTransaction : AddMultipleControllersTransactionBase, IComponentAwareTransaction
    {
        public AddByComponentIdTransaction(
            ControllerManager controllerManager,
            ITransactionBroker transactionBroker)
            : base(controllerManager, transactionBroker)
        {
        }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 0,
            HelpText = "A string containing the Component Id")]
        public string ComponentId { get; set; }
        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 1,
            DefaultValue = "true",
            HelpText = "A value indicating whether all or only the first of the plugins of a given type should be added.")]
        public override bool AddAll { get; set; }

        /// <summary>
        /// The whole match list is returned; the base class trims it to one entry when AddAll is
        /// false.
        /// </summary>
        protected override IEnumerable<IController> FindControllers()
        {
            return ControllerManager.FindByComponentId(ComponentId);
        }
    }
}
