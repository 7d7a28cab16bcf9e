/*
 * Counts the registers in all register maps of one memory map and reports the total as a single
 * text value for a scripted call. Context resolves the memory map, DoInvokeForResult sums the
 * register count of each register map into the result field, and GetResult formats that field.
 * Both nodes are held through weak references, so the transaction does not keep them alive.
 */
using System;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetRegisterCount", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets the quantity of registers in the memory map.")]
    public class GetRegisterCountTransaction : Transaction<int>, IContextAware
                                                                          , ISerializableResultTransaction
    {
        /// <summary>
        /// When invoked without a reachable memory map, it keeps its last total, which is 0 at
        /// first.
        /// </summary>
        private int result;

        public IObjectNode Context
        {
            get
            {
                var result = context.Target as IObjectNode;

                if (result == null && MemoryMap != null)
                    result = MemoryMap.GetNodeParent();

                return result;
            }
            set
            {
                context.Target = value;

                if (value != null)
                {
                    var result = value as IMemoryMap;
					MemoryMap = result ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                    MemoryMap = null;
            }
        }

        public IMemoryMap MemoryMap
        {
            get
            {
                return memoryMap.Target as IMemoryMap;
            }
            set
            {
                memoryMap.Target = value;
            }
        }

        public IResponseItem GetResult()
        {
            return new SingleValueResultItem("{0}".FormatCurrent(result));
        }

        protected override int DoInvokeForResult()
        {
            if (MemoryMap != null)
			{
                int count = 0;
                foreach (var rm in MemoryMap.RegisterMaps)
                {
                    // Counts are summed per map, so maps with 3 and 5 registers give 8, and a
                    // register object listed in two maps is counted twice.
                    count += rm.Registers.Count();
                }
				result = count;
            }

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
			var t = clone as GetRegisterCountTransaction;

			// Only the weak references are copied, each as a new reference to the same target.
			t.context = new WeakReference(context.Target);
			t.memoryMap = new WeakReference(memoryMap.Target);
        }

        private WeakReference context = new WeakReference(null);
        private WeakReference memoryMap = new WeakReference(null);
    }
}
