using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// A transaction class for vector removal.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "RemoveVector",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Remove a vector")]
        public sealed class RemoveVectorTransaction : Transaction
    {
        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the RemoveVectorTransaction class.
        /// </summary>
        /// <param name="manager">The object responsible for handling the vector generator system.</param>
        public RemoveVectorTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <summary>
        /// Gets and sets the vector to remove.
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 0,
                               HelpText = "The name of the vector to remove.")]
        public string VectorName { get; set; }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // With no open generator this is a no-op, and the boolean result is ignored, so
            // removing an unknown name does not fail the transaction.
            this.manager.VectorGenerator?.RemoveVectorBuilder(this.VectorName);
        }
    }
}
