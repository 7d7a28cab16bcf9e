namespace DortaTor.Csa.Hardware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Hardware.Exceptions;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Usage;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Class representing a finding and attaching implementation for all IController implementations
    /// </summary>
    public abstract class ControllerFinderBase : IControllerFinder
    {
        #region Fields

        /// <summary>
        /// The _board repository
        /// </summary>
        private readonly IEvalComponentRepository boardRepository;

        /// <summary>
        /// The _handler broker
        /// </summary>
        private readonly ITransactionBroker protocolHandlerBroker;

        /// <summary>
        /// The list of controllers attached to the system
        /// </summary>
        private readonly List<ControllerItem> controllerList = new List<ControllerItem>();

        /// <summary>
        /// The synchronize object for this finder instance locking
        /// </summary>
        private object syncObj = new object();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerFinderBase" /> class.
        /// </summary>
        /// <param name="repo">The given eval repository.</param>
        /// <param name="handlerBroker">The given protocol handler broker.</param>
        /// <exception cref="System.ArgumentNullException">Returned if provided repository is null.</exception>
        /// <exception cref="System.ArgumentNullException">Returned if provided handler broker is null.</exception>
        protected ControllerFinderBase(IEvalComponentRepository repo, ITransactionBroker handlerBroker)
        {
            // Both dependencies are checked up front so derived finders can use them without null
            // checks.
            repo.AssertParameterNotNull("repo");
            handlerBroker.AssertParameterNotNull("handlerBroker");
            this.protocolHandlerBroker = handlerBroker;
            this.boardRepository = repo;
        }

        #region Events
        /// <summary>
        /// Event notifies subscribers that a controller was attached to the system and available.
        /// </summary>
        public event EventHandler<AttachmentEventArgs> ControllerAttached;

        /// <summary>
        /// Event notifies subscribers that a controller was detached to the system and no longer available.
        /// </summary>
        public event EventHandler<AttachmentEventArgs> ControllerDetached;
        #endregion

        /// <summary>
        /// Gets the board repository.
        /// </summary>
        /// <value>
        /// The board repository.
        /// </value>
        public IEvalComponentRepository BoardRepository
        {
            get
            {
                return this.boardRepository;
            }
        }

        /// <summary>
        /// Gets the protocol handler broker.
        /// </summary>
        /// <value>
        /// The protocol handler broker.
        /// </value>
        public ITransactionBroker ProtocolHandlerBroker
        {
            get 
            {
                return this.protocolHandlerBroker;
            }
        }

        /// <summary>
        /// Gets the controller list.
        /// </summary>
        /// <value>
        ///   The controller list.
        /// </value>
        public IEnumerable<IController> ControllerList
        {
            get
            {
                // Callers see the ControllerItem wrappers, never the real controllers, so they
                // cannot use a controller without acquiring it.
                lock (this.syncObj)
                {
                    return this.controllerList.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Gets the object used for synchronization.
        /// </summary>
        /// <value>
        /// The sync object.
        /// </value>
        protected object SyncObj
        {
            get
            {
                return this.syncObj;
            }

            // A derived finder can swap the lock object, for example to share one lock between
            // finders; swapping it while another thread holds the old lock lets the two run at
            // once.
            set
            {
                this.syncObj = value;
            }
        }

        #region IControllerFinderMembers
        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // DoRefresh always runs under the finder lock, so a derived Attach or Detach inside it
            // re-enters the same monitor, which lock allows.
            lock (this.syncObj)
            {
                this.DoRefresh();
            }
        }
        #endregion

        /// <summary>
        /// Perform refresh, synchronized access to the objects, all public interactions with the objects is syncronised.
        /// </summary>
        protected abstract void DoRefresh();

        /// <summary>
        /// Attaches the specified controller to this finder.
        /// </summary>
        /// <param name="controller">The controller.</param>
        protected void Attach(IController controller)
        {
            lock (this.syncObj)
            {
                // The lookup compares against the real controller, so attaching the same device
                // twice is ignored.
                ControllerItem item = this.LookUp(controller);
                if (item != null)
                {
                    return;
                }

                item = new ControllerItem(controller);

                this.controllerList.Add(item);
                // The event is raised while the lock is held, so a handler that waits on another
                // thread using this finder can deadlock.
                this.OnControllerAttached(item);
                DiscoveredHardwareMetric.LogDiscoveredHardware(this, item);
            }
        }

        /// <summary>
        /// Detaches the specified controller from this finder.
        /// </summary>
        /// <param name="controller">The controller.</param>
        protected void Detach(IController controller)
        {
            lock (this.syncObj)
            {
                // Either the wrapper itself or the real controller it wraps is accepted.
                ControllerItem item = controller as ControllerItem ?? this.LookUp(controller);
                if (item == null)
                {
                    return;
                }

                // If the item is no longer in the list, it was detached already and is not
                // announced or disposed again.
                if (!this.controllerList.Remove(item))
                {
                    return;
                }

                this.OnControllerDetached(item);
                // The wrapper is disposed after subscribers are told, so Detached handlers can
                // still read its properties; afterwards most members throw
                // InvalidOperationException.
                item.Dispose();
            }
        }

        /// <summary>
        /// Try to find a controller based on corrisponding hardwave id.
        /// </summary>
        /// <typeparam name="T">Type of controller to lookup</typeparam>
        /// <param name="hardwareId">The hardware id.</param>
        /// <param name="controller">The found controller, or null if not found.</param>
        /// <returns>True is controller is found based on specified hardware id.</returns>
        protected bool TryLookupController<T>(string hardwareId, out T controller) where T : IController
        {
            // Asking for ControllerItem searches the wrappers; any other type searches the real
            // controllers, so the result is the unwrapped instance.
            var controllers = typeof(T) == typeof(ControllerItem) ? this.controllerList.OfType<T>() :
                this.controllerList.Select(c => c.RealController).OfType<T>();

            // The hardware id is compared case-sensitively and the first match wins when ids
            // repeat.
            controller = controllers.FirstOrDefault(c => c.HardwareId == hardwareId);

            return controller != null;
        }

        /// <summary>
        /// Tries to refresh the given controller's system information.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>True is successful.</returns>
        /// <exception cref="System.ArgumentNullException">if null controller provided.</exception>
        protected bool TryRefreshSystemInfo(IController controller)
        {
            controller.AssertNotNull("controller");
            try
            {
                // Only hardware exceptions are caught and turned into false; any other exception
                // reaches the caller.
                controller.RefreshSystemInfo();
                return true;
            }
            catch (Exception<HardwareExceptionArgs> ex)
            {
                TraceLogger.WriteLine(
                    "Error refreshing controller {0}: \r\n{1}",
                    controller.HardwareId,
                    ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Fires the ControllerAttached event.
        /// </summary>
        /// <param name="toAttach">The controller to attach.</param>
        private void OnControllerAttached(IController toAttach)
        {
            new AttachmentEventArgs(Hardware.Enumerations.ControllerAttachmentState.Attached, toAttach)
                .Raise(this, ref this.ControllerAttached);
        }

        /// <summary>
        /// Fires the ControllerDetached event.
        /// </summary>
        /// <param name="toDetach">The controller to detach.</param>
        private void OnControllerDetached(IController toDetach)
        {
            new AttachmentEventArgs(Hardware.Enumerations.ControllerAttachmentState.Detached, toDetach)
                .Raise(this, ref this.ControllerDetached);
        }

        /// <summary>
        /// Looks up the representation item if available in the controller list for the provided controller
        /// </summary>
        /// <param name="real">The given real controller to look for.</param>
        /// <returns>A ControllerItem for the matching controller registered</returns>
        private ControllerItem LookUp(IController real)
        {
            return this.controllerList.FirstOrDefault(item => item.RealController == real);
        }
    }
}
