using System;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.DeviceApiSupport.Protocol;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Hardware.DeviceApiSupport
{
	/// <summary>
	/// Represents a device API controller.  The controller manages the API for the given resource provider.
	/// </summary>
	internal sealed class DeviceApiController<TServerResourceProvider> : IController, IEvalSystemInfoProvider, IResourceLocker, IControllerResourceProvider, IControllerDetach, IDisposable
		where TServerResourceProvider : ServerResourceProviderBase
	{
		/// <summary>
		/// Shared by all instances and exposed through SystemComparer.
		/// </summary>
		private static readonly IEvalSystemComparer Comparer = new SimpleEvalSystemComparer();
		private readonly ValidationMessageProvider validationMessageProvider;
		private readonly DeviceApiProtocolHandlerManager handlerManager;
		private readonly StandardPlatformProvider platformProvider;
		private readonly PlatformSystemInfoBuilder systemInfoBuilder;
		private readonly object syncObj = new object();

		private IEvalSystemInfo systemInfo;
		private IComponentInfo controllerComponentInfo;
		private ValidationMessage refreshMessage;
		/// <summary>
		/// Re-entrant lock depth. The monitor on this instance is entered once for each count, and
		/// the connection is closed only when the last level unlocks.
		/// </summary>
		private int lockCount;
		private int defaultMilliTimeout;
		/// <summary>
		/// Short wait used by the internal operations, so a busy controller fails fast instead of
		/// blocking the finder's refresh pass.
		/// </summary>
		private const int PrivateLockTimeout = 100;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceApiController{TServerResourceProvider}" /> class.
		/// </summary>
		/// <param name="serverResourceProvider">The server resource provider.</param>
		/// <param name="broker">The protocol handler broker.</param>
		/// <param name="componentRepository">The component repository.</param>
		/// <param name="platformProviderServices">The platform provider services.</param>
		public DeviceApiController(TServerResourceProvider serverResourceProvider, ITransactionBroker broker, IEvalComponentRepository componentRepository, PlatformProviderServices platformProviderServices)
		{
			serverResourceProvider.AssertNotNull("serverResourceProvider");
			broker.AssertNotNull("broker");
			componentRepository.AssertNotNull("componentRepository");
			platformProviderServices.AssertNotNull("platformProviderServices");
			Status = new SimpleOperationMonitor();
			ServerResourceProvider = serverResourceProvider;
			// Example of the format: "<DeviceApi name>:<transport> - <address>". The result also
			// names the validation message provider.
			HardwareId = ControllerProtocolNames.DeviceApi + ":" + serverResourceProvider.TransportName + " - " + serverResourceProvider.HardwareAddress;
			validationMessageProvider = ValidationMessageService.OpenProvider(HardwareId);
			platformProvider = new StandardPlatformProvider(platformProviderServices, ServerResourceProvider, validationMessageProvider);
			handlerManager = new DeviceApiProtocolHandlerManager(this, "Hardware.DeviceApiSupport", broker, platformProvider);
			systemInfoBuilder = new PlatformSystemInfoBuilder(componentRepository);
			DefaultMilliTimeout = 1000;
		}

		/// <summary>
		/// Occurs when the attachment state of the controller changes.
		/// </summary>
		public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

		/// <summary>
		/// Occurs when the system info for the controller changes.
		/// </summary>
		public event EventHandler SystemInfoChanged;

		/// <summary>
		/// Gets the attachment category of this instance.
		/// </summary>
		public ControllerAttachmentCategory AttachmentCategory => ServerResourceProvider.AttachmentCategory;

		/// <summary>
		/// Gets the attachment state of the controller.
		/// </summary>
		/// <value>The attachment state.</value>
		public ControllerAttachmentState AttachmentState
		{
			// Attached exactly when system info is present.
			get { lock (syncObj) return systemInfo != null ? ControllerAttachmentState.Attached : ControllerAttachmentState.Detached; }
		}

		/// <summary>
		/// Gets the component info of the controller board.
		/// </summary>
		public IComponentInfo ControllerComponentInfo
		{
			get { lock (syncObj) return controllerComponentInfo; }
		}

		/// <summary>
		/// Gets the hardware identifier.
		/// </summary>
		/// <remarks>By default, the format is protocol:address</remarks>
		public string HardwareId { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is locked.
		/// </summary>
		/// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
		public bool IsLocked
		{
			get { lock (syncObj) return lockCount > 0; }
		}

		/// <summary>
		/// Gets or sets the default timeout for a single operation.
		/// </summary>
		/// <remarks>The default value is 1000 ms.</remarks>
		public int DefaultMilliTimeout
		{
			get { lock (syncObj) return defaultMilliTimeout; }
			set { lock (syncObj) defaultMilliTimeout = value; }
		}

		/// <summary>
		/// Gets the protocol handler manager for this controller.
		/// </summary>
		/// <remarks>The protocol handler manager is not implicitly committed or locked.</remarks>
		public IProtocolHandlerManager ProtocolHandlerManager => handlerManager;

		/// <summary>
		/// Gets the operation status service for this controller.
		/// </summary>
		public IOperationMonitor Status { get; }

		/// <summary>
		/// Gets the system comparer used to determine if system info has changed.
		/// </summary>
		public IEvalSystemComparer SystemComparer => Comparer;

		/// <summary>
		/// Gets the system info for the controller.
		/// </summary>
		/// <value>The system info instance or null if the system state is Detached.</value>
		public IEvalSystemInfo SystemInfo
		{
			get { lock (syncObj) return systemInfo; }
		}

		/// <summary>
		/// Gets a boolean indicating whether the controller should not be displayed to the user.
		/// </summary>
		public bool IsHidden => false;

		/// <summary>
		/// Gets the server resource provider for this controller.
		/// </summary>
		public TServerResourceProvider ServerResourceProvider { get; }

		/// <summary>
		/// Identifies this hardware using hardware identification method.
		/// </summary>
		public void Identify()
		{
			// Taken before syncObj, in the same order as Lock itself, so the two locks are always
			// acquired in one order.
			Lock(PrivateLockTimeout);

			lock (syncObj)
			{
				try
				{
					Status.UpdateOperationState(ControllerOperationState.Complete, "Operation: Identify Controller - Success");
				}
				catch (Exception ex)
				{
					throw Status.PostOperationException(ex, "Operation: Identify Controller - Error Occurred");
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Refreshes the system info (such as the component id and board information).
		/// </summary>
		public void RefreshSystemInfo()
		{
			// This local shadows the field; SetRefreshMessage keeps the field in step.
			ValidationMessage refreshMessage = null;
			var updated = false;
			Lock(PrivateLockTimeout);

			lock (syncObj)
			{
				Status.UpdateOperationState(ControllerOperationState.Working, "Operation: Refresh System Info");

				try
				{
					// Only a detached controller probes the platform. An attached one keeps its
					// info until a failure or ForceDetach clears it.
					if (SystemInfo == null)
					{
						platformProvider.RefreshPlatform();

						IEvalSystemInfo newInfo = systemInfoBuilder.CreateSystemInfo(platformProvider.PlatformWrapper.Client);

						var controllerLoader = newInfo.Components.FirstOrDefault(c => c is ControllerBoardLoader);
						// System info without a controller board loader counts as a failure, so
						// the controller stays detached.
						if (controllerLoader != null)
							controllerComponentInfo = controllerLoader.Info;
						else
							throw new InvalidOperationException("Controller component information was not found in system information."); 

						Status.UpdateOperationState(ControllerOperationState.Complete, "Operation: Refresh System Info - Success");

						// Assigned only after every check passes, so a partial result is never
						// visible.
						systemInfo = newInfo;
						updated = true;
					}
				}
				catch (InvalidOperationException ex)
				{
					controllerComponentInfo = null;
					systemInfo = null;
					// The error is stored before the rethrow so that the finally block publishes
					// it.
					refreshMessage = new ValidationMessage(validationMessageProvider.Path, this, "RefreshSystemInfo", ValidationMessageType.Error, ValidationMessageCode.None, ex.Message);
					// Only InvalidOperationException is handled here. Other exceptions leave the
					// state untouched and still run the finally block.
					throw Status.PostOperationException(ex, "Failed to refresh System Info!");
				}
				finally
				{
					// Releases the platform whenever the refresh leaves the controller detached,
					// including after a failed probe.
					if (SystemInfo == null)
					{
						controllerComponentInfo = null;
						platformProvider.DisposePlatform();
					}

					Unlock();

					// A null message clears any previous refresh error, so a successful pass
					// removes a stale error.
					SetRefreshMessage(refreshMessage);
				}
			}
			// Events are raised outside syncObj and after Unlock, so handlers can call back into
			// the controller without deadlocking.
			if (updated)
			{
				OnSystemInfoChanged(new EventArgs());
				OnAttachmentStateChanged(new AttachmentEventArgs(ControllerAttachmentState.Attached, this));
			}
		}

		/// <summary>
		/// Forces the detach.
		/// </summary>
		public void ForceDetach()
		{
			var didDetach = false;

			// Enters the instance monitor directly instead of calling Lock, so detaching never
			// tries to connect.
			if (!Monitor.TryEnter(this, PrivateLockTimeout))
			{
				throw Status.PostOperationException(new TimeoutException("Timed out waiting for device lock"), "Timed out waiting for device lock");
			}

			lock (syncObj)
			{
				// Raised for the duration of the detach so that IsLocked reports true meanwhile.
				lockCount++;

				try
				{
					if (systemInfo != null)
					{
						systemInfo = null;
						controllerComponentInfo = null;
						platformProvider.DisposePlatform();

						didDetach = true;
					}
				}
				finally
				{
					lockCount--;
					Monitor.Exit(this);
				}
			}
			// Events fire only if something was actually detached; detaching an already detached
			// controller raises nothing.
			if (didDetach)
			{
				OnSystemInfoChanged(new EventArgs());
				OnAttachmentStateChanged(new AttachmentEventArgs(ControllerAttachmentState.Detached, this));
			}
		}

		/// <summary>
		/// Locks the controller using the default milli-timeout value.
		/// </summary>
		/// <seealso cref="DefaultMilliTimeout"/>
		public void Lock()
		{
			Lock(DefaultMilliTimeout);
		}

		/// <summary>
		/// Locks the controller.
		/// </summary>
		/// <param name="milliTimeout">The milli-timeout.</param>
		public void Lock(int milliTimeout)
		{
			// The monitor on this instance is the device lock and is re-entrant for the owning
			// thread; syncObj only guards the fields.
			if (!Monitor.TryEnter(this, milliTimeout))
			{
				throw Status.PostOperationException(new TimeoutException("Timed out waiting for device lock"), "Timed out waiting for device lock");
			}

			lock (syncObj)
			{
				if (!platformProvider.IsConnected)
				{
					// Only the outermost lock connects, because a connection already open by an
					// outer holder is reused.
					try
					{
						platformProvider.Connect();
					}
					catch
					{
						Monitor.Exit(this);
						throw;
					}

					if (!platformProvider.IsConnected)
					{
						// The monitor is released before throwing, so a failed connect leaves no
						// lock held.
						Monitor.Exit(this);
						throw Status.PostOperationException(new TimeoutException("Timed out waiting for device connection"), "Timed out waiting for device connection");
					}
				}

				lockCount++;
			}
		}

		/// <summary>
		/// Unlocks the controller.
		/// </summary>
		public void Unlock()
		{
			lock (syncObj)
			{
				// Without a lock, nothing is done, so an extra Unlock does not throw.
				if (!IsLocked) return;

				try
				{
					// Disconnects only when the last level is released. A failed disconnect is
					// logged and the lock is still released.
					if ((lockCount == 1) && platformProvider.IsConnected)
						platformProvider.Disconnect();
				}
				catch (Exception ex)
				{
					TraceLogger.WriteLine("Unexpected exception while disconnecting {0}.{1}{2}", GetType().Name, Environment.NewLine, ex);
				}

				lockCount--;
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Attempts to get an interface by type.
		/// </summary>
		/// <typeparam name="T">The requested interface type.</typeparam>
		/// <param name="target">The interface instance.</param>
		/// <returns>true if the interface is supported.</returns>
		public bool TryGetInterface<T>(out T target) where T : class
		{
			lock (syncObj)
			{
				target = null;

				// Matches any type that StandardPlatformProvider can be assigned to, including its
				// base types and interfaces.
				if (typeof(T).IsAssignableFrom(typeof(StandardPlatformProvider)))
				{
					target = platformProvider as T;
				}
				else if (typeof(T) == typeof(IControllerDetach))
				{
					target = this as T;
				}
				else
				{
					// Any other type is delegated to the platform provider, which may leave target
					// null.
					platformProvider.TryGetInterface(out target);
				}

				return target != null;
			}
		}

		/// <summary>
		/// Attempts to get an interface by type.
		/// </summary>
		/// <typeparam name="T">The requested interface type.</typeparam>
		/// <param name="target">The interface instance.</param>
		/// <returns>true if the interface is supported.</returns>
		public bool TryGetResourceInterface<T>(out T target) where T : class
		{
			return this.TryGetInterface(out target);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void SetRefreshMessage(ValidationMessage newMessage)
		{
			// The new error is added before the old one is removed.
			if (newMessage != null)
			{
				validationMessageProvider.AddError(newMessage);
			}

			if (refreshMessage != null)
			{
				validationMessageProvider.RemoveMessage(refreshMessage);
			}

			refreshMessage = newMessage;
		}

		private void OnAttachmentStateChanged(AttachmentEventArgs e)
		{
			e.Raise(this, ref AttachmentStateChanged);
		}

		private void OnSystemInfoChanged(EventArgs e)
		{
			e.Raise(this, ref SystemInfoChanged);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		private void Dispose(bool disposing)
		{
			// Does not release an active lock; the lock count and the monitor are left as they
			// are.
			lock (syncObj)
			{
				if (disposing)
				{
					systemInfo = null;

					platformProvider.DisposePlatform();

					validationMessageProvider.ClearErrors(this);
				}
			}
		}
	}
}
