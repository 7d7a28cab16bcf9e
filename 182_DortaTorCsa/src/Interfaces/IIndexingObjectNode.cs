using DortaTor.Csa.Objects;
using System.Collections.Specialized;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// An interface for a container type that has an indexer.
    /// </summary>
    public interface IIndexingObjectNode : IObjectNode, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets a child node by position.
        /// </summary>
        IObjectNode this[int index]
        {
            get;
        }
    }
}
