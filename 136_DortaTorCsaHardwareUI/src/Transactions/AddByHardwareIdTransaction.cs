/*
 * Adds one controller chosen by hardware ID. FindController overrides the single-controller base
 * and looks the controller up in the controller manager using HardwareId, which scripts supply as
 * the property at order 0.
 */
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Extensions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "AddByHardwareId", UpdatesDevice = false, HelpText = "Add hardware by Id")]
    public class AddByHardwareIdTransaction : AddSingleControllerTransactionBase
    {
        public AddByHardwareIdTransaction(ControllerManager controllerManager, ITransactionBroker transactionBroker)
                : base(controllerManager, transactionBroker)
        {
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "A string containing the hardware Id")]
        public string HardwareId { get; set; }

        protected override IController FindController()
        {
            return this.ControllerManager.FindByHardwareId(this.HardwareId);
        }
    }
}
