using Castle.DynamicProxy;
using Castle.MicroKernel;
using Castle.MicroKernel.ComponentActivator;

namespace DortaTor.EvalClient.Installers
{
    /// <summary>
    /// Provides a Castle intercept for any generated Client Windsor component factory.
    /// </summary>
    public sealed class ComponentFactoryInterceptor : IInterceptor
    {
        /// <summary>
        /// Intercepts a call made against a generated Client Windsor factory.
        /// Thrown exceptions are translated into more easily understood ones.
        /// </summary>
        /// <param name="invocation">The invoked Client Windsor factory method call, and its arguments.</param>
        public void Intercept(IInvocation invocation)
        {
            // Only lookup and activation failures are translated; any other exception from the
            // factory call passes through unchanged.
            try
            {
                invocation.Proceed();
            }
            catch (ComponentNotFoundException ex)
            {
                var name = ex.Name;
                var serviceTypeName = ex.Service.Name;

                // The original exception is kept as the inner exception so the container's own
                // diagnostics stay reachable.
                throw new ComponentCreationException($"Component \"{name}\" of service type {serviceTypeName} could not be found by the factory.  Check inner exception.", ex);
            }
            catch (ComponentActivatorException ex)
            {
                // Activation failures carry the component model, so the registered name and
                // implementation type come from it rather than from the invocation.
                var name = ex.ComponentModel.Name;
                var typeName = ex.ComponentModel.Implementation.FullName;

                throw new ComponentCreationException($"Component \"{name}\" of type {typeName} could not be created by the factory.  Check inner exception.", ex);
            }
        }
    }
}
