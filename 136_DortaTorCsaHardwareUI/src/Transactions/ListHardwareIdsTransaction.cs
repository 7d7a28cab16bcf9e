namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Hardware.UI.Extensions;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Transaction for listing hardware Ids.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ListHardwareIds",
        UpdatesDevice = false,
        HelpText = "List available hardware Ids")]
    public class ListHardwareIdsTransaction : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        /// <summary>
        /// The transaction controller.
        /// </summary>
        private readonly ControllerManager controllerManager;

        /// <summary>
        /// The result.
        /// </summary>
        private IEnumerable<string> result;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListHardwareIdsTransaction"/> class.
        /// </summary>
        /// <param name="controllerManager">
        /// The evaluation system level controller.
        /// </param>
        public ListHardwareIdsTransaction(ControllerManager controllerManager)
        {
            // The name passed is the type name, which here matches the parameter name only by
            // spelling.
            controllerManager.AssertNotNull(nameof(ControllerManager));
            this.controllerManager = controllerManager;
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
            // Result is null until DoInvoke has run.
            return new MultiValueResultItem(this.result);
        }

        /// <summary>
        /// Invoke transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            this.Result = this.ListIds();
        }

        /// <summary>
        /// Lists the hardware Ids.
        /// </summary>
        /// <returns>
        /// The list of Ids.
        /// </returns>
        protected IEnumerable<string> ListIds()
        {
            // The query is deferred, so the controller list is read each time the result is
            // enumerated, not when the transaction runs.
            return this.controllerManager.FindAll().Select(ctl => ctl.HardwareId);
        }
    }
}
