namespace DortaTor.Csa.Hardware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Factories;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.Plugins.Extensions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// This class represents the aggregation of all available IControllerFinder plug-ins registered with the current
    /// instance of the ApplicationContext.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Plugins.Extensions.ExtensionPoint" />
    /// <seealso cref="IControllerFinder" />
    public sealed class AggregateFinder : ExtensionPoint, IControllerFinder
    {
        /// <summary>
        /// The HSDAC finder identifier
        /// </summary>
        private const string HsdacFinderId = "Hardware.HsdacSupport.HsdacControllerFinder";

        /// <summary>
        /// The singleton instance
        /// </summary>
        private static AggregateFinder instance;

        /// <summary>
        /// The aggregated finders
        /// </summary>
        private readonly StringKeyDictionary<IControllerFinder> finders;

        /// <summary>
        /// The factory
        /// </summary>
        private readonly IGenericFactory factory;

        /// <summary>
        /// The broker
        /// </summary>
        private readonly ITransactionBroker broker;

        /// <summary>
        /// The board repository
        /// </summary>
        private readonly IEvalComponentRepository boardRepository;

        /// <summary>
        /// The controllers
        /// </summary>
        private readonly List<IController> controllers;

        /// <summary>
        /// The dispose flag to check if the object has been disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFinder" /> class.
        /// </summary>
        public AggregateFinder()
            : base(typeof(IControllerFinder))
        {
            // Both collections exist before any finder is registered, so the parameterless path
            // used by the singleton is usable, but its factory, broker and repository stay null.
            this.finders = new StringKeyDictionary<IControllerFinder>();
            this.controllers = new List<IController>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateFinder" /> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        /// <param name="finders">The finders.</param>
        /// <param name="repo">The board repo.</param>
        /// <param name="broker">The broker.</param>
        public AggregateFinder(IGenericFactory factory, IEnumerable<IControllerFinder> finders, IEvalComponentRepository repo, ITransactionBroker broker)
            : this()
        {
            // The fields are set before the finders are registered; a finder registered here has
            // its current controllers copied into the aggregate list at once.
            this.factory = factory;
            this.broker = broker;
            this.boardRepository = repo;
            foreach (var finder in finders)
            {
                // The key is the assembly-qualified name of the unproxied type, so two finders of
                // the same concrete type collapse to one entry and the second is silently ignored.
                this.RegisterFinder(finder.GetType().StripProxyTypes().AssemblyQualifiedName, finder);
            }
        }

        /// <summary>
        /// Event notifies subscribers that a controller was attached to the system and available.
        /// </summary>
        /// <seealso cref="IControllerFinder" />
        public event EventHandler<AttachmentEventArgs> ControllerAttached;

        /// <summary>
        /// Event notifies subscribers that a controller was detached to the system and no longer
        /// available.
        /// </summary>
        /// <seealso cref="IControllerFinder" />
        public event EventHandler<AttachmentEventArgs> ControllerDetached;

        /// <summary>
        /// Gets the protocol handler broker.
        /// </summary>
        /// <value>The protocol handler broker.</value>
        public ITransactionBroker ProtocolHandlerBroker
        {
            get
            {
                return this.broker;
            }
        }

        /// <summary>
        /// Gets the BoardRepository.
        /// </summary>
        /// <value>The board repository.</value>
        public IEvalComponentRepository BoardRepository
        {
            get
            {
                return this.boardRepository;
            }
        }

        /// <summary>
        /// Gets the controller list.
        /// </summary>
        /// <value>The controller list.</value>
        public IEnumerable<IController> ControllerList
        {
            get
            {
                // A read-only view over the live list, so callers cannot add or remove controllers
                // but still see later attach and detach changes.
                return this.controllers.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the registered IControllerFinders
        /// </summary>
        /// <value>The finders.</value>
        /// <seealso cref="IControllerFinder" />
        public IEnumerable<IControllerFinder> Finders
        {
            get
            {
                return this.finders.Values;
            }
        }

        /// <summary>
        /// Gets the current instance of the <see cref="AggregateFinder" />
        /// </summary>
        /// <value>The instance.</value>
        /// <remarks>
        /// The instance is created on first access; <see cref="Reset" /> forces it to be recreated on next usage.
        /// </remarks>
        internal static AggregateFinder Instance
        {
            get
            {
                // This lazy creation is not locked, so two threads reaching it at once can each
                // build an instance.
                if (instance == null)
                {
                    instance = new AggregateFinder();
                }

                return instance;
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The Aggregate Controller Finder was already disposed.</exception>
        public void Refresh()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException("The Aggregate Controller Finder was already disposed");
            }

            var toRemove = new List<string>();

            // Finders that throw are only collected here and removed after the loop, because
            // removing from the dictionary while enumerating it would invalidate the enumerator.
            foreach (var registeredFinder in this.finders)
            {
                try
                {
                    // One failing finder does not stop the others from refreshing.
                    registeredFinder.Value?.Refresh();
                }
                catch (Exception ex)
                {
                    toRemove.Add(registeredFinder.Key);
                    TraceLogger.WriteLine("Unexpected error refreshing a ControllerFinder this was de-registered\n{0}", ex);
                }
            }

            if (toRemove.Any())
            {
                // Removal goes through the private overload, which raises Detached for every
                // controller of the failed finder and releases it through the factory.
                toRemove.ForEach(finderId => this.UnregisterFinder(finderId, true));
            }
        }

        /// <summary>
        /// Registers an IControllerFinder
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="finder">The finder.</param>
        /// <exception cref="ObjectDisposedException">The Aggregate Controller Finder was already disposed.</exception>
        /// <seealso cref="IControllerFinder" />
        public void RegisterFinder(string id, IControllerFinder finder)
        {
            // The id and finder are validated before the disposed check, so a disposed instance
            // given a null id throws the argument error first.
            id.AssertNotNullOrEmpty("id");
            finder.AssertNotNull("finder");

            if (this.disposed)
            {
                throw new ObjectDisposedException("The Aggregate Controller Finder was already disposed");
            }

            // A duplicate id is a no-op; the first finder registered under an id keeps it.
            if (!this.finders.ContainsKey(id))
            {
                this.finders[id] = finder;

                // Controllers already attached to the finder are taken over without raising
                // ControllerAttached for them; only later attachments are announced.
                this.controllers.AddRange(finder.ControllerList);

                finder.ControllerAttached += this.ReceiveFinderEvents;
                finder.ControllerDetached += this.ReceiveFinderEvents;
            }
        }

        /// <summary>
        /// Unregisters an IControllerFinder.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <exception cref="ObjectDisposedException">The Aggregate Controller Finder was already disposed.</exception>
        /// <seealso cref="IControllerFinder" />
        public void UnregisterFinder(string id)
        {
            id.AssertNotNullOrEmpty("id");

            if (this.disposed)
            {
                throw new ObjectDisposedException("The Aggregate Controller Finder was already disposed");
            }

            this.UnregisterFinder(id, true);
        }

        /// <summary>
        /// Unregisters the finders.
        /// </summary>
        public void UnregisterFinders()
        {
            // Each finder is unsubscribed and released while it is still in the dictionary, then
            // the dictionary is cleared once at the end, because removing inside the loop would
            // break the enumeration.
            if (this.finders != null)
            {
                foreach (var finder in this.finders)
                {
                    this.UnregisterFinder(finder.Key, false);
                }

                this.finders.Clear();
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose is idempotent; a second call does nothing and every public operation
            // afterwards throws ObjectDisposedException.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resets this instance and forces the singleton to be recreated on next usage.
        /// </summary>
        internal static void Reset()
        {
            // Dropping the reference does not dispose the old instance, so any finders it holds
            // stay registered with it.
            instance = null;
        }

        /// <summary>
        /// Processes the extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <exception cref="ObjectDisposedException">The Aggregate Controller Finder was already disposed.</exception>
        protected override void DoProcess(Extension extension)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException("The Aggregate Controller Finder was already disposed");
            }

            try
            {
                // An extension already registered under the same id is not created a second time.
                if (!this.finders.ContainsKey(extension.ExtensionId))
                {
                    var finder = this.factory.GetById<IControllerFinder>(extension.ExtensionId);
                    this.RegisterFinder(extension.ExtensionId, finder);
                }
            }
            catch (Exception ex)
            {
                // A load failure is reported as an error only for the HSDAC finder; for any other
                // finder it is reported as information with no exception attached.
                if (extension.ExtensionId.EqualsIgnoreCase(HsdacFinderId))
                {
                    LoadPluginValidationProvider.AddMessage(
                        extension.ExtensionId,
                        ValidationMessageType.Error,
                        ValidationMessageCode.PluginFailedToLoad, "Error registering controller finder",
                        ex);
                }
                else
                {
                   TraceLogger.WriteLine(
                        "AggregateFinder.DoProcess error while registering {0}: {1}",
                        extension.ExtensionId,
                        ex.ToString());
                   LoadPluginValidationProvider.AddMessage(
                        extension.ExtensionId,
                        ValidationMessageType.Information,
                        ValidationMessageCode.PluginFailedToLoad, "If evaluating HSDAC plug-ins this may indicate missing software requirements otherwise this can be ignored. Check the AppTrace.log file for more details.");
                }
            }
        }

        /// <summary>
        /// Does the remove extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns><c>true</c> if removed, <c>false</c> if not removed.</returns>
        /// <exception cref="ObjectDisposedException">The Aggregate Controller Finder was already disposed.</exception>
        protected override bool DoRemoveExtension(Extension extension)
        {
            try
            {
                IControllerFinder finder;
                if (this.finders.TryGetValue(extension.ExtensionId, out finder))
                {
                    // Removal goes through the public overload, so it throws when this instance is
                    // already disposed; that exception lands in the catch below.
                    this.UnregisterFinder(extension.ExtensionId);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine(
                    "AggregateFinder.DoRemoveExtension error while removing {0}: {1}",
                    extension.ExtensionId,
                    ex.ToString());

                // A failure while removing still reports true, because the finder was found and
                // its entry may already be gone.
                return true;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// If set to <c>true</c> performs the dispose.
        /// </param>
        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !this.disposed)
                {
                    UnregisterFinders();
                }
            }
            finally
            {
                // The flag is set even if unregistering throws, so a failed dispose is never
                // retried.
                this.disposed = true;
            }
        }

        /// <summary>
        /// Receives the finder events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">
        /// The <see cref="AttachmentEventArgs" /> instance containing the event data.
        /// </param>
        private void ReceiveFinderEvents(object sender, AttachmentEventArgs args)
        {
            if (args.EventState == Hardware.Enumerations.ControllerAttachmentState.Attached)
            {
                // Attached is raised only for a controller not yet in the list, so a repeated
                // attach from a finder is not re-announced.
                if (!this.controllers.Contains(args.ControllerSource))
                {
                    this.controllers.Add(args.ControllerSource);
                    args.Raise(this, ref this.ControllerAttached);
                }
            }
            else if (args.EventState == Hardware.Enumerations.ControllerAttachmentState.Detached)
            {
                // Detached is raised even when the controller was not in the aggregate list.
                this.controllers.Remove(args.ControllerSource);
                args.Raise(this, ref this.ControllerDetached);
            }
        }

        /// <summary>
        /// Unregisters the finder.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="remove">if set to <c>true</c> to remove the finder from the dictionary.</param>
        private void UnregisterFinder(string id, bool remove)
        {
            IControllerFinder finder;
            if (!this.finders.TryGetValue(id, out finder))
            {
                return;
            }

            try
            {
                // The handlers are removed first so this finder can no longer change the aggregate
                // list while its controllers are being removed.
                finder.ControllerAttached -= this.ReceiveFinderEvents;
                finder.ControllerDetached -= this.ReceiveFinderEvents;

                foreach (var controller in finder.ControllerList)
                {
                    this.controllers.Remove(controller);
                    // Each controller of the finder is announced as detached to aggregate
                    // subscribers, whether or not it was detached in the finder itself.
                    new AttachmentEventArgs(Hardware.Enumerations.ControllerAttachmentState.Detached, controller)
                        .Raise(this, ref this.ControllerDetached);
                }
            }
            finally
            {
                // The dictionary entry is removed and the finder released even if unsubscribing or
                // raising events throws.
                if (remove)
                {
                    this.finders.Remove(id);
                }

                // The finder is handed back to the factory after its entry is gone, so it must not
                // be used again by this aggregate.
                this.factory.Release(finder);
            }
        }
    }
}
