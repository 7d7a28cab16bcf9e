namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System;
using System.Diagnostics.CodeAnalysis;

using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.UI.Extensions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Transaction to remove all plugins with a specified hardware Id
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "RemoveByHardwareId",
        UpdatesDevice = false,
        HelpText = "Remove loaded subsystem by hardware Id")]
    public class RemoveByHardwareIdTransaction : Transaction, ITransactionResult<string>, ISerializableResultTransaction
    {
        #region Fields

        /// <summary>
        /// This is the evaluation system level controller.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly ControllerManager controllerManager;

        /// <summary>
        /// The transaction broker.
        /// </summary>
        private readonly ITransactionBroker transactionBroker;
        /// <summary>
        /// Plug-ins are searched here by hardware id.
        /// </summary>
        private readonly ObjectStore objectStore;

        /// <summary>
        /// Created on first use and then reused if RemovePlugin runs again on this instance.
        /// </summary>
        private Transaction deleteSubsystemTransaction;

        /// <summary>
        /// This is the controller Id.
        /// </summary>
        private string hardwareId;

        /// <summary>
        /// The result string.
        /// </summary>
        private string result;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveByHardwareIdTransaction"/> class.
        /// </summary>
        /// <param name="objectStore"> The object store </param>
        /// <param name="controllerManager"> The controller Manager. </param>
        /// <param name="transactionBroker"> The transaction broker. </param>
        public RemoveByHardwareIdTransaction(
            ObjectStore objectStore,
            ControllerManager controllerManager,
            ITransactionBroker transactionBroker)
        {
            // All three dependencies are required, including the controller manager, which is
            // stored but not used by the code here.
            objectStore.AssertNotNull(nameof(objectStore));
            controllerManager.AssertNotNull(nameof(controllerManager));
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            this.transactionBroker = transactionBroker;
            this.objectStore = objectStore;
            this.controllerManager = controllerManager;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the controller Id.
        /// </summary>
        /// <value>
        /// The current controller Id.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The hardware id.")]
        public string HardwareId
        {
            get
            {
                return this.hardwareId;
            }

            set
            {
                this.hardwareId = value;
            }
        }

        /// <summary>
        /// Gets or sets the result.
        /// It is the result of this transaction.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public string Result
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
            return new SingleValueResultItem(this.result);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes the plugin.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown if no subsystem contains the hardware Id.
        /// </exception>
        public void RemovePlugin()
        {
            // The reported argument name is "EvalBoard", not HardwareId, and the message refers to
            // a plug-in name.
            this.HardwareId.AssertNotNullOrEmpty("EvalBoard", "A valid plug-in name argument is required");
            // Only the one subsystem returned is removed, even when more contain this hardware id.
            var toRemove = this.objectStore.FindByHardwareId(this.hardwareId);
            // No match is reported by throwing, and Result keeps its earlier value.
            if (toRemove == null)
            {
                throw new InvalidOperationException("Could not locate subsystem containing hardware Id = " + this.HardwareId + ".");
            }

            // The result is set only after the delete command has run without throwing, so a
            // failure leaves the old result.
            this.RunDeleteSubsystemTransaction(toRemove);
            this.result = toRemove.Name;
        }

        /// <summary>
        /// Invokes this transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            this.RemovePlugin();
        }

        private void RunDeleteSubsystemTransaction(EvalSubsystem contextToRemove)
        {
            deleteSubsystemTransaction = deleteSubsystemTransaction ?? transactionBroker.Create(StandardTransactionId.DeleteSubsystem);
            ((IContextAware)deleteSubsystemTransaction).Context = contextToRemove;
            deleteSubsystemTransaction.Command.Execute(null);
        }

        #endregion
    }
}
