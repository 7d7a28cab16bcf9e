using System;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.HsdacSupport.Protocol;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using DortaTor.IXNEBEX.EvaluationBoards;

namespace DortaTor.Csa.Hardware.HsdacSupport
{
	/// <summary>
	/// <see cref="IController"/> for HSDAC USB connected boards.
	/// </summary>
	public sealed class HsdacEvbController : IController
	{
		#region Constructors

		internal HsdacEvbController(EvalBoardReference handle, string hardwareId, ITransactionBroker broker)
		{
			this.handle = handle;
			// Throws if the device path or board ID can't be parsed, so construction fails and the
			// finder logs it.
			systemInfo = HsdacSystemInfoBuilder.BuildSystemInfo(handle.DevicePath, handle.PartNumber);
			// The controller is the first component whose name contains neither "IXNEBEX" nor "ADS7".
			// First throws InvalidOperationException when no such component exists.
			this.controllerComponentInfo = systemInfo.Components.Select(comp => comp.Info).First(info => !info.Name.Contains("IXNEBEX") && !info.Name.Contains("ADS7"));
			// No handler can be subscribed yet, so this only sets the initial Attached state.
			RefreshAttachedState(false);
			handlerManager = new ProtocolHandlerManager(this, "Hardware.HsdacSupport", broker, SupportedHandlers);
			this.hardwareId = hardwareId;
			// Used by the parameterless Lock, in milliseconds.
			DefaultMilliTimeout = 1000;
		}

		/// <summary>
		/// The finalizer passes false, which skips the Detached notification but still clears the
		/// references.
		/// </summary>
		~HsdacEvbController()
		{
			Dispose(false);
		}

		#endregion

		#region IController

		#region Events

		public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

		public event EventHandler SystemInfoChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Defines the way in which a controller can be attached to the CSA application.
		/// </summary>
		public ControllerAttachmentCategory AttachmentCategory
		{
			get
			{
				// For now manual attachment will not be implemented so just automatically attach all
				// HSDAC controllers
				return ControllerAttachmentCategory.Usb;
			}
		}

		/// <summary>
		/// Holds the state of the controller link. This includes attached, detached, etc.
		/// </summary>
		public ControllerAttachmentState AttachmentState
		{
			get
			{
				lock (syncObj)
				{
					// handle is null once the controller has been disposed or force-detached.
					if (handle == null)
					{
						return ControllerAttachmentState.Detached;
					}
					RefreshAttachedState(false);
					return attachmentState;
				}
			}
		}

		/// <summary>
		/// <see cref="IComponentInfo"/> type for this controller
		/// </summary>
		public IComponentInfo ControllerComponentInfo
		{
			get
			{
				lock (syncObj)
				{
					return controllerComponentInfo;
				}
			}
		}

		/// <summary>
		/// System Independant identity for Controller
		/// </summary>
		public string HardwareId
		{
			get
			{
				lock (syncObj)
				{
					return hardwareId;
				}
			}
		}

		/// <summary>
		/// Locked state of controller.  This is usually relevant only in multi-threaded applications,
		/// though it does have some informational value in single-threaded apps.
		/// </summary>
		public bool IsLocked
		{
			get
			{
				lock (syncObj)
				{
					return lockCnt > 0;
				}
			}
		}

		/// <summary>
		/// Number of milli-seconds used when attempting to lock the controller.
		/// </summary>
		public int DefaultMilliTimeout
		{
			get
			{
				lock (syncObj)
				{
					return defaultMilliTimeout;
				}
			}
			set
			{
				lock (syncObj)
				{
					defaultMilliTimeout = value;
				}
			}
		}

		/// <summary>
		/// Manager for capability which supports specific protocols.
		/// </summary>
		public IProtocolHandlerManager ProtocolHandlerManager
		{
			get
			{
				return handlerManager;
			}
		}

		/// <summary>
		/// <see cref="IOperationMonitor"/> which holds the status of all controller operations
		/// </summary>
		public IOperationMonitor Status
		{
			get
			{
				lock (syncObj)
				{
					return statusMonitor;
				}
			}
		}

