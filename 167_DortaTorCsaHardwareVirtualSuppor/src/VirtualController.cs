/*
 * Stands in for a hardware controller inside the process. Construction builds the evaluation
 * system from the board's VirtualSubsystem string, creates a one-slot named semaphore keyed by a
 * random hardware ID, and registers the listed protocol handlers. Locking is re-entrant per
 * instance: a counter guarded by syncObj tracks nesting, the semaphore is taken on the first Lock
 * and released when the count returns to zero. Handlers reach GPIO state and other registered
 * objects through TryGetInterface. Attaching and detaching set the state and raise
 * AttachmentStateChanged, and detaching also drops every outstanding lock.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DortaTor.Csa.Hardware.VirtualSupport {

    internal class VirtualController : IVirtualizableController {
        /// <summary>
        /// Handler names passed to the ProtocolHandlerManager at construction.
        /// </summary>
        private static readonly string[] SupportedHandlers = new string[] {
            @"FirmwareCheck",
            @"FirmwareLoad",
            @"FpgaImageLoad",
            @"FpgaImageCheck",
            @"GpioDirection",
            @"GpioRead",
            @"GpioWrite",
        };

        /// <summary>
        /// Shared by all instances; decides whether a rebuilt system differs from the current one.
        /// </summary>
        private static IEvalSystemComparer comparer = new SimpleEvalSystemComparer();
        /// <summary>
        /// Shared across instances to produce the random parts of hardware IDs.
        /// </summary>
        private static Random uniqueIdGenerator = new Random();

        private readonly BoardInfo boardInfo;
        private readonly Semaphore appLockObj;
        private readonly string hardwareId;
        private readonly IProtocolHandlerManager handlerManager;
        private readonly IOperationMonitor status;

        private IEvalSystemInfo systemInfo;
        private IComponentInfo controllerComponentInfo;
        /// <summary>
        /// Nesting depth of Lock calls; the semaphore is held while this is above zero.
        /// </summary>
        private int lockCount;
        private ControllerAttachmentState attachmentState;
        private int defaultMilliTimeout;

        private readonly object syncObj = new object();
        private VirtualControllerState state = new VirtualControllerState();
        /// <summary>
        /// Keyed by the registered type; each value is either a concrete object or an
        /// IGenericFactory.
        /// </summary>
        private Dictionary<Type, object> virtualInterfaces = new Dictionary<Type, object>();

        public VirtualController(ControllerAttachmentState initial, BoardInfo boardInfo, ITransactionBroker broker) {
            bool gotLock = false;

            ExceptionHelpers.AssertParameterNotNull(boardInfo, @"boardInfo");
            ExceptionHelpers.AssertParameterNotNull(broker, @"broker");

            this.status = new OperationMonitorProxy();

            this.attachmentState = initial;
            this.boardInfo = boardInfo;
            // Next(0x00FFFFFF) yields 0 to 0xFFFFFE, so each part fits in six hex digits. For
            // example, 0xABCD and 0x123456 give "Virtual&00ABCD123456".
            this.hardwareId = string.Format(@"Virtual&{0:X6}{1:X6}", uniqueIdGenerator.Next(0x00FFFFFF), uniqueIdGenerator.Next(0x00FFFFFF));
            // An initial and maximum count of 1 means at most one holder; the hardware ID serves
            // as the system-wide name.
            this.appLockObj = new Semaphore(1, 1, this.hardwareId, out gotLock);

            // If the system cannot be built, the semaphore handle is closed before rethrowing so a
            // failed construction does not keep it open.
            try {
                SetSystemInfo();
            }
            catch {
                this.appLockObj.Close();
                throw;
            }
            this.handlerManager = new ProtocolHandlerManager(this, @"Hardware.VirtualSupport", broker, SupportedHandlers);

            this.DefaultMilliTimeout = 1000;
        }

        public ControllerAttachmentCategory AttachmentCategory { get { return ControllerAttachmentCategory.Virtual; } }
        public ControllerAttachmentState AttachmentState {
            get {
                lock (syncObj) {
                    return attachmentState;
                }
            }
        }

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        public IComponentInfo ControllerComponentInfo { get { return controllerComponentInfo; } }
        public string HardwareId { get { return hardwareId; } }
        public bool IsLocked { get { lock (syncObj) { return lockCount > 0; } } }
        public int DefaultMilliTimeout {
            get { lock (syncObj) { return defaultMilliTimeout; } }
            set { lock (syncObj) { defaultMilliTimeout = value; } }
        }
        public IProtocolHandlerManager ProtocolHandlerManager { get { return handlerManager; } }
        public IOperationMonitor Status { get { return status; } }

        public event EventHandler SystemInfoChanged;

        public IEvalSystemComparer SystemComparer { get { return comparer; } }
        public IEvalSystemInfo SystemInfo { get { return systemInfo; } }

        public bool IsHidden { get { return false; } }

        /// <summary>
        /// Holds the lock for 500 ms while also holding syncObj. If Lock(100) times out, the count
        /// was never raised, so the Unlock in finally returns without releasing.
        /// </summary>
        public void Identify() {
            lock (syncObj) {
                try {
                    Lock(100);   // just to make sure it does not hang
                    Thread.Sleep(500);   // here we could implement some kind of visual identification, e.g. flashing some LEDs
                }
                finally {
                    Unlock();
                }
            }
        }

        public void Lock() {
            Lock(DefaultMilliTimeout);
        }
        /// <summary>
        /// Throws InvalidOperationException when detached. Only the outermost call waits on the
        /// semaphore; for example Lock, Lock, Unlock leaves the count at 1 with the semaphore still
        /// held.
        /// </summary>
        public void Lock(int milliTimeout) {
            lock (syncObj) {
                if (AttachmentState == ControllerAttachmentState.Detached) {
                    throw new InvalidOperationException(@"Cannot Lock a Detached Controller");
                }
                else if (lockCount == 0) {
                    if (!appLockObj.WaitOne(milliTimeout, false)) {
                        // PostOperationException reports the timeout through Status and returns
                        // the exception that is thrown here.
                        throw Status.PostOperationException(new TimeoutException(@"Timed out trying to lock!"), @"Timed out trying to lock!");
                    }
                }
                lockCount++;
            }
        }
        public void RefreshSystemInfo() {
            SetSystemInfo();
        }

        /// <summary>
        /// Used to retrieve a reference to a virtual component interface that will be operated upon by a <see cref="VirtualHandler"/>.
        /// </summary>
        /// <typeparam name="T">The interface type.</typeparam>
        /// <param name="target">The <see cref="IVirtualControllerState"/> implementor</param>
        /// <returns></returns>
        public bool TryGetInterface<T>(out T target) where T : class {
            target = default(T);

            // True when T is IVirtualControllerState or one of its base types, so even object
            // yields the state.
            if (typeof(T).IsAssignableFrom(typeof(IVirtualControllerState))) {
                target = state as T;
                return true;
            }
            else if (virtualInterfaces.ContainsKey(typeof(T))) {
                // An exact key match returns the stored object when it is already a T; otherwise a
                // factory creates one, and any other value fails.
                if (typeof(T).IsAssignableFrom(virtualInterfaces[typeof(T)].GetType())) {
                    target = virtualInterfaces[typeof(T)] as T;
                }
                else if (virtualInterfaces[typeof(T)] is IGenericFactory) {
                    target = (virtualInterfaces[typeof(T)] as IGenericFactory).Create<T>();
                }
                else {
                    return false;
                }
                return true;
            }
            else {
                // The fallback takes the first key in dictionary order whose type is assignable to
                // T. A factory is invoked by reflection with that key type as the generic argument
                // and the result is cast to T.
                foreach (Type key in virtualInterfaces.Keys) {
                    if (typeof(T).IsAssignableFrom(key)) {
                        if (virtualInterfaces[key] is IGenericFactory) {
                            var createMeth = typeof(IGenericFactory).GetMethod(@"Create").MakeGenericMethod(key);
                            var created = createMeth.Invoke(virtualInterfaces[key], new object[] { });
                            target = created as T;
                        }
                        else {
                            target = virtualInterfaces[key] as T;
                        }

                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// A later registration for the same type replaces the earlier one, whether factory or
        /// concrete.
        /// </summary>
        public void SetVirtualInterface(IGenericFactory factory, Type type) {
            factory.AssertNotNull(@"factory");
            virtualInterfaces[type] = factory;
        }
        public void SetVirtualInterface<T>(T concrete) where T : class {
            concrete.AssertNotNull(@"concrete");
            virtualInterfaces[typeof(T)] = concrete;
        }
        /// <summary>
        /// Extra calls are no-ops, and the semaphore is released only when the count drops to zero.
        /// </summary>
        public void Unlock() {
            lock (syncObj) {
                if (!IsLocked) {
                    return;
                }
                lockCount--;
                if (lockCount == 0) {
                    appLockObj.Release();
                }
            }
        }

        public void ActivateAttach() {
            lock (syncObj) {
                attachmentState = ControllerAttachmentState.Attached;
                // Raised while syncObj is held, so handlers run inside the lock.
                AttachmentStateChanged?.Invoke(this, new AttachmentEventArgs(ControllerAttachmentState.Attached, this));
            }
        }
        public void ActivateDetach() {
            lock (syncObj) {
                // Unwinds to zero so the semaphore is released; after this, Lock throws until the
                // controller is attached again.
                while (lockCount != 0) {
                    Unlock();
                }
                attachmentState = ControllerAttachmentState.Detached;
                AttachmentStateChanged?.Invoke(this, new AttachmentEventArgs(ControllerAttachmentState.Detached, this));
            }
        }

        /// <summary>
        /// Rebuilds the system and requires an IControllerComponent in it; on failure it throws and
        /// leaves the previous system info untouched. SystemInfoChanged fires only when earlier
        /// info existed and the comparer reports a mismatch, so the build in the constructor never
        /// raises it.
        /// </summary>
        private void SetSystemInfo() {
            string virtInfo = boardInfo.VirtualSubsystem;
            IEvalSystemInfo info;
            IComponentInfo controllerInfo;

            if (SimpleSystemInfoBuilder.TryBuildSystemInfo(virtInfo, out info)) {
                controllerInfo = info.Components.OfType<IControllerComponent>().FirstOrDefault()?.Info;
                if (controllerInfo == null) {
                    throw new InvalidOperationException(@"The Virtual Subsystem must contain an IControllerComponent, SystemInfo=""" + virtInfo + @"""");
                }
            }
            else {
                throw new InvalidOperationException(@"Could not construct the VirtualSubsystem, SystemInfo=""" + virtInfo + @"""");
            }

            bool changed = systemInfo != null && !comparer.IsMatch(info, systemInfo);
            systemInfo = info;
            controllerComponentInfo = controllerInfo;
            if (changed) {
                new EventArgs().Raise(this, ref SystemInfoChanged);
            }
        }
    }
}
