namespace DortaTor.Csa.Hardware
{
    using System;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Interfaces;

    /// <summary>
    /// A class representing the presentation of the attached real controller with a proxied
    /// implementation of the primary contract protecting against unauthorised access and usage of
    /// the real object this proxy represents.
    /// </summary>
    internal sealed class ControllerItem : IController, IResourceLocker, IControllerResourceProvider, IHardwareIdentifyStatusProvider, IDisposable
    {
        /// <summary>
        /// The real controller this is a proxy for.
        /// </summary>
        private IController realController;

        /// <summary>
        /// The _disposed flag
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// The proxied monitor object.
        /// </summary>
        private OperationMonitorProxy proxyMonitor = new OperationMonitorProxy();

        /// <summary>
        /// Gets or sets the default milli timeout to lock a controller
        /// </summary>
        /// <value>The default milli timeout.</value>
        public int DefaultMilliTimeout { get; set; } = 1000;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerItem"/> class.
        /// </summary>
        /// <param name="realController">The source (real) controller to wrap.</param>
        public ControllerItem(IController realController)
        {
            // A wrapper without a real controller would throw on nearly every member, so this is
            // refused at construction.
            if (realController == null)
            {
                throw new ArgumentNullException("realController", "The realController cannot be null");
            }

            this.realController = realController;
            // This subscription is removed on dispose so the real controller does not keep the
            // wrapper alive.
            this.realController.SystemInfoChanged += HandleRealSystemInfoChanged;
            // The status monitor is proxied so the wrapper can cut the link to the real monitor on
            // dispose while callers keep their reference.
            this.proxyMonitor.RealMonitor = this.realController.Status;
        }

        /// <summary>
        /// Notifies that the controllers underlying information has changed.
        /// </summary>
        public event EventHandler SystemInfoChanged;

        /// <summary>
        /// Notifies that the controllers underlying attachment state has changed.
        /// </summary>
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged
        {
            add
            {
                // Subscribing on the wrapper is refused; attachment changes must be observed on
                // the acquired controller or through the finder events.
                throw new InvalidOperationException("Acquire the IController before accessing the Attachment State Changed event");
            }

            remove
            {
                throw new InvalidOperationException("Acquire the IController before accessing the Attachment State Changed event");
            }
        }

        /// <summary>
        /// Gets the controller attachment category this represents.
        /// </summary>
        public ControllerAttachmentCategory AttachmentCategory
        {
            get
            {
                return this.RealController.AttachmentCategory;
            }
        }

        /// <summary>
        /// Gets the current state of the attachment of this controller.
        /// </summary>
        public ControllerAttachmentState AttachmentState
        {
            get
            {
                // This reads the field directly, so a disposed wrapper reports Detached instead of
                // throwing.
                if (this.realController != null)
                {
                    return this.realController.AttachmentState;
                }

                return ControllerAttachmentState.Detached;
            }
        }

        /// <summary>
        /// Gets the controllers component info.
        /// </summary>
        public IComponentInfo ControllerComponentInfo
        {
            get
            {
                return this.RealController.ControllerComponentInfo;
            }
        }

