/*
 * A tree view item that mirrors an object node: its header follows the node's name, and its child
 * items follow the node's child collection. Children whose navigation control gives a bracketed
 * tree group id are placed under nested group items, which are found by name or created. New items
 * are placed alphabetically when sorted is set, otherwise by view weight, otherwise appended. Add
 * and remove notifications pass up through parents that are ObjectNodeTreeItem and are raised by
 * the first item whose parent is not one. Dispose detaches from the node's events and tears down
 * child items and groups.
 */
namespace DortaTor.Csa.UI.Controls
{
    using DortaTor.Csa.Logging;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows;

    public class ObjectNodeTreeItem : TreeViewItem, IDisposable
    {
        private readonly ObjectNodeTree tree;
        /// <summary>
        /// The lazy capture takes the text inside each bracket pair separately, so "[A][B]" yields
        /// A and B rather than one match spanning both.
        /// </summary>
        private readonly Regex treeGroupRegex = new Regex(@"\[(.*?)\]");
        /// <summary>
        /// Passed on to every child item this item creates, so the whole subtree uses the same
        /// placement rule.
        /// </summary>
        private readonly bool sorted;
        private Objects.IObjectNode objectnode;
        private bool disposed;

        /// <summary>
        /// Child items are built at once for the node's existing children, then name and collection
        /// changes are subscribed; Dispose undoes both subscriptions.
        /// </summary>
        public ObjectNodeTreeItem(ObjectNodeTree tree, Objects.IObjectNode objectnode, bool sorted)
        {
            tree.AssertNotNull(nameof(tree));
            objectnode.AssertNotNull(nameof(objectnode));
            this.tree = tree;
            this.objectnode = objectnode;
            this.sorted = sorted;
            this.Header = this.objectnode.Name;
            this.Cursor = this.tree.ItemHasSupportingView(this) ? Cursors.Hand : Cursors.Arrow;
            // The resource key is the node's runtime type name plus "ContextMenu", so a node of
            // type Folder looks up "FolderContextMenu".
            this.ContextMenu = this.TryFindResource(objectnode.GetType().Name + nameof(ContextMenu)) as ContextMenu;
            if (this.ContextMenu == null)
            {
                // With no menu found, marking the opening as handled keeps any context menu from
                // showing for this item.
                this.ContextMenuOpening += (sender, args) => args.Handled = true;
            }

            this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            this.objectnode.Children.ForEach(this.AddChildNode);
            this.objectnode.NameChanged += this.OnNameChanged;
            this.objectnode.CollectionChanged += this.OnChildrenCollectionChanged;
        }

        public event EventHandler<EventArgs<ObjectNodeTreeItem>> ItemAdded;

        public event EventHandler<EventArgs<ObjectNodeTreeItem>> ItemRemoved;

        public Objects.IObjectNode Node => this.objectnode;

        /// <summary>
        /// Nodes the tree excludes are skipped, and so are nodes that Equals matches against an
        /// existing direct child item.
        /// </summary>
        public void AddChildNode(Objects.IObjectNode child)
        {
            child.AssertNotNull("node");
            if (!this.tree.IncludeNode(child))
            {
                return;
            }
            if (this.Items.OfType<ObjectNodeTreeItem>().Any(i => child.Equals(i.objectnode)))
            {
                return;
            }

            string treeGroupIds = (child as UI.INavigationControlProvider)?.NavigationControl?.TreeGroupId;
            if (!string.IsNullOrEmpty(treeGroupIds))
            {
                // IsMatch needs only one bracket pair anywhere in the string, so "x[A]" passes and
                // places the child under group A.
                if (!treeGroupRegex.IsMatch(treeGroupIds))
                {
                    TraceLogger.WriteLine($"TreeGroupId format incorrect. TreeGroupId must be specified within square brackets. TreeGroupId can contain multiple items to specify nested items, e.g. [Level1][Level2]");
                }
                else
                {
                    this.CreateCustomTreeGroups(treeGroupIds, child);
                }
                // Both branches return, so a child with a malformed group id is logged and not
                // shown at all.
                return;
            }

            var item = new ObjectNodeTreeItem(this.tree, child, this.sorted);
            AddItemToParentTree(this, child, item);
        }

