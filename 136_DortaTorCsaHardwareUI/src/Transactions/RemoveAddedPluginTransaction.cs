/*
 * Removes loaded plug-in subsystems whose name matches EvalBoard within one attachment category,
 * Virtual or Usb, fixed by the two sealed subclasses. DoInvoke calls RemovePlugin, which looks the
 * subsystems up in the object store and keeps only the first match unless RemoveAll is set. Each
 * remaining match is handed to a DeleteSubsystem transaction obtained from the broker. The removed
 * names become the Result that GetResult wraps for the scripting caller.
 */
namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.UI.Extensions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Shared base for the scriptable removal transactions; each subclass supplies only its
    /// category and its Transaction attribute.
    /// </summary>
    public abstract class RemoveAddedPluginTransactionBase : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        /// <summary>
        /// Set once by the subclass constructor and passed to FindByName with the name, so a lookup
        /// covers only one attachment kind.
        /// </summary>
        private readonly ControllerAttachmentCategory category;

        #region Fields

        /// <summary>
        /// The transaction broker.
        /// </summary>
        private readonly ITransactionBroker transactionBroker;
        private readonly ObjectStore objectStore;
        /// <summary>
        /// This is the eval board name.
        /// </summary>
        private string evalBoard;

        /// <summary>
        /// The result string.
        /// </summary>
        private IEnumerable<string> result;

        /// <summary>
        /// Created on the first deletion and reused for every later one; only its Context changes
        /// between runs.
        /// </summary>
        private Transaction deleteSubsystemTransaction;

        /// <summary>
        /// True by default, matching the scripted DefaultValue, so every match is removed unless
        /// the caller asks for only the first.
        /// </summary>
        private bool removeAll = true;

        protected RemoveAddedPluginTransactionBase(ObjectStore objectStore,
            ITransactionBroker transactionBroker, 
            ControllerAttachmentCategory category)
        {
            objectStore.AssertNotNull(nameof(objectStore));
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            this.category = category;
            this.transactionBroker = transactionBroker;
            this.objectStore = objectStore;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the evaluation board type.
        /// </summary>
        /// <value>
        /// The eval board.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "A string containing one of the components included with a controller.")]
        public string EvalBoard
        {
            get
            {
                return this.evalBoard;
            }

            set
            {
                this.evalBoard = value;
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "true", HelpText = "A value indicating whether all or only the first of the plug-ins with a given PluginName should be removed.")]
        public bool RemoveAll
        {
            get { return removeAll; }
            set { removeAll = value; }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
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
            // Result stays null until RemovePlugin succeeds, so calling this before a successful
            // invocation wraps null.
            return new MultiValueResultItem(this.Result);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes the plug-ins matching the evaluation board name.
        /// </summary>
        /// <param name="category">The expected controller attachment type.</param>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown if plug-in was not found.
        /// </exception>
        public void RemovePlugin(ControllerAttachmentCategory category)
        {
            this.evalBoard.AssertNotNullOrEmpty(nameof(this.EvalBoard), "A valid plug-in name argument is required");
            // ToList fixes the matches before any deletion runs, so the emptiness check, Take(1)
            // and the deletions all work on the same set.
            var toRemove = this.objectStore.FindByName(this.EvalBoard, category).ToList();
            if (!toRemove.Any())
            {
                // When nothing matches, nothing is deleted and Result is left as it was.
                throw new System.InvalidOperationException("Could not locate plug-in named " + this.evalBoard + ".");
            }

            if (!removeAll)
            {
                // Example: two subsystems match EvalBoard and RemoveAll is false; only the first
                // in the lookup's order is deleted, and Result holds that one name.
                toRemove = toRemove.Take(1).ToList();
            }
            toRemove.ForEach(RunDeleteSubsystemTransaction);
            // Select is deferred, so names are read from the listed subsystems when Result is
            // enumerated, not at this point.
            result = toRemove.Select(ss => ss.Name);
        }

        
        /// <summary>
        /// Executes the plug-in removal.
        /// </summary>
        protected override void DoInvoke()
        {
            // The field is passed as the argument, so each subclass searches only its own
            // attachment kind.
            RemovePlugin(this.category);
        }

        private void RunDeleteSubsystemTransaction(EvalSubsystem contextToRemove)
        {
            // Setting Context tells the reused delete transaction which subsystem to remove; the
            // cast requires the broker's DeleteSubsystem transaction to implement IContextAware.
            this.deleteSubsystemTransaction = this.deleteSubsystemTransaction ?? this.transactionBroker.Create(StandardTransactionId.DeleteSubsystem);
            ((IContextAware)this.deleteSubsystemTransaction).Context = contextToRemove;
            this.deleteSubsystemTransaction.Command.Execute(null);
        }

        #endregion
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "RemoveAddedVirtualPlugin",
        UpdatesDevice = false,
        HelpText = "Remove virtual plug-in that have been loaded")]
    public sealed class RemoveAddedVirtualPluginTransaction : RemoveAddedPluginTransactionBase
    {
        /// <summary>
        /// Binds the base to the Virtual category.
        /// </summary>
        public RemoveAddedVirtualPluginTransaction(ObjectStore objectStore, ITransactionBroker transactionBroker)
        : base(objectStore, transactionBroker, ControllerAttachmentCategory.Virtual)
        {
        }
    }

    [Transaction(
        IsScriptable = true,
        ScriptedName = "RemoveAddedHardwarePlugin",
        UpdatesDevice = false,
        HelpText = "Remove loaded plug-in with attached Usb")]
    public sealed class RemoveAddedHardwarePluginTransaction : RemoveAddedPluginTransactionBase
    {
        /// <summary>
        /// Binds the base to the Usb category.
        /// </summary>
        public RemoveAddedHardwarePluginTransaction(ObjectStore objectStore, ITransactionBroker transactionBroker)
        : base(objectStore, transactionBroker, ControllerAttachmentCategory.Usb)
        {
        }
    }
}
