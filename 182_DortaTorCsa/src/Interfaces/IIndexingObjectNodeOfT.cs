using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// An interface for generic container type that has an indexer.
    /// </summary>
    public interface IIndexingObjectNode<TData> : IIndexingObjectNode
    {
        /// <summary>
        /// Typed indexer that hides the untyped one from the base interface.
        /// </summary>
        new TData this[int index]
        {
            get;
        }
    }
}
