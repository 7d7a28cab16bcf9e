/*
 * Adds virtual plug-ins by board name. EvalBoard and AddAll come from AddPluginTransactionBase,
 * which also rejects a null name and rewraps search failures; this subclass only supplies the
 * Virtual-category lookup.
 */
using System.Collections.Generic;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Extensions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "AddVirtualPlugin", UpdatesDevice = false, HelpText = "Load attached Virtual plug-in into session")]
    public sealed class AddVirtualPluginTransaction : AddPluginTransactionBase
    {
        public AddVirtualPluginTransaction(ControllerManager controllerManager, ITransactionBroker transactionBroker)
                : base(controllerManager, transactionBroker)
        {
        }

        /// <summary>
        /// Only Virtual attachments are searched, so real hardware is never added by this command.
        /// </summary>
        protected override IEnumerable<IController> FindControllers()
        {
            return this.ControllerManager.FindByName(base.EvalBoard, ControllerAttachmentCategory.Virtual);
        }
    }
}
