using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Objects;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Linq;

namespace DortaTor.Csa.VectorGenerator.Interfaces
{
    /// <summary>
    /// Interface for the vector generator sytem
    /// </summary>
    public interface IVectorGeneratorSystem : IObjectNode, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the vector generator repository
        /// </summary>
        IVectorRepository Repository { get; }

        /// <summary>
        /// Gets the collection of vectors
        /// </summary>
        IEnumerable<IVectorBuilder> VectorBuilders { get; }

        /// <summary>
        /// Loads the specified vector builder, if the builder of type vectorTypeId is not found in the current <see cref="Repository"/>
        /// or the vectorNames exist, then an exception is thrown.
        /// </summary>
        /// <param name="vectorTypeId">Vector type id for loading</param>
        /// <param name="vectorName">Vector name for loading, should be unique in the session</param>
        /// <param name="savedState">The saved state of the vector</param>
        /// <returns>An IVectorBuilder</returns>
        IVectorBuilder LoadVectorBuilder(string vectorTypeId, string vectorName = "", XElement savedState = null);

        /// <summary>
        /// Sets the sepecified overrides when loading the vector builder
        /// </summary>
        /// <param name="vectorTypeId">Vector type id for loading</param>
        /// <param name="vectorName">Vector name for loading, should be unique in the session</param>
        /// <param name="vectorOverrideParameters">The collection of overrides to set</param>
        /// <param name="savedState">The saved state of the vector</param>
        /// <returns>An IVectorBuilder</returns>
        IVectorBuilder LoadOverridenVectorBuilder(string vectorTypeId, string vectorName = "", StringKeyDictionary<string> vectorOverrideParameters = null, XElement savedState = null);

        /// <summary>
        /// Copies a vector with default values.
        /// </summary>
        /// <param name="vectorName">The name of the vector to copy</param>
        /// <returns>A value that indicates whether the vector was copied with the set of default values.</returns>
        bool CopyVectorBuilder(string vectorName);

        /// <summary>
        /// Removes a vector builder.
        /// </summary>
        /// <param name="vectorName">The name of the vector builder to remove.</param>
        /// <returns>A value that indicates whether the vector was removed or not.</returns>
        bool RemoveVectorBuilder(string vectorName);

        /// <summary>
        /// Clear all the vectors
        /// </summary>
        void ClearAllVectors();

        /// <summary>
        /// Overrides a parameter set by the current vector builder parameters
        /// </summary>
        /// <param name="parameterName">The parameter name to override</param>
        /// <param name="parameterValue">The parameter value</param>
        /// <remarks>If the parameter has already been overriden, then the overriden value is updated</remarks>
        void OverrideParameter(string parameterName, string parameterValue);

        /// <summary>
        /// Applies the overriden parameter values to the vector buileders
        /// </summary>
        /// <param name="parameters">The collection of parameters overrides to apply to all vectors</param>
        void ApplyParameterOverrides(StringKeyDictionary<string> parameters = null);
    }
}
