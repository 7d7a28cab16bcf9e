using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Plugins.Extensions.Serialization;
using System;
using System.Collections;

namespace DortaTor.Csa.CastleSupport.Plugins.Extensions
{
    /// <summary>
    /// Provides an extension that loads an extension within the CastleSupport <see cref="Castle.MicroKernel.IKernel">
    /// </summary>
    public sealed class WindsorExtension : Extension, ILazyComponentLoader
    {
        /// <summary>
        /// Constructor, <see cref="WindsorExtension"/>
        /// </summary>
        /// <param name="sourcePlugin"><see cref="IPlugin"/> source plugin for this extension.</param>
        /// <param name="extensionProperties"><see cref="ExtensionProperties"/> deserialized extension paroperties from plugin config.</param>
        public WindsorExtension(IPlugin sourcePlugin, ExtensionProperties extensionProperties) : base(sourcePlugin, extensionProperties)
        {
        }

        /// <summary>
        /// Load <see cref="IRegistration"/> if name and service parameters match extension specification, previously failed loads are deferred and return null.
        /// </summary>
        /// <param name="name">Key name.</param>
        /// <param name="service">Service type.</param>
        /// <param name="arguments">Dependencies.</param>
        /// <returns><see cref="IRegistration"/></returns>
        public IRegistration Load(string name, Type service, Arguments arguments)
        {
            IRegistration registration = null;
            // All three must hold. Service has to equal Service exactly, not just be assignable.
            // Any presence other than Installed returns null, which is how failed or finished
            // extensions are deferred.
            if (ExtensionId.EqualsOrdinal(name, true) && Equals(service, Service) && ExtensionPresence == ExtensionPresence.Installed)
            {
                try
                {
                    // Instantiating routine...Leave extension initialization to Component.For<>, use attribute like dependency injection for constructor instead..
                    registration = Component.For(Service)
                                            .ImplementedBy(Implementation)
                                            .Named(ExtensionId)
                                            .DependsOn(arguments)
                                            .LifeStyle.Transient;
                }
                catch
                {
                    // After a failure, later Load calls return null for this extension, but the
                    // current exception is still rethrown to the caller.
                    ExtensionPresence = ExtensionPresence.LoadFailed;
                    throw;
                }
            }
            return registration;
        }

        /// <summary>
        /// Warning: Not suppored.  Deprecated.
        /// </summary>
        /// <param name="name">Key name.</param>
        /// <param name="service">Service type.</param>
        /// <param name="arguments">Dependencies.</param>
        /// <returns><see cref="IRegistration"/></returns>
        [Obsolete("Castle no longer supports IDictionary for component registration. Use Load(string name, Type service, IDictionary arguments) instead.")]
        public IRegistration Load(string name, Type service, IDictionary arguments)
        {
            // This legacy overload always throws.
            throw new NotSupportedException("Castle no longer supports IDictionary for component registration. Use Load(string name, Type service, IDictionary arguments) instead.");
        }
    }
}
