/*
 * Counts the bitfields in the memory map attached to the transaction. The count is exposed both as
 * the typed transaction result and, through GetResult, as a single text value for serialized
 * responses.
 */
using System.Linq;

using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Gets the quantity of bitfields in the memory map.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetBitfieldCount", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets the quantity of bitfields in the memory map.")]
    public class GetBitfieldCountTransaction : MemoryMapTransactionResultBase<int>, ISerializableResultTransaction
    {
        /// <summary>
        /// Maintains the result of the invocation
        /// </summary>
        private int result;

        /// <inheritdoc />
        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                return new SingleValueResultItem("{0}".FormatCurrent(this.result));
            }
        }

        /// <inheritdoc />
        protected override int DoInvokeForResult()
        {
            if (this.MemoryMap != null)
            {
                // With no memory map the field is left as it was, so the result is 0 on a fresh
                // instance or the count from an earlier run.
                this.result = this.MemoryMap.BitFields.Count();
            }

            return this.result;
        }
    }
}
