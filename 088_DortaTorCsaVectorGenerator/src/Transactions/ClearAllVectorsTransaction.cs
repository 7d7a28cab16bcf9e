using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator.Transactions
{
    /// <summary>
    /// A transaction class for clearing all vectors.
    /// </summary>
    [Transaction(IsScriptable = true,
                 ScriptedName = "ClearAllVectors",
                 UpdatesHardware = false,
                 UpdatesDevice = false,
                 UpdatesSoftware = false,
                 HelpText = "Clear all vectors")]
    public class ClearAllVectorsTransaction : Transaction
    {
        private readonly IVectorGeneratorManager manager;

        /// <summary>
        /// Initializes a new instance of the ClearAllVectorsTransaction class.
        /// </summary>
        /// <param name="manager">The object responsible for handling the vector generator system.</param>
        public ClearAllVectorsTransaction(IVectorGeneratorManager manager)
        {
            ExceptionHelpers.AssertParameterNotNull(manager, nameof(manager));

            this.manager = manager;
        }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            // With no open generator this is a no-op instead of an error, so clearing from a
            // script always succeeds.
            this.manager.VectorGenerator?.ClearAllVectors();
        }
    }
}
