using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Plugins.Extensions.Serialization;
using DortaTor.Csa.Utilities;

namespace DortaTor.Csa.Plugins.Extensions
{
    /// <summary>
    /// Template class used for managing extensions.
    /// </summary>
    public abstract class ExtensionPointManager
    {
        private Dictionary<System.Type, ExtensionPoint> extensionPoints = new Dictionary<Type, ExtensionPoint>();

        /// <summary>
        /// Loads extensions from the argument plugin.
        /// </summary>
        protected abstract IEnumerable<Extension> DoLoadExtensions(IPlugin plugin);

        /// <summary>
        /// Attempts to unload extensions from the argument plugin.
        /// </summary>
        protected abstract bool DoUnloadExtensions(IPlugin plugin);

        /// <summary>
        /// Creates a new extension point manager.
        /// </summary>
        protected ExtensionPointManager()
            : this(Enumerable.Empty<ExtensionPoint>())
        {
        }

        protected ExtensionPointManager(IEnumerable<ExtensionPoint> extensionPoints)
        {
            // A service type that appears more than once keeps the first extension point. Later
            // ones are ignored.
            foreach (var ep in extensionPoints)
            {
                if (!this.extensionPoints.ContainsKey(ep.Service))
                {
                    this.extensionPoints.Add(ep.Service, ep);
                }
            }
        }

        /// <summary>
        /// All extension points
        /// </summary>
        /// <remarks>
        /// Returns all the extension points having been registered with the manager.
        /// </remarks>
        public IEnumerable<ExtensionPoint> ExtensionPoints
        {
            get { return extensionPoints.Values; }
        }

        /// <summary>
        /// Loads extensions for a specific plugin.
        /// </summary>
        /// <param name="plugin">The source of the extension.</param>
        public IEnumerable<Extension> LoadExtensions(IPlugin plugin)
        {
            plugin.AssertNotNull(nameof(plugin));

            using ( new DisposableStopwatch( "Loaded Extensions", $"Plug-in {plugin.PluginId}, Version {plugin.SemanticPackageVersion}", true ) )
            {
                // The extensions are listed before processing, so the list returned is the same
                // one that was processed.
                List<Extension> loadExtensions = DoLoadExtensions( plugin ).ToList( );
                foreach ( Extension ex in loadExtensions )
                    ProcessExtension( ex );
                return loadExtensions;
            }
        }

        /// <summary>
        /// Attempts to unload extensions for a specific plugin.
        /// </summary>
        /// <param name="plugin">The plugin from which to unload the extensions.</param>
        public bool TryUnloadExtensions(IPlugin plugin)
        {
            return DoUnloadExtensions(plugin);
        }

        /// <summary>
        /// Takes an extension and runs it throught the extension processor
        /// of the relevant ExtensionPoints of the service.
        /// </summary>
        /// <param name="extension">The extension to process</param>
        private void ProcessExtension( Extension extension )
        {
            try
            {
                ExtensionPoint ep;
                // An extension whose service has no registered point is left unprocessed and
                // raises no error. A null Service makes TryGetValue throw, which the catch turns
                // into LoadFailed.
                if (extensionPoints.TryGetValue(extension.Service, out ep))
                    ep.Process(extension);
            }
            catch
            {
                // The extension is marked LoadFailed before the exception is rethrown to the
                // caller.
                extension.ExtensionPresence = ExtensionPresence.LoadFailed;
                throw;
            }
        }
    }
}
