namespace DortaTor.Csa.UI.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Navigation.Interfaces;
    using DortaTor.Csa.UI.Transactions;

    /// <summary>
    /// Tree of the object nodes under <see cref="RootNode"/>; clicking a node that has a view navigates to it.
    /// </summary>
    public class ObjectNodeTree : TreeView
    {
        private readonly INavigationResolver navigationResolver;
        private IObjectNode rootNode;
        private ObjectNodeTreeItem rootItem;

        public ObjectNodeTree(INavigationResolver navigationResolver)
        {
            navigationResolver.AssertNotNull(nameof(navigationResolver));
            this.navigationResolver = navigationResolver;
        }

        /// <summary>
        /// Gets or sets the foreground of the entry of the current node.
        /// </summary>
        public Brush ItemCurrentForegroundBrush { get; set; } = Brushes.Blue;

        /// <summary>
        /// Gets or sets the foreground of the other entries.
        /// </summary>
        public Brush ItemDefaultForegroundBrush { get; set; } = Brushes.Black;

        /// <summary>
        /// Gets or sets a value indicating whether entries are sorted by name.
        /// </summary>
        public bool Sorted { get; set; }

        /// <summary>
        /// Gets or sets the node shown as the single top entry; null shows no entry.
        /// </summary>
        public IObjectNode RootNode
        {
            get => this.rootNode;
            set
            {
                if (this.rootItem != null)
                {
                    if (this.ItemsSource == null)
                    {
                        this.Items.Remove(this.rootItem);
                    }

                    this.rootItem.Dispose();
                    this.rootItem = null;
                }

                this.rootNode = value;
                if (value != null)
                {
                    this.ItemsSource = null;
                    this.rootItem = new ObjectNodeTreeItem(this, value, this.Sorted);
                    this.Items.Add(this.rootItem);
                }
            }
        }

        /// <summary>
        /// Determines whether a node gets an entry; every node does unless a derived tree says otherwise.
        /// </summary>
        public virtual bool IncludeNode(IObjectNode node)
        {
            return node != null;
        }

        /// <summary>
        /// Gets every node entry of the tree, groups looked into.
        /// </summary>
        public IEnumerable<ObjectNodeTreeItem> GetItems()
        {
            return GetItems(this.Items.OfType<TreeViewItem>());
        }

        internal bool ItemHasSupportingView(ObjectNodeTreeItem item)
        {
            return this.navigationResolver.IsViewable(item.Node.GetPath());
        }

        internal void OnItemClicked(ObjectNodeTreeItem item)
        {
            if (item.Node == null || !this.ItemHasSupportingView(item))
            {
                return;
            }

            var transaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
            transaction.Path = item.Node.GetPath();
            transaction.Command.Execute(null);
        }

        private static IEnumerable<ObjectNodeTreeItem> GetItems(IEnumerable<TreeViewItem> items)
        {
            foreach (var item in items)
            {
                if (item is ObjectNodeTreeItem nodeItem)
                {
                    yield return nodeItem;
                }

                foreach (var child in GetItems(item.Items.OfType<TreeViewItem>()))
                {
                    yield return child;
                }
            }
        }
    }
}
