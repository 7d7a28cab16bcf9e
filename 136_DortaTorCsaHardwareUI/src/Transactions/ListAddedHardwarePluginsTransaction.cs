/*
 * Lists the component names of every controller added to the session whose attachment category is
 * Usb. The sorting and the storing of names in Result happen in
 * ListAddedPluginsTransactionBase.ListBoards.
 */
using System.Collections.Generic;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "ListAddedHardwarePlugins", UpdatesDevice = false, HelpText = "List all plug-ins loaded, which are attached with USB")]
    public class ListAddedHardwarePluginsTransaction : ListAddedPluginsTransactionBase
    { 
        /// <summary>
        /// Initializes a new instance of the <see cref="ListAddedHardwarePluginsTransaction"/> class.
        /// </summary>
        /// <param name="objectStore">The object store.</param>
        public ListAddedHardwarePluginsTransaction(ObjectStore objectStore)
            : base(objectStore)
        {
        }

        protected override void DoInvoke()
        {
            base.ListBoards(ControllerAttachmentCategory.Usb);
        }
    }
}
