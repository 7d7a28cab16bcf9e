using System.Collections.Generic;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Lists loaded virtual plug-ins.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ListAddedVirtualPlugins", UpdatesDevice = false, HelpText = "List all virtual plug-ins loaded")]
    public class ListAddedVirtualPluginsTransaction : ListAddedPluginsTransactionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListAddedVirtualPluginsTransaction"/> class.
        /// </summary>
        /// <param name="objectStore">The object store.</param>
        public ListAddedVirtualPluginsTransaction(ObjectStore objectStore)
            : base(objectStore)
        {
        }

        /// <summary>
        /// Virtual plug-ins are the controllers of the Virtual category, the same one the add-virtual
        /// command uses.
        /// </summary>
        protected override void DoInvoke()
        {
            base.ListBoards(ControllerAttachmentCategory.Virtual);
        }
    }
}
