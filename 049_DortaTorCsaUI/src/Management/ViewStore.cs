/*
 * ViewStore mirrors the object store's node tree as a flat observable collection with one
 * ObjectView per node, each paired with a work view from the first supporting provider that
 * returns one. Construction walks the tree from the root, and nodes with children are subscribed
 * to CollectionChanged so that additions, removals and resets keep the collection in step, with
 * handling moved onto the WPF dispatcher thread. Navigation maps a path either to a composite view
 * that can display the node or to the node's own view, and throws when neither applies. Removing a
 * node closes its workspace tab, detaches its view and recurses into its children, and Dispose
 * removes every tracked node this way.
 */
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.UI.Management.Interfaces;
using DortaTor.Csa.UI.Navigation.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;

namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// Store that provides and manages the lifetime of views.
    /// </summary>
    public sealed class ViewStore : INavigationResolver, IDisposable
    {
        #region Private Fields

        private readonly ObjectStore objectStore;
        private readonly IEnumerable<ViewProviderBase> viewProviders;
        private readonly IDockingAdapter dockingAdapter;
        /// <summary>
        /// Holds one entry per tracked node; AddNode compares nodes by reference, so a node reached
        /// twice still gets a single entry.
        /// </summary>
        private readonly ObservableCollection<ObjectView> viewCollection;
        /// <summary>
        /// Read-only wrapper exposed as CurrentViews, so changes made to viewCollection show
        /// through it while callers cannot modify it.
        /// </summary>
        private readonly ReadOnlyObservableCollection<ObjectView> readOnlyViewCollection;

        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of <see cref="ViewStore"/>.
        /// </summary>
        /// <param name="objectStore">An object store.</param>
        /// <param name="viewProviders">The list of available view providers.</param>
        /// <param name="dockingAdapter">The docking manager, which controls workspace behavior.</param>
        public ViewStore(ObjectStore objectStore, IEnumerable<ViewProviderBase> viewProviders, IDockingAdapter dockingAdapter)
        {
            this.objectStore = objectStore;
            this.viewProviders = viewProviders;
            this.dockingAdapter = dockingAdapter;

            viewCollection = new ObservableCollection<ObjectView>();
            readOnlyViewCollection = new ReadOnlyObservableCollection<ObjectView>(viewCollection);

            // Must run after both collections exist, because AddNode adds the whole tree
            // recursively and subscribes to change events.
            AddNode(objectStore.RootNode);
        }

        #endregion

        #region Public Properties

        /// <inheritdoc/>
        public ReadOnlyObservableCollection<ObjectView> CurrentViews => readOnlyViewCollection;

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public bool IsViewable(string path)
        {
            if (objectStore.TryGetObject(path, out var node))
            {
                // An existing composite view that supports the node makes the path viewable, even
                // when the node has no view of its own.
                if (viewCollection.Select(v => v.WorkView).OfType<ICompositeObjectNodeView>().Any(v => v.SupportsNode(node)))
                {
                    return true;
                }
            }

            var view = viewCollection.FirstOrDefault(v => v.ObjectNode.GetPath() == path);
            if (view == null)
            {
                return false;
            }

            // The node's navigation control can veto viewing, either by disallowing it or by
            // reporting no view.
            if (view.ObjectNode is INavigationControlProvider navigationControlProvider)
            {
                if (!navigationControlProvider.NavigationControl.IsViewAllowed || !navigationControlProvider.NavigationControl.HasView)
                {
                    return false;
                }
            }

            // A missing work view is resolved again here, which may assign one and update HasView
            // through ResolveView.
            if (view.WorkView == null)
            {
                ResolveView(view);
            }

            return view.WorkView != null;
        }

        /// <inheritdoc/>
        public IWorkView Resolve(string path)
        {
            if (objectStore.TryGetObject(path, out var node))
            {
                // The composite view shows the node itself; the `as` cast yields null when that
                // view does not implement IWorkView.
                if (viewCollection.Select(v => v.WorkView).OfType<ICompositeObjectNodeView>().FirstOrDefault(v => v.SupportsNode(node)) is ICompositeObjectNodeView view)
                {
                    view.DisplayNode(node);
                    return view as IWorkView;
                }
            }

            // A failed path is recorded with the plugin validation provider before the exception
            // is thrown.
            if (!IsViewable(path))
            {
                var traceMessage = $"Unable to navigate to path: {path}. Check the context is set correctly.";
                LoadPluginValidationProvider.AddMessage("ViewStore.Resolve", traceMessage);

                throw new NotSupportedException(traceMessage);
            }

            var objectView = viewCollection.FirstOrDefault(v => v.ObjectNode.GetPath() == path);

            // After IsViewable succeeds, a matching entry with a resolved view is expected; the
            // null-conditional only guards the lookup.
            return objectView?.WorkView;
        }

        /// <inheritdoc/>
        public DortaTor.Csa.Objects.IObjectNode Resolve(IWorkView workView)
        {
            // Reverse lookup by reference; null when the work view is not tracked.
            var objectView = viewCollection.FirstOrDefault(v => v.WorkView == workView);
            if (objectView != null)
            {
                return objectView.ObjectNode;
            }

            return null;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private Methods

        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !disposed)
                {
                    if (viewCollection != null)
                    {
                        // Iterates over a copy because RemoveNode removes entries from
                        // viewCollection while the loop runs.
                        foreach (var objectView in viewCollection.ToList())
                        {
                            RemoveNode(objectView.ObjectNode);
                        }
                        viewCollection.Clear();
                    }
                }
            }
            finally
            {
                // Set in finally, so a failing removal still leaves the store marked disposed and
                // later calls do nothing.
                disposed = true;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Events raised on another thread are re-posted asynchronously to the dispatcher and
            // handled there, because the collection may be bound to the UI.
            if (Application.Current != null && Application.Current.Dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<object, NotifyCollectionChangedEventArgs>(OnCollectionChanged), new object[] { sender, args });
                return;
            }
            // For example, a Replace of A with B adds B's view and then removes A's, while a Move
            // lists the same node in both lists and keeps its view.
            var children = args.NewItems != null ? args.NewItems.Cast<IObjectNode>().ToList() : new List<IObjectNode>();
            children.ForEach(AddNode);
            if (args.OldItems != null)
            {
                foreach (var node in args.OldItems.Cast<IObjectNode>().Where(c => !children.Contains(c)))
                {
                    RemoveNode(node);
                }
            }
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset carries no old items, so views of nodes no longer in the tree are dropped.
                var reachable = new HashSet<IObjectNode>();
                CollectReachable(objectStore.RootNode, reachable);
                foreach (var view in viewCollection.Where(v => !reachable.Contains(v.ObjectNode)).ToList())
                {
                    RemoveNode(view.ObjectNode);
                }
            }
        }

        private static void CollectReachable(IObjectNode node, HashSet<IObjectNode> reachable)
        {
            // HashSet.Add returns false for an already visited node, which stops the recursion on
            // shared or cyclic references.
            if (node != null && reachable.Add(node) && node.Children != null)
            {
                foreach (var child in node.Children)
                {
                    CollectReachable(child, reachable);
                }
            }
        }

        private void AddNode(IObjectNode node)
        {
            if (viewCollection.All(v => v.ObjectNode != node))
            {
                // The view is resolved before it is added, so collection observers see the work
                // view already set.
                var view = new ObjectView(node);
                ResolveView(view);
                viewCollection.Add(view);
                if (node.Children != null)
                {
                    // Only nodes with a non-null Children collection are subscribed; RemoveNode
                    // unsubscribes under the same condition.
                    node.CollectionChanged += OnCollectionChanged;
                    node.Children.ToList().ForEach(AddNode);
                }
            }
        }

        private void RemoveNode(IObjectNode node)
        {
            // Unsubscribing first stops further change events for this node while it and its
            // subtree are removed.
            if (node != null && node.Children != null)
            {
                node.CollectionChanged -= OnCollectionChanged;
            }

            var view = viewCollection.FirstOrDefault(v => v.ObjectNode == node);

            if (view != null)
            {
                if (view.WorkView != null)
                {
                    // The workspace tab is closed before the entry is dropped and the view is
                    // detached from its node.
                    dockingAdapter.RemoveWorkspaceTab(view.WorkView);
                }
                viewCollection.Remove(view);
                view.WorkView.RunIfType<IObjectNodeView>(o => o.ObjectNode = null);
            }

            if (node != null && node.Children != null)
            {
                // Recursing through the node's current children removes the views of every
                // descendant as well.
                node.Children.ToList().ForEach(RemoveNode);
            }
        }

        private void ResolveView(ObjectView oview)
        {
            // Providers are tried in order; one that returns null or throws is skipped, its error
            // is logged, and the next supporting provider is asked.
            foreach (var provider in viewProviders.Where(p => p.Supports(oview.ObjectNode)))
            {
                try
                {
                    if ((oview.WorkView = provider.GetView(oview.ObjectNode)) == null)
                    {
                        continue;
                    }
                    oview.ObjectNode.RunIfType<INavigationControlProvider>(p =>
                    {
                        p.NavigationControl.HasView = true;
                    });
                    return;
                }
                catch (Exception ex)
                {
                    LoadPluginValidationProvider.AddMessage("ViewStore.ResolveView", string.Format("Unexpected error encountered while resolving a view. Error={0}", ex.Message), ex);
                }
            }

            // No provider produced a view, so HasView is set to false, which makes IsViewable
            // return false for this node.
            oview.ObjectNode.RunIfType<INavigationControlProvider>(p =>
            {
                p.NavigationControl.HasView = false;
            });
        }

        #endregion
    }
}
