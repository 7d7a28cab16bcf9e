/*
 * Gives script transactions a context object node, held through a weak reference under the
 * transaction lock and passed on to clones.
 */
using System;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    public abstract class ScriptTransactionBase : Transaction, IContextAware
    {
        /// <summary>
        /// Weak, so a pending transaction does not keep a removed node alive. After collection,
        /// Context returns null and derived transactions reject the call.
        /// </summary>
        private WeakReference context = new WeakReference(null);

        protected ScriptTransactionBase()
            : base(true)
        { }

        public IObjectNode Context
        {
            get
            {
                lock (LockObject)
                {
                    return context.Target as IObjectNode;
                }
            }

            set
            {
                lock (LockObject)
                {
                    context.Target = value;
                }
            }
        }

        /// <summary>
        /// Each clone gets its own weak reference to the same node, so setting one clone's context
        /// leaves the others unchanged.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            ((ScriptTransactionBase)clone).context = new WeakReference(Context);
        }        
    }
}
