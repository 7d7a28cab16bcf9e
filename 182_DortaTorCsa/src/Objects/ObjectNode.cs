namespace DortaTor.Csa.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.UI;

    /// <summary>
    /// Base class for all object nodes.
    /// </summary>
    /// <typeparam name="TParentNode">The type of the parent nodes.</typeparam>
    /// <typeparam name="TChildNode">The type of the children nodes.</typeparam>
    public abstract class ObjectNode<TParentNode, TChildNode> : IObjectNode, INotifyCollectionChanged, INavigationControlProvider, IObjectNodeNameOverride
        where TParentNode : IObjectNode
        where TChildNode : IObjectNode
    {
        /// <summary>
        /// The allows rename flag.
        /// </summary>
        private bool allowsRename;

        /// <summary>
        /// The name of this node.
        /// </summary>
        private string name;

        /// <summary>
        /// The parent of this node.
        /// </summary>
        private TParentNode parent;

        /// <summary>
        /// The display name of this node - overrides the base name.
        /// </summary>
        private string displayNameOverride;

        /// <summary>
        /// The object to sync with.
        /// </summary>
        private readonly object syncObj = new();

        /// <summary>
        /// The tree synchronization object.
        /// </summary>
        private static readonly object TreeSync = new();

        /// <summary>
        /// The list of children of this node.
        /// </summary>
        private readonly List<IObjectNode> children = new();

        /// <summary>
        /// The default navigation button value.
        /// </summary>
        private bool showDefaultNavigationButton = true;

        /// <summary>
        /// Gets the modifiable navigation control for this node.
        /// </summary>
        protected NavigationControl ModifiableNavigationControl { get; } = new NavigationControl();

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectNode{TParentNode, TChildNode}"/> class.
        /// </summary>
        protected ObjectNode()
        {
        }

        /// <summary>
        /// Raised when the name of this node changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<String>> NameChanged;

        /// <summary>
        /// Raised when the parent of this node changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<IObjectNode>> ParentChanged;

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raised when the default navigation button value for this node changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> ShowDefaultNavigationButtonChanged;

        /// <see cref="IObjectNode.Children"/>
        public IEnumerable<TChildNode> Children => this.children.Cast<TChildNode>().AsEnumerable();

        /// <see cref="IObjectNode.Parent"/>
        [XmlIgnore]
        public TParentNode Parent
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.parent;
                }
            }

            set
            {
                lock (this.syncObj)
                {
                    // The old value is captured before assignment. ParentChanged is raised while
                    // this node's lock is held, so handlers run under it.
                    var e = new ValueChangedEventArgs<IObjectNode>(this.parent, value);
                    this.parent = value;
                    this.OnParentChanged(e);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether renaming this node is supported.
        /// </summary>
        [XmlIgnore]
        public bool AllowsRename
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.allowsRename;
                }
            }

            protected set
            {
                lock (this.syncObj)
                {
                    this.allowsRename = value;
                }
            }
        }

        /// <summary>
        /// Gets the collection of children of this node.
        /// </summary>
        IEnumerable<IObjectNode> IObjectNode.Children => this.children;

        /// <summary>
        /// Gets or sets the parent node of this node.
        /// </summary>
        IObjectNode IObjectNode.Parent
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.parent;
                }
            }

            set
            {
                lock (this.syncObj)
                {
                    var e = new ValueChangedEventArgs<IObjectNode>(this.parent, value);
                    // A value that is not a TParentNode throws InvalidCastException here, before
                    // the field changes and before any event is raised.
                    this.parent = (TParentNode)value;
                    this.OnParentChanged(e);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of this node.
        /// </summary>
        public string Name
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.name;
                }
            }

            set
            {
                lock (TreeSync)
                {
                    lock (this.syncObj)
                    {
                        // Renaming from outside depends on allowsRename. Derived classes can call
                        // SetName directly, which does not check the flag.
                        if (this.allowsRename)
                        {
                            this.SetName(value);
                        }
                        else
                        {
                            throw new InvalidOperationException("Node of given type does not support renaming!");
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public string DisplayNameOverride
        {
            get
            {
                lock (this.syncObj)
                {
                    // A null or empty override falls back to the node name, so setting an empty
                    // string restores the plain name.
                    return string.IsNullOrEmpty(this.displayNameOverride) ? this.name : this.displayNameOverride;
                }
            }

            set
            {
                lock (this.syncObj)
                {
                    this.displayNameOverride = value;
                }
            }
        }

        /// <see cref="INavigationControlProvider.NavigationControl"/>
        public INavigationControl NavigationControl => this.ModifiableNavigationControl;

        /// <see cref="IObjectNode.ShowDefaultNavigationButton"/>
        public bool ShowDefaultNavigationButton
        {
            get => this.showDefaultNavigationButton;
            
            // This setter takes no lock and raises the change event even when the value is the
            // same.
            set
            {
                var e = new ValueChangedEventArgs<Boolean>(this.showDefaultNavigationButton, value);
                this.showDefaultNavigationButton = value;
                this.OnShowDefaultNavigationButtonChanged(e);
            }
        }

        /// <see cref="IObjectNode.GetChild"/>
        public virtual TChildNode GetChild(String name)
        {
            if (!this.TryGetChild(name, out var childNode))
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Child with given name \"{0}\" not found.", name),
                    nameof(name));
            }

            return childNode;
        }

        /// <see cref="IObjectNode.TryGetChild"/>
        public virtual Boolean TryGetChild(String name, out TChildNode node)
        {
            bool retval;

            // A null name throws instead of matching a child that has no name. If several children
            // match, the first one wins.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            lock (this.syncObj)
            {
                node = (TChildNode)this
                    .children
                    .FirstOrDefault(child => name.EqualsOrdinal(child.Name));
                retval = node != null;
            }

            return retval;
        }

        /// <see cref="IObjectNode.GetChild"/>
        IObjectNode IObjectNode.GetChild(string name)
        {
            return this.GetChild(name);
        }

        /// <see cref="IObjectNode.TryGetChild"/>
        Boolean IObjectNode.TryGetChild(string name, out IObjectNode node)
        {
            // This bridges the interface signature to the typed lookup, widening the found child
            // to IObjectNode.
            var retVal = this.TryGetChild(name, out TChildNode childNode);
            node = childNode;
            return retVal;
        }

        /// <summary>
        /// Adds a child node to the children collection of this node.
        /// </summary>
        /// <param name="node">The node to add to this node's children collection.</param>
        protected virtual void AddChild(TChildNode node)
        {
            this.AddChild(node, String.Empty);
        }

        /// <summary>
        /// Adds a child node to the children collection of this node, with an optional name prefix.
        /// </summary>
        /// <param name="node">The node to add to this node's children collection.</param>
        /// <param name="prefix">The prefix to add to the name of the node.</param>
        /// <exception cref="ArgumentNullException">If the given node object is a null reference.</exception>
        protected virtual void AddChild(TChildNode node, String prefix)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node", "Calling object node can't be null");
            }

            // Locks are always taken in this order: the static TreeSync shared by every node,
            // then a node's lock, so structural changes anywhere in the tree are serialized.
            lock (TreeSync)
            {
                lock (this.syncObj)
                {
                    if (!String.IsNullOrEmpty(prefix))
                    {
                        // Generate the name
                        node.Name = node.GenerateUniqueName(this, prefix);
                        this.DoAddChild(node);
                        // Parent is set only after insertion, so ParentChanged handlers already
                        // find the node among the children.
                        node.Parent = this;
                    }
                    else if (!String.IsNullOrEmpty(node.Name))
                    {
                        // A name that is already taken throws ArgumentException. A node with a
                        // null or empty name and no prefix throws ArgumentNullException below.
                        if (!this.TryGetChild(node.Name, out _))
                        {
                            this.DoAddChild(node);
                            node.Parent = this;
                        }
                        else
                        {
                            throw new ArgumentException("The given node's name is already used in the Children collection.", "node");
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("node", "The given node does not have a valid name and can't be added.");
                    }

                    // The Add event is raised after Parent is set and while both locks are held,
                    // so subscribers such as ObjectNodeDescendants run inside the locks.
                    var e = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                        System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                        node);

                    if (this.CollectionChanged != null)
                    {
                        this.CollectionChanged(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Raised when the name of this node changes.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected virtual void OnNameChanged(ValueChangedEventArgs<string> e)
        {
            e.Raise(this, ref this.NameChanged);
        }

        /// <summary>
        /// Raised when the parent object of this node changes.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected virtual void OnParentChanged(ValueChangedEventArgs<IObjectNode> e)
        {
            e.Raise(this, ref this.ParentChanged);
        }

        /// <summary>
        /// Raised when the default navigation button value for this node changes.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected virtual void OnShowDefaultNavigationButtonChanged(ValueChangedEventArgs<Boolean> e)
        {
            e.Raise(this, ref this.ShowDefaultNavigationButtonChanged);
        }

        /// <summary>
        /// Removes a child node from the children collection of this node.
        /// </summary>
        /// <param name="node">The node to remove from this node's children collection.</param>
        /// <exception cref="ArgumentNullException">If the given node object is a null reference.</exception>
        protected virtual void RemoveChild(TChildNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node", "Child object node to remove can't be null");
            }

            lock (TreeSync)
            {
                lock (this.syncObj)
                {
                    this.children.Remove(node);
                    // Parent is cleared before the Remove event. The removed node keeps its own
                    // children, so listeners can still walk its subtree.
                    node.Parent = null;
                    var e = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        node);

                    if (this.CollectionChanged != null)
                    {
                        this.CollectionChanged(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the name of the node.
        /// </summary>
        /// <param name="name">The name to set.</param>
        protected void SetName(string name)
        {
            // Null is rejected, but an empty string is accepted.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name), "Name for the node can't be set to null!");
            }

            lock (TreeSync)
            {
                // Setting the same name again does nothing and raises no event. A node with no
                // name yet always takes the new one.
                if (!(this.name?.EqualsOrdinal(name, false) ?? false))
                {
                    // Uniqueness is checked only among the current parent's other children. A node
                    // without a parent can take any name.
                    if (this.Parent != null)
                    {
                        foreach (var curName in this.Parent.Children.Where(c => c != this).Select(c => c.Name))
                        {
                            if (name.EqualsOrdinal(curName, true))
                            {
                                throw new ArgumentException($"Name \"{name}\" already used in this node parent's children collection.", nameof(name));
                            }
                        }
                    }

                    // The args hold the old name, so the event reports both the old and the new
                    // name.
                    var e = new ValueChangedEventArgs<String>(this.name, name);
                    this.name = name;
                    this.OnNameChanged(e);
                }
            }
        }

        /// <summary>
        /// Add a <see cref="IObjectNode"/> to the children collection
        /// If the <see cref="IObjectNode"/> is a <see cref="IWeightedObjectNode"/> the 
        /// <see cref="IObjectNode"/> is added at the correct position <see cref="IWeightedObjectNode.Weight"/>
        /// </summary>
        /// <param name="node">the added <see cref="IObjectNode"/></param>
        private void DoAddChild(TChildNode node)
        {
            // If the node is a IWeightedObjectNode use the weight to determine the
            // position the node is added to the collection
            if (node is IWeightedObjectNode weightedNode && weightedNode.Weight >= 0)
            {
                // The node goes before the first weighted child with a strictly greater weight,
                // and unweighted children are skipped. For example, weights [1,3,3,5] with a new 3
                // gives [1,3,3,3,5]. A negative weight, or no heavier child, appends the node at
                // the end.
                var index = this.children
                    .FindIndex(child => child is IWeightedObjectNode weightedChild && weightedChild.Weight > weightedNode.Weight);
                if (index != -1)
                {
                    this.children.Insert(index, node);
                    return;
                }
            }

            this.children.Add(node);
        }
    }
}
