/*
 * Wraps a real IController so it can be handed out before the controller is acquired. Read-only
 * queries, Identify and RefreshSystemInfo are forwarded to the real controller. The attachment
 * event, ProtocolHandlerManager, Lock and Unlock throw InvalidOperationException. The constructor
 * subscribes to the real controller's SystemInfoChanged, and each notification is passed on to
 * this item's own subscribers. Dispose disposes the real controller, unsubscribes and clears every
 * reference, after which forwarded members throw and AttachmentState reports Detached.
 */
namespace DortaTor.Csa.Hardware.Infrastructure
{
    using System;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation;

    internal sealed class ControllerItem
        : IController,
        IEvalSystemInfoProvider,
        IResourceLocker,
        IDisposable
    {
        #region Data

        /// <summary>
        /// The wrapped controller; it becomes null only in Dispose, and RealController and
        /// AttachmentState both check for that.
        /// </summary>
        private IController realController;

        private bool disposed;

        /// <summary>
        /// Backing delegate for SystemInfoChanged; it is updated without locks and set to null on
        /// dispose.
        /// </summary>
        private EventHandler systemInfoChanged;

        /// <summary>
        /// Status always returns this same proxy object; its RealMonitor points at the real
        /// controller's Status until Dispose sets it to null.
        /// </summary>
        private OperationMonitorProxy proxyMonitor = new OperationMonitorProxy();

        #endregion

        #region Construction

        public ControllerItem(IController realController)
        {
            if (realController == null)
            {
                throw new ArgumentNullException("realController", "The realController cannot be null");
            }

            // The real controller must also implement IEvalSystemInfoProvider; if it does not, the
            // cast below throws InvalidCastException after the field has already been assigned.
            this.realController = realController;
            ((IEvalSystemInfoProvider)this.realController).SystemInfoChanged += this.HandleRealSystemInfoChanged;
            this.proxyMonitor.RealMonitor = this.realController.Status;
        }

        #endregion

        #region Events

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged
        {
            add
            {
                // Subscribing here is refused outright: both add and remove throw.
                throw new InvalidOperationException("Acquire the IController before accessing the Attachment State Changed event");
            }

            remove
            {
                throw new InvalidOperationException("Acquire the IController before accessing the Attachment State Changed event");
            }
        }

        public event EventHandler SystemInfoChanged
        {
            add
            {                
                EventHandler comparand, original;
                comparand = this.systemInfoChanged;
                // Compare-and-swap loop: if another thread changes the field between the read and
                // the exchange, CompareExchange returns that newer delegate. The loop then
                // combines with it and tries again, so neither thread's handler is lost.
                do
                {
                    original = comparand;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    comparand = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.systemInfoChanged, updated, original);
                } while (comparand != original);
            }

            remove
            {                
                EventHandler comparand, original;
                comparand = this.systemInfoChanged;
                do
                {
                    original = comparand;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    comparand = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.systemInfoChanged, updated, original);
                } while (comparand != original);
            }
        }

        #endregion

        #region Properties

        public ControllerAttachmentCategory AttachmentCategory
        {
            get { return this.RealController.AttachmentCategory; }
        }

        public ControllerAttachmentState AttachmentState
        {
            get
            {
                // Reads the field directly so that a disposed item reports Detached instead of
                // throwing as RealController would.
                if (realController != null)
                {
                    return realController.AttachmentState;
                }

                return ControllerAttachmentState.Detached;
            }
        }

        public IComponentInfo ControllerComponentInfo
        {
            get { return this.RealController.ControllerComponentInfo; }
        }

        public string HardwareId
        {
            get { return this.RealController.HardwareId; }
        }

        public bool IsLocked
        {
            get { return this.RealController.IsLocked; }
        }

        public IProtocolHandlerManager ProtocolHandlerManager
        {
            // Like Lock, Unlock and the attachment event, this needs the acquired controller and
            // always throws here.
            get { throw new InvalidOperationException("Acquire the IController before accessing the Peripheral Manager"); }
        }

        public IOperationMonitor Status
        {
            get { return this.proxyMonitor; }
        }

        public IEvalSystemComparer SystemComparer
        {
            get { return this.RealController.SystemComparer; }
        }

        public IEvalSystemInfo SystemInfo
        {
            get { return ((IEvalSystemInfoProvider)this.RealController).SystemInfo; }
        }

        internal IController RealController
        {
            get
            {
                if (this.realController != null)
                {
                    return this.realController;
                }

                // Every forwarding member goes through this getter, so after Dispose they all
                // throw InvalidOperationException.
                throw new InvalidOperationException("Controller not available this item has been disposed!");
            }
        }

        #endregion

        #region Methods

        public void Identify()
        {
            this.RealController.Identify();
        }

        public void Lock(int milliTimeout)
        {
            throw new InvalidOperationException("Acquire the IController before attempting to Lock");
        }

        public void RefreshSystemInfo()
        {
            ((IEvalSystemInfoProvider)this.RealController).RefreshSystemInfo();
        }

        public void Unlock()
        {
            throw new InvalidOperationException("Acquire the IController before attempting to Unlock");
        }

        public bool TryGetInterface<T>(out T target)
            where T : class
        {
            // No interfaces are ever exposed through the wrapper: target is always null and the
            // result false.
            target = default(T);
            return false;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                // The disposed flag makes a second Dispose call skip disposing and unsubscribing.
                if (disposing && !this.disposed)
                {
                    IDisposable disposable = this.realController as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }

                    if (this.realController != null)
                    {
                        ((IEvalSystemInfoProvider)this.realController).SystemInfoChanged -= this.HandleRealSystemInfoChanged;
                    }
                }
            }
            finally
            {
                // Runs even if the real controller's Dispose throws, and even when disposing is
                // false, so the item always ends with its references cleared and marked disposed.
                this.proxyMonitor.RealMonitor = null;
                this.realController = null;
                this.systemInfoChanged = null;
                this.disposed = true;
            }
        }

        #endregion

        #region Event Handling

        private void HandleRealSystemInfoChanged(object sender, EventArgs args)
        {
            // Passes this item as the sender, together with the wrapper's own handler field, to
            // Raise.
            args.Raise(this, ref this.systemInfoChanged);
        }

        #endregion
    }
}
