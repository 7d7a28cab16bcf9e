namespace DortaTor.Csa.UI.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Management.Interfaces;
    using DortaTor.Csa.UI.Navigation.Interfaces;

    /// <summary>
    /// Used by the UI layer to navigate back and forth across the application.
    /// </summary>
    public class NavigationService
    {
        #region Fields

        /// <summary>
        /// The current navigation item.
        /// </summary>
        private NavigationItem currentItem;

        /// <summary>
        /// The docking adapter.
        /// </summary>
        private IDockingAdapter dockingAdapter;

        /// <summary>
        /// The list of navigation items for the application session.
        /// </summary>
        private List<NavigationItem> items;

        /// <summary>
        /// The navigation resolver.
        /// </summary>
        private INavigationResolver navigationResolver;

        /// <summary>
        /// The sync object.
        /// </summary>
        private object syncObject = new object();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationService"/> class.
        /// </summary>
        /// <param name="dockingAdapter">
        /// The docking adapter.
        /// </param>
        /// <param name="navigationResolver">
        /// The navigation Resolver.
        /// </param>
        public NavigationService(IDockingAdapter dockingAdapter, INavigationResolver navigationResolver)
        {
            // Handlers are invoked in subscription order, so on TabClosed the lambda below clears
            // the current item before RemoveNavigationItem removes that tab's entry.
            this.dockingAdapter = dockingAdapter;
            this.dockingAdapter.ActiveTabChanged += this.AssignCurrentItem;
            this.dockingAdapter.TabClosed += 
                (sender, args) =>
                    {
                        // Matching is by view id, so this clears the current item only when the
                        // tab being closed is the one that was current.
                        if (this.currentItem != null && this.currentItem.Tab.View.ViewId == args.ViewId)
                        {
                            this.currentItem = null;
                            this.OnCurrentItemChanged(new EventArgs());
                        }
                    };
            // Items are added only through TabAdded, and only for tabs whose data is an
            // ITab<IWorkView>.
            this.dockingAdapter.TabAdded += this.AddNavigationItem;
            this.dockingAdapter.TabClosed += this.RemoveNavigationItem;
            this.navigationResolver = navigationResolver;
            this.items = new List<NavigationItem>();
        }

        #endregion
        #region Public Events

        /// <summary>
        /// Occurs when [current navigation item changed].
        /// </summary>
        public event EventHandler<EventArgs> CurrentItemChanged;

        /// <summary>
        /// Occurs after the <see cref="NavigationService"/> has navigated.
        /// </summary>
        public event EventHandler<EventArgs> Navigated;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the user can navigate back.
        /// </summary>
        public bool CanNavigateBack
        {
            get
            {
                // False when there is no current item, so callers need not null-check before
                // offering a back command.
                return this.currentItem != null && this.currentItem.History.BackHistory.Any();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user can navigate forward.
        /// </summary>
        public bool CanNavigateForward
        {
            get
            {
                return this.currentItem != null && this.currentItem.History.ForwardHistory.Any();
            }
        }

        /// <summary>
        /// Gets the current navigation item.
        /// </summary>
        public NavigationItem CurrentItem
        {
            get
            {
                return this.currentItem;
            }
        }

        /// <summary>
        /// Gets the object node associated with the current navigation item.
        /// </summary>
        public IObjectNode CurrentObjectNode
        {
            get
            {
                // A composite view's current node wins over its ObjectNode; a view implementing
                // neither interface gives null.
                var view = this.currentItem?.Tab?.View;
                var compositeObjectNode = (view as ICompositeObjectNodeView)?.GetCurrentNode();
                if (compositeObjectNode != null)
                {
                    return compositeObjectNode;
                }

                var objectNodeView = view as IObjectNodeView;
                return objectNodeView != null ? objectNodeView.ObjectNode : null;
            }
        }

        /// <summary>
        /// Gets the DockingAdapter.
        /// </summary>
        public IDockingAdapter DockingAdapter
        {
            get
            {
                return this.dockingAdapter;
            }
        }

        /// <summary>
        /// Gets the navigation items for the current session.
        /// </summary>
        public IEnumerable<NavigationItem> Items
        {
            get
            {
                // This is a read-only wrapper over the live list, not a copy, so it reflects later
                // adds and removals.
                return this.items.AsReadOnly();
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Used to navigate back or forward by an offset.
        /// </summary>
        /// <param name="count">
        /// The offset count.
        /// </param>
        /// <param name="direction">
        /// The direction.
        /// </param>
        /// <param name="mode">
        /// The navigation mode.
        /// </param>
        public void NavigateTo(int count, NavigationDirection direction, NavigationMode mode)
        {
            // Requires a current item; see NavigateByOffset for the accepted range of count.
            this.NavigateByOffset(count, direction, mode);
        }

        /// <summary>
        /// Navigates to the work view associated with the specified path.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="mode">
        /// The navigation mode.
        /// </param>
        public void NavigateTo(string path, NavigationMode mode)
        {
            // An unresolved path does nothing and raises no event.
            lock (this.syncObject)
            {
                var workView = this.navigationResolver.Resolve(path);
                if (workView != null)
                {
                    this.NavigateTo(workView, mode);
                }
            }
        }

        /// <summary>
        /// Navigates to the work view.
        /// </summary>
        /// <param name="workView">
        /// The work view.
        /// </param>
        /// <param name="mode">
        /// The navigation mode.
        /// </param>
        public void NavigateTo(IWorkView workView, NavigationMode mode)
        {
            if (workView != null)
            {
                // The screen and maximize flags only take effect for
                // NavigationMode.NewFloatingTab; this overload passes true for both.
                this.NavigateTo(workView, mode, true, true);
            }
        }

        /// <summary>
        /// Navigates to the work view associated with the specified path.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="mode">
        /// The navigation mode.
        /// </param>
        /// <param name="openOnSecondScreen">
        /// The open On Second Screen.
        /// </param>
        /// <param name="maximizeTab">
        /// The maximize Tab.
        /// </param>
        public void NavigateTo(string path, NavigationMode mode, bool openOnSecondScreen, bool maximizeTab)
        {
            lock (this.syncObject)
            {
                var workView = this.navigationResolver.Resolve(path);
                if (workView != null)
                {
                    this.NavigateTo(workView, mode, openOnSecondScreen, maximizeTab);
                }
            }
        }

        /// <summary>
        /// Navigates to the work view.
        /// </summary>
        /// <param name="workView">
        /// The work view.
        /// </param>
        /// <param name="mode">
        /// The navigation mode.
        /// </param>
        /// <param name="openOnSecondScreen">
        /// The open On Second Screen.
        /// </param>
        /// <param name="maximizeTab">
        /// The maximize Tab.
        /// </param>
        public void NavigateTo(IWorkView workView, NavigationMode mode, bool openOnSecondScreen, bool maximizeTab)
        {
            try
            {
                // Detached so that setting ActiveTab below does not raise CurrentItemChanged and
                // Navigated partway through; the finally block always reattaches it, even after an
                // error.
                this.dockingAdapter.ActiveTabChanged -= this.AssignCurrentItem;

                // Active tab already exists.
                var activeTab = this.dockingAdapter.WorkspaceTabs.FirstOrDefault(t => t.View == workView);
                // A view that is already open is only activated, whatever the requested mode, and
                // its history is left unchanged.
                if (activeTab != null)
                {
                    this.dockingAdapter.ActiveTab = activeTab;
                }

                // Navigate within the current tab, replacing the view.
                else if (this.currentItem != null && mode == NavigationMode.CurrentTab)
                {
                    this.dockingAdapter.ReplaceWorkView(this.currentItem.Tab, workView);
                    // History advances only when the resolver maps the view back to an object
                    // node; otherwise the view is replaced without a history entry.
                    // A move back or forward already stands at the view's path and records nothing.
                    var objectNode = this.navigationResolver.Resolve(workView);
                    if (objectNode != null && objectNode.GetPath() != this.currentItem.History.CurrentPath)
                    {
                        this.currentItem.History.Advance(objectNode.GetPath());
                    }
                }

                // Open a new tab (or a floating window with a new tab).
                else
                {
                    // Arguments are pin, float, close and hidden, so the new tab cannot be pinned,
                    // can float, can be closed, and is visible.
                    var tabConfiguration = new TabConfiguration(false, true, true, false);
                    var tabState = new TabState(TabDockPosition.Center, tabConfiguration);
                    if (mode == NavigationMode.NewFloatingTab)
                    {
                        this.dockingAdapter.AddFloatingWorkspaceTab(tabState, workView, openOnSecondScreen, maximizeTab);
                    }
                    else
                    {
                        this.dockingAdapter.AddWorkspaceTab(tabState, workView);
                    }

                    // The adapter is searched again because the new tab object is created by the
                    // adapter, not here.
                    activeTab = this.dockingAdapter.WorkspaceTabs.FirstOrDefault(t => t.View == workView);
                    this.dockingAdapter.ActiveTab = activeTab;
                }

                // Items are added only by the TabAdded handler, so this finds the new tab's item
                // only if TabAdded was raised before the adapter call returned; otherwise the
                // current item becomes null.
                this.currentItem =
                    this.items.FirstOrDefault(i => i.Tab != null && i.Tab.View != null && i.Tab.View.Equals(workView));
                this.OnNavigated(new EventArgs());
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers get no exception and Navigated is
                // not raised.
                TraceLogger.WriteLine("Navigation error: {0}", ex.Message);
                TraceLogger.WriteLine(ex.StackTrace);
            }
            finally
            {
                this.dockingAdapter.ActiveTabChanged += this.AssignCurrentItem;
            }
        }

        /// <summary>
        /// Navigates to the work view associated with the specified path in the specified dock position.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="position">
        /// The position.
        /// </param>
        public void NavigateTo(string path, TabDockPosition position)
        {
            lock (this.syncObject)
            {
                var view = this.navigationResolver.Resolve(path);
                // Detached so that changing ActiveTab below does not reassign the current item
                // midway; the finally block reattaches it, even after an error.
                this.dockingAdapter.ActiveTabChanged -= this.AssignCurrentItem;

                try
                {
                    var existingTab = this.dockingAdapter.WorkspaceTabs.FirstOrDefault(t => t.View == view);
                    if (view != null)
                    {
                        var tabConfiguration = new TabConfiguration(false, true, true, false);
                        var state = new TabState(position, tabConfiguration);
                        // An already open view is moved into the split by removing and re-adding it
                        // only for Right; for any other position it is only reactivated.
                        if (existingTab != null)
                        {
                            if (position == TabDockPosition.Right)
                            {
                                this.dockingAdapter.RemoveWorkspaceTab(view);
                                this.dockingAdapter.AddWorkspaceSplitTab(state, view);
                            }
                        }
                        else
                        {
                            if (position == TabDockPosition.Right)
                            {
                                this.dockingAdapter.AddWorkspaceSplitTab(state, view);
                            }
                            else
                            {
                                this.dockingAdapter.AddWorkspaceTab(state, view);
                            }
                        }

                        // This runs before the current item is reassigned, so the path goes into the
                        // history of the tab that was current before this call.
                        this.currentItem?.History.Advance(path);

                        existingTab = this.dockingAdapter.WorkspaceTabs.FirstOrDefault(t => t.View == view);
                        this.dockingAdapter.ActiveTab = existingTab;
                    }

                    // This still runs when the path does not resolve, so Navigated is raised even
                    // though nothing was docked.
                    this.currentItem =
                        this.items.FirstOrDefault(i => i.Tab != null && i.Tab.View != null && i.Tab.View.Equals(view));
                    this.OnNavigated(new EventArgs());
                }
                finally
                {
                    this.dockingAdapter.ActiveTabChanged += this.AssignCurrentItem;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Navigates to the work view by an offset (to be used when navigating back or forward).
        /// </summary>
        /// <param name="count">
        /// The offset count.
        /// </param>
        /// <param name="direction">
        /// The direction.
        /// </param>
        /// <param name="mode">
        /// The navigation mode.
        /// </param>
        private void NavigateByOffset(int count, NavigationDirection direction, NavigationMode mode)
        {
            // Accepted range is 0 to the history count in the chosen direction. With 3 back
            // entries, counts 0 to 3 pass and 4 throws. Requires a non-null current item.
            if ((count > this.currentItem.History.BackHistory.Count() && direction == NavigationDirection.Back)
                || (count > this.currentItem.History.ForwardHistory.Count() && direction == NavigationDirection.Forward)
                || count < 0)
            {
                throw new ArgumentOutOfRangeException("navigation history", "Parameter count is out of range.");
            }

            // History moves first so that CurrentPath names the target; NavigateTo then reopens
            // that path.
            this.currentItem.History.Advance(count, direction);
            this.NavigateTo(this.currentItem.History.CurrentPath, mode);
            // The inner NavigateTo raises Navigated after a successful navigation, so subscribers
            // can receive it twice for one offset move.
            this.OnNavigated(new EventArgs());
        }

        /// <summary>
        /// Handles the TabAdded event of the docking adapter.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void AddNavigationItem(object sender, DortaTor.Csa.EventArgs<ITab<ITabView>> e)
        {
            // Tabs that do not hold a work view, such as tool view tabs, get no navigation item.
            var tab = e.Data as ITab<IWorkView>;
            if (tab != null)
            {
                var navigationItem = new NavigationItem(tab);
                // The history starts at the object the tab was opened with.
                navigationItem.History.Advance(this.navigationResolver.Resolve(tab.View)?.GetPath() ?? string.Empty);
                this.items.Add(navigationItem);

                // A tab that is already active when it is added becomes current at once, because
                // ActiveTabChanged may have fired before its item existed.
                if (navigationItem.Tab == this.dockingAdapter.ActiveTab)
                {
                    this.currentItem = navigationItem;
                    this.OnCurrentItemChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Removes the navigation item.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void RemoveNavigationItem(object sender, TabClosedEventArgs e)
        {
            // Comparing ViewId through null-conditionals lets items with no tab or no view pass
            // without throwing.
            var navigationItem = this.items.FirstOrDefault(i => i.Tab?.View?.ViewId == e.ViewId);
            if (navigationItem != null)
            {
                this.items.Remove(navigationItem);

                // The current item follows the adapter's active tab; it is null if that tab has no
                // item.
                this.currentItem = this.items.FirstOrDefault(i => Equals(i.Tab, this.dockingAdapter.ActiveTab));
            }

            // Drops any item whose tab the adapter no longer lists, including items whose close
            // event was missed.
            this.items.Where(i => !this.dockingAdapter.WorkspaceTabs.Contains(i.Tab))
                .ToList()
                .ForEach(i => this.items.Remove(i));
        }

        /// <summary>
        /// Handles the ActiveTabChanged event of the docking adapter.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The instance containing the event data.
        /// </param>
        private void AssignCurrentItem(object sender, EventArgs e)
        {
            // When the active tab has no tracked item, the current item is kept and only Navigated
            // is raised so listeners can refresh.
            if (this.dockingAdapter.ActiveTab as ITab<IWorkView> != null)
            {
                var navigationItem = this.items.FirstOrDefault(i => i.Tab == this.dockingAdapter.ActiveTab);
                if (navigationItem != null)
                {
                    this.currentItem = navigationItem;
                    this.OnCurrentItemChanged(new EventArgs());
                    return;
                }
            }

            this.OnNavigated(e);
        }

        /// <summary>
        /// Called when current navigation item changes.
        /// </summary>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void OnCurrentItemChanged(EventArgs e)
        {
            // CurrentItemChanged is raised first, then Navigated, so every change of the current
            // item also counts as a navigation.
            e.Raise(this, ref this.CurrentItemChanged);

            this.OnNavigated(e);
        }

        /// <summary>
        /// Called after the <see cref="NavigationService"/> has navigated.
        /// </summary>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void OnNavigated(EventArgs e)
        {
            e.Raise(this, ref this.Navigated);
        }

        #endregion
    }
}
