using System;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using System.Threading;

namespace DortaTor.Csa.Hardware.ClockSupport
{
    /// <summary>
    /// I handle the controller functionality for the Clock.  I am created by the <see cref="ClockControllerFinder"/>.
    /// </summary>
    public sealed class ClockController : IController, IEvalSystemInfoProvider, IResourceLocker, IDisposable, IDriverHandleProvider
    {
        /// <summary>
        /// Takes over a device handle found by the finder; its system information is read from the board.
        /// </summary>
        /// <param name="handle">Driver handle of the board.</param>
        /// <param name="hardwareId">Device instance path of the board.</param>
        /// <param name="broker">Creates the protocol handlers named "ClockController.&lt;handler&gt;".</param>
        internal ClockController(int handle, String hardwareId, ITransactionBroker broker)
        {
            this.handle = handle;
            this.hardwareId = hardwareId;
            this.statusMonitor = new SimpleOperationMonitor();
            this.handlerManager = new ProtocolHandlerManager(this, "ClockController", broker, SupportedHandlers);
            this.RefreshAttachedState();
            this.RefreshSystemInfo();
        }

        #region interface IController

        /// <summary>
        /// The attachment state has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        /// <summary>
        /// The evaluation board system configuration information has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler SystemInfoChanged;

        /// <summary>
        /// Indicates how this controller is attached to the hardware it is responsible for.
        /// </summary>
        public ControllerAttachmentCategory AttachmentCategory
        {
            get { return ControllerAttachmentCategory.Usb; }
        }

        /// <summary>
        /// Returns the state of the attachment between this controller and the hardware it is responsible for.
        /// </summary>
        public ControllerAttachmentState AttachmentState
        {
            get
            {
                lock (this.syncObj)
                {
                    if (handle != -1)
                    {
                        RefreshAttachedState();
                        return this.attachmentState;
                    }

                    return ControllerAttachmentState.Detached;
                }
            }
        }

        /// <summary>
        /// Identifies the controller's component information.
        /// </summary>
        public IComponentInfo ControllerComponentInfo
        {
            get
            {
                lock (this.syncObj)
                {
                    return controllerComponentInfo;
                }
            }
        }

