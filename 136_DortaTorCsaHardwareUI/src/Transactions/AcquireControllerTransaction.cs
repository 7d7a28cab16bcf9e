/*
 * Holds a controller acquirer for the length of a transaction and, when invoked, asks it to
 * acquire the transaction's Controller. The acquirer is kept through a weak reference plus the
 * object-store path of its parent. The transaction therefore does not keep the acquirer alive, yet
 * can find it again by path if the original instance is collected. Setting Context or
 * ControllerAcquirer fills both; reads fall back to the store lookup. When several controllers are
 * available, a modal selection window picks one.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Windows;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.UI.Transactions
{
    /// <summary>
    /// Transaction used to acquire the specified controller, if it is compatible with the ControllerAcquirer
    /// </summary>
    public sealed class AcquireControllerTransaction : ControllerTransactionBase, IContextAware
    {
        private readonly ObjectStore store;

        private string acquirerPath;
        /// <summary>
        /// Non-tracking weak reference; Target becomes null once the acquirer is collected, which
        /// is when the getter falls back to acquirerPath.
        /// </summary>
        private WeakReference acquirerRef = new WeakReference(null, false);

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquireControllerTransaction"/>.
        /// </summary>
        public AcquireControllerTransaction(
            ObjectStore store,
            IEvalSystemManager systemManager,
            ControllerManager controllerManager)
            : base(systemManager, controllerManager)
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
                // The context is the acquirer's parent node, the same node whose path the setter
                // records.
                return (acquirer != null) ? acquirer.Parent : null;
            }
            set
            {
                IControllerComponent component = value as IControllerComponent;
                // Any node that is not an IControllerComponent clears the acquirer, which also
                // empties the stored path.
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
                lock (this.SyncObject)
                {
                    var target = this.acquirerRef.Target as IControllerAcquirer;
                    // Re-resolves only when the weak target is gone and a path was recorded; a
                    // failed store lookup yields null. The found acquirer is not written back to
                    // acquirerRef, so each such read repeats the lookup.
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
                lock (this.SyncObject)
                {
                    this.acquirerRef.Target = value;
                    // The path comes from the acquirer's parent, so the store lookup in the getter
                    // must return that component node to reach the same acquirer again.
                    this.acquirerPath = value != null ? value.Parent.GetPath() : string.Empty;
                }
            }
        }

        /// <summary>
        /// Acquired the controller for subsequent serial interfacing.
        /// </summary>
        protected override void DoInvoke()
        {
            lock (SyncObject)
            {
                ControllerAcquirer.Acquire(Controller);
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            (clone as AcquireControllerTransaction).acquirerRef = new WeakReference(this.acquirerRef.Target);
        }

        protected override IController SelectFromMultiple(IEnumerable<IController> toSelect)
        {
            var chooser = new SelectControllerWindow(toSelect, null, false);

            // ShowDialog returns a nullable bool; a cancelled or closed dialog counts as false and
            // yields null instead of a selection.
            return chooser.ShowDialog().GetValueOrDefault() ? chooser.SelectedController : null;
        }
    }
}
