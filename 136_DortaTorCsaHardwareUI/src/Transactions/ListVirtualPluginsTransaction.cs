namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System.Collections.Generic;

    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Extensions;
    using DortaTor.Csa.Hardware.UI.Extensions;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Transaction for listing plugins.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ListHardwarePlugins",
        UpdatesDevice = false,
        HelpText = "List available plug-ins with attached USB controller")]
    public sealed class ListHardwarePluginsTransaction : ListPluginsTransactionBase
    {
        /// <summary>
        /// Lists only plug-ins whose controllers are attached over USB.
        /// </summary>
        public ListHardwarePluginsTransaction(ControllerManager controllerManager) : base(controllerManager, ControllerAttachmentCategory.Usb)
        {
        }
    }

    /// <summary>
    /// Transaction for listing plugins.
    /// </summary>
    /// <seealso cref="ListPluginsTransactionBase"/>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ListVirtualPlugins",
        UpdatesDevice = false,
        HelpText = "List available plugins with attached Virtual controller")]
    public sealed class ListVirtualPluginsTransaction : ListPluginsTransactionBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ListVirtualPluginsTransaction"/> class.
        /// </summary>
        /// <param name="controllerManager">
        /// The evaluation system level controller.
        /// </param>
        public ListVirtualPluginsTransaction(ControllerManager controllerManager)
            : base(controllerManager,ControllerAttachmentCategory.Virtual)
        {
        }

        #endregion
    }
}
