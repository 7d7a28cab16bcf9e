/*
 * On invoke, acquires the first controller in the acquirer's CompatibleControllers that also
 * matches its evaluation system. The acquirer is held as a weak reference plus the store path of
 * its parent. When the weak target has been collected, the getter re-resolves it from the
 * ObjectStore. Context and ControllerAcquirer both write through the same setter, under a
 * per-instance lock that DoInvoke also takes.
 */
using System;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Transaction used to acquire the first compatible controller for the associated ControllerAcquirer.
    /// </summary>
    public sealed class AcquireFirstControllerTransaction : Transaction, IContextAware
    {
        private readonly ObjectStore store;
        private string acquirerPath;
        /// <summary>
        /// Per-instance lock guarding acquirerRef and acquirerPath; it is replaced in clones so a
        /// clone never shares it with its source.
        /// </summary>
        private object syncObject = new object();
        private WeakReference acquirerRef = new WeakReference(null, false);

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquireFirstControllerTransaction"/>
        /// </summary>
        public AcquireFirstControllerTransaction(ObjectStore store)
        {
            this.store = store;
        }

        /// <summary>
        /// Gets or sets the context in which the transaction is taking place.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                IControllerAcquirer acquirer = ControllerAcquirer;
                return (acquirer != null) ? acquirer.Parent : null;
            }
            set
            {
                IControllerComponent component = value as IControllerComponent;
                ControllerAcquirer = (component != null) ? component.Acquirer : null;
            }
        }

        /// <summary>
        /// Gets or sets the controller acquirer.
        /// </summary>
        /// <value>The controller acquirer.</value>
        public IControllerAcquirer ControllerAcquirer
        {
            get
            {
                lock (this.syncObject)
                {
                    var target = this.acquirerRef.Target as IControllerAcquirer;
                    // Falls back to the store only when the weak target is gone and a path exists;
                    // otherwise it returns whatever the weak reference holds, possibly null.
                    if ((target == null) && !string.IsNullOrWhiteSpace(this.acquirerPath))
                    {
                        IObjectNode obj;
                        if (this.store.TryGetObject(this.acquirerPath, out obj))
                        {
                            target = (obj as IControllerComponent).Acquirer;
                        }
                    }

                    return target;
                }
            }
            set
            {
                lock (this.syncObject)
                {
                    this.acquirerRef.Target = value;
                    // Storing the parent's path rather than the acquirer itself lets the getter
                    // find the acquirer again after collection.
                    this.acquirerPath = value != null ? value.Parent.GetPath() : string.Empty;
                }
            }
        }

        /// <summary>
        /// Acquires the first compatible controller that matches the evaluation system.
        /// </summary>
        protected override void DoInvoke()
        {
            lock (syncObject)
            {
                IControllerAcquirer acquirer = ControllerAcquirer;
                // Order comes from CompatibleControllers; if none matches the evaluation system,
                // the loop ends and nothing is acquired.
                foreach (IController controller in acquirer.CompatibleControllers)
                {
                    if (acquirer.IsEvalSystemMatch(controller))
                    {
                        acquirer.Acquire(controller);
                        // Stops after the first match, so at most one controller is acquired per
                        // invoke.
                        break;
                    }
                }
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            (clone as AcquireFirstControllerTransaction).acquirerRef = new WeakReference(this.acquirerRef.Target);
            (clone as AcquireFirstControllerTransaction).syncObject = new object();
        }
    }
}
