namespace DortaTor.Csa.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// A helper class to manage the most descendent nodes of a ancestor <see cref="IObjectNode"/>
    /// This class also tracks changes to the relevant descendents also
    /// </summary>
    public class ObjectNodeDescendants : INotifyCollectionChanged, IEnumerable<IObjectNode>, IDisposable
    {
        /// <summary>
        /// The ancestor <see cref="IObjectNode"/>
        /// </summary>
        private IObjectNode ancestor;

        /// <summary>
        /// The descendants <see cref="IObjectNode"/>
        /// </summary>
        private List<IObjectNode> descendants = new List<IObjectNode>();

        /// <summary>
        /// Boolean if the helper is disposed
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNodeDescendants"/> class.
        /// </summary>
        /// <param name="ancestor">the ancestor <see cref="IObjectNode"/></param>
        public ObjectNodeDescendants(IObjectNode ancestor)
            : this(ancestor, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNodeDescendants"/> class.
        /// </summary>
        /// <param name="ancestor">the ancestor <see cref="IObjectNode"/></param>
        /// <param name="includeAncestorInSearch">flag if the ancestor should be included for the descendant search</param>
        public ObjectNodeDescendants(IObjectNode ancestor, bool includeAncestorInSearch = false)
        {
            // The list is a snapshot of every IObjectNode below the ancestor at any depth. The
            // ancestor itself is included only on request, and goes at index 0 so it is enumerated
            // first.
            this.ancestor = ancestor;
            var subNodes = this.ancestor.GetSubNodesOfType<IObjectNode>().ToList();
            if (includeAncestorInSearch)
            {
                subNodes.Insert(0, ancestor);
            }

            this.descendants.AddRange(subNodes);
            // Every tracked descendant is subscribed, not only the ancestor, so nodes added or
            // removed deeper in the tree are seen too.
            this.descendants.ForEach(d => d.CollectionChanged += this.HandleDescendantsChanged);

            // The ancestor is subscribed on its own because it is in the list only when
            // includeAncestorInSearch is true.
            if (!includeAncestorInSearch)
            {
                this.ancestor.CollectionChanged += this.HandleDescendantsChanged;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ObjectNodeDescendants"/> class.
        /// </summary>
        ~ObjectNodeDescendants()
        {
            this.Dispose(false);
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public IEnumerator<IObjectNode> GetEnumerator()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(nameof(ObjectNodeDescendants));
            }

            // The read-only wrapper keeps callers from changing the tracked list by casting the
            // enumerator's source.
            return this.descendants.AsReadOnly().GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(nameof(ObjectNodeDescendants));
            }

            return this.GetEnumerator();
        }

        /// <summary>
        /// Disposes the helper class
        /// </summary>
        /// <param name="disposing">flag if dispose the object</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing. Both the explicit and the finalizer path unhook every
            // subscription and drop the lists.
            if (!this.isDisposed)
            {
                if (this.ancestor != null)
                {
                    this.ancestor.CollectionChanged -= this.HandleDescendantsChanged;
                    this.ancestor = null;
                }

                if (this.descendants != null)
                {
                    this.descendants.ForEach(d => d.CollectionChanged -= this.HandleDescendantsChanged);
                    this.descendants = null;
                }

                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Handles the changes of the relevant descendents
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the changes</param>
        private void HandleDescendantsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(nameof(ObjectNodeDescendants));
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // An added node may already carry children, so the node and its whole subtree are
                // tracked. The Contains check keeps a node from being subscribed twice.
                e.NewItems.OfType<IObjectNode>()
                    .SelectMany(node => node.GetSubNodesOfType<IObjectNode>().Prepend(node))
                    .Where(node => !this.descendants.Contains(node))
                    .ForEach(item =>
                    {
                        this.descendants.Add(item);
                        item.CollectionChanged += this.HandleDescendantsChanged;
                    });
                // The original event args are forwarded, so listeners see only the nodes added
                // directly, not the expanded subtree.
                this.CollectionChanged?.Invoke(this, e);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The removed node keeps its own children, so its subtree can still be walked here
                // to stop tracking it.
                e.OldItems.OfType<IObjectNode>()
                    .SelectMany(node => node.GetSubNodesOfType<IObjectNode>().Prepend(node))
                    .ForEach(item =>
                    {
                        // Only nodes that were tracked get unsubscribed.
                        if (this.descendants.Remove(item))
                        {
                            item.CollectionChanged -= this.HandleDescendantsChanged;
                        }
                    });
                this.CollectionChanged?.Invoke(this, e);
            }
            else
            {
                // ObjectNode raises only Add and Remove, so Replace, Move and Reset are rejected.
                throw new NotImplementedException($"{nameof(ObjectNodeDescendants)} does not expect the {e.Action} event type");
            }
        }
    }
}
