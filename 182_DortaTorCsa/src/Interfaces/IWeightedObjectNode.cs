using DortaTor.Csa.Objects;
using System.Collections.Specialized;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// An interface for an object that has a index on when to be constructed
    /// </summary>
    public interface IWeightedObjectNode : IObjectNode, INotifyCollectionChanged
    {
        /// <summary>
        /// Position in construction order.
        /// </summary>
        int Weight { get; set; }
    }
}
