namespace DortaTor.Csa.UI.Transactions
{
    using System;
    using System.Linq;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Navigation.Interfaces;

    /// <summary>
    /// Closes the work area tabs that show an object node or one below it, e.g. before a subsystem is removed.
    /// </summary>
    public class CloseContextTabsTransaction : Transaction
    {
        private readonly IDockingAdapter dockingAdapter;
        private readonly INavigationResolver navigationResolver;

        public CloseContextTabsTransaction(IDockingAdapter dockingAdapter, INavigationResolver navigationResolver)
        {
            dockingAdapter.AssertNotNull(nameof(dockingAdapter));
            navigationResolver.AssertNotNull(nameof(navigationResolver));
            this.dockingAdapter = dockingAdapter;
            this.navigationResolver = navigationResolver;
        }

        /// <summary>
        /// Gets or sets the node whose tabs are closed.
        /// </summary>
        public IObjectNode Context { get; set; }

        protected override void DoInvoke()
        {
            this.Context.AssertNotNull(nameof(this.Context));
            var contextPath = this.Context.GetPath();
            var views = this.dockingAdapter.WorkspaceTabs.Select(t => t.View).Where(view =>
            {
                var node = this.navigationResolver.Resolve(view);
                return node != null && (node == this.Context || node.GetPath().StartsWith(contextPath + ".", StringComparison.Ordinal));
            }).ToList();
            views.ForEach(this.dockingAdapter.RemoveWorkspaceTab);
        }
    }
}
