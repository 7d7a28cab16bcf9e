using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.PluginFinder
{
    /// <summary>
    /// The PluginFinder class takes in an interface, and if there are classes that
    /// implement the interface, puts an object of this class into the Plugins parameter.
    /// </summary>
    /// <typeparam name="T">The Plugin Interface from which you want registered plugins to inherit.
    /// <br /> Note: The Plugins property is equal to all registered plugins that implement the given inferface
    /// found in the registered plugin repositories</typeparam>
    public class PluginFinder<T> : PluginFinderBase where T : class
    {
        private readonly HashSet<T> pluginInstances = new HashSet<T>();
        
        /// <summary>
        /// Used to constrct a new PluginFinder.
        /// </summary>
        /// <param name="dllNameTemplate">The DLL name prefix.  If the DLL name used to find the plugin starts with this prefix field,
        /// then the loader tries to create an instance and check if the interface is implemented.  Otherwise it will skip that DLL.</param>
        /// <param name="injectedParameters">Optional - The array of loosely defined parameters that will be injected into the classes that are coupled with an interface.</param>
        public PluginFinder(string dllNameTemplate, object[] injectedParameters = null) : base(dllNameTemplate, injectedParameters)
        {
            // Scans only repositories already registered; repositories added after construction
            // are not picked up by this instance.
            RegisterPlugins();
        }
        /// <summary>
        /// Gets the plugins.
        /// </summary>
        public IEnumerable<T> Plugins { get { return pluginInstances; } }

        /// <summary>
        /// Creates an instance only when the type directly lists T among its interfaces.
        /// </summary>
        protected override void RegisterPluginInstance(Type pluginType)
        {
            try
            {
                // GetInterfaces includes inherited interfaces, so a subclass of an implementing
                // class also qualifies.
                if (pluginType.GetInterfaces().Contains(typeof(T)))
                {
                    // InjectedParameters must match a public constructor's signature; null selects
                    // the parameterless constructor. Abstract types or mismatched constructors
                    // throw here.
                    T pluginInstance = (T)Activator.CreateInstance(pluginType, InjectedParameters);
                    // Swallowing failures means one faulty plugin type never stops the scan of the
                    // others.
                    pluginInstances.Add(pluginInstance);
                }
            }
            catch { }
        }
    }
}
