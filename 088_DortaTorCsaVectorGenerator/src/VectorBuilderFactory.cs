using System;
using System.Collections.Generic;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.VectorGenerator.Interfaces;

namespace DortaTor.Csa.VectorGenerator
{
    /// <summary>
    /// Factory used for creating vector builders. The factory is specialized to work for a specific vector type.
    /// </summary>
    public sealed class VectorBuilderFactory : IVectorBuilderFactory
    {
        readonly ITypeFactory<IVectorBuilder> factory;
        /// <summary>
        /// Holds the builders handed out by this factory. Release passes only these back to the
        /// type factory.
        /// </summary>
        readonly List<IVectorBuilder> vectors = new List<IVectorBuilder>();
        bool disposed;

        /// <summary>
        /// Constructor.
        /// </summary>
        public VectorBuilderFactory(ITypeFactory<IVectorBuilder> factory)
        {
            ExceptionHelpers.AssertParameterNotNull(factory, nameof(factory));
            this.factory = factory;
        }

        /// <summary>
        /// Implements <see cref="IDisposable.Dispose"/> of <see cref="IDisposable"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the vector associated with the vectorId.
        /// </summary>
        public IVectorBuilder GetById(string vectorId)
        {
            try
            {
                var vector = factory.GetById(vectorId);
                // Every successful lookup is added, even for an instance already held, and Release
                // removes one entry per call.
                vectors.Add(vector);
                return vector;
            }
            catch (Exception ex) when (!ex.RequiresThrow())
            {
                // Errors not marked as requiring a throw are logged and reported as null instead
                // of an exception.
                TraceLogger.WriteLine(string.Format("Error getting vector {0} from the factory:{1}{2}", vectorId, Environment.NewLine, ex));
                return null;
            }
        }

        /// <summary>
        /// Tries to retrieve the vector associated with the vectorId. Returns true for success.
        /// </summary>
        public bool TryGetById(string vectorId, out IVectorBuilder vector)
        {
            vector = GetById(vectorId);
            return vector != null;
        }

        /// <summary>
        /// Releases the vector builder.
        /// </summary>
        public void Release(IVectorBuilder vector)
        {
            // Builders not obtained here, or already released, are ignored.
            if (vectors.Contains(vector))
            {
                factory.Release(vector);
                vectors.Remove(vector);
            }
        }

        void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (!disposed)
                    {
                        // Only the tracking list is cleared. The builders are neither released to
                        // the type factory nor disposed.
                        vectors.Clear();
                    }
                }
            }
            finally
            {
                // Set in finally, so the instance counts as disposed even if clearing throws.
                disposed = true;
            }
        }
    }
}
