/*
 * Counts the bitfields of one memory map for a scripted call and reports the count as a single
 * text value. Setting Context picks the memory map: the node itself if it is one, otherwise its
 * first memory-map child. DoInvokeForResult then counts that map's bitfields into the result
 * field, and GetResult formats whatever that field last held. Both nodes are held through weak
 * references, so the transaction does not keep them alive.
 */
using System;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetBitfieldCount", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets the quantity of bitfields in the memory map.")]
    public class GetBitfieldCountTransaction : Transaction<int>, IContextAware
                                                                          , ISerializableResultTransaction
    {
        /// <summary>
        /// Keeps the last count between DoInvokeForResult and GetResult, and stays 0 until a memory
        /// map has been counted.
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
            // With no map, or once the weak reference has lost its target, the previous count is
            // returned unchanged.
            if (MemoryMap != null)
			{
				result = MemoryMap.BitFields.Count();
            }

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            var t = clone as GetBitfieldCountTransaction;

            // The clone gets its own weak references to the same targets, so clearing one
            // transaction's Context leaves the other's untouched.
            t.context = new WeakReference(context.Target);
            t.memoryMap = new WeakReference(memoryMap.Target);
        }

        private WeakReference context = new WeakReference(null);
        private WeakReference memoryMap = new WeakReference(null);
    }
}