		/// <summary>
		/// <see cref="IEvalSystemComparer"/> to use for system capability comparison.
		/// </summary>
		public IEvalSystemComparer SystemComparer
		{
			get
			{
				return systemComparer;
			}
		}


		/// <summary>
		/// <see cref="IEvalSystemInfo"/> representing this platforms available capabilities
		/// </summary>
		public IEvalSystemInfo SystemInfo
		{
			get
			{
				lock (syncObj)
				{
					return systemInfo;
				}
			}
		}

		public bool IsHidden
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Instructs the controller to visible identify itself.
		/// </summary>
		public void Identify()
		{
			// Uses a fixed 100 ms timeout rather than DefaultMilliTimeout. The controller monitor
			// is taken before syncObj, the same order Lock uses.
			Lock(100);
			lock (syncObj)
			{
				try
				{
					Status.UpdateOperationState(ControllerOperationState.Working, "Operation: Identify Controller");
					handle.BlinkLED();
					Status.UpdateOperationState(ControllerOperationState.Complete, "Operation: Identify Controller - Success");
				}
				catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
				{
					Status.PostOperationException(ex, "Operation: Identify Controller - Error Occurred");
					throw;
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Locks the controller for exclusive use by the thraed entering this method
		/// </summary>
		/// <remarks>One <see cref="IController.Unlock"/> must be performed for each Lock performed by the same thread.</remarks>
		public void Lock()
		{
			Lock(DefaultMilliTimeout);
		}

		/// <summary>
		/// Locks the controller for exclusive use by the thraed entering this method
		/// </summary>
		/// <param name="milliTimeout">Time to wait in milliseconds forthe controller to be avaiable in multithreaded environment</param>
		/// <remarks>One <see cref="IController.Unlock"/> must be performed for each Lock performed by the same thread.</remarks>
		public void Lock(int milliTimeout)
		{
			// The monitor on this is re-entrant, so one thread can nest Lock calls. lockCnt counts
			// them, and each needs its own Unlock.
			if (!Monitor.TryEnter(this, milliTimeout)) // only one per EvalBoard
			{
				throw Status.PostOperationException(new TimeoutException("Timed out waiting for device lock"), "Timed out waiting for device lock");
			}
			try
			{
				lock (syncObj)
				{
					++lockCnt;
				}
			}
			catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
			{
				//lockCnt not incremented , so we should unlock . Otherwise, '
				//the Unlock will decrement it anyway
				Monitor.Exit(this);
				Status.PostOperationException(ex, "Operation: Lock Controller - Device not available!");

				throw;
			}
		}

		/// <summary>
		/// Attempt to rebuild the system information from the board
		/// </summary>
		public void RefreshSystemInfo()
		{
			bool refireNotify = false;
			// Uses a fixed 100 ms timeout, like Identify.
			Lock(100);
			lock (syncObj)
			{
				try
				{
					Status.UpdateOperationState(ControllerOperationState.Working, "Operation: Refresh System Info");
					IEvalSystemInfo eval = HsdacSystemInfoBuilder.BuildSystemInfo(handle.DevicePath, handle.PartNumber);
					// The stored info is replaced only when the comparer reports a difference.
					// This also decides whether SystemInfoChanged fires.
					refireNotify = !this.SystemComparer.IsMatch(eval, systemInfo);
					if (refireNotify)
					{
						systemInfo = eval;
						// This is null when no component implements IControllerComponent.
						this.controllerComponentInfo = systemInfo.Components.OfType<IControllerComponent>().Select(cmp => cmp.Info).FirstOrDefault();
					}
					Status.UpdateOperationState(ControllerOperationState.Complete, "Operation: Refresh System Info - Success");
				}
				catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
				{
					Status.PostOperationException(ex, "Operation: Refresh System Info - Error Occurred");
					throw;
				}
				finally
				{
					Unlock();
				}
			}
			// Raised after both locks are released, so subscribers don't run while holding
			// syncObj.
			if (refireNotify)
			{
				OnSystemInfoChanged();
			}
		}

		/// <summary>
		/// Unlocks the controller after a previous <see cref="Lock"/> operation.
		/// at entry.
		/// </summary>
		public void Unlock()
		{
			lock (syncObj)
			{
				// When lockCnt is zero this does nothing, so surplus Unlock calls are ignored.
				if (this.IsLocked)
				{
					Monitor.Exit(this);
					--lockCnt;
				}
			}
		}

		/// <summary>
		/// Attempt to retrieve a target interface from this controller
		/// </summary>
		/// <typeparam name="T">Interface type being requested</typeparam>
		/// <param name="target">Implementation of the requested interface</param>
		/// <returns><c>true</c> on success, <c>false</c> on failure</returns>
		public bool TryGetInterface<T>(out T target) where T : class
		{
			bool ret = false;
			target = default(T);

			// Matches when T is IEvalBoard or a type IEvalBoard converts to. After a detach,
			// handle is null, and the result is true with a null target.
			if (typeof(T).IsAssignableFrom(typeof(IEvalBoard)))
			{
				target = handle as T;
				ret = true;
			}
			return ret;
		}

		#endregion

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Only an explicit Dispose raises the Detached event. The finally block clears subscribers
		/// and references even if a handler throws.
		/// </summary>
		private void Dispose(bool disposing)
		{
			lock (syncObj)
			{
				try
				{
					if (disposing && !disposed)
					{
						RefreshAttachedState(true);
					}
				}
				finally
				{
					AttachmentStateChanged = null;
					SystemInfoChanged = null;
					statusMonitor = null;
					handlerManager = null;
					handle = null;
					disposed = true;
				}
			}
		}


		/// <summary>
		/// forceDetach drops the board handle and resets lockCnt to zero. The event fires only when
		/// the state actually changes, so repeated calls don't repeat it.
		/// </summary>
		private void RefreshAttachedState(bool forceDetach)
		{
			ControllerAttachmentState newState = ControllerAttachmentState.Detached;
			lock (syncObj)
			{
				if (!forceDetach && handle != null)
				{
					newState = ControllerAttachmentState.Attached;
				}
				else
				{
					handle = null;
					lockCnt = 0;
					newState = ControllerAttachmentState.Detached;
				}
			}
			if (newState != attachmentState)
			{
				attachmentState = newState;
				OnAttachmentStateChanged();
			}
		}

		private void OnAttachmentStateChanged()
		{
			new AttachmentEventArgs(attachmentState, this).Raise(this, ref AttachmentStateChanged);
		}

		private void OnSystemInfoChanged()
		{
			new EventArgs().Raise(this, ref SystemInfoChanged);
		}

		#endregion

		#region Fields

		/// <summary>
		/// These names are passed to ProtocolHandlerManager as the handlers this controller offers.
		/// </summary>
		private static readonly string[] SupportedHandlers = 
        {
            // Only handlers which are supportable by this controller should be registered here.
            "SpiWriteRead", 
            "GpioWrite", 
            "GpioDirection",
        };


		/// <summary>
		/// A single comparer instance is shared by all controllers.
		/// </summary>
		private static IEvalSystemComparer systemComparer = new SimpleEvalSystemComparer();

		// used for thread safety
		private object syncObj = new object();

		private EvalBoardReference handle;

		/// <summary>
		/// This is the number of nested Lock calls currently held. IsLocked is true while it is
		/// above zero.
		/// </summary>
		private int lockCnt;

		private ControllerAttachmentState attachmentState;

		private IEvalSystemInfo systemInfo;

		private IComponentInfo controllerComponentInfo;

		private IOperationMonitor statusMonitor = new SimpleOperationMonitor();

		private string hardwareId;

		private IProtocolHandlerManager handlerManager;

		private bool disposed;

		private int defaultMilliTimeout;

		#endregion
	}
}
