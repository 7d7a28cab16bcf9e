using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// A transaction class for vector copying.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "CopyVector",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Copy a vector")]
    public sealed class CopyVectorTransaction : Transaction
    {
        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the CopyVectorTransaction class.
        /// </summary>
        /// <param name="manager">The object responsible for handling the vector generator system.</param>
        public CopyVectorTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <summary>
        /// Gets and sets the vector to copy.
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 0,
                               HelpText = "The name of the vector to copy.")]
        public string VectorName { get; set; }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // Both the generator and its repository must exist before a copy is attempted.
            if (this.manager.VectorGenerator == null || this.manager.VectorGenerator.Repository == null)
            {
                throw new InvalidOperationException("No Vector Generator session is opened.");
            }

            // An empty or null name is rejected here instead of being passed to the generator.
            if (string.IsNullOrEmpty(this.VectorName))
            {
                throw new InvalidOperationException("The name of the vector to copy msut be set.");
            }

            // Copy vector
            this.manager.VectorGenerator.CopyVectorBuilder(this.VectorName);
        }
    }
}
