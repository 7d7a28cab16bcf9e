namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using DortaTor.Csa.Hardware.Extensions;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;

    using System;

    /// <summary>
    /// Releases the current hardware controller.
    /// </summary>
    public sealed class ReleaseControllerTransaction : Transaction, IContextAware
    {
        #region Fields

        /// <summary>
        /// This is the path of the controller acquirer's parent, used to resolve
        /// the acquirer later when accessed via the <see cref="ControllerAcquirer"/>
        /// property.  Lazy loading is used to get around garbage collection issues.
        /// </summary>
        private string acquirerPath;

        /// <summary>
        /// The controller acquirer.
        /// </summary>
        private WeakReference acquirerRef = new WeakReference(null);

        /// <summary>
        /// The object store.
        /// </summary>
        private readonly ObjectStore store;

        /// <summary>
        /// The sync object.
        /// </summary>
        private object syncObject = new object();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReleaseControllerTransaction"/> class.
        /// </summary>
        /// <param name="store">
        /// The root object store.
        /// </param>
        public ReleaseControllerTransaction(ObjectStore store)
        {
            this.store = store;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReleaseControllerTransaction"/> class.
        /// </summary>
        /// <param name="store">
        /// The store.
        /// </param>
        /// <param name="controllerAcquirer">
        /// The controller acquirer.
        /// </param>
        public ReleaseControllerTransaction(ObjectStore store, IControllerAcquirer controllerAcquirer)
        {
            this.store = store;
            this.ControllerAcquirer = controllerAcquirer;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the context that handles the current transaction.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public IObjectNode Context
        {
            get
            {
                var acquirer = this.ControllerAcquirer;
                return (acquirer != null) ? acquirer.Parent : null;
            }

            set
            {
                // Any context that is not an IControllerComponent clears the acquirer rather than
                // throwing.
                var ctlCompParent = value as IControllerComponent;
                this.ControllerAcquirer = (ctlCompParent != null) ? ctlCompParent.Acquirer : null;
            }
        }

        /// <summary>
        /// Gets or sets the controller acquirer.
        /// The acquirer in charge of setting the user controller
        /// selection.
        /// </summary>
        /// <value>The current controller acquirer.</value>
        public IControllerAcquirer ControllerAcquirer
        {
            get
            {
                // The lock keeps the weak reference and the stored path consistent, so a reader
                // never sees the target of one acquirer with the path of another.
                lock (this.syncObject)
                {
                    var result = this.acquirerRef.Target as IControllerAcquirer;
                    // If the weak reference was collected, the acquirer is found again through the
                    // stored path of its parent.
                    if (result == null && !string.IsNullOrWhiteSpace(this.acquirerPath))
                    {
                        IObjectNode acquirerNode;
                        if (this.store.TryGetObject(this.acquirerPath, out acquirerNode))
                        {
                            // This throws NullReferenceException if the node found at that path is
                            // not an IControllerComponent.
                            result = (acquirerNode as IControllerComponent).Acquirer;
                        }
                    }

                    // This can return null when nothing is set or the path no longer resolves, so
                    // Context then gives null, and DoInvoke would fail.
                    return result;
                }
            }

            set
            {
                lock (this.syncObject)
                {
                    this.acquirerRef.Target = value;
                    // The parent's path is stored, not the acquirer's own, because the lookup
                    // above goes through the parent node.
                    this.acquirerPath = (value != null) ? value.Parent.GetPath() : string.Empty;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the acquired controller.
        /// </summary>
        protected override void DoInvoke()
        {
            lock (this.syncObject)
            {
                try
                {
                    // Only InvalidOperationException is logged and swallowed; any other exception
                    // from Release propagates to the caller.
                    this.ControllerAcquirer.Release();
                }
                catch (InvalidOperationException ex)
                {
                    TraceLogger.WriteLine("Error occured while releasing Controller\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// The clone gets its own lock object and its own WeakReference, so it shares neither lock
        /// nor reference slot with the original.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            (clone as ReleaseControllerTransaction).acquirerRef = new WeakReference(this.acquirerRef.Target);
            (clone as ReleaseControllerTransaction).syncObject = new Object();
        }

        #endregion
    }
}
