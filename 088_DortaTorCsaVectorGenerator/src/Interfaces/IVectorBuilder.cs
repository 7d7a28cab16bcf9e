using System;
using System.Collections.Specialized;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.VectorGenerator.Interfaces
{
    /// <summary>
    /// Interface for vector builder objects.
    /// </summary>
    public interface IVectorBuilder : Evaluation.Devices.Interfaces.IParameterizedObjectNode, IObjectNode, INotifyCollectionChanged, IComponentInfoProvider, IDisposable
    {
        /// <summary>
        /// Occurs when the vector needs to be updated
        /// </summary>
        event EventHandler<EventArgs> VectorChanged;

        /// <summary>
        /// Occurs when the parameter collection changes.
        /// </summary>
        event EventHandler<NotifyCollectionChangedEventArgs> ParameterCollectionChanged;

        /// <summary>
        /// Gets the underlying vector data
        /// </summary>
        object VectorData { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to defer building the vector immediately, used
        /// for when builders are added to the environment before they are ready
        /// </summary>
        bool DeferBuild { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not this builder is able to export to CSV
        /// </summary>
        bool IsExportable { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this builder can support preview.
        /// </summary>
        bool CanPreview { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this builder can support copy.
        /// </summary>
        bool CanCopy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this builder have a vector building error
        /// </summary>
        bool HasBuildError { get; set; }

        /// <summary>
        /// Gets or sets the vector build error message if any
        /// </summary>
        string BuildErrorMessage { get; set; }

        /// <summary>
        /// Builds the vector
        /// </summary>
        void BuildVector();
    }

    /// <summary>
    /// Interface that represents a vector builder that uses an underlying,
    /// shared vector.
    /// </summary>
    public interface IVectorBuilderFactory : IDisposable
    {
        /// <summary>
        /// Gets the shared vector with the specified id.
        /// </summary>
        /// <param name="vectorId">The id of the shard vector to get.</param>
        /// <returns>The shared vector with the specified id.</returns>
        IVectorBuilder GetById(string vectorId);

        /// <summary>
        /// Tries to get the shared vector with the specified id.
        /// </summary>
        /// <param name="vectorId">The id of the shard vector to get.</param>
        /// <param name="vectorBuilder">The shared vector with the specified id.</param>
        /// <returns>a value indicating whether the vector was successfully retrieved.</returns>
        bool TryGetById(string vectorId, out IVectorBuilder vectorBuilder);

        /// <summary>
        /// Releases the specified shared vector.
        /// </summary>
        /// <param name="vectorBuilder">The shared vector to release.</param>
        void Release(IVectorBuilder vectorBuilder);
    }

    /// <summary>
    /// Interface for vector builder that build the data.
    /// </summary>
    /// <typeparam name="T">Data format.</typeparam>
    public interface IVectorBuilder<T> : IVectorBuilder
    {
        /// <summary>
        /// Gets the strongly typed vector data
        /// </summary>
        new T VectorData { get; }
    }
}
