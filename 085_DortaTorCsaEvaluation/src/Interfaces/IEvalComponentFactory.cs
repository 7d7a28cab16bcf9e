using System;

namespace DortaTor.Csa.Evaluation.Interfaces
{
    /// <summary>
    /// Represents a generic factory for returning Eval components and related objects by ID.
    /// </summary>
    public interface IEvalComponentFactory : IDisposable
    {
        /// <summary>
        /// Gets an <see cref="IEvalComponent"/> by ID.
        /// </summary>
        /// <param name="componentId">The target ID of an <see cref="IEvalComponent"/> object.</param>
        /// <returns>The <see cref="IEvalComponent"/> object matching the ID, <b>null</b> if the object does not exist.</returns>
        IEvalComponent? GetById(string componentId);

        /// <summary>
        /// Attempts to get an <see cref="IEvalComponent"/> by ID.
        /// </summary>
        /// <param name="componentId">The target ID of an <see cref="IEvalComponent"/> object.</param>
        /// <param name="component">The returned <see cref="IEvalComponent"/> object matching the ID, <b>null</b> if the object does not exist.</param>
        /// <returns><b>True</b> if the <see cref="IEvalComponent"/> exists, otherwise <b>false</b>.</returns>
        bool TryGetById(string componentId, out IEvalComponent? component);

        /// <summary>
        /// Releases an <see cref="IEvalComponent"/> back into the factory.
        /// </summary>
        /// <param name="component">The target <see cref="IEvalComponent"/> to release.</param>
        void Release(IEvalComponent component);
    }
}
