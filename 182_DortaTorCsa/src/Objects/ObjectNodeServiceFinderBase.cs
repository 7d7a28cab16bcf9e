namespace DortaTor.Csa.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// Base class for finding objects for specific nodes within a node structure.
    /// </summary>
    /// <typeparam name="T">The type of the services to be found.</typeparam>
    public abstract class ObjectNodeServiceFinderBase<T> : ServiceFinderBase<T>
        where T : class
    {
        /// <summary>
        /// Flag if the service finder is disposed
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// The descendants obsever
        /// </summary>
        private ObjectNodeDescendants nodeObserver;

        /// <summary>
        /// The weak reference for the service object
        /// </summary>
        private readonly WeakReference service = new(null);

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNodeServiceFinderBase{T}" /> class using a static object node.
        /// </summary>
        /// <param name="node">The node ro start in.</param>
        protected ObjectNodeServiceFinderBase(IObjectNode node)
            : this(node, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNodeServiceFinderBase{T}" /> class using a static object node.
        /// </summary>
        /// <param name="node">The node ro start in.</param>
        /// <param name="includeAncestorInSearch">flag if the ancestor should be included for the descendant search</param>
        protected ObjectNodeServiceFinderBase(IObjectNode node, bool includeAncestorInSearch)
        {
            // A null node throws before any observer is created.
            node.AssertNotNull(nameof(node));

            // The observer tracks the node's whole subtree, so adding or removing nodes anywhere
            // below it can trigger a refresh.
            this.nodeObserver = new ObjectNodeDescendants(node, includeAncestorInSearch);
            this.nodeObserver.CollectionChanged += this.HandleNodesChanged;
        }

        /// <summary>
        /// Finds and caches the services defined by the implementer.
        /// </summary>
        /// <returns>The services that are found.</returns>
        protected override IEnumerable<T> DoFindServices()
        {
            // The query is lazy. The descendants are read when the result is enumerated, not when
            // this method returns.
            return this.nodeObserver.SelectMany(o => this.GetServices(o));
        }

        /// <summary>
        /// Gets the services from a node.
        /// </summary>
        /// <param name="node">The node to get the services for.</param>
        /// <returns>The services found.</returns>
        protected virtual IEnumerable<T> GetServices(IObjectNode node)
        {
            // By default a node is its own service when it implements T. Derived classes override
            // this to return services that a node exposes in other ways.
            if (node is T service)
            {
                return new[] { service };
            }

            return Enumerable.Empty<T>();
        }

        /// <summary>
        /// Release resources held by this instance.
        /// </summary>
        /// <param name="disposing">
        /// If <c>true</c>, release both managed and unmanaged resources; otherwise,
        /// release only managed resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                // The finally block marks the finder disposed and drops the observer even if
                // disposing the observer throws. The base class is disposed on every call.
                try
                {
                    if (this.nodeObserver != null)
                    {
                        // The handler is unhooked before the observer is disposed, so no later
                        // change reaches this finder.
                        this.nodeObserver.CollectionChanged -= this.HandleNodesChanged;
                        this.nodeObserver.Dispose();
                    }
                }
                finally
                {
                    this.nodeObserver = null;
                    this.isDisposed = true;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the changes of the relevant descendents
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the changes</param>
        private void HandleNodesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            // The observer raises only Add and Remove. Either one refreshes the services, but only
            // when AutoRefresh is set.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (this.AutoRefresh)
                {
                    this.Refresh();
                }
            }
        }
    }
}