        public void RemoveChildNode(Objects.IObjectNode child)
        {
            // Matching items are found directly and inside group items at any depth. The list
            // snapshot is needed because removing an item changes the collection being searched.
            foreach (var item in GetChildItems(this).Where(i => Object.Equals(child, i.objectnode)).ToList())
            {
                this.OnItemRemoved(item);
                (item.Parent as ItemsControl)?.Items.Remove(item);
                // Disposing the removed item in turn removes and disposes its own child items.
                item.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                this.objectnode.NameChanged -= this.OnNameChanged;
                this.objectnode.CollectionChanged -= this.OnChildrenCollectionChanged;
                this.objectnode = null;
                // The snapshot is needed because RemoveChildNode removes entries from Items while
                // this loop runs.
                this.Items.OfType<ObjectNodeTreeItem>().ToList().ForEach(x =>
                {
                    // Invoke method to verify if there are any child nodes that should be destroyed as well.
                    this.RemoveChildNode(x.objectnode);
                });
                this.Items.OfType<NodeGroupTreeItem>().ForEach(group =>
                {
                    group.Dispose();
                });
                this.disposed = true;
            }
        }

        private void OnNameChanged(object sender, ValueChangedEventArgs<string> args)
        {
            this.Header = this.objectnode.Name;
        }

        /// <summary>
        /// The event's details are ignored and the full difference is recomputed. For example, with
        /// items for A and B and children now B and C, A's item is removed and C is added.
        /// </summary>
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var childrenItems = GetChildItems(this).ToList();
            childrenItems.Where(item => !this.objectnode.Children.Contains(item.objectnode)).ForEach(item =>
            {
                // Invoke method to verify if there are any child nodes that should be destroyed as well.
                this.RemoveChildNode(item.objectnode);
            });
            this.objectnode.Children.Where(child => !childrenItems.Any(x => child.Equals(x.objectnode))).ForEach(this.AddChildNode);
        }

        /// <summary>
        /// Descends recursively through group items, including nested ones, but not into
        /// ObjectNodeTreeItem children, so only this item's own node children are yielded.
        /// </summary>
        private static IEnumerable<ObjectNodeTreeItem> GetChildItems(TreeViewItem parent)
        {
            foreach (var entry in parent.Items)
            {
                if (entry is ObjectNodeTreeItem childItem)
                {
                    yield return childItem;
                }
                else if (entry is NodeGroupTreeItem group)
                {
                    foreach (var groupedItem in GetChildItems(group))
                    {
                        yield return groupedItem;
                    }
                }
            }
        }

        /// <summary>
        /// Walks up while the parent is an ObjectNodeTreeItem, so handlers attached to the topmost
        /// such item hear about additions anywhere below it.
        /// </summary>
        private void OnItemAdded(ObjectNodeTreeItem item)
        {
            if (!(this.Parent is ObjectNodeTreeItem parent))
            {
                new EventArgs<ObjectNodeTreeItem>(item).Raise(this, ref this.ItemAdded);
            }
            else
            {
                parent.OnItemAdded(item);
            }
        }

