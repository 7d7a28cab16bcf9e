using System;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Infrastructure;
using DortaTor.Csa.Hardware.SdpSupport.Protocol;

namespace DortaTor.Csa.Hardware.SdpSupport.Virtual
{
	/// <summary>
	/// This class represents a "virtual subsystem" which is a fake connected hardware controller.
	/// It behaves like an interface only with the main purpose of allowing GUI engineers to write code
	/// without the controller always attached. It provides most of the key features from the controller,
	/// except allows setting AttachmentState and the like through ActivateAttach and ActivateDetach.
	/// This class is fully implemented
	/// </summary>
	class VirtualCsaController : IController, IEvalSystemInfoProvider, IResourceLocker
	{
		/// <summary>
		/// Lock object for instance sync.
		/// </summary>
		private readonly object syncObj = new object();
		/// <summary>
		/// Locking object.
		/// </summary>
		private readonly Semaphore appLockObj;
		/// <summary>
		/// The controller system component.
		/// </summary>
		private readonly IComponentInfo controllerComponentInfo;
		/// <summary>
		/// The hardware ID
		/// </summary>
		private readonly String hardwareId;
		/// <summary>
		/// The controller and subsystem info
		/// </summary>
		private readonly IEvalSystemInfo systemInfo;
		/// <summary>
		/// The controller operation monitor.
		/// </summary>
		private readonly IOperationMonitor status;
		/// <summary>
		/// The lock count.
		/// </summary>
		private Int32 lockCount;
		/// <summary>
		/// Attachment state.
		/// </summary>
		private ControllerAttachmentState attachmentState;
		private static IEvalSystemComparer comparer = new SimpleEvalSystemComparer();
		private readonly IProtocolHandlerManager handlerManager;
		private static Random uniqueIdGenerator = new Random();

		/// <summary>
		/// Initializes a new instance of the <see cref="VirtualCsaController"/> class.
		/// </summary>
		/// <param name="initial">The initial state to set.</param>
		/// <param name="systemInfo">The system info.</param>
		/// <param name="broker">The protocol handler broker.</param>
		public VirtualCsaController(ControllerAttachmentState initial, string systemInfo, DortaTor.Csa.Transactions.ITransactionBroker broker)
		{
			Boolean isNewInstance = false;
			ExceptionHelpers.AssertStringNotNullOrEmpty(systemInfo, "systemInfo");
			ExceptionHelpers.AssertParameterNotNull(broker, "broker");

			//Create the status
			status = new OperationMonitorProxy();

			//Set some things
			this.attachmentState = initial;
			// The identifier is a prefix plus two random values of six hex digits each, for
			// example "Virtual&00A1B2FFFFFE"; the shared Random is not locked.
			this.hardwareId = String.Format("Virtual&{0:X6}{1:X6}", uniqueIdGenerator.Next(0xFFFFFF), uniqueIdGenerator.Next(0xFFFFFF));
			// A named system semaphore with one slot backs the application lock; its name is the
			// hardware identifier, so it is shared with any other holder of the same name.
			this.appLockObj = new Semaphore(1, 1, hardwareId, out isNewInstance);

			//Set the system info.
			this.systemInfo = SdpSystemInfoBuilder.EmptyInfo;
			// The builder overwrites the empty default through the out parameter whether or not it
			// succeeds.
			if (SimpleSystemInfoBuilder.TryBuildSystemInfo(systemInfo, out this.systemInfo))
			{
				// The first controller component found supplies the controller info; a system
				// without one is rejected.
				var contComp = this.systemInfo.Components.OfType<IControllerComponent>().FirstOrDefault();
				if (contComp == null)
					throw new ArgumentException(String.Format("The Virtual Subsystem must contain an IControllerComponent, SystemInfo=\"{0}\"", systemInfo), "systemInfo");
				else
					this.controllerComponentInfo = contComp.Info;
			}
			else
			{
				throw new ArgumentException(String.Format("Could not construct the VirtualSubsystem, SystemInfo=\"{0}\"", systemInfo), "systemInfo");
			}

			//Create the handler manager.
			this.handlerManager = new CsaProtocolHandlerManager(this, broker);
		}

		/// <summary>
		/// Event streams when the <see cref="AttachmentState"/> changes.
		/// It is the duty of the Finder to hook and listen to this event and add or remove the controller and fire off the event
		/// </summary>
		public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;
		/// <summary>
		/// Event Streams when the system info changes.
		/// </summary>
		public event EventHandler SystemInfoChanged;
		/// <summary>
		/// Gets the category this attachment falls into.
		/// </summary>
		/// <value></value>
		public ControllerAttachmentCategory AttachmentCategory
		{
			get 
			{ 
				return ControllerAttachmentCategory.VirtualSubsystem; 
			}
		}

