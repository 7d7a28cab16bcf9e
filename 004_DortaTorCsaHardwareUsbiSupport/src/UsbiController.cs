/*
 * Represents one USBi board as a controller: it wraps the CyUSB device handle in ADIUSBi, builds
 * the board's system info from the component repository, and exposes attachment state, status and
 * protocol handlers. Two locks cooperate. syncObj guards field reads and short operations. Monitor
 * on the instance itself is the long-held controller lock that Lock and Unlock take and release,
 * counted in lockCnt so nested Locks on one thread need matching Unlocks. Identify and
 * RefreshSystemInfo take both locks, report progress through the status monitor, and Unlock in
 * finally. Dispose detaches the device and clears events and references.
 */
using System;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using CyUSB;

namespace DortaTor.Csa.Hardware.UsbiSupport
{
    /// <summary>
    /// USBi Controller
    /// </summary>
    public sealed class UsbiController : IController, IEvalSystemInfoProvider, IResourceLocker, IDisposable
    {
        #region Constructors
        /// <summary>
        /// Building system info throws when the repository holds no installed USBi component, so
        /// construction fails in that case; the first component's info becomes the controller
        /// component info.
        /// </summary>
        internal UsbiController(CyUSBDevice handle, ITransactionBroker broker)
        {
            device = new ADIUSBi(handle);
            systemInfo = UsbiSystemInfoBuilder.BuildSystemInfo(device.Handle.Path, device.Handle.ProductID.ToString());
            controllerComponentInfo = systemInfo.Components.Select(comp => comp.Info).First();
            // The device is non-null here, so the state becomes Attached, raising
            // AttachmentStateChanged if that differs from the field's initial value.
            RefreshAttachedState(false);
            handlerManager = new ProtocolHandlerManager(this, "Hardware.UsbiSupport", broker, SupportedHandlers);
            // The device path doubles as the hardware ID the finder uses to match controllers to
            // boards.
            hardwareId = handle.Path;
        }
        #endregion