        /// <summary>
        /// Returns a string that uniquely identifies this controller and the hardware it is responsible for.
        /// </summary>
        public string HardwareId
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.hardwareId;
                }
            }
        }

        /// <summary>
        /// Returns true if this controller is currently locked to exclusive use by some consumer, false otherwise
        /// </summary>
        public bool IsLocked
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.lockCnt > 0;
                }
            }
        }

        /// <summary>
        /// Default timeout to be used when locking.
        /// </summary>
        public int DefaultMilliTimeout
        {
            get
            {
                lock (this.syncObj)
                {
                    return defaultMilliTimeout;
                }
            }
            set
            {
                lock (this.syncObj)
                {
                    defaultMilliTimeout = value;
                }
            }
        }

        /// <summary>
        /// Identifies the controller's protocol handler manager.
        /// </summary>
        public IProtocolHandlerManager ProtocolHandlerManager
        {
            get { return this.handlerManager; }
        }

        /// <summary>
        /// Identifies the controller's status monitor.
        /// </summary>
        public IOperationMonitor Status
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.statusMonitor;
                }
            }
        }

        /// <summary>
        /// Provides methods to compare hardware system configurations.
        /// </summary>
        public IEvalSystemComparer SystemComparer
        {
            get { return csaSystemComparer; }
        }

        /// <summary>
        /// Identifies the hardware system configuration.
        /// </summary>
        public IEvalSystemInfo SystemInfo
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.systemInfo;
                }
            }
        }
        /// <summary>
        /// The controller can be hidden.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region interface IOperation

        /// <summary>
        /// Perform some function.
        /// </summary>
        public void Identify()
        {
            // Takes the monitor on this with a 100 ms timeout before syncObj. RefreshSystemInfo
            // uses the same order. If another holder keeps the device longer than that, this
            // throws TimeoutException.
            this.Lock(100);
            lock (this.syncObj)
            {
                try
                {
                    Status.UpdateOperationState(
                        state: ControllerOperationState.Working,
                        message: "Operation: Identify Controller");

                    RaldarenClockEval.SetLedBlink(handle, false);
                    byte val = RaldarenClockEval.GetPortConfig(handle, FX2IOPort.PortA);

                    // Only bit 0 of the PortA configuration is set; the other lines keep their
                    // configuration. A set bit is the same value GpioDirection writes for an
                    // output line.
                    RaldarenClockEval.SetPortConfig(handle, FX2IOPort.PortA, (byte)(val | 1));

                    // Five pulses of 40 ms high and 40 ms low take about 400 ms, and syncObj stays
                    // held for all of it.
                    for (int i = 0; i < 5; i++)
                    {
                        // The port is read again on each pulse so that only bit 0 changes and the
                        // other PortA lines keep their current levels.
                        val = RaldarenClockEval.GetPortValue(handle, FX2IOPort.PortA);

                        RaldarenClockEval.SetPortValue(handle, FX2IOPort.PortA, (byte)(val | 1));
                        Thread.Sleep(40);
                        RaldarenClockEval.SetPortValue(handle, FX2IOPort.PortA, (byte)(val & ~1));
                        Thread.Sleep(40);

                    }

                    Status.UpdateOperationState(
                        state: ControllerOperationState.Complete,
                        message: "Operation: Identify Controller - Success");
                }
                catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
                {
                    this.Status.PostOperationException(
                        ex,
                        "Operation: Identify Controller - Error Occurred");
                    // Only hardware exceptions are posted to Status. Every exception still reaches
                    // the caller, and the finally block releases the device lock either way.
                    throw;
                }
                finally
                {
                    this.Unlock();
                }
            }

            #endregion
        }
        #region interface IResourceLocker

        /// <summary>
        /// Lock controller object to ensure exclusive access.
        /// </summary>
        /// <exception cref="EvaluationBoardOperationException">if the controller is detached.</exception>
        /// <exception cref="TimeoutException">if controller could not be locked.</exception>
        public void Lock()
        {
            // DefaultMilliTimeout starts at 1000 ms.
            this.Lock(this.DefaultMilliTimeout);
        }

        /// <summary>
        /// Lock controller object to ensure exclusive access.
        /// </summary>
        /// <param name="milliTimeout">Timeout value in milliseconds</param>
        /// <exception cref="EvaluationBoardOperationException">if the controller is detached.</exception>
        /// <exception cref="TimeoutException">if controller is already locked.</exception>
        public void Lock(int milliTimeout)
        {
            // The monitor on this is the exclusive device lock and is reentrant for the owning
            // thread. Each successful Lock must be matched by one Unlock.
            if (!Monitor.TryEnter(this, milliTimeout))
            {
                throw this.Status.PostOperationException(
                    new TimeoutException("Timed out waiting for device lock"),
                    "Timed out waiting for device lock");
            }

            try
            {
                lock (this.syncObj)
                {
                    ++this.lockCnt;
                }
            }
            catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
            {
                // Releases the monitor so a failed count update does not leave the device locked
                // with lockCnt unchanged.
                Monitor.Exit(this);
                this.Status.PostOperationException(
                    ex,
                    "Operation: Lock Controller - Device not available!");
                throw;
            }
        }

        /// <summary>
        /// Notify the controller (and all subordinate components) to refresh their hardware configuration information.
        /// </summary>
        public void RefreshSystemInfo()
        {
            bool infoChanged = false;
            Lock(100);

            lock (this.syncObj)
            {
                try
                {
                    /* 
                     * rebuild the system info
                     */
                    Status.UpdateOperationState(
                        state: ControllerOperationState.Working,
                        message: "Operation: Refresh System Info");

                    IEvalSystemInfo newInfo = ClockSystemInfoBuilder.BuildSystemInfo(
                        RaldarenClockEval.GetVendorID(handle),
                        RaldarenClockEval.GetProductID(handle),
                        RaldarenClockEval.GetBoardID(handle));
                    // Fields are replaced only when the comparer reports a difference, so
                    // SystemInfoChanged fires only for a real change.
                    infoChanged = !this.SystemComparer.IsMatch(newInfo, systemInfo);
                    if (infoChanged)
                    {
                        // controllerComponentInfo becomes null when the new info has no
                        // IControllerComponent.
                        systemInfo = newInfo;
                        /* 
                         * if I have a top-level component, update the descriptive information 
                         * for it.
                         */
                        controllerComponentInfo = this.systemInfo.Components.OfType<IControllerComponent>()
                            .Select(c => c.Info)
                            .FirstOrDefault();
                    }

                    Status.UpdateOperationState(
                        state: ControllerOperationState.Complete,
                        message: "Operation: Refresh System Info - Success");
                }
                catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
                {
                    this.Status.PostOperationException(
                        ex,
                        "Operation: Refresh System Info - Error Occurred");
                    throw;
                }
                finally
                {
                    this.Unlock();
                }
            }

            // The event is raised after syncObj and the device lock are released, so handlers can
            // call back into this controller. It is not raised when the refresh throws.
            if (infoChanged)
            {
                OnSystemInfoChanged();
            }
        }

        /// <summary>
        /// Release controller lock.
        /// </summary>
        public void Unlock()
        {
            lock (this.syncObj)
            {
                // Does nothing when lockCnt is zero, so an extra Unlock leaves the count at zero.
                if (this.IsLocked)
                {
                    Monitor.Exit(this);
                    --this.lockCnt;
                }
            }
        }

        #endregion

        #region interface IProvideInterfaceTargets

        /// <summary>
        /// Try to get an explicitly requested interface from the target.
        /// </summary>
        /// <param name="target">Where to put the retrieved interface object</param>
        /// <typeparam name="T">Type of the interface object requested</typeparam>
        /// <returns>True if interface retrieved, false otherwise</returns>
        public bool TryGetInterface<T>(out T target) where T : class
        {
            bool ret = false;
            target = default(T);
            // Succeeds only when T is IDriverHandleProvider or a type it is assignable to. Other
            // interfaces give false and a null target.
            if (typeof(T).IsAssignableFrom(typeof(IDriverHandleProvider)))
            {
                target = this as T;
                ret = true;
            }
            return ret;
        }



        #endregion

        #region interface IDriverHandleProvider

        /// <summary>
        /// Low-level driver handle of the device.
        /// </summary>
        int IDriverHandleProvider.LowLevelHandle
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.handle;
                }
            }
        }

        #endregion

        #region interface IDisposable

        /// <summary>
        /// Called to perform common finalization on an object.
        /// </summary>
        ~ClockController()
        {
            // The finalizer passes false, so no driver call is made; it only clears the events and
            // references.
            Dispose(false);
        }

        /// <summary>
        /// Call when done with the object to perform common finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this); // Take this object off the finalization queue 
        }

        /// <summary>
        /// Helper to perform common finalization.
        /// </summary>
        /// <param name="disposing">Indicates that Dispose() is calling.</param>
        private void Dispose(bool disposing)
        {
            lock (this.syncObj)
            {
                try
                {
                    // Only the first explicit Dispose forces a detach, which drops the handle and
                    // raises AttachmentStateChanged if the controller was Attached.
                    if (disposing && !this.disposed)
                    {
                        this.RefreshAttachedState(true);
                    }
                }
                finally
                {
                    // Subscribers are cleared only after the forced detach, so they still receive
                    // the Detached notification. After this, Status returns null.
                    AttachmentStateChanged = null;
                    SystemInfoChanged = null;
                    this.statusMonitor = null;
                    this.handlerManager = null;
                    disposed = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Refreshes internal state of my attachment to the underlying hardware.
        /// Raises an event when that state changes.
        /// </summary>
        /// <param name="forceDetach">Force the state to detached.</param>
        private void RefreshAttachedState(bool forceDetach = false)
        {
            var newAttachState = ControllerAttachmentState.Detached;
            if (handle != -1)
            {
                // With forceDetach the driver is not queried. Once the handle is set to -1,
                // AttachmentState reports Detached without calling the driver.
                newAttachState = (!forceDetach && RaldarenClockEval.IsConnected(handle))
                                                ? ControllerAttachmentState.Attached
                                                : ControllerAttachmentState.Detached;
                if (newAttachState == ControllerAttachmentState.Detached)
                {
                    /* 
                     * detached, drop the device handle 
                     */
                    handle = -1;
                }
            }

            // The event fires only on a transition; a repeated Detached or Attached result raises
            // nothing.
            if (newAttachState != this.attachmentState)
            {
                this.attachmentState = newAttachState;
                this.OnAttachmentStateChanged();
            }
        }
        private void OnAttachmentStateChanged()
        {
            new AttachmentEventArgs(this.attachmentState, this).Raise(this, ref this.AttachmentStateChanged);
        }

        private void OnSystemInfoChanged()
        {
            new System.EventArgs().Raise(this, ref this.SystemInfoChanged);
        }


        /// <summary>
        /// Support handlers from which I will compose my <see cref="IProtocolHandlerManager"/>.
        /// </summary>
        private static readonly String[] SupportedHandlers = new[]
        {
            "SpiWriteRead",
            "GpioDirection",
            "GpioWrite",
            "GpioRead",
            "I2CWriteRead",
        };


        /// <summary>
        /// Number of Lock calls not yet matched by Unlock; IsLocked is true while this is above
        /// zero.
        /// </summary>
        private int lockCnt = 0;
        private ControllerAttachmentState attachmentState = ControllerAttachmentState.Detached;

        /// <summary>
        /// Starts as EmptyInfo, so the first RefreshSystemInfo compares the board against the empty
        /// system.
        /// </summary>
        private IEvalSystemInfo systemInfo = ClockSystemInfoBuilder.EmptyInfo;
        private IComponentInfo controllerComponentInfo;

        private String hardwareId;
        private IProtocolHandlerManager handlerManager;
        private bool disposed = false;
        private int defaultMilliTimeout = 1000; // 1 sec
        private static IEvalSystemComparer csaSystemComparer = new SimpleEvalSystemComparer();
        /// <summary>
        /// -1 means no device handle. AttachmentState and RefreshAttachedState check for it before
        /// calling the driver.
        /// </summary>
        private int handle = -1;
        /// <summary>
        /// Guards the fields for short sections. The monitor on this is the separate device lock,
        /// held across whole operations.
        /// </summary>
        private object syncObj = new object();
        private IOperationMonitor statusMonitor;
    }
}