		/// <summary>
		/// Gets the state of the attachment.
		/// </summary>
		/// <value>The state.</value>
		public ControllerAttachmentState AttachmentState
		{
			get 
			{ 
				lock (syncObj) 
				{ 
					return attachmentState; 
				}
			}
		}

		/// <summary>
		/// Gets the controller component info of the attachment.
		/// If this information is null, then perhaps the attachment is a "virtual" instance or such.
		/// </summary>
		public IComponentInfo ControllerComponentInfo
		{
			get { return controllerComponentInfo; }
		}

		/// <summary>
		/// Gets the ID associated with this specific controller type.
		/// </summary>
		/// <value>The ID.</value>
		public String HardwareId
		{
			get { return hardwareId; }
		}

		/// <summary>
		/// Gets a value indicating whether the ApplicationLock has already been acquired, and protocols are denied access.
		/// </summary>
		/// <value></value>
		public Boolean IsLocked
		{
			get { lock (syncObj) { return lockCount > 0; } }
		}

		/// <summary>
		/// Gets the handler manager to generate protocols and such.
		/// </summary>
		/// <value></value>
		public IProtocolHandlerManager ProtocolHandlerManager
		{
			get { return handlerManager; }
		}

		/// <summary>
		/// Gets the operation monitor associated with this controller.
		/// </summary>
		/// <value></value>
		public IOperationMonitor Status
		{
			get { return status; }
		}

		/// <summary>
		/// Gets the system comparer
		/// </summary>
		/// <value></value>
		public IEvalSystemComparer SystemComparer
		{
			get { return comparer; }
		}

		/// <summary>
		/// Gets the current system info associated with this controller.
		/// </summary>
		public IEvalSystemInfo SystemInfo
		{
			get { return systemInfo; }
		}

		/// <summary>
		/// Identifies the controller by briefly holding the lock.
		/// </summary>
		public void Identify()
		{
			lock (syncObj)
			{
				// Identify takes the lock with a 100 ms timeout and holds it for 500 ms; a timeout
				// throws before the try, so Unlock is skipped.
				Lock(100);
				try
				{
					Thread.Sleep(500);
				}
				finally
				{
					Unlock();
				}
			}
		}

		/// <summary>
		/// Locks the specified milli timeout.
		/// </summary>
		/// <param name="milliTimeout">The milli timeout.</param>
		public void Lock(Int32 milliTimeout)
		{
			lock (syncObj)
			{
				if (this.AttachmentState == ControllerAttachmentState.Detached)
					throw new InvalidOperationException("Cannot Lock a Detached Controller");
				// Only the first, outermost lock waits on the semaphore; nested calls just raise
				// the count, so each Lock needs a matching Unlock.
				if (lockCount == 0 && !appLockObj.WaitOne(milliTimeout, false))
				{
					throw Status.PostOperationException(new TimeoutException("Timed out trying to lock!"), "Timed out trying to lock!");
				}
				lockCount++;
			}
		}

		/// <summary>
		/// Refreshes the system info.
		/// </summary>
		public void RefreshSystemInfo()
		{
			if (SystemInfoChanged != null)
				SystemInfoChanged(this, new EventArgs());
		}

		/// <summary>
		/// Implementation of interface lookup. Not used, this class does not implement other interfaces.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="target"></param>
		/// <returns></returns>
		public Boolean TryGetInterface<T>(out T target) where T : class
		{
			target = default(T);
			return false;
		}

		/// <summary>
		/// Unlocks this instance.
		/// </summary>
		public void Unlock()
		{
			lock (syncObj)
			{
				// Extra Unlock calls when nothing is held are ignored rather than driving the
				// count below zero.
				if (!this.IsLocked)
					return;
				--lockCount;
				// The semaphore is released only when the last nested lock is released.
				if (lockCount == 0)
					appLockObj.Release();
			}
		}

		/// <summary>
		/// Fires off an attached event.
		/// </summary>
		public void ActivateAttach()
		{
			lock (syncObj)
			{
				attachmentState = ControllerAttachmentState.Attached;
				if (AttachmentStateChanged != null)
					AttachmentStateChanged(this, new AttachmentEventArgs(ControllerAttachmentState.Attached, this));
			}
		}

		/// <summary>
		/// Fires off an detached event.
		/// </summary>
		public void ActivateDetach()
		{
			lock (syncObj)
			{
				// Detaching drops every outstanding lock so the semaphore is freed before the
				// state changes.
				while (lockCount != 0)
					Unlock();

				attachmentState = ControllerAttachmentState.Detached;
				// The handler runs while syncObj is held, so a handler calling back into this
				// controller runs on the same thread and can re-enter.
				if (AttachmentStateChanged != null)
					AttachmentStateChanged(this, new AttachmentEventArgs(ControllerAttachmentState.Detached, this));
			}
		}
	}
}
