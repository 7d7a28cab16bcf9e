using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DortaTor.Csa.Objects
{
    /// <summary>
    /// Class interface for representing an node in Object tree.
    /// </summary>
    public interface IObjectNode : INotifyCollectionChanged
    {
        /// <summary>
        /// Occurs when the name of this object has changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        /// <summary>
        /// Occurs when a parent has changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<IObjectNode>> ParentChanged;

        /// <summary>
        /// Indicates if this specific object allows the name to be changed/renamed.
        /// </summary>
        bool AllowsRename { get; }

        /// <summary>
        /// Gets the collection of children that this instance contains.
        /// </summary>
        IEnumerable<IObjectNode> Children { get; }

        /// <summary>
        /// Gets or sets the name, that references the name of this channel.  No two channels may have the same name
        /// in the same object, and each channel must be named.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the parent of this object.
        /// </summary>
        IObjectNode Parent { get; set; }

        /// <summary>
        /// Returns the child node by the specified name. 
        /// </summary>
        /// <param name="name">The name of the desired node.</param>
        /// <returns>The node.</returns>
        IObjectNode GetChild(string name);

        /// <summary>
        /// Returns the child node by the specified name.
        /// </summary>
        /// <param name="name">The name of the desired node.</param>
        /// <param name="node">The node to assign to if the child node is found.</param>
        /// <returns>True if the object node is found; otherwise false.</returns>
        bool TryGetChild(string name, out IObjectNode node);
    }
}
