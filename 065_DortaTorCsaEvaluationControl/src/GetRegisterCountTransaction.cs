/*
 * Counts the registers across all register maps of the memory map and reports the total as a
 * decimal string. The run stores the count in result, which GetResult reads under LockObject. With
 * no memory map, the previous count is kept and returned, which is zero before any run.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// An Transaction that gets the register count.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetRegisterCount", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets the quantity of registers in the memory map.")]
    public class GetRegisterCountTransaction : MemoryMapTransactionResultBase<int>, ISerializableResultTransaction
    {
        private int result;

        public IResponseItem GetResult()
        {
            lock (LockObject)
                return new SingleValueResultItem(StringExtensions.FormatCurrent("{0}", result));
        }

        protected override int DoInvokeForResult()
        {
            if (MemoryMap != null)
            {
                int count = 0;
                foreach (var map in MemoryMap.RegisterMaps) 
                {
                    // Each map's registers are enumerated and counted separately, then added to
                    // the running total.
                    count += map.Registers.Count();
                }
                result = count;
            }

            return result;
        }
    }
}
