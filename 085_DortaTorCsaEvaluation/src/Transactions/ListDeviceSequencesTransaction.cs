using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Transactions
{
    /// <summary>
    /// List all of the sequences in the current device context that are available for scripting.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ListDeviceSequences", UpdatesDevice = false,
        HelpText = "List all available device sequences in the current context.")]
    public class ListDeviceSequencesTransaction : DeviceAwareTransactionBase,
        ITransactionResult<IEnumerable<string>>,
        ISerializableResultTransaction
    {

        /// <summary>
        /// Gets the list of sequences
        /// </summary>
        public IEnumerable<string> Result
        {
            get;
            private set;
        }

        /// <summary>
        /// See <see cref="ISerializableResultTransaction"/>
        /// </summary>
        /// <returns></returns>
        public IResponseItem GetResult()
        {
            return new MultiValueResultItem(Result);
        }

        /// <summary>
        /// See <see cref="Transaction"/>
        /// </summary>
        protected override void DoInvoke()
        {
            // Select is deferred, so names are read from the context each time Result is
            // enumerated, not when the transaction runs.
            Result = GetDeviceContext().Sequences.Select(s => s.Name);
        }
    }
}