        private void OnItemRemoved(ObjectNodeTreeItem item)
        {
            if (!(this.Parent is ObjectNodeTreeItem parent))
            {
                new EventArgs<ObjectNodeTreeItem>(item).Raise(this, ref this.ItemRemoved);
            }
            else
            {
                parent.OnItemRemoved(item);
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            // Marking the event handled stops it from bubbling to ancestor items, which would
            // otherwise each report themselves as clicked too.
            args.Handled = true;
            this.tree.OnItemClicked(this);
        }

        /// <summary>
        /// The placement rules are tried in order: alphabetical when sorted, then view weight, then
        /// append. Each successful path raises OnItemAdded for object items before returning.
        /// </summary>
        private void AddItemToParentTree(TreeViewItem parent, Objects.IObjectNode child, TreeViewItem item)
        {
            if (this.sorted)
            {
                // SkipWhile stops at the first child whose name does not sort before the new one.
                // With Alpha and Delta present, Beta stops at Delta and is inserted at Delta's
                // index. If every name sorts before it, the later rules are tried.
                var sortedChild = parent.Items.OfType<ObjectNodeTreeItem>().SkipWhile(c => c.Node.Name.CompareTo(child.Name) < 0).FirstOrDefault();
                if (sortedChild != null)
                {
                    parent.Items.Insert(parent.Items.IndexOf(sortedChild), item);
                    if (item is ObjectNodeTreeItem)
                    {
                        this.OnItemAdded((ObjectNodeTreeItem)item);
                    }
                    return;
                }
            }

            if (child is UI.INavigationControlProvider provider)
            {
                var navigation = provider.NavigationControl;
                // A negative ViewWeight, or no navigation control, skips weight ordering, and the
                // item is appended.
                if (navigation != null && navigation.ViewWeight >= 0)
                {
                    if (parent.Items.IsEmpty)
                    {
                        parent.Items.Add(item);
                        if (item is ObjectNodeTreeItem)
                        {
                            this.OnItemAdded((ObjectNodeTreeItem)item);
                        }
                        return;
                    }
                    // This takes the first child with a strictly greater weight, so a new item
                    // goes after existing items of equal weight. Children without a navigation
                    // control compare as false and are passed over.
                    var weightedChild = (from nodeItem in parent.Items.OfType<ObjectNodeTreeItem>()
                                         where (nodeItem.Node as UI.INavigationControlProvider)?.NavigationControl?.ViewWeight > navigation.ViewWeight
                                         select nodeItem).FirstOrDefault();
                    if (weightedChild != null)
                    {
                        parent.Items.Insert(parent.Items.IndexOf(weightedChild), item);
                        if (item is ObjectNodeTreeItem)
                        {
                            this.OnItemAdded((ObjectNodeTreeItem)item);
                        }
                        return;
                    }
                }
            }
            parent.Items.Add(item);
            if(item is ObjectNodeTreeItem)
            {
                this.OnItemAdded((ObjectNodeTreeItem)item);
            }
        }

        /// <summary>
        /// Each bracketed id becomes one group level. For example, "[A][B]" puts the child's item
        /// under group B inside group A, creating either group if needed.
        /// </summary>
        private void CreateCustomTreeGroups(string treeGroupIds, Objects.IObjectNode child)
        {
            var treeGroupDefinitions = this.treeGroupRegex.Matches(treeGroupIds);
            if (TryGetParentTreeGroup(treeGroupDefinitions, out var parentItem))
            {
                var uiItem = new ObjectNodeTreeItem(this.tree, child, this.sorted);
                AddItemToParentTree(parentItem, child, uiItem);
            }
            else
            {
                TraceLogger.WriteLine($"Unexpected error occurred while creating custom TreeView groups {treeGroupIds} for {child.Name}.");
            }            
        }

        private bool TryGetParentTreeGroup(MatchCollection treeGroups, out TreeViewItem parentItem)
        {
            var groupsCount = treeGroups.Count;
            parentItem = this;
            for (int i = 0; i < groupsCount; i++)
            {
                var group = treeGroups[i];
                //check if group's name specifies sort order inside of parenthesis
                var splitCustomGroupName = group.Groups[1].Value.Split('(');
                var treeGroupId = splitCustomGroupName[0];

                int currentIndex = 0;
                if (splitCustomGroupName.Length > 1)
                {
                    var indexVal = splitCustomGroupName[1];
                    var indexvalLength = indexVal.Length;
                    var indexParsed = int.TryParse(indexVal.Remove(indexvalLength - 1), out var res); 
                    currentIndex = indexParsed ? res : 0;    
                }

                //find group by group's name or create a new group
                var subDirectory = parentItem.Items.OfType<NodeGroupTreeItem>()
                                                    .FirstOrDefault(item => item.Header.ToString().EqualsOrdinal(treeGroupId));
                if (subDirectory == null)
                {
                    subDirectory = new NodeGroupTreeItem(treeGroupId, currentIndex);
                    AddGroupItemToParentTree(parentItem, subDirectory);
                }

                parentItem = subDirectory;
            }
            return parentItem != null;
        }

        /// <summary>
        /// A new group is inserted before the first group whose SortIndex is not lower. With groups
        /// 1 and 3, a new 2 goes before 3, and a new 3 also goes before the existing 3. If no group
        /// qualifies, it is appended after all items.
        /// </summary>
        private void AddGroupItemToParentTree(TreeViewItem parent, NodeGroupTreeItem item)
        {
            if (!parent.HasItems)
            {
                parent.Items.Add(item);
                return;
            }
            var followingItem = parent.Items.OfType<NodeGroupTreeItem>().SkipWhile(groupItem => groupItem.SortIndex < item.SortIndex).FirstOrDefault();
            if (followingItem == null)
            {
                parent.Items.Add(item);
            }
            else
            {
                var itemIndex = parent.Items.IndexOf(followingItem);
                parent.Items.Insert(itemIndex, item);
            }
        }
    }
}
