using System.Collections.Generic;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Extensions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Scriptable command adding attached, non-mock plug-ins by board name.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "AddHardwarePlugin", UpdatesDevice = false, HelpText = "Load attached hardware plug-in into session")]
    public sealed class AddHardwarePluginTransaction : AddPluginTransactionBase
    {
        public AddHardwarePluginTransaction(ControllerManager controllerManager, ITransactionBroker transactionBroker)
            : base(controllerManager, transactionBroker)
        {
        }

        /// <summary>
        /// Any category except Virtual counts as hardware here.
        /// </summary>
        protected override IEnumerable<IController> FindControllers()
        {
            // Only hardware attachments are allowed. This fixes an issue where adding plugins to an
            // automation script will also add virtual plugins.
            return this.ControllerManager.FindByName(base.EvalBoard, c => c.AttachmentCategory != ControllerAttachmentCategory.Virtual);
        }
    }
}
