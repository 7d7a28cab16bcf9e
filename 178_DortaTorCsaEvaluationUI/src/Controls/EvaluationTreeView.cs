/*
 * Shows the first evaluation system under the object store's root as the tree's root, or a
 * placeholder "System" entry while there is none. The constructor hooks the root's collection
 * changes, so every add or remove repeats the system lookup. It also hooks navigation, so the item
 * for the current object node is highlighted and scrolled into view. Nodes with a navigation
 * control are hidden when their view is not allowed.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Navigation.Interfaces;

namespace DortaTor.Csa.Evaluation.UI.Controls
{
    /// <summary>
    /// Tree view of the evaluation environment system object
    /// </summary>
    public sealed class EvaluationTreeView : ObjectNodeTree
    {
        public const string SystemNodeName = "System";

        private readonly ObjectStore objectStore;
        private readonly NavigationService navigationService;

        public EvaluationTreeView(INavigationResolver navigationResolver, ObjectStore objectStore, NavigationService navigationService)
            : base(navigationResolver)
        {
            // The placeholder is set before any lookup, so the tree shows one entry even when the
            // store holds no EvalSystem.
            ItemsSource = new[] { SystemNodeName };
            objectStore.AssertNotNull(nameof(objectStore));
            navigationService.AssertNotNull(nameof(navigationService));

            this.objectStore = objectStore;

            var rootNode = this.objectStore.RootNode;
            rootNode.CollectionChanged += RootNodeOnCollectionChanged;

            this.navigationService = navigationService;
            this.navigationService.Navigated += NavigationServiceOnNavigated;

            // The lookup runs once here because the CollectionChanged handler only fires on later
            // changes.
            SetRootNode(objectStore.RootNode);

            DataContext = this;

            ClipToBounds = true;
            BorderThickness = new Thickness(0);
        }

        public override bool IncludeNode(IObjectNode node)
        {
            var result = base.IncludeNode(node);

            if (node is INavigationControlProvider navigationControlProvider)
            {
                // A node passes only if both the base filter and its navigation control allow it;
                // nodes without a navigation control keep the base result.
                result = result && navigationControlProvider.NavigationControl.IsViewAllowed;
            }

            return result;
        }

        private void RootNodeOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            SetRootNode((IObjectNode)sender);
        }

        private void SetRootNode(IObjectNode root)
        {
            // Only the first EvalSystem child is used; any others are ignored.
            var system = root.Children.OfType<EvalSystem>().FirstOrDefault();

            if (system == null)
            {
                ItemsSource = new[] { SystemNodeName };
                RootNode = null;
            }
            else
            {
                // Returning early for an unchanged system avoids resetting the tree when an
                // unrelated child of the root changes.
                if (system.Equals(RootNode))
                {
                    return;
                }

                RootNode = system;

                var item = (ObjectNodeTreeItem)Items[0];
                item.Header = SystemNodeName;
            }
        }

        private void NavigationServiceOnNavigated(object sender, System.EventArgs eventArgs)
        {
            var currentNode = navigationService.CurrentObjectNode;
            if (currentNode == null)
            {
                // With no current node, the previous highlighting stays as it is.
                return;
            }

            foreach (var item in GetItems())
            {
                // Matching items get the current brush and all others are reset, so an earlier
                // highlight is cleared.
                if (item.Node.Equals(currentNode))
                {
                    item.Foreground = ItemCurrentForegroundBrush;
                    item.BringIntoView();
                }
                else
                {
                    item.Foreground = ItemDefaultForegroundBrush;
                }
            }
        }
    }
}
