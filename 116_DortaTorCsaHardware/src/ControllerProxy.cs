namespace DortaTor.Csa.Hardware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.App;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;

    /// <summary>
    /// A controller proxy
    /// Required to break update/fade behaviors when attachment state
    /// makes controller go away
    /// </summary>
    internal class ControllerProxy : IController, IEvalSystemInfoProvider, IResourceLocker, IControllerAcquirer, ICloneable, IControllerResourceProvider
    {
        #region Constructors and Destructors

        /// <summary>
        /// Timeout used by the parameterless Lock, in milliseconds.
        /// </summary>
        public int DefaultMilliTimeout { get; set; } = 1000;
        /// <summary>
        /// Initializes a new instance of the ControllerProxy class
        /// </summary>
        /// <param name="manager">
        /// The manager
        /// </param>
        public ControllerProxy(ControllerManager manager)
        {
            this.manager = manager;
            proxyHandlerManager = new ProxyHandlerManager(this);
        }

        /// <summary>
        /// With no manager, acquire and release set the real controller directly and no
        /// registration or ownership checks apply.
        /// </summary>
        internal ControllerProxy()
        {
            this.manager = null;
            proxyHandlerManager = new ProxyHandlerManager(this);
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Event raised when the compatible controller list changes
        /// </summary>
        public event EventHandler CompatibleControllerListChanged;

        /// <summary>
        /// Event raised when the attachment state of a controller changes
        /// </summary>
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        /// <summary>
        /// Event raised when the eval system information has changed
        /// </summary>
        public event EventHandler SystemInfoChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// The attachment category for the controller
        /// </summary>
        public ControllerAttachmentCategory AttachmentCategory
        {
            // Like other pass-through members, this throws InvalidOperationException through
            // RealController when nothing is acquired.
            get { return this.RealController.AttachmentCategory; }
        }

        /// <summary>
        /// Gets the AttachmentState.
        /// </summary>
        public ControllerAttachmentState AttachmentState
        {
            get
            {
                if (realController != null)
                { return ControllerAttachmentState.Attached; }
                return ControllerAttachmentState.Detached;
            }
        }

        /// <summary>
        /// The controller information
        /// </summary>
        public IComponentInfo ControllerComponentInfo
        {
            get
            {
                if (parent != null)
                {
                    return parent.Info;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the HardwareId.
        /// </summary>
        public string HardwareId
        {
            // Falls back to the last known id so a detached proxy still reports which hardware it
            // was bound to.
            get { return realController == null ? storedHardwareId : realController.HardwareId; }
        }

        /// <summary>
        /// Gets the IsLocked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return RealController.IsLocked;
            }
        }

        /// <summary>
        /// The protocol handler manager instance
        /// </summary>
        public IProtocolHandlerManager ProtocolHandlerManager
        {
            get { return this.proxyHandlerManager; }
        }

        /// <summary>
        /// The operation status instance      
        /// </summary>
        public IOperationMonitor Status
        {
            get { return this.proxyMonitor; }
        }

        /// <summary>
        /// The eval system comparer
        /// </summary>
        public IEvalSystemComparer SystemComparer
        {
            get { return this.RealController.SystemComparer; }
        }

        /// <summary>
        /// The eval system information
        /// </summary>
        public IEvalSystemInfo SystemInfo
        {
            get
            {
                if (parent != null)
                {
                    return parent.SystemInfo;
                }
                return null;

            }
        }

        /// <summary>
        /// If the controller is a hidden one
        /// </summary>
        public bool IsHidden
        {
            get { return this.RealController.IsHidden; }
        }

        /// <summary>
        /// The controllers not currently acquired that are compatible with this controller
        /// </summary>
        IEnumerable<IController> IControllerAcquirer.CompatibleControllers
        {
            get 
            {
                // An unregistered proxy always reports an empty list; the list is rebuilt lazily
                // only when marked stale.
                if (!this.isRegistered)
                {
                    this.compatibleControllers.Clear();
                }
                else if (this.listStale)
                {
                    this.RefreshCompatibleControllers(this.manager.ControllerList);
                }

                return this.compatibleControllers.AsReadOnly(); 
            }
        }

        /// <summary>
        /// The parent component
        /// </summary>
        IController IControllerAcquirer.Controller
        {
            get { return this; }
        }

        /// <summary>
        /// Gets and sets the parent of the acquirer
        /// </summary>
        IControllerComponent IControllerAcquirer.Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                // Swapping parents moves the SystemInfoChanged subscription so only the current
                // parent can trigger re-registration.
                if(!ReferenceEquals(parent, value))
                {
                    if (parent != null)
                    {
                        parent.SystemInfoChanged -= this.HandleComponentSystemInfoChanged;
                    }

                    parent = value;
                    
                    if ( value != null)
                    {
                        parent.SystemInfoChanged += this.HandleComponentSystemInfoChanged;
                    }

                    // Called directly so registration is re-evaluated against the new parent even
                    // though the parent raised no event.
                    this.HandleComponentSystemInfoChanged(this, new EventArgs());
                }                
            }
        }
        
        /// <summary>
        /// The acquirer instance
        /// </summary>
        internal IControllerAcquirer Acquirer
        {
            get { return this; }
        }

        /// <summary>
        /// The real controller being proxied
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown if this controller has not acquired a real controller
        /// </exception>
        internal IController RealController
        {
            get
            {
                if (realController != null)
                {
                    return realController;                    
                }
                throw new InvalidOperationException("Controller not available a controller must first be acquired");
            }
        }
        #endregion 

        #region Public Methods

        /// <summary>
        /// causes system identification to occur which may yield a different
        /// controller.
        /// </summary>
        public void Identify()
        {
            this.RealController.Identify();
        }

        /// <summary>
        /// Locks the resource such that it may not be used by other
        ///     clients
        /// </summary>
        /// <exception cref="System.TimeoutException">
        /// thrown if the operation cannot be completed in the
        /// timeout value
        /// </exception>
        public void Lock()
        {
            this.Lock(DefaultMilliTimeout);
        }

        /// <summary>
        /// Locks the resource such that it may not be used by other
        ///     clients
        /// </summary>
        /// <param name="milliTimeout">
        /// The milliTimeout
        ///     </param>
        /// 
        /// <exception cref="ArgumentException">
        /// thrown if the timeout is less than zero but not Timeout.Infinite
        /// </exception>
        /// <exception cref="System.TimeoutException">
        /// thrown if the operation cannot be completed in the
        ///         timeout value
        /// </exception>
        public void Lock(int milliTimeout)
        {
            RealController.Lock(milliTimeout);
        }

        /// <summary>
        /// Instructs the provider to refresh the internal system information
        /// </summary>
        public void RefreshSystemInfo()
        {
            RealController.RefreshSystemInfo();
        }

        /// <summary>
        /// Unlocks a lock on a client allowing other clients to lock the
        ///     resource
        /// </summary>
        public void Unlock()
        {
            RealController.Unlock();
        }

        /// <summary>
        /// Attempts to retrieve an object that implements the
        /// parameterized interface type.
        /// </summary>
        /// <param name="target">
        /// the resulting object if true else null.
        /// </param>
        /// <typeparam name="T">The interface type required</typeparam>
        /// <returns>True if the interface is obtained else false</returns>
        public bool TryGetInterface<T>(out T target) where T : class
        {
            bool retVal = false;

            // T is constrained to class, which still admits concrete classes, so interfaces are
            // enforced at runtime.
            if (!typeof(T).IsInterface)
            {
                // The second argument is reported as the parameter name.
                throw new ArgumentException("Expected T to be an interface", "Interface");
            }

            target = null;

            try
            {
                // An interface is handed out only while the real controller is locked; otherwise
                // this returns false without asking it.
                if (this.realController != null && this.IsLocked)
                {
                    retVal = this.realController.TryGetInterface(out target);
                }
            }
            catch (Exception e)
            {
                // Any failure, including the lock-state check, is logged and reported as false
                // rather than thrown.
                retVal = false;
                TraceLogger.WriteLine(
                    "ControllerProxy.TryGetInterface<> failed for {0}. Error={1}",
                    typeof(T),
                    e);
            }

            return retVal;
        }

        /// <summary>
        /// Checks the controller info to see if it is compatible with this controller
        /// </summary>
        /// <param name="toCheck">
        /// The controller to check
        /// </param>
        /// <returns>
        /// True if the requirements are met else false 
        /// </returns>
        bool IControllerAcquirer.IsControllerInfoMatch(IController toCheck)
        {
            // Without a parent component there is nothing to match against, so no controller is
            // ever compatible.
            if (this.ControllerComponentInfo == null)
            {
                return false;
            }
            return toCheck.ControllerComponentInfo.ComponentId == this.ControllerComponentInfo.ComponentId;
        }

        /// <summary>
        /// Checks the eval system information to see if it is compatible with this controller
        /// </summary>
        /// <param name="toCheck">
        /// The controller to check
        /// </param>
        /// <returns>
        /// True if the requirements are met else false 
        /// </returns>
        bool IControllerAcquirer.IsEvalSystemMatch(IController toCheck)
        {
            // An unknown system info counts as no match, which only moves a controller later in
            // the compatible ordering and does not exclude it.
            if (this.SystemInfo == null)
            {
                return false;
            }

            return toCheck.SystemComparer.IsMatch(this.SystemInfo, toCheck.SystemInfo);
        }

        /// <summary>
        /// Acquires the specified controller
        /// </summary>
        /// <param name="controller">
        /// The hardware controller to acquire
        /// </param>
        void IControllerAcquirer.Acquire(IController controller)
        {
            if (this.manager != null)
            {
                this.manager.AcquireController(this, controller);
            }
            else
            {
                // The manager-less path skips compatibility and ownership checks entirely.
                this.SetRealController(controller);
            }
        }

        /// <summary>
        /// Tries to acquire the specific controller
        /// </summary>
        /// <param name="controller">
        /// The controller to try
        /// </param>
        /// <returns>
        /// True if the controller was acquired else false
        /// </returns>
        bool IControllerAcquirer.TryAcquire(IController controller)
        {
            if (this.manager != null)
            {
                return this.manager.TryAcquireController(this, controller);
            }

            // Without a manager any controller is accepted, including null, which just detaches.
            this.SetRealController(controller);
            
            return true;
        }

        /// <summary>
        /// Releases the current controller
        /// </summary>
        void IControllerAcquirer.Release()
        {
            if (this.manager != null)
            {
                this.manager.ReleaseController(this);
            }
            else
            {
                this.SetRealController(null);
            }
        }

        /// <summary>
        /// Checks if a specified controller is acquired
        /// </summary>
        /// <param name="controller">
        /// The controller to check
        /// </param>
        /// <returns>
        /// True if the controller is acquired else false
        /// </returns>
        bool IControllerAcquirer.IsControllerAcquired(IController controller)
        {
            return this.manager != null ? this.manager.IsControllerAcquired(controller) : false;
        }

        /// <summary>
        /// Tries to update the HardwareId of an unaquired controller
        /// </summary>
        /// <param name="hardwareId">
        /// The new hardwareId
        /// </param>
        /// <returns>
        /// True if updated else false
        /// </returns>
        bool IControllerAcquirer.TryUpdateHardwareId(string hardwareId)
        {
            // The id is changed only while nothing is acquired, and the list is marked stale so
            // compatibility is recomputed; true is returned only when the id was changed.
            if (this.realController == null)
            {
                this.storedHardwareId = hardwareId;
                this.listStale = true;
                return true;
            }

            return false;
        }
        #endregion

        public object Clone()
        {
            // The clone carries the manager and stored id only; the parent, the acquired
            // controller and the registration are not copied.
            return new ControllerProxy(this.manager) { storedHardwareId = this.storedHardwareId };
        }

        public bool TryGetResourceInterface<T>(out T target) where T : class
        {
            IControllerResourceProvider p = this.realController as IControllerResourceProvider;

            target = null;
            return (p != null && p.TryGetResourceInterface<T>(out target));
        }

        #region Internal Methods

        /// <summary>
        /// Refreshes the compatible controller list
        /// </summary>
        /// <param name="controllers">
        /// The controller list to process
        /// </param>
        internal void RefreshCompatibleControllers(IEnumerable<IController> controllers)
        {
            // Sorting puts eval-system matches first, then non-virtual before virtual, since false
            // sorts before true. For example, a virtual matching controller comes before a
            // physical non-matching one.
            var newComp = controllers.Where(ctrl => this.Acquirer.IsControllerInfoMatch(ctrl))
                    .OrderBy(ctrl => this.Acquirer.IsEvalSystemMatch(ctrl) ? 0 : 1)
                    .ThenBy(ctrl => ctrl.AttachmentCategory == ControllerAttachmentCategory.Virtual);

            // The event is raised only when the ordered contents actually differ; newComp is a
            // lazy query and is evaluated again by AddRange.
            if (!newComp.SequenceEqual(this.compatibleControllers))
            {
                this.compatibleControllers.Clear();
                this.compatibleControllers.AddRange(newComp);
                this.OnCompatibleControllerListChanged();
            }

            this.listStale = false;
        }

        /// <summary>
        /// Checks if a controller is acquired
        /// </summary>
        /// <param name="toCheck">
        /// The controller to check
        /// </param>
        /// <returns>
        /// True if acquired else false
        /// </returns>
        internal bool IsAcquiredController(IController toCheck)
        {
            return ReferenceEquals(this.realController, toCheck);
        }

        /// <summary>
        /// Sets the real hardware controller for the proxy
        /// </summary>
        /// <param name="toSet">
        /// The hardware controller to assign
        /// </param>
        internal void SetRealController(IController toSet)
        {
            // Setting the same controller again raises no events.
            if (ReferenceEquals(this.realController, toSet))
            {
                return;
            }

            // The old controller is detached, raising a Detached event, before the new one
            // attaches, so a swap produces two AttachmentStateChanged events.
            if (this.realController != null)
            {
                realController.SystemInfoChanged -= this.HandleRealSystemInfoChanged;
                this.proxyMonitor.RealMonitor = null;

                this.realController = null;
                OnAttachmentStateChanged();
            }

            if (toSet != null)
            {
                this.realController = toSet;
                // Remembered so HardwareId still reports it after release.
                this.storedHardwareId = toSet.HardwareId;

                this.proxyMonitor.RealMonitor = this.realController.Status;
                realController.SystemInfoChanged += this.HandleRealSystemInfoChanged;

                OnAttachmentStateChanged();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Registers the proxy with the manager if it has context
        /// </summary>
        private void CheckRegistration()
        {
            if (this.manager != null)
            {
                // Registers only once the parent is itself placed in an object tree; the cast
                // throws if the parent is not an IObjectNode.
                if (((IObjectNode)this.parent)?.Parent != null && ! this.isRegistered)
                {
                    this.compatibleControllers.Clear();
                    this.listStale = true;
                    this.manager.Register(this); 
                    this.manager.ControllerListChanged += this.HandleControllerListChanged;
                    this.isRegistered = true;
                }
                
            }
        }

        /// <summary>
        /// Deregisters the proxy with the manager
        /// </summary>
        private void ClearRegistration()
        {
            if (this.isRegistered)
            {
                this.compatibleControllers.Clear();
                this.listStale = true;
                if (this.manager != null)
                {
                    // Deregister releases any held controller, so losing registration also
                    // detaches the proxy.
                    this.manager.Deregister(this);
                    this.manager.ControllerListChanged -= this.HandleControllerListChanged;
                }

                this.isRegistered = false;
            }
        }

        /// <summary>
        /// Handles a change in the real hardware controller system information
        /// </summary>
        /// <param name="sender">
        /// The gating sender
        /// </param>
        /// <param name="args">
        /// The eventargs
        /// </param>
        private void HandleRealSystemInfoChanged(object sender, EventArgs args)
        {
            // Releases only when the manager records this controller as acquired; without a
            // manager this always reports false, so nothing is released.
            if (this.Acquirer.IsControllerAcquired(this.realController))
            {
                TraceLogger.WriteLine("SystemInfo changed for controller \"{0}\"" + "\r\n  - Releasing the controller", this.realController.HardwareId);

                // release the controller as the system info has changed
                // that may break the connectivity model
                this.Acquirer.Release();
            }

            new EventArgs().Raise(this, ref this.SystemInfoChanged);
        }

        /// <summary>
        /// Handles changes in the eval system information
        /// </summary>
        /// <param name="sender">
        /// The eventargs
        /// </param>
        /// <param name="args">
        /// The event args
        /// </param>
        private void HandleComponentSystemInfoChanged(object sender, EventArgs args)
        {
            // Always cleared and then re-checked, so a system info change forces a release and a
            // fresh compatible list.
            this.ClearRegistration();
            this.CheckRegistration();

            args.Raise(this, ref this.SystemInfoChanged);
        }

        /// <summary>
        /// Handles change in the controller list from the associated manager
        /// </summary>
        /// <param name="sender">
        /// The gating manager
        /// </param>
        /// <param name="e">
        /// The event args
        /// </param>
        private void HandleControllerListChanged(object sender, EventArgs e)
        {
            // With no subscribers the rebuild is deferred until CompatibleControllers is read;
            // with subscribers it is rebuilt now so the change event can fire.
            if (this.CompatibleControllerListChanged == null)
            {
                this.listStale = true;
            }
            else if (this.isRegistered)
            {
                this.RefreshCompatibleControllers(this.manager.ControllerList);
            }
        }

        /// <summary>
        /// Raises the AttachmentStateChanged event
        /// </summary>
        private void OnAttachmentStateChanged()
        {
            new AttachmentEventArgs(this.AttachmentState, this).Raise(this, ref this.AttachmentStateChanged);
        }

        /// <summary>
        /// Raises the CompatibleControllerListChanged event
        /// </summary>
        private void OnCompatibleControllerListChanged()
        {
            new EventArgs().Raise(this, ref this.CompatibleControllerListChanged);
        }
        #endregion

        #region Fields

        private readonly OperationMonitorProxy proxyMonitor = new OperationMonitorProxy();

        private readonly List<IController> compatibleControllers = new List<IController>();

        private ProxyHandlerManager proxyHandlerManager;

        private IControllerComponent parent;

        private ControllerManager manager;

        private bool isRegistered;

        private IController realController;

        private string storedHardwareId = string.Empty;

        private bool listStale = true;



        #endregion
    }
}
