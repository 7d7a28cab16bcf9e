using System;
using Castle.DynamicProxy;
using Castle.MicroKernel;
using DortaTor.Csa.Config;
using DortaTor.Csa.Helpers;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Services;
using DortaTor.Csa.StandardServices;

namespace DortaTor.Csa.CastleSupport.Threadsafe
{
    /// <summary>
    /// Makes IConfigurable Objects thread safe.
    /// </summary>
    internal class SafeConfigurableInterceptor : IInterceptor
    {
        /// <summary>
        /// Synchronized method calls.
        /// </summary>
        /// <param name="invocation">Castle meta data.</param>
        public void Intercept(IInvocation invocation)
        {
            MethodInfoHelper methodInfo = MethodInfoHelper.Create(invocation.Method);

            ClientLock clientLock = null;
            // if this is a IPluginService check our ambient service cache first
            IPluginService service = invocation.InvocationTarget as IPluginService;
            if (service != null)
            {
                // A session is found only when the call has exactly one argument and that argument
                // is an IObjectLocator. Any other call falls back to the global lock.
                IObjectLocator locator = invocation.Arguments.Length == 1 ? invocation.Arguments[0] as IObjectLocator : null;
                IClientSession clientSession = locator?.Resolve<IClientSession>();
                clientLock = clientSession?.Lock as ClientLock;
            }

            // IConfigurable can be implemented many times - multiple versions - with the newest being highest property version.
            // We need to base our creation of a thread lock off of the highest implementation for thread safety.
            IConfigurable proxy = invocation.Proxy as IConfigurable;
            // If the proxy is not IConfigurable, component stays null and highestType stays null.
            var component = proxy?.Kernel.ResolveNamed(proxy.GetType().FullName, proxy.GetType());
            Type highestType = null;
            var type = component as IConfigurable;
            if (type != null)
            {
                var config = type.Configuration;
                highestType = component.GetType();
                // The lock key is the highest implemented version type when one is configured.
                // This lets every version of the same configurable share one lock, instead of one
                // lock per concrete type.
                if (config != null && config.HighestImplementedType != null)
                {
                    // if we have a high version it trumps all - so use that for lock creation.
                    highestType = config.HighestImplementedType;
                }
            }

            // Without a client session, calls with the same lock key are serialized across all
            // clients.
            if (clientLock == null)
            {
                // no client lock, use global lock
                object singleLock = ObjectLockStore.GetLockForObject(highestType);
                lock (singleLock)
                {
                    ClientSafeInvocation(invocation, methodInfo);
                }
            }
            else
            {
                // With a session, the session's lock takes the same type key, so serialization is
                // scoped to that client.
                clientLock.Lock(highestType, () => { ClientSafeInvocation(invocation, methodInfo); });
            }
        }

        /// <summary>
        /// Method to perform lock safe invocation.
        /// </summary>
        /// <param name="invocation">Method invoked.</param>
        /// <param name="methodInfo">Method information.</param>
        public void ClientSafeInvocation(IInvocation invocation, MethodInfoHelper methodInfo)
        {
            // Get the unwrapped object bound to this method (the target class we should invoke with)
            object ultimateTarget = invocation.InvocationTarget ?? invocation.Proxy;

            // Check for well known service invokes that we don't want the client to perform itself
            if (ultimateTarget is IConfigurable)
            {
                // For Dispose only, the proxy is swapped for the unwrapped target before
                // proceeding. Every other method proceeds unchanged.
                if (methodInfo.Name == nameof(IDisposable.Dispose))
                {
                    // ignored
                    //NOTE:plugin services are released via another flow completely
                    //NOTE: Dispose is onlly closed by finalize on finished container
                    invocation.Proxy = ultimateTarget; // don't let nspect or casle dispose on the client...
                }
            }

            // Proceed runs inside whichever lock Intercept took.
            invocation.Proceed();
        }
    }

    /// <summary>
    /// IConfigurable Object method selector.
    /// </summary>
    internal class ConfigurableSelector : IInterceptorSelector
    {
        /// <summary>
        /// Selects method enabled for Syncronized client calls.
        /// </summary>
        /// <param name="type">Object type.</param>
        /// <param name="method">Method to syncronize.</param>
        /// <param name="interceptors">Interceptors.</param>
        /// <returns>Method Interceptors.</returns>
        public IInterceptor[] SelectInterceptors(Type type, System.Reflection.MethodInfo method, IInterceptor[] interceptors)
        {
            // The first interceptor that matches decides the result for this method. The rest are
            // not examined.
            foreach (IInterceptor interceptor in interceptors)
            {
                string interceptorName = interceptor.GetType().FullName;
                if (interceptorName.StartsWith("Castle.Proxies.InterfaceProxy") || interceptorName.EqualsIgnoreCase(typeof(SafeConfigurableInterceptor).FullName))
                {
                    // typical...
                    var name = method.Name;
                    // Dispose keeps the full chain so that ClientSafeInvocation can handle it.
                    if (name == nameof(IDisposable.Dispose)) //NOTE: Dispose is not closed until the conatiner is shutdown!!!
                    {
                        // we'll allow it and deal with it
                        return interceptors;
                    }

                    // Property getters, setters and ApplyProperty get only a GhostInterceptor.
                    // SafeConfigurableInterceptor is left out, so they take no lock.
                    if (name.StartsWith("get_") || name.StartsWith("set_") || name.EqualsOrdinal(nameof(IConfigurable.ApplyProperty)))
                    {
                        // we don't want to lock on these methods or with this filter as they are the lowest common denominator of property access.
                        // so going direct to underlying object (BreakingChange fix)
                        return new[] { new GhostInterceptor() };
                    }

                    return interceptors;
                }
            }

            // Reached only when no interceptor matched above. An untrusted interceptor is kept
            // only if the type itself is IConfigurable.
            if (interceptors.Length == 0 || (interceptors.Length == 1 && interceptors[0] is UntrustedConfigurableInterceptor))
            {
                // this is an untrusted plugin, check if the implementation is IConfigurable!
                if (typeof(IConfigurable).IsAssignableFrom(type))
                {
                    // select our interceptor only
                    return new[] { new UntrustedConfigurableInterceptor() };
                }
            }

            // look sharp, we might get here for some reason??
            return new[] { new GhostInterceptor() };
        }
    }
}
