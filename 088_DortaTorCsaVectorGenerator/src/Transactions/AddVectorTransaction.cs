using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// A transaction class for vector addition.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "AddVector",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Add a vector")]
    public sealed class AddVectorTransaction : Transaction
    {
        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the AddVectorTransaction class.
        /// </summary>
        /// <param name="manager">The object responsible for handling the vector generator system.</param>
        public AddVectorTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <summary>
        /// Gets and sets the Extension ID for the vector to add.
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 0,
                               HelpText = "The extension ID of the vector to add.")]
        public string VectorExtensionId { get; set; }

        /// <summary>
        /// Gets and sets the name for the generated vector.
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 1,
                               DefaultValue = "",
                               HelpText = "The name of the generated vector.")]
        public string VectorName { get; set; }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // Both the generator and its repository are required, because LoadVectorBuilder looks
            // up VectorExtensionId in the repository.
            if (this.manager.VectorGenerator == null || this.manager.VectorGenerator.Repository == null)
            {
                // The scripted call fails here rather than reaching the generator with no
                // repository.
                throw new InvalidOperationException("No Vector Generator session is opened");
            }

            // Add vector
            this.manager.VectorGenerator.LoadVectorBuilder(this.VectorExtensionId, this.VectorName);
        }
    }
}
