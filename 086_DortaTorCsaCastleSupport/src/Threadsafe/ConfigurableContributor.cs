/*
 * Adjusts Castle Windsor component models for types that implement an interface derived from
 * IConfigurable. Each such derived interface is added as a service. Public types also get
 * SafeConfigurableInterceptor, with ConfigurableSelector choosing per method which interceptors
 * run. Non-public types get a validation error instead.
 */
using System;
using System.Linq;
using Castle.Core;
using Castle.DynamicProxy;
using Castle.MicroKernel;
using Castle.MicroKernel.ModelBuilder;
using Castle.MicroKernel.Proxy;
using DortaTor.Csa.Config;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.CastleSupport.Threadsafe
{
    /// <summary>
    /// Inspects IConfigurable Object. (aim to ensure singleton objects are thread safe).
    /// </summary>
    internal class ConfigurableContributor : IContributeComponentModelConstruction
    {
        /// <summary>
        /// Check whether object is configurable and add services
        /// </summary>
        /// <param name="kernel">Windsor kernel.</param>
        /// <param name="model">Component model.</param>
        public void ProcessModel(IKernel kernel, ComponentModel model)
        {
            Type type = model.Implementation;
            // Abstract and sealed classes fall through unchanged, while interface implementations
            // are processed.
            if (type.IsInterface || (type.IsClass && !type.IsAbstract && !type.IsSealed))
            {
                Type[] interfaces = type.GetInterfaces();
                if (interfaces.Any(svc => typeof(IConfigurable).IsAssignableFrom(svc)))
                {
                    // seems configurable, we'll interfere...
                    foreach (Type service in interfaces)
                    {
                        // IConfigurable itself is skipped, so only derived interfaces become
                        // services; a type implementing IFoo : IConfigurable gains IFoo.
                        if (typeof(IConfigurable).IsAssignableFrom(service) && typeof(IConfigurable) != service)
                        {
                            model.AddService(service);
                        }
                    }

                    if (!type.IsVisible)
                    {
                        // Can't proxy non-public types. Log error.
                        string failedMsg = $"The type {type.FullName} implements IConfigurable, DeviceSequenceTransaction or ProtocolHandler but is not marked as public and cannot be proxied!";
                        LoadPluginValidationProvider.AddMessage(model.Name, ValidationMessageType.Error, ValidationMessageCode.InvalidDeveloperDefinition, failedMsg);
                        // The services added above remain, but without the interceptor these calls
                        // are not synchronized.
                        return;
                    }

                    model.Interceptors.Add(InterceptorReference.ForType<SafeConfigurableInterceptor>());
                    // Passing true creates proxy options on the model when none exist yet, so the
                    // selector can always be set.
                    ProxyOptions options = ProxyOptionsUtil.ObtainProxyOptions(model, true);
                    options.Selector = new ComponentReference<ConfigurableSelector>(typeof(ConfigurableSelector));
                }
            }
        }
    }
}
