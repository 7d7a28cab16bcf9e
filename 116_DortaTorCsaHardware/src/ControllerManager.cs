namespace DortaTor.Csa.Hardware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.App;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Interfaces;

    /// <summary>
    /// Provides an aggregate view of multiple controller finders
    /// </summary>
    public sealed class ControllerManager : IDisposable
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ControllerManager class
        /// </summary>
        /// <param name="finder">
        /// The finder instance
        /// </param>
        public ControllerManager(AggregateFinder finder)
        {
            // The repository's component builder is pointed back at this manager; the cast yields
            // null if the repository does not implement IControllerComponentBuilder, which would
            // throw here.
            this.finder = finder;
            (this.finder.BoardRepository as IControllerComponentBuilder).Manager = this;
            
            this.registeredAcquirers = new List<IControllerAcquirer>();

            // Subscribing to the finder means the finder holds a reference to this manager until
            // Dispose unsubscribes.
            this.finder.ControllerAttached += this.HandleControllerAttached;
            this.finder.ControllerDetached += this.HandleControllerDetached;
        }

        private ControllerManager()
        {
            // Used only by the Instance property, so the singleton always wraps the shared
            // AggregateFinder.
            this.finder = AggregateFinder.Instance;

            this.registeredAcquirers = new List<IControllerAcquirer>();

            this.finder.ControllerAttached += this.HandleControllerAttached;
            this.finder.ControllerDetached += this.HandleControllerDetached;
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Event raised when an controller is acquired
        /// </summary>
        public event EventHandler<AcquirementEventArgs> ControllerAcquired;

        /// <summary>
        /// Event raised when the controller list has changed
        /// </summary>
        public event EventHandler ControllerListChanged;

        /// <summary>
        /// Event raised when an controller is released
        /// </summary>
        public event EventHandler<AcquirementEventArgs> ControllerReleased;
        #endregion

        #region Public Properties
        /// <summary>
        /// This is the reference pointer to the Singleton Instance
        /// </summary>
        public static ControllerManager Instance
        {
            get 
            {
                // Not thread safe: two threads reaching this check together can each create a
                // manager, and both stay subscribed to the finder.
                if (instance == null)
                {
                    instance = new ControllerManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The hardware controller list
        /// </summary>
        public IEnumerable<IController> ControllerList
        {
            get { return this.finder.ControllerList; }
        }

        /// <summary>
        /// The registered controller acquirers
        /// </summary>
        public IEnumerable<IControllerAcquirer> RegisteredAcquirers
        {
            // A read-only wrapper over the live list, so callers see later registrations but
            // cannot add or remove.
            get { return this.registeredAcquirers.AsReadOnly(); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Checks if a specified controller is acquired or not
        /// </summary>
        /// <param name="ctrl">
        /// The controller to check
        /// </param>
        /// <returns>
        /// True if the controller is currently acquired else false
        /// </returns>
        public bool IsControllerAcquired(IController ctrl)
        {
            bool acquired = false;

            lock (this.syncObj)
            {
                // Checks the acquired values, not the keys, so the question is whether any proxy
                // holds this controller item.
                acquired = this.acquiredControllers.Values.Contains(ctrl);
            }

            return acquired;
        }

        /// <summary>
        /// If hardware is attached this checks for updates.
        /// Releases attached devices that have gone missing.
        /// </summary>
        public void RefreshControllerList()
        {
            lock (this.syncObj)
            {
                try
                {
                    // Attach notifications are muted during the refresh so that one
                    // ControllerListChanged is raised afterwards instead of one per attached
                    // controller; detach handling stays active so missing controllers are still
                    // released.
                    this.finder.ControllerAttached -= this.HandleControllerAttached;
                    this.finder.Refresh();
                    this.OnControllerListChanged();
                }
                finally
                {
                    // Resubscribed in finally so that a throwing Refresh does not leave the
                    // manager deaf to later attaches.
                    this.finder.ControllerAttached += this.HandleControllerAttached;
                }
            }
        }

        /// <summary>
        /// Creates a new controller acquirer that is not registered
        /// </summary>
        /// <returns>
        /// The new controller acquirer
        /// </returns>
        public IControllerAcquirer CreateControllerAcquirer()
        {
            return new ControllerProxy(this);
        }

        /// <summary>
        /// Disposes of any controller gracefully
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Drops only the cached singleton; the old instance is not disposed and keeps its finder
        /// subscriptions.
        /// </summary>
        internal static void Reset()
        {
            instance = null;
        }

        #region Internal Methods

        /// <summary>
        /// Acquires a controller for a proxy
        /// </summary>
        /// <param name="proxy">
        /// The proxy to acquire for
        /// </param>
        /// <param name="ctrl">
        /// The controller to acquire
        /// </param>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown if <paramref name="proxy"/> is not registered or <paramref name="ctrl"/> is not
        /// compatible
        /// </exception>
        internal void AcquireController(ControllerProxy proxy, IController ctrl)
        {
            // Controllers not of type ControllerItem become null here, and the compatibility check
            // below then rejects them.
            ControllerItem item = ctrl as ControllerItem;

            lock (this.syncObj)
            {
                if (!this.registeredAcquirers.Contains(proxy))
                {
                    throw new InvalidOperationException("Proxy is not registered");
                }

                if (!proxy.Acquirer.CompatibleControllers.Contains(item))
                {
                    throw new InvalidOperationException("Controller is not Compatible");
                }

                // Rejects both re-acquiring the controller this proxy already holds and taking one
                // held by another proxy, so each item is owned by at most one proxy.
                if (proxy.IsAcquiredController(item.RealController) || this.IsControllerAcquired(item))
                {
                    throw new InvalidOperationException("Controller is already acquired!");
                }

                // One entry per proxy: a proxy that acquires again overwrites its previous item in
                // the map.
                this.acquiredControllers[proxy] = item;
                proxy.SetRealController(item.RealController);
                // Raised while the lock is held, so handlers run under syncObj; since the lock is
                // reentrant, they may call back into this manager on the same thread.
                this.OnControllerAcquired(item);
            }
        }

        /// <summary>
        /// Tries to acquire a controller for a proxy
        /// </summary>
        /// <param name="proxy">
        /// The proxy to acquire for
        /// </param>
        /// <param name="ctrl">
        /// The controller to attempt to acquire
        /// </param>
        /// <returns>
        /// True if acquired else false
        /// </returns>
        internal bool TryAcquireController(ControllerProxy proxy, IController ctrl)
        {
            bool retVal = false;
            ControllerItem item = ctrl as ControllerItem;

            lock (this.syncObj)
            {
                // Same checks as AcquireController, but failure returns false instead of throwing;
                // the short-circuit order keeps item from being dereferenced when it is not
                // compatible.
                if (this.registeredAcquirers.Contains(proxy) &&
                    proxy.Acquirer.CompatibleControllers.Contains(item) && 
                    !proxy.IsAcquiredController(item.RealController) && 
                    !this.IsControllerAcquired(item))
                {
                    this.acquiredControllers[proxy] = item;
                    proxy.SetRealController(item.RealController);
                    this.OnControllerAcquired(item);
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Releases a controller for a proxy
        /// </summary>
        /// <param name="proxy">
        /// The proxy to release for
        /// </param>
        internal void ReleaseController(ControllerProxy proxy)
        {
            lock (this.syncObj)
            {
                ControllerItem item;
                // A proxy with no real controller is treated as holding nothing, so releasing
                // twice is a no-op.
                if (proxy.AttachmentState == ControllerAttachmentState.Attached && this.acquiredControllers.TryGetValue(proxy, out item))
                {
                    this.acquiredControllers.Remove(proxy);
                    proxy.SetRealController(null);
                    this.OnControllerReleased(item);
                }
            }
        }

        /// <summary>
        /// Registers an controller acquirer with the manager
        /// </summary>
        /// <param name="acquirer">
        /// The acquirer to register
        /// </param>
        internal void Register(IControllerAcquirer acquirer)
        {
            lock (this.syncObj)
            {
                if (!this.registeredAcquirers.Contains(acquirer))
                {
                    this.registeredAcquirers.Add(acquirer);
                }
            }
        }

        /// <summary>
        /// Deregisters an controller acquirer with the manager
        /// </summary>
        /// <param name="acquirer">
        /// The controller acquirer to register
        /// </param>
        internal void Deregister(IControllerAcquirer acquirer)
        {
            lock (this.syncObj)
            {
                if (this.registeredAcquirers.Contains(acquirer))
                {
                    // Assumes every registered acquirer is a ControllerProxy; any other
                    // implementation throws InvalidCastException here.
                    ControllerProxy proxy = (ControllerProxy)acquirer;
                    // Released before removal because ReleaseController does not depend on
                    // registration and Deregister must not leave an orphaned acquired entry.
                    this.ReleaseController(proxy);
                    this.registeredAcquirers.Remove(acquirer);
                }
            }
        }
        #endregion

        #region Methods

        private void HandleControllerAttached(object sender, AttachmentEventArgs e)
        {
            lock (this.syncObj)
            {
                this.OnControllerListChanged();
            }
        }

        private void HandleControllerDetached(object sender, AttachmentEventArgs e)
        {
            ControllerItem item;
            ControllerItem src;

            lock (this.syncObj)
            {
                src = e.ControllerSource as ControllerItem;

                // Finds the proxy whose acquired item is the very instance that detached;
                // reference equality avoids matching a different item with equal values.
                ControllerProxy proxy = this.registeredAcquirers
                    .OfType<ControllerProxy>()
                    .FirstOrDefault(prxy => this.acquiredControllers.TryGetValue(prxy, out item) && ReferenceEquals(item, src));

                if (proxy != null)
                {
                    this.ReleaseController(proxy);
                }

                // Raised even when no proxy held the controller, so listeners always rebuild their
                // compatible lists on a detach.
                this.OnControllerListChanged();
            }
        }

        private void OnControllerListChanged()
        {
            new EventArgs().Raise(this, ref this.ControllerListChanged);
        }

        private void OnControllerReleased(IController c)
        {
            new AcquirementEventArgs(c).Raise(this, ref this.ControllerReleased);
        }

        private void OnControllerAcquired(IController c)
        {
            new AcquirementEventArgs(c).Raise(this, ref this.ControllerAcquired);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                // Unsubscribes only once; later calls just reset the fields in finally.
                if (disposing && !this.disposed && this.finder != null)
                {
                    this.finder.ControllerAttached -= this.HandleControllerAttached;
                    this.finder.ControllerDetached -= this.HandleControllerDetached;
                }
            }
            finally
            {
                // Nulling the finder makes later member calls that use it throw
                // NullReferenceException rather than act on a disposed manager.
                this.finder = null;
                this.disposed = true;
            }
        }
        #endregion

        #region Fields
        private static ControllerManager instance;

        private readonly Dictionary<ControllerProxy, ControllerItem> acquiredControllers = new Dictionary<ControllerProxy, ControllerItem>();

        private IControllerFinder finder;

        private List<IControllerAcquirer> registeredAcquirers;

        private object syncObj = new object();

        private bool disposed;

        #endregion
    }
}
