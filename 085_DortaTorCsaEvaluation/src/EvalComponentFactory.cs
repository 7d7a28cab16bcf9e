using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Returns eval components by ID from the container's typed factory and keeps those it handed out until they
    /// are released (as VectorBuilderFactory does for vector builders).
    /// </summary>
    public sealed class EvalComponentFactory : IEvalComponentFactory
    {
        readonly ITypeFactory<IEvalComponent> factory;
        readonly List<IEvalComponent> components = new List<IEvalComponent>();
        bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvalComponentFactory"/> class.
        /// </summary>
        /// <param name="factory">The typed factory that creates the components by ID.</param>
        public EvalComponentFactory(ITypeFactory<IEvalComponent> factory)
        {
            ExceptionHelpers.AssertParameterNotNull(factory, nameof(factory));
            this.factory = factory;
        }

        /// <inheritdoc/>
        public IEvalComponent GetById(string componentId)
        {
            try
            {
                var component = factory.GetById(componentId);
                components.Add(component);
                return component;
            }
            catch (Exception ex) when (!ex.RequiresThrow())
            {
                // An unknown ID or a component that fails to build is logged and reported as null.
                TraceLogger.WriteLine(string.Format("Error getting component {0} from the factory:{1}{2}", componentId, Environment.NewLine, ex));
                return null;
            }
        }

        /// <inheritdoc/>
        public bool TryGetById(string componentId, out IEvalComponent component)
        {
            component = GetById(componentId);
            return component != null;
        }

        /// <inheritdoc/>
        public void Release(IEvalComponent component)
        {
            // Components not obtained here, or already released, are ignored.
            if (components.Contains(component))
            {
                factory.Release(component);
                components.Remove(component);
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            if (!disposed)
            {
                components.Clear();
                disposed = true;
            }
        }
    }
}
