using DortaTor.Csa.Evaluation;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.VectorGenerator.Interfaces
{
    /// <summary>
    /// This interface represents a repository of vector builders
    /// </summary>
    public interface IVectorRepository
    {
        /// <summary>
        /// Occurs when the vector collection changes
        /// </summary>
        event EventHandler VectorCollectionChanged;

        /// <summary>
        /// Gets the generator's collection of info about the available vector builders in the
        /// registry
        /// </summary>
        IEnumerable<IComponentInfo> VectorInfoCollection { get; }

        /// <summary>
        /// Gets the vectors loader by component ID.
        /// </summary>
        /// <param name="componentId">Component ID.</param>
        /// <returns>The requested loader.</returns>
        VectorLoader GetLoader(string componentId);

        /// <summary>
        /// Creates an instance of a user defined vector builder
        /// </summary>
        /// <param name="id">The id</param>
        /// <returns>An instance of a vector builder</returns>
        IVectorBuilder CreateVectorBuilder(string id);
    }
}
