using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// A transaction class for adding vector parameter overrides.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "AddVectorParameterOverride",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Add a vector parameter override")]
    public class AddVectorParameterOverrideTransaction : Transaction
    {
        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the AddVectorParameterOverrideTransaction class.
        /// </summary>
        /// <param name="manager">The object responsible for handling the vector generator system.</param>
        public AddVectorParameterOverrideTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 0,
                               HelpText = "The name of the parameter.")]
        public string ParameterName { get; set; }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 1,
                               HelpText = "The value of the parameter.")]
        public string ParameterValue { get; set; }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // Only HasVectorGenerator is checked here, not Repository, unlike AddVector and
            // CopyVector, so an override can be stored while a generator exists even if it has no
            // repository.
            if (!this.manager.HasVectorGenerator)
            {
                // The override is stored on the generator instance, so it is lost when the session
                // closes and the generator is set to null.
                throw new InvalidOperationException("No Vector Generator session is opened");
            }

            // Save override
            this.manager.VectorGenerator.OverrideParameter(this.ParameterName, this.ParameterValue);
        }
    }
}
