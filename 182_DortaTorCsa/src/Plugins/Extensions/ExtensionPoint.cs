using System;
using System.Collections.Generic;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Plugins.Extensions
{
    /// <summary>
    /// Abstract modification point.
    /// </summary>
    /// <remarks>Inherit this class for a specific extension type.</remarks>
    public abstract class ExtensionPoint
    {
        /// <summary>
        /// Gets the service for this extension point.
        /// </summary>
        /// <remarks>The service indicates which which extensions should use this extension point.</remarks>
        public Type Service { get { return service; } }

        /// <summary>
        /// Process individual extension
        /// </summary>
        /// <remarks>Use this method to pass and process extensions specific to the extension point (i.e. adhering the interface specified by the service).</remarks>
        protected abstract void DoProcess(Extension extension);

        /// <summary>
        /// Remove an extension
        /// </summary>
        /// <remarks>Use this method to remove individual extensions specific to the extension point (i.e. adhering the interface specified by the service).</remarks>
        protected abstract bool DoRemoveExtension(Extension extension);

        private StringKeyDictionary<Extension> extensions = new StringKeyDictionary<Extension>();
        private Type service;

        /// <summary>
        /// Creates a new extension point.
        /// </summary>
        /// <param name="service">The type for ths extension point.</param>
        protected ExtensionPoint(Type service)
        {
            this.service = service;
        }

        /// <summary>
        /// All the extensions for this extension point
        /// </summary>
        public IEnumerable<Extension> Extensions
        {
            get { return extensions.Values; }
        }

        /// <summary>
        /// Processes an extension
        /// </summary>
        /// <param name="extension">The extension to process</param>
        public void Process(Extension extension)
        {
            extension.AssertNotNull(nameof(extension));

            // Plug-ins load in parallel: one extension at a time is checked, processed and added.
            lock (extensions)
            {
                Extension existingExtension;
                // The first extension with a given ID is kept. Later duplicates are logged and
                // skipped, and DoProcess is never called for them.
                if (extensions.TryGetValue(extension.ExtensionId, out existingExtension))
                {
                    TraceLogger.WriteLine("Extension Load Error: Duplicate extension will not be added for extension with ID " +
                        extension.ExtensionId + " loaded from " + extension.LoadedFromPath + "!" +
                        " An extension with this ID already exists and was loaded from " + existingExtension.LoadedFromPath + ".");
                    return;
                }

                // The extension is recorded only after DoProcess succeeds, so one that throws can be
                // offered again.
                DoProcess(extension);
                extensions.Add(extension.ExtensionId, extension);
            }
        }

        /// <summary>
        /// Removes the extension from the extension point
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>>True if successful, else>False</returns> 
        public bool RemoveExtension(Extension extension)
        {
            extension.AssertNotNull(nameof(extension));
            // The extension leaves the map only if the subclass reports success. A failed
            // DoRemoveExtension keeps the entry, and an unknown ID returns false without calling
            // it.
            return extensions.ContainsKey(extension.ExtensionId) && DoRemoveExtension(extension) && extensions.Remove(extension.ExtensionId);
        }

        protected bool TryGetExtension(string extensionId, out Extension extension)
        {
            return extensions.TryGetValue(extensionId, out extension);
        }
    }
}
