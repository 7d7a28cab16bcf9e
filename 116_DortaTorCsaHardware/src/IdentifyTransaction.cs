/*
 * Identifies the controller resolved from a context node; invoking throws
 * InvalidOperationException until Context is set.
 */
namespace DortaTor.Csa.Hardware
{
    using System;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using Csa.Transactions;

    public class IdentifyTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Held weakly so the transaction does not keep the node alive; Context reads null once the
        /// node is collected.
        /// </summary>
        private WeakReference context = new WeakReference(null);
       
        public IObjectNode Context
        {
            get
            {
                return this.context.Target as IObjectNode;
            }
            set
            {
                this.context.Target = value;
            }
        }

        protected override void DoInvoke()
        {
            if (this.Context == null)
            {
                throw new InvalidOperationException("Context is not set!");
            }
            IEvalConnector connector;
            IController controller = this.Context.ResolveController(null, out connector);
            controller.Identify();
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            IdentifyTransaction clonex = (IdentifyTransaction)clone;
            // The clone gets its own weak reference to the same node, so setting Context on one
            // copy leaves the other unchanged.
            clonex.context = new WeakReference(this.context.Target);
        }
    }
}
