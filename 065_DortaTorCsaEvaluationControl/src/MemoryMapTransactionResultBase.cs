/*
 * Generic counterpart of the memory-map transaction base for transactions that return a TResult,
 * with the same weak context and memory-map handling. Subclasses read MemoryMap inside
 * DoInvokeForResult. The map must therefore be set directly, or derived by assigning Context,
 * before the transaction runs.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Base MemoryMapTransactionResultBase object
    /// </summary>
    public abstract class MemoryMapTransactionResultBase<TResult> : Transaction<TResult>, IContextAware
    {
        private WeakReference context = new WeakReference(null);
        private WeakReference memoryMap = new WeakReference(null);

        /// <inheritdoc />
        protected MemoryMapTransactionResultBase()
        {
        }

        /// <inheritdoc />
        public IObjectNode Context
        {
            get
            {
                lock (LockObject)
                {
                    var ctx = this.context.Target as IObjectNode;

                    // When no live context is held, the memory map's parent node stands in for it,
                    // so a transaction given only a MemoryMap still reports a context.
                    if (ctx == null && this.MemoryMap != null)
                    {
                        return this.MemoryMap.GetNodeParent();
                    }

                    return ctx;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.context.Target = value;

                    if (value != null)
                    {
                        var memoryMap = value as IMemoryMap;
                        // The map comes from the context itself or from its first child
                        // implementing IMemoryMap. Assigning null clears both references.
                        this.MemoryMap = memoryMap ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                    }
                    else
                    {
                        this.MemoryMap = null;
                    }
                }
            }
        }

        /// <inheritdoc />
        public IMemoryMap MemoryMap
        {
            get
            {
                lock (LockObject)
                {
                    return this.memoryMap.Target as IMemoryMap;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.memoryMap.Target = value;
                }
            }
        }

        /// <inheritdoc />
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);

            var result = (MemoryMapTransactionResultBase<TResult>)clone;

            // Clone and original get separate WeakReference instances pointing at the same
            // targets, so later assignments on either stay local to it.
            result.context = new WeakReference(context.Target);
            result.memoryMap = new WeakReference(memoryMap.Target);
        }
    }
}
