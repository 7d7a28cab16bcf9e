/*
 * Keeps the toolbar's breadcrumb tree and current breadcrumb path in step with navigation and with
 * the set of open views. Breadcrumb paths start at "Start" and use backslashes, while object store
 * paths start at "Root::" and use dots, so paths are converted in both directions. Setting
 * BreadcrumbPath from the UI runs the navigate transaction. Navigation events write the field
 * directly and only raise notification, so they do not navigate again. The tree is extended when a
 * view is added, pruned when one is removed, and rebuilt from the root on any other collection
 * change.
 */
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public class NavigationToolbarViewModel : ViewModelBase
    {
        private readonly NavigationService navigationService;

        private readonly ViewStore viewStore;

        private readonly ObjectStore objectStore;

        private readonly NavigateToPathTransaction navigateToPathTransaction;
        private readonly NavigationToolbarBreadcrumbItem rootBreadcrumb;

        /// <summary>
        /// Created by the Navigation View Model.
        /// </summary>
        private NavigateToPathTransaction showStartViewTransaction;

        /// <summary>
        /// The path of the currently displayed BreadcrumbBar.
        /// </summary>
        private string breadcrumbPath;

        /// <summary>
        /// Children of this nav toolbar View Model.
        /// </summary>
        private ReadOnlyObservableCollection<NavigationToolbarBreadcrumbItem> children;

        /// <summary>
        /// Created disabled; OnUserNavigated enables it only for memory-map nodes.
        /// </summary>
        private Transaction showChipAndMemoryMapSideBySide;

        /// <summary>
        /// True to enable displaying of breadcrumb items i.e. Start -> System -> Chip.  False to just t
        /// be able to select a breadcrumb item.
        /// </summary>
        private bool enableBreadcrumbs = true;

        /// <summary>
        /// Subscribes to navigation and view-collection events, then builds the initial tree.
        /// Children wraps rootBreadcrumb.Children read-only, so later rebuilds and pruning show
        /// through without replacing the wrapper.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "RebuildBreadcrumbs results on OnPropertyChanged but that's ok")]
        public NavigationToolbarViewModel(NavigationService navigationService, ViewStore viewStore, 
            ObjectStore objectStore, NavigateToPathTransaction navigateToPathTransaction)
        {
            this.navigationService = navigationService;

            // Breadcrumb path is dependent on the Navigation Service which is set up
            // later
            this.navigationService.Navigated += (sender, args) => OnUserNavigated();  

            this.viewStore = viewStore;
            ((INotifyCollectionChanged)this.viewStore.CurrentViews).CollectionChanged += OnViewAddedRemoved;

            this.objectStore = objectStore;
            this.navigateToPathTransaction = navigateToPathTransaction;
            this.rootBreadcrumb = new NavigationToolbarBreadcrumbItem("Start", this.objectStore.RootNode.GetPath());
            this.breadcrumbPath = "Start";

            this.children = new ReadOnlyObservableCollection<NavigationToolbarBreadcrumbItem>(this.rootBreadcrumb.Children);
            RebuildBreadcrumbs();

            this.showChipAndMemoryMapSideBySide = TransactionManager.TransactionBroker.Create<Transaction>("navigate.tochipandmm");
            this.showChipAndMemoryMapSideBySide.Command.IsEnabled = false;
        }

        public bool EnableBreadcrumbs
        {
            get { return this.enableBreadcrumbs; }
        }

        public string BreadcrumbPath
        {
            get { return this.breadcrumbPath; }
            set
            {
                // Plain string inequality, so a value that differs only in case still counts as a
                // change and is converted again.
                if (this.breadcrumbPath != value)
                {
                    this.breadcrumbPath = value;

                    // "Start" in any casing maps to the root node's path; otherwise
                    // "Start\System\Chip" becomes "Root::System.Chip".
                    var path = this.breadcrumbPath.EqualsOrdinal("Start", true) ? this.objectStore.RootNode.GetPath() : this.breadcrumbPath.Replace("Start\\", "Root::").Replace('\\', '.');

                    IObjectNode node;
                    // Navigation happens only for a path that is viewable and resolves to an
                    // object; otherwise the stored path still changes but nothing is navigated.
                    if (!string.IsNullOrEmpty(path) && this.viewStore.IsViewable(path) && this.objectStore.TryGetObject(path, out node))
                    {
                        // Context must be set before Execute, because the transaction navigates to
                        // whatever node it holds.
                        this.navigateToPathTransaction.Context = node;
                        this.navigateToPathTransaction.Command.Execute(null);
                    }
                }
            }
        }

        public NavigationToolbarBreadcrumbItem Breadcrumbs
        {
            get { return this.rootBreadcrumb; }
        }
        public ReadOnlyObservableCollection<NavigationToolbarBreadcrumbItem> Children
        {
            get { return children; }
        }

        public Transaction ShowChipAndMemoryMapSideBySide
        {
            get { return this.showChipAndMemoryMapSideBySide; }
        }

        internal NavigateToPathTransaction ShowStartViewTransaction
        {
            get { return showStartViewTransaction; }
            set { showStartViewTransaction = value; }
        }

        private void OnUserNavigated()
        {
            var node = navigationService.CurrentObjectNode;
            if (node != null)
            {
                // Breadcrumb mechanism for UI is set to "Start\Root"
                // Need to update breadcrumbrt
                this.breadcrumbPath = node.GetPath().Replace("Root::", "Start\\").Replace('.', '\\').TrimEnd('\\');

                // Chip Memory map or Chip is selected
                this.showChipAndMemoryMapSideBySide.Command.IsEnabled = node.Parent != null && (node is IMemoryMap || node is IMemoryMapDevice);
            }

            // Raised even when node is null, so bindings re-read both values after every
            // navigation.
            OnPropertyChanged(nameof(EnableBreadcrumbs));
            OnPropertyChanged(nameof(BreadcrumbPath));
           
        }

        private void RebuildBreadcrumbs()
        {
            // Cleared first so every child is re-added from the current root; an empty root leaves
            // only the Start item.
            rootBreadcrumb.Children.Clear();

            if (objectStore.RootNode != null && objectStore.RootNode.HasChildren())
            {
                AddChildBreadcrumbs(rootBreadcrumb, objectStore.RootNode);
            }
        }

        private void AddChildBreadcrumbs(NavigationToolbarBreadcrumbItem parent, IObjectNode node)
        {
            foreach (var child in node.Children)
            {
                var path = child.GetPath();

                if (viewStore.IsViewable(path))
                {
                    // Children are matched by header, so a repeated pass reuses existing items and
                    // adds only what is new. This lets the view-added handler call it on the whole
                    // tree.
                    var breadcrumb = parent.Children.FirstOrDefault(c => c.Header == child.Name);
                    if (breadcrumb == null)
                    {
                        // Only the "Root::" prefix is replaced here, e.g. "Root::System.Chip" is
                        // stored as "Start\System.Chip".
                        breadcrumb = new NavigationToolbarBreadcrumbItem(child.Name, path.Replace("Root::", "Start\\"));
                        parent.Children.Add(breadcrumb);
                    }

                    AddChildBreadcrumbs(breadcrumb, child);
                }
            }
        }

        private void RemoveStaleChildBreadcrumbs(NavigationToolbarBreadcrumbItem parent)
        {
            // Iterates over a snapshot because items are removed from the collection inside the
            // loop. Descendants are checked before their parent.
            foreach (NavigationToolbarBreadcrumbItem child in parent.Children.ToArray())
            {
                RemoveStaleChildBreadcrumbs(child);

                // Inverse of the breadcrumb form: "Start\System.Chip" or "Start\System\Chip" both
                // become "Root::System.Chip".
                var path = child.Path.EqualsOrdinal("Start", true) ? this.objectStore.RootNode.GetPath() : child.Path.Replace("Start\\", "Root::").Replace('\\', '.');

                IObjectNode node;
                // An item is dropped when its object no longer exists or is no longer viewable;
                // the removal also discards its subtree.
                if(!objectStore.TryGetObject(path, out node) || !viewStore.IsViewable(path))
                {
                    parent.Children.Remove(child);
                }
            }
        }

        private void OnViewAddedRemoved(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add extends the tree, Remove prunes it, and Replace, Move and Reset rebuild it from
            // scratch.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (objectStore.RootNode != null && objectStore.RootNode.HasChildren())
                {
                    AddChildBreadcrumbs(rootBreadcrumb, objectStore.RootNode);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (objectStore.RootNode != null && rootBreadcrumb.Children.Any())
                {
                    
                    RemoveStaleChildBreadcrumbs(rootBreadcrumb);
                }
            }
            else
            {
                RebuildBreadcrumbs();
            }
        }
    }
}