        /// <summary>
        /// Gets the controllers unique hardware identifier.
        /// </summary>
        public string HardwareId
        {
            get
            {
                // A disposed wrapper returns an empty hardware id rather than throwing, so id
                // lookups and logging keep working.
                try
                {
                    return this.RealController.HardwareId;
                }
                catch (InvalidOperationException)
                {
                    // After disposal several wrappers can share this empty id, so the id is not
                    // unique for disposed items.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is locked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                // This cast throws InvalidCastException if the real controller is not an
                // IResourceLocker.
                return RealController.IsLocked;
            }
        }

        /// <summary>
        /// Gets the ProtocolHandlerManager this controller supports.
        /// </summary>
        public IProtocolHandlerManager ProtocolHandlerManager
        {
            get
            {
                throw new InvalidOperationException("Acquire the IController before accessing the Peripheral Manager");
            }
        }

        /// <summary>
        /// Gets the current operation monitor in effect.
        /// </summary>
        public IOperationMonitor Status
        {
            get { return this.proxyMonitor; }
        }

        /// <summary>
        /// Gets the system comparer this controller provides.
        /// </summary>
        public IEvalSystemComparer SystemComparer
        {
            get
            {
                return this.RealController.SystemComparer;
            }
        }

        /// <summary>
        /// Gets the systems information this controller provides.
        /// </summary>
        public IEvalSystemInfo SystemInfo
        {
            get
            {
                return this.RealController.SystemInfo;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is hidden.
        /// </summary>
        public bool IsHidden
        {
            get { return this.RealController.IsHidden; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can identify hardware.
        /// </summary>
        bool IHardwareIdentifyStatusProvider.CanIdentifyHardware
        {
            get
            {
                // If the real controller does not report this, identification is assumed to be
                // possible.
                return (this.RealController as IHardwareIdentifyStatusProvider)?.CanIdentifyHardware ?? true;
            }
        }

        /// <summary>
        /// Gets the real controller this is a proxy for.
        /// </summary>
        internal IController RealController
        {
            get
            {
                if (realController != null)
                {
                    return realController;
                }

                throw new InvalidOperationException("Controller not available this item has been disposed!");
            }
        }

        /// <summary>
        /// Identifies the hardware; typically by way of a LED flash. This is a user instruction to see the hardware.
        /// </summary>
        public void Identify()
        {
            this.RealController.Identify();
        }

        /// <summary>
        /// Locks the controller's resource using default timeout.
        /// </summary>
        public void Lock()
        {
            // The default timeout is 1000 ms, but this still ends in the throwing overload, so
            // locking the wrapper never succeeds.
            this.Lock(this.DefaultMilliTimeout);
        }

        /// <summary>
        /// Locks the controller's resource using specified timeout.
        /// </summary>
        /// <param name="milliTimeout">The milli timeout to wait before declaring we cannot acquire lock.</param>
        /// <exception cref="System.InvalidOperationException">Thrown if trying to lock.</exception>
        public void Lock(int milliTimeout)
        {
            throw new InvalidOperationException("Acquire the IController before attempting to Lock");
        }

        /// <summary>
        /// Refreshes the system information from the underlying hardware.
        /// </summary>
        public void RefreshSystemInfo()
        {
            this.RealController.RefreshSystemInfo();
        }

        /// <summary>
        /// Unlocks the controller's resource.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if trying to unlock</exception>
        public void Unlock()
        {
            throw new InvalidOperationException("Acquire the IController before attempting to Unlock");
        }

        /// <summary>
        /// Attempts to get the resource the caller wishes to utilize if provided by the controller.
        /// </summary>
        /// <typeparam name="T">The type of resource the caller needs.</typeparam>
        /// <param name="target">The instance of the resource if the controller provides access.</param>
        /// <returns>
        /// A value indicating if the controller indeed provides access to the requested resource or not.
        /// </returns>
        public bool TryGetInterface<T>(out T target) where T : class
        {
            // Interfaces are never exposed through the wrapper; the real controller must be
            // acquired first.
            target = null;
            return false;
        }

        /// <summary>
        /// Try to get interface of resource.
        /// </summary>
        /// <typeparam name="T">The type of resource the caller needs.</typeparam>
        /// <param name="target">The target.</param>
        /// <returns>True if returned; otherwise false.</returns>
        public bool TryGetResourceInterface<T>(out T target) where T : class
        {
            target = null;
            var provider = this.realController as IControllerResourceProvider;
            // Resource interfaces, unlike TryGetInterface, are passed through from the real
            // controller; after disposal the field is null and this returns false.
            return provider != null && provider.TryGetResourceInterface(out target);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> performs the dispose.</param>
        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !this.disposed)
                {
                    (this.realController as IDisposable)?.Dispose();
                    // The handler is removed after disposing the real controller, so an event
                    // raised during that dispose still reaches this wrapper.
                    if (this.realController != null)
                    {
                        this.realController.SystemInfoChanged -= HandleRealSystemInfoChanged;
                    }
                }
            }
            finally
            {
                // These are cleared even if disposing the real controller throws, so the wrapper
                // always ends up detached from it.
                this.proxyMonitor.RealMonitor = null;
                this.realController = null;
                // Dropping subscribers stops the wrapper from holding references to listeners
                // after disposal.
                this.SystemInfoChanged = null;
                this.disposed = true;
            }
        }

        /// <summary>
        /// Handles the real system info changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleRealSystemInfoChanged(object sender, EventArgs args)
        {
            // The event is re-raised with the wrapper as sender so subscribers never get the real
            // controller.
            args.Raise(this, ref this.SystemInfoChanged);
        }
    }
}
