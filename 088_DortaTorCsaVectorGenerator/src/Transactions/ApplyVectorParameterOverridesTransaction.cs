using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// A transaction class for applying vector parameter overrides.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "ApplyVectorParameterOverrides",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Apply vector parameter overrides")]
    public class ApplyVectorParameterOverridesTransaction : Transaction
    {
        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the ApplyVectorParameterOverridesTransaction class.
        /// </summary>
        /// <param name="manager">The object responsible for handling the vector generator system.</param>
        public ApplyVectorParameterOverridesTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // Apply is rejected without an open generator, but ClearAllVectors and RemoveVector
            // silently do nothing in the same state.
            if (!this.manager.HasVectorGenerator)
            {
                throw new InvalidOperationException("No Vector Generator session is opened");
            }

            // Apply overrides
            this.manager.VectorGenerator.ApplyParameterOverrides();
        }
    }
}