        #region Public Properties
        public bool IsLocked
        {
            get { lock (syncObj) return lockCnt > 0; }
        }
        public IOperationMonitor Status
        {
            get { lock (syncObj) return statusMonitor; }
        }
        public IEvalSystemComparer SystemComparer
        {
            get { return systemComparer; }
        }
        public IEvalSystemInfo SystemInfo
        {
            get { lock (syncObj) return systemInfo; }
        }
        public ControllerAttachmentState AttachmentState
        {
            // Querying state re-runs RefreshAttachedState without forcing a detach, so it reports
            // Attached while the device reference is held and Detached once Dispose has cleared
            // it.
            get { lock (syncObj) { if (device == null) return ControllerAttachmentState.Detached; RefreshAttachedState(false); return attachmentState; } }
        }
        public IProtocolHandlerManager ProtocolHandlerManager { get { return handlerManager; } }
        public IComponentInfo ControllerComponentInfo
        {
            get { lock (syncObj) return controllerComponentInfo; }
        }
        public string HardwareId
        {
            get { lock (syncObj) return hardwareId; }
        }
        public bool IsHidden
        {
            get { return false; }
        }
        /// <summary>
        /// Milliseconds that the parameterless Lock waits for the controller.
        /// </summary>
        public int DefaultMilliTimeout
        {
            get { lock (syncObj) return defaultMilliTimeout; }
            set { lock (syncObj) defaultMilliTimeout = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Identify the controller
        /// </summary>
        public void Identify()
        {
            // Five on/off cycles of 40 ms each blink the LED for about 400 ms while the controller
            // lock is held; the lock wait itself is limited to 100 ms.
            lock (syncObj)
            {
                Lock(100);
                try
                {
                    Status.UpdateOperationState(ControllerOperationState.Working, "Operation: Identify Controller");
                    for (int i = 0; i < 5; i++)
                    {
                        device.EnableLED(true);
                        Thread.Sleep(40);
                        device.EnableLED(false);
                        Thread.Sleep(40);
                    }
                    Status.UpdateOperationState(ControllerOperationState.Complete, "Operation: Identify Controller - Success");
                }
                catch (Exception<UsbiHardwareExceptionArgs> ex)
                {
                    // Only USBi hardware exceptions are posted to the status monitor before
                    // rethrowing; other exceptions propagate without a status update.
                    Status.PostOperationException(ex, "Operation: Identify Controller - Error Occurred"); throw;
                }
                finally { Unlock(); }
            }
        }
        public void Lock()
        {
            Lock(DefaultMilliTimeout);
        }
        public void Lock(int milliTimeout)
        {
            // syncObj stays held while waiting on the instance monitor, so other members that read
            // state under syncObj block for up to milliTimeout as well. Monitor is reentrant, so
            // the same thread can Lock repeatedly, each success adding one to lockCnt.
            lock (syncObj)
            {
                // PostOperationException returns the exception it records, which is then thrown.
                if (!Monitor.TryEnter(this, milliTimeout))
                    throw this.Status.PostOperationException(new TimeoutException("Timed out waiting for device lock"), "Timed out waiting for device lock");
                try { this.lockCnt++; }
                catch (Exception<UsbiHardwareExceptionArgs> ex)
                { Monitor.Exit(this); Status.PostOperationException(ex, "Operation: Lock Controller - Device not available!"); throw; }
            }
        }
        public void RefreshSystemInfo()
        {
            // Kept outside the lock so the event can be raised after both locks are released.
            bool changed = false;
            lock (this.syncObj)
            {
                this.Lock(100);
                try
                {
                    Status.UpdateOperationState(ControllerOperationState.Working, "Operation: Refresh System Info");
                    IEvalSystemInfo newInfo = UsbiSystemInfoBuilder.BuildSystemInfo(device.Handle.Path, device.Handle.ProductID.ToString());
                    // Compared through the shared static SimpleEvalSystemComparer; a match leaves
                    // the existing info and component info untouched.
                    changed = !this.SystemComparer.IsMatch(newInfo, systemInfo);
                    if (changed)
                    {
                        this.systemInfo = newInfo;
                        // Unlike the constructor, this takes the first IControllerComponent, so
                        // the component info becomes null if none is present.
                        this.controllerComponentInfo = systemInfo.Components.OfType<IControllerComponent>().Select(cmp => cmp.Info)
                            .FirstOrDefault();
                    }
                    Status.UpdateOperationState(ControllerOperationState.Complete,
                            "Operation: Refresh System Info - Success");
                }
                catch (Exception<UsbiHardwareExceptionArgs> ex)
                {
                    this.Status.PostOperationException(ex, "Operation: Refresh System Info - Error Occurred");
                    throw;
                }
                finally
                {
                    Unlock();
                }
            }
            // Raised after Unlock and after leaving syncObj, so handlers run without the
            // controller's locks held.
            if (changed)
                OnSystemInfoChanged();
        }
        public void Unlock()
        {
            // With lockCnt at zero this does nothing, so surplus Unlocks are ignored; Monitor.Exit
            // must run on the thread that took Lock or it throws SynchronizationLockException.
            lock (syncObj)
                if (IsLocked)
                { Monitor.Exit(this); this.lockCnt--; }
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            bool retVal = false;
            target = null;
            // True when T is IADIUSBi or one of its base types, such as object; after Dispose the
            // device is null, so the call can return true with a null target.
            if (typeof(T).IsAssignableFrom(typeof(IADIUSBi)))
            {
                target = device as T;
                retVal = true;
            }

            return retVal;
        }

        public void Dispose()
        {
            Dispose(true); GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so no detach event is raised, but the finally block still
        /// clears the references.
        /// </summary>
        ~UsbiController() { Dispose(false); }
        #endregion

        #region Internal Methods
        private void Dispose(bool disposing)
        {
            lock (this.syncObj)
            {
                try
                {
                    // Only an explicit first Dispose forces the detach, raising
                    // AttachmentStateChanged with Detached once.
                    if (disposing && !this.disposed)
                    {
                        this.RefreshAttachedState(true);
                    }
                }
                finally
                {
                    // Cleared in finally, so Status returns null after Dispose even if a detach
                    // handler threw.
                    this.AttachmentStateChanged = null;
                    this.SystemInfoChanged = null;
                    this.statusMonitor = null;
                    this.handlerManager = null;
                    this.device = null;
                    this.disposed = true;
                }
            }
        }
        private void RefreshAttachedState(bool forceDetach)
        {
            // forceDetach drops the device reference, so later AttachmentState reads return
            // Detached; the event fires only on an actual change.
            ControllerAttachmentState newState = ControllerAttachmentState.Detached;
            if (device != null)
            {
                if (!forceDetach) newState = ControllerAttachmentState.Attached;
                else { device = null; newState = ControllerAttachmentState.Detached; }
            }
            if (newState != attachmentState)
            {
                attachmentState = newState;
                OnAttachmentStateChanged();
            }
        }

        public ControllerAttachmentCategory AttachmentCategory
        {
            get { return ControllerAttachmentCategory.Usb; }
        }
        #endregion

        #region Private Methods
        private void OnAttachmentStateChanged()
        {
            AttachmentEventArgs e = new AttachmentEventArgs(attachmentState, this);
            e.Raise(this, ref this.AttachmentStateChanged);
        }
        private void OnSystemInfoChanged()
        {
            var e = new EventArgs();
            e.Raise(this, ref this.SystemInfoChanged);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Handler names registered with the ProtocolHandlerManager in the constructor.
        /// </summary>
        private static readonly string[] SupportedHandlers = {"SpiWriteRead", "I2CWriteRead", "GpioWrite"};
        private static IEvalSystemComparer systemComparer = new SimpleEvalSystemComparer();

        /// <summary>
        /// Guards field access; separate from the instance monitor used by Lock.
        /// </summary>
        private object syncObj = new object();
        private ADIUSBi device;
        /// <summary>
        /// Number of Lock calls not yet matched by Unlock.
        /// </summary>
        private int lockCnt;
        private IOperationMonitor statusMonitor = new SimpleOperationMonitor();
        private ControllerAttachmentState attachmentState;
        private IEvalSystemInfo systemInfo;
        private IComponentInfo controllerComponentInfo;
        private string hardwareId;
        private IProtocolHandlerManager handlerManager;
        private bool disposed;
        /// <summary>
        /// Milliseconds, used by the parameterless Lock.
        /// </summary>
        private int defaultMilliTimeout = 1000;
        #endregion

        #region Events
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;
        public event EventHandler SystemInfoChanged;
        #endregion
    }
}
