namespace DortaTor.Csa.UI.Management
{
    using System;

    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Management.Interfaces;

    /// <summary>
    /// The <see cref="IWorkView"/> proxy object that allows
    /// the content view to be dynamically swapped. The proxy
    /// implements the known interfaces and forwards to the
    /// appropriate type.
    /// </summary>
    internal sealed class WorkViewProxy : IWorkView, ITabView, ICompositeObjectNodeView, IObjectNodeView, IUIElementProvider, IContextAware, IContextProvider, IDataContextAwareView, IDynamicTabView
    {
        /// <summary>
        /// The content view factory.
        /// </summary>
        private readonly IContentViewFactory contentViewFactory;

        /// <summary>
        /// The real view control
        /// </summary>
        private WorkView realView;

        /// <summary>
        /// The content view.
        /// </summary>
        private object contentView;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkViewProxy"/> class.
        /// </summary>
        /// <param name="objectNode">
        /// The object node.
        /// </param>
        /// <param name="contentViewFactory">
        /// The content view factory.
        /// </param>
        internal WorkViewProxy(IObjectNode objectNode, IContentViewFactory contentViewFactory)
        {
            // No view exists until Open. Until then, members that read the content return null or
            // false.
            this.ObjectNode = objectNode;
            this.contentViewFactory = contentViewFactory;
        }

        #region Implementation of IDynamicTabView

        /// <summary>
        /// The header changed event.
        /// </summary>
        public event EventHandler<EventArgs<string>> HeaderChanged;

        #endregion

        /// <summary>
        /// The context changed.
        /// </summary>
        public event EventHandler<EventArgs> ContextChanged;

        #region IWorkView members

        /// <summary>
        /// The header of the work view.
        /// </summary>
        public string Header => this.GetHeaderText();

        /// <summary>
        /// Gets the unique identifier for this view.
        /// </summary>
        public string ViewId => this.ObjectNode != null ? this.ObjectNode.GetPath() : "Needs component";

        /// <summary>
        /// Gets the DataContext object
        /// </summary>
        public object DataContext => this.realView?.ContentDataContext;

        #endregion IWorkView members

        #region IObjectNodeView members

        /// <summary>
        /// The object node this view is displaying
        /// </summary>
        public IObjectNode ObjectNode { get; set; }

        #endregion IObjectNodeView members

        #region IUIElementProvider members

        /// <summary>
        /// The actual user interface element
        /// </summary>
        public object UIElement => this.realView;

        #endregion IUIElementProvider members

        #region IContextAware members

        #region IContextProvider members

        /// <summary>
        /// The context of the view which provides access to session/tool/comp contexts.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                // Precedence is context provider, then context-aware, then the displayed object
                // node. Before Open or after Close, this returns null.
                var contextProvider = this.contentView as IContextProvider;
                var contextAware = this.contentView as IContextAware;
                var objectNodeView = this.contentView as IObjectNodeView;
                if (contextProvider != null)
                {
                    return contextProvider.Context;
                }

                if (contextAware != null)
                {
                    return contextAware.Context;
                }

                return objectNodeView?.ObjectNode;
            }

            set
            {
                // If the content is not IContextAware, the assigned value is discarded.
                if (this.contentView is IContextAware nodeView)
                {
                    nodeView.Context = value;
                }
            }
        }
        #endregion

        #endregion IContextAware members

        #region ICompositeObjectNodeView members

        /// <summary>
        /// Determines if the object node is supported.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <returns>
        /// Flag indicating that the node is supported.
        /// </returns>
        public bool SupportsNode(IObjectNode node)
        {
            return (this.contentView as ICompositeObjectNodeView)?.SupportsNode(node) ?? false;
        }

        /// <summary>
        /// Displays the object node.
        /// </summary>
        /// <param name="node">
        /// The node to display.
        /// </param>
        public void DisplayNode(IObjectNode node)
        {
            (this.contentView as ICompositeObjectNodeView)?.DisplayNode(node);
        }

        /// <summary>
        /// Gets the object node currently being displayed.
        /// </summary>
        /// <returns>
        /// The object node or null if no node is being displayed.
        /// </returns>
        public IObjectNode GetCurrentNode()
        {
            return (this.contentView as ICompositeObjectNodeView)?.GetCurrentNode();
        }

        #endregion

        /// <summary>
        /// Opens this instance.
        /// </summary>
        public void Open()
        {
            // The factory view is created first and then wrapped. The wrapper's constructor reads
            // the content for the toolbar and context.
            this.contentView = this.contentViewFactory.GetView(this.ObjectNode);
            this.realView = new WorkView(this.contentView);

            // always ensure that the correct node is being displayed
            this.contentView.RunIfType<IWorkView>(workView => workView.Open());
            this.contentView.RunIfType<IObjectNodeView>(
                objectNodeView =>
                    {
                        // The node is assigned only when it differs, so an unchanged node is not
                        // set again.
                        if (objectNodeView.ObjectNode != this.ObjectNode)
                        {
                            objectNodeView.ObjectNode = this.ObjectNode;
                        }
                    });

            // These two subscriptions must stay paired with the removals in Close.
            this.contentView.RunIfType<IContextProvider>(provider => provider.ContextChanged += this.ProviderOnContextChanged);
            this.contentView.RunIfType<IDynamicTabView>(dt => dt.HeaderChanged += this.DynamicTabOnHeaderChanged);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Closing before Open does nothing but clear realView. The order is close,
            // unsubscribe, release to the factory, then dispose the wrapper.
            if (this.contentView != null)
            {
                this.contentView.RunIfType<IWorkView>(workView => workView.Close());
                this.contentView.RunIfType<IContextProvider>(provider => provider.ContextChanged -= this.ProviderOnContextChanged);
                this.contentView.RunIfType<IDynamicTabView>(dt => dt.HeaderChanged -= this.DynamicTabOnHeaderChanged);
                this.contentViewFactory.ReleaseView(this.contentView);
                this.realView?.Dispose();
                this.realView = null;
                this.contentView = null;
            }

            this.realView = null;
        }

        /// <summary>
        /// The get header text.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetHeaderText()
        {
            // The root node is always titled "Start", whatever the content reports.
            if (this.ObjectNode.IsRootNode())
            {
                return "Start";
            }

            var dt = this.contentView as IDynamicTabView;

            if (this.ObjectNode is IObjectNodeNameOverride on)
            {
                // A non-null header from the content wins over the name override.
                return dt?.Header ?? on.DisplayNameOverride;
            }

            return dt?.Header ?? this.ObjectNode.Name;
        }

        /// <summary>
        /// The context provider's context changed event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArgs">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void ProviderOnContextChanged(object sender, EventArgs eventArgs)
        {
            // The sender here is the content view, while HeaderChanged is raised with the proxy as
            // sender.
            EventArgs.Empty.Raise(this.contentView, ref this.ContextChanged);
        }

        /// <summary>
        /// The provider on header changed for the dynamic tab.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The arguments.
        /// </param>
        private void DynamicTabOnHeaderChanged(object sender, EventArgs<string> e)
        {
            // The argument is re-raised with the proxy as sender, so listeners see the tab view
            // they hold.
            e.Raise(this, ref this.HeaderChanged);
        }
    }
}
