namespace DortaTor.Csa.UI.Management
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Behaviors;
    using DortaTor.Csa.UI.Navigation;
    using DortaTor.Csa.UI.Transactions;

    using ArgumentNullException = System.ArgumentNullException;

    /// <summary>
    ///     Provides a context service that monitors navigation and broadcasts the changes to objects implementing
    ///     IContextConsumer.
    /// </summary>
    public sealed class ContextManager : IDisposable
    {
        #region Fields

        /// <summary>
        ///     The navigation service.
        /// </summary>
        private readonly NavigationService navigationService;

        /// <summary>
        ///     The transaction broker.
        /// </summary>
        private readonly DortaTor.Csa.Transactions.ITransactionBroker transactionBroker;

        /// <summary>
        ///     The view store.
        /// </summary>
        private readonly ViewStore viewStore;
        
        /// <summary>
        ///     The tool view store.
        /// </summary>
        private readonly ToolViewStore toolViewStore;

        /// <summary>
        ///     The static context awares.
        /// </summary>
        private readonly IEnumerable<IContextAware> contextAwares;

        /// <summary>
        ///     The current provider.
        /// </summary>
        private IContextProvider currentProvider;

        /// <summary>
        ///     A value indicating whether the instance has been disposed.
        /// </summary>
        private bool disposed;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ContextManager" /> class.
        /// </summary>
        /// <param name="navigationService">
        ///     The navigation service.
        /// </param>
        /// <param name="transactionBroker">
        ///     The transaction broker.
        /// </param>
        /// <param name="viewStore">
        ///     The view store.
        /// </param>
        /// <param name="toolViewStore">
        ///     The view store.
        /// </param>
        /// <param name="contextAwares">
        ///     The static context Awares.
        /// </param>
        public ContextManager(NavigationService navigationService, DortaTor.Csa.Transactions.ITransactionBroker transactionBroker, ViewStore viewStore, ToolViewStore toolViewStore, IEnumerable<IContextAware> contextAwares)
        {
            navigationService.AssertNotNull(nameof(navigationService));
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            viewStore.AssertNotNull(nameof(viewStore));
            toolViewStore.AssertNotNull(nameof(toolViewStore));
            contextAwares.AssertNotNull(nameof(contextAwares));

            this.navigationService = navigationService;
            this.transactionBroker = transactionBroker;
            this.viewStore = viewStore;
            this.toolViewStore = toolViewStore;
            this.contextAwares = contextAwares;

            // These are static events, so they keep this instance reachable until Dispose detaches
            // them.
            ContextNotificationBehavior.NavigateToContext += this.ContextNotificationBehaviorOnNavigateToContext;
            ContextNotificationBehavior.SetContext += this.ContextNotificationBehaviorOnSetContext;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the current context provider.
        /// </summary>
        private IContextProvider CurrentProvider
        {
            get
            {
                return this.currentProvider;
            }

            set
            {
                // The old provider is detached before the swap so it can no longer trigger
                // broadcasts.
                if (this.currentProvider != null)
                {
                    this.currentProvider.ContextChanged -= this.CurrentProviderOnContextChanged;
                }

                this.currentProvider = value;
                if (value != null)
                {
                    this.currentProvider.ContextChanged += this.CurrentProviderOnContextChanged;
                }

                // Broadcasts on every assignment, even when the same provider is assigned again.
                this.BroadCastContext();
            }
        }

        #endregion
        #region Public Methods and Operators

        /// <summary>
        ///     Starts the context manager service.
        /// </summary>
        public void Start()
        {
            // The handler is also called once here so consumers get a context before the first
            // navigation.
            this.navigationService.Navigated += this.NavigationServiceOnNavigated;
            this.NavigationServiceOnNavigated(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Stops the context manager service.
        /// </summary>
        public void Stop()
        {
            this.navigationService.Navigated -= this.NavigationServiceOnNavigated;
        }

        /// <summary>
        /// Disposes of this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Handles the Navigated event of the NavigationService.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="eventArgs">
        ///     The event's data.
        /// </param>
        private void NavigationServiceOnNavigated(object sender, EventArgs eventArgs)
        {
            var currentItem = this.navigationService.CurrentItem;
            // A view that is not an IContextProvider leaves the provider null, and the broadcast
            // falls back to the navigation service's current object node.
            this.CurrentProvider = currentItem == null ? null : currentItem.Tab.View as IContextProvider;
        }

        /// <summary>
        ///     Handles the ContextChanged event of the CurrentProvider.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="eventArgs">
        ///     The event's data.
        /// </param>
        private void CurrentProviderOnContextChanged(object sender, EventArgs eventArgs)
        {
            this.BroadCastContext();
        }

        /// <summary>
        ///     Contexts the notification behavior on navigate to context.
        /// </summary>
        private void ContextNotificationBehaviorOnNavigateToContext(object sender, Objects.IObjectNode parentNode, string componentId)
        {
            // The component id is appended to the parent path. A parent path "A.B" with component
            // "C" gives "A.B.C".
            var path = $"{parentNode.GetPath()}.{componentId}";

            // Navigation goes through a transaction command, executed with a null parameter,
            // rather than calling the navigation service directly.
            var transaction = this.transactionBroker.Create<NavigateToPathTransaction>();
            transaction.Path = path;
            transaction.Command.Execute(null);
        }

        /// <summary>
        /// Contexts the notification behavior on set context.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="componentId">The component id.</param>
        private void ContextNotificationBehaviorOnSetContext(object sender, Objects.IObjectNode parentNode, string componentId)
        {
            var path = $"{parentNode.GetPath()}.{componentId}";
            // Only an open view whose node path matches exactly is used; with no match nothing is
            // broadcast.
            var view = this.viewStore.CurrentViews.FirstOrDefault(v => v.ObjectNode.GetPath() == path);
            if (view != null)
            {
                // The current provider is not changed, so the next navigation or ContextChanged
                // overwrites this context.
                this.BroadcastContext(view.ObjectNode);
            }
        }

        /// <summary>
        ///     Broadcasts the current context to all consumers.
        /// </summary>
        private void BroadCastContext()
        {
            if (this.CurrentProvider != null)
            {
                this.BroadcastContext(this.CurrentProvider.Context);
            }
            else
            {
                // With no provider, the context comes from the navigation service and may be null.
                this.BroadcastContext(this.navigationService.CurrentObjectNode);
            }
        }

        /// <summary>
        ///     Broadcasts the context.
        /// </summary>
        /// <param name="context">
        ///     The context.
        /// </param>
        private void BroadcastContext(Objects.IObjectNode context)
        {
            // Static awares come first, then open work views, then tool views. Distinct sets each
            // object once when it appears in more than one source.
            var consumers =
                this.contextAwares
                    .Concat(this.viewStore.CurrentViews.Select(v => v.WorkView).OfType<IContextAware>())                
                    .Concat(this.toolViewStore.ToolViewIds.Select(vId => this.toolViewStore.GetToolView(vId)).OfType<IContextAware>())
                    .Distinct();
            // Each enumeration calls GetToolView for every registered id, which creates any tool
            // view not built yet. Ids whose creation fails yield null and are dropped by OfType.
            consumers.ForEach(a => a.Context = context);
        }

        /// <summary>
        ///     Finds all objects in the logical tree downward that implement IContextAware.
        /// </summary>
        /// <param name="parent">
        ///     The parent.
        /// </param>
        /// <returns>
        ///     The collection of all <see cref="IContextAware" /> objects in the logical tree.
        /// </returns>
        private IEnumerable<IContextAware> FindContextAwareChildren(DependencyObject parent)
        {
            // Walks the visual tree depth-first, parents before their children. The walk is lazy
            // and runs only when the result is enumerated.
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var contextAware = child as IContextAware;
                if (contextAware != null)
                {
                    yield return contextAware;
                }

                if (child != null)
                {
                    foreach (var childContextAware in this.FindContextAwareChildren(child))
                    {
                        yield return childContextAware;
                    }
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            try
            {
                // A second call does nothing because the flag is set on the first.
                if (disposing && !this.disposed)
                {
                    if (this.navigationService != null)
                    {
                        this.Stop();
                    }

                    if (this.currentProvider != null)
                    {
                        this.currentProvider.ContextChanged -= this.CurrentProviderOnContextChanged;
                    }

                    ContextNotificationBehavior.NavigateToContext -= this.ContextNotificationBehaviorOnNavigateToContext;
                    ContextNotificationBehavior.SetContext -= this.ContextNotificationBehaviorOnSetContext;
                }
            }
            finally
            {
                // Runs even if an unsubscribe throws, so the instance is marked disposed in every
                // case.
                this.currentProvider = null;
                this.disposed = true;
            }
        }
        #endregion
    }
}
