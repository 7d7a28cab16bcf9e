namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System.Collections.Generic;
    using System.Linq;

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
        ScriptedName = "ListVirtualPlugins",
        UpdatesDevice = false,
        HelpText = "List available plug-ins with attached Virtual controller")]
    public abstract class ListPluginsTransactionBase : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        /// <summary>
        /// The transaction controller.
        /// </summary>
        private readonly ControllerManager controllerManager;

        /// <summary>
        /// Set by each derived class to pick the controllers to list, for example USB or virtual.
        /// </summary>
        private readonly ControllerAttachmentCategory category;

        /// <summary>
        /// The result.
        /// </summary>
        private IEnumerable<string> result;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListPluginsTransactionBase"/> class.
        /// </summary>
        /// <param name="controllerManager">
        /// The evaluation system level controller.
        /// </param>
        /// <param name="category">
        /// Attachment category
        /// </param>
        protected ListPluginsTransactionBase(ControllerManager controllerManager, ControllerAttachmentCategory category)
        {
            // Unlike the other transactions, no null check is made here, so a null manager only
            // fails when DoInvoke runs.
            this.controllerManager = controllerManager;
            this.category = category;
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public IEnumerable<string> Result
        {
            get
            {
                return this.result;
            }

            set
            {
                this.result = value;
            }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <returns>
        /// Returns the Instrument Display Text
        /// </returns>
        public IResponseItem GetResult()
        {
            return new MultiValueResultItem(this.result);
        }

        /// <summary>
        /// Invoke transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            this.Result = this.ListPlugins(this.category);
        }

        /// <summary>
        /// The list plugins.
        /// </summary>
        /// <param name="category">
        /// Attachment category
        /// </param>
        /// <returns>
        /// The list of plugins.
        /// </returns>
        protected IEnumerable<string> ListPlugins(ControllerAttachmentCategory category)
        {
            // The same flag is passed by reference to every GetComponentNames call and is never
            // read after the query.
            var validNames = false;
            // The query is deferred, so the calls to GetComponentNames run each time the result is
            // enumerated and see the state at that moment.
            return controllerManager.FindAll(category).Select(ctl => ctl.GetComponentNames(out validNames));
        }
    }
}
