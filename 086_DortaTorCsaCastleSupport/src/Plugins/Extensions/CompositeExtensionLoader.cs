using System;
using System.Collections;
using System.Collections.Generic;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.CastleSupport.Plugins.Extensions
{
    /// <summary>
    /// Provides a Resolvers.ILazyComponentLoader that will discern Extension from arbitrary loaders and provide direct lookups for resolving extensions by ID while optimizing standard lookups (Services etc...)
    /// </summary>
    public class CompositeExtensionLoader : ILazyComponentLoader
    {
        /// <summary>
        /// Extension loaders are indexed by ExtensionId. All other loaders go into the list below.
        /// </summary>
        private readonly StringKeyDictionary<ILazyComponentLoader> optimizedLoaders = new StringKeyDictionary<ILazyComponentLoader>();
        private readonly List<ILazyComponentLoader> loaders = new List<ILazyComponentLoader>();

        /// <summary>
        /// Constructor <see cref="CompositeExtensionLoader"/>
        /// </summary>
        public CompositeExtensionLoader()
        {
        }

        /// <summary>
        /// Load <see cref="IRegistration"/> for ILazyComponentLoaders that are Extensions, providing matches on ExtensionID, otherwise try each Load until a result is found.
        /// </summary>
        /// <param name="name">Key name.</param>
        /// <param name="service">Service type.</param>
        /// <param name="arguments">Dependencies.</param>
        /// <returns><see cref="IRegistration"/></returns>
        public IRegistration Load(string name, Type service, Arguments arguments)
        {
            IRegistration loaderFound = null;
            // When the name matches an extension ID, only that loader is asked. A null result is
            // not passed on to the general loaders.
            if (optimizedLoaders.TryGetValue(name, out ILazyComponentLoader extensionLoader))
            {
                loaderFound = extensionLoader.Load(name, service, arguments);
            }
            else
            {
                // General loaders are tried in the order they were added, and the first non-null
                // registration wins.
                foreach (ILazyComponentLoader loader in loaders)
                {
                    loaderFound = loader.Load(name, service, arguments);
                    if (loaderFound != null)
                    {
                        break;
                    }
                }
            }

            return loaderFound;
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

        /// <summary>
        /// Add Resolvers.ILazyComponentLoader instance, where Extensions will resolve through a stringkey indexed dictionary based on ExtensionID.
        /// </summary>
        /// <param name="loader">Resolvers.ILazyComponentLoader instance to add.</param>
        public void AddLoader(ILazyComponentLoader loader)
        {
            // On a duplicate ExtensionId the first loader is kept. The second is logged and
            // dropped, and it is not added to the general list either. Plug-ins load in parallel:
            // one loader at a time is checked and added.
            lock (optimizedLoaders)
            {
                if (loader is Extension extension)
                {
                    if (optimizedLoaders.TryGetValue(extension.ExtensionId, out ILazyComponentLoader alreadyExists))
                    {
                        TraceLogger.WriteLine($"Extension Load Error: Duplicate loader will not be added for extension with ID {extension.ExtensionId} loaded from {extension.LoadedFromPath}! An item with this ID already exists.");
                        return;
                    }
                    optimizedLoaders.Add(extension.ExtensionId, loader);
                    return;
                }
                loaders.Add(loader);
            }
        }

        /// <summary>
        /// Attempts to remove Resolvers.ILazyComponentLoader instance.  If the loader is an extension will attempt remove it from the extensionId indexed dictionary, otherwise will remove it from the non extension loaders list.
        /// </summary>
        /// <param name="loader">Resolvers.ILazyComponentLoader instance to remove.</param>
        /// <returns><see cref="bool"/></returns>
        public bool RemoveLoader(ILazyComponentLoader loader)
        {
            // Removal goes by ExtensionId, so the loader stored under that ID is removed even if
            // it is a different instance.
            if (loader is Extension extension && optimizedLoaders.ContainsKey(extension.ExtensionId))
            {
                optimizedLoaders.Remove(extension.ExtensionId);
                return true;
            }
            // Contains and Remove use the loader's Equals.
            if (loaders.Contains(loader))
            {
                loaders.Remove(loader);
                return true;
            }
            return false;
        }
    }
}
