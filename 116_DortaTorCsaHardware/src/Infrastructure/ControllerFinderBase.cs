namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using DortaTor.Csa.Evaluation;
	using DortaTor.Csa.Transactions;

	/// <summary>
	/// Provides a basic implementation of the <see cref="IControllerFinder"/> interface.
	/// </summary>
	public abstract class ControllerFinderBase : IControllerFinder
    {
		#region - Fields -
		/// <summary>
		/// Set once in the constructor and never changed; derived finders use it to resolve boards
		/// for the controllers they find.
		/// </summary>
		private readonly IEvalComponentRepository boardRepository;
		private readonly ITransactionBroker protocolHandlerBroker;
		/// <summary>
		/// Holds ControllerItem wrappers, not the raw controllers, so LookUp compares each item's
		/// RealController against the given instance.
		/// </summary>
		private List<IController> controllerList;
		/// <summary>
		/// Refresh, Attach and Detach all lock on this object, so Attach and Detach called from
		/// DoRefresh re-enter the same lock on the same thread.
		/// </summary>
		private object syncObj = new object();
        #endregion

        /// <summary>
		/// Initializes a new instance of the <see cref="ControllerFinderBase"/> class with the specified board repository 
		/// and protocol handler broker.
		/// </summary>
		/// <param name="repo">The <see cref="IEvalComponentRepository"/> to use for board lookup.</param>
		/// <param name="handlerBroker">The <see cref="ITransactionBroker"/> to use for handler lookup.</param>
		protected ControllerFinderBase(IEvalComponentRepository repo, ITransactionBroker handlerBroker)
		{
			this.protocolHandlerBroker = handlerBroker;
			this.boardRepository = repo;
			this.controllerList = new List<IController>();
		}

		/// <summary>
		/// Occurs when a controller is discovered and attached.
		/// </summary>
		public event EventHandler<AttachmentEventArgs> ControllerAttached;

		/// <summary>
		/// Occurs when a controller is detached.
		/// </summary>
		public event EventHandler<AttachmentEventArgs> ControllerDetached;

		#region - Properties -
		/// <summary>
		/// Gets the <see cref="IEvalComponentRepository"/> being used for board lookup.
		/// </summary>
		public IEvalComponentRepository BoardRepository
		{
			get { return this.boardRepository; }
		}

		/// <summary>
		/// Gets the <see cref="ITransactionBroker"/> being used for protocol handler lookup.
		/// </summary>
		public ITransactionBroker ProtocolHandlerBroker
		{
			get { return this.protocolHandlerBroker; }
		}

		/// <summary>
		/// Gets a list of attached <see cref="IController"/> instances.
		/// </summary>
		public IEnumerable<IController> ControllerList
		{
			get
			{
				// A copy taken under the lock, so a caller enumerating it while Attach or Detach
				// runs on another thread is not affected.
				lock (this.syncObj)
				{
					return new List<IController>(this.controllerList).AsReadOnly();
				}
			}
		}
		#endregion

		#region - Protected Properties -
		/// <summary>
		/// Gets or sets the synchronization object for internal thread safety.
		/// </summary>
		protected object SyncObj
		{
			get
			{
				return this.syncObj;
			}

			// Replacing the lock object while another thread holds the old one lets two threads
			// run inside the list code at once; Refresh and Attach lock the field directly, so
			// they see the new object right after it is set.
			set
			{
				this.syncObj = value;
			}
		}
		#endregion

		#region - Public Methods -
		/// <summary>
		/// Refreshes the controller list by synchronizing with currently attached controllers.
		/// </summary>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "syncObj is initialized in construction.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Implemented by derived type.")]
        public void Refresh()
		{
			lock (this.syncObj)
			{
				// delegate the job to the derived type
				DoRefresh();
			}
		}
		#endregion

		#region - Protected Methods -
		/// <summary>
		/// Inheritors call this method when some software instance represents one of the found controllers.
		/// </summary>
		/// <param name="controller">The represented <see cref="IController"/>.</param>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "syncObj is initialized in construction.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Internal call with already validated parameter.")]
        protected void Attach(IController controller)
		{
			ControllerItem item;
			lock (this.syncObj)
			{
				// check if the new controller is already in the list
				item = this.LookUp(controller);
				// Adding the same controller twice does nothing and raises no event; the check is
				// by reference through LookUp.
				if (item != null)
				{
					// it is not really an error to try to add an existing item, so just return without adding
					return;
				}

				// encapsulate the controller
				item = new ControllerItem(controller);

				// and add it to the list, indicating that it is attached to the system
				this.controllerList.Add(item);
				// The event is raised while the lock is still held, so a handler that blocks on
				// another thread which is waiting for this finder can deadlock.
				this.OnControllerAttached(item);
			}
		}

		/// <summary>
		/// Inheritors call this method when a hardware device disappears.
		/// </summary>
		/// <param name="controller">The detached <see cref="IController"/>.</param>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "syncObj is initialized in construction.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Internal call with already validated parameter.")]
        protected void Detach(IController controller)
		{
			// determine if the object is already an IControllerItem
			var item = controller as ControllerItem;

			// A ControllerItem passed in directly is removed even if this finder never added it;
			// List.Remove then finds nothing, but the detach event and Dispose still run.
			lock (SyncObj)
			{
				// if the given controller is not a IConrollerItem, it came from the system object model
				if (item == null)
				{
					// look up the IControllerItem instance
					item = this.LookUp(controller);
				}

				if (item != null)
				{
					// remove the device from the list, indicating that it is detached from the system
					this.controllerList.Remove(item);
					// Handlers get the item before it is disposed, so they can still read it
					// during the event, but not after it returns.
					this.OnControllerDetached(item);

					// then destroy our model
					item.Dispose();
				}
			}
		}
		#endregion

		#region - Helper Methods -
		private void OnControllerAttached(IController toAttach)
		{
			var args = new AttachmentEventArgs(ControllerAttachmentState.Attached, toAttach);
			args.Raise(this, ref this.ControllerAttached);
		}

		private void OnControllerDetached(IController toDetach)
		{
            var args = new AttachmentEventArgs(ControllerAttachmentState.Detached, toDetach);
            args.Raise(this, ref this.ControllerDetached);
		}

        /// <summary>
        /// Gets the IControllerItem object for the specified controller.
        /// </summary>
        /// <param name="real">The controller to look up.</param>
        /// <returns>The matching item or null.</returns>
        private ControllerItem LookUp(IController real)
        {
            // This is a linear scan, so each Attach costs O(n) for n attached controllers; the
            // callers hold the lock while it runs.
            foreach (ControllerItem item in this.controllerList)
            {
                // switch to next if this does not match
                if (item.RealController != real)
                {
                    continue;
                }

                return item;
            }

            return null;
        }
		#endregion

		#region - Abstract Methods -
		/// <summary>
		/// Derived types must implement this method to synchronize the controller list with the physical system.
		/// </summary>
		protected abstract void DoRefresh();
		#endregion
	}
}
