/*
 * Reads a plug-in's extension XML with its includes expanded and registers the plug-in's managed
 * assemblies and its platform-matching native assemblies with a shared assembly loader. It then
 * wraps each extension definition as a WindsorExtension and adds it to the composite loader. Each
 * plug-in's list is stored under its extensions path, so that unloading can later remove those
 * same extensions from the composite loader and from their extension points. Unloading first
 * unregisters the plug-in's assemblies and stops there if that fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Plugins.Extensions.Serialization;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Package;

namespace DortaTor.Csa.CastleSupport.Plugins.Extensions
{
    public class WindsorExtensionPointManager : ExtensionPointManager
    {
        private readonly CompositeExtensionLoader extensionLoader;
        private readonly AssemblyLoader assemblyLoader;
        private readonly PluginXmlCache xmlCache;
        private readonly IXElementInfo elementInfoProvider;

        /// <summary>
        /// Written by DoLoadExtensions and read and emptied by DoUnloadExtensions, keyed by the
        /// plug-in's ExtensionsPath.
        /// </summary>
        private readonly StringKeyDictionary<IEnumerable<WindsorExtension>> pluginExtensions =
            new StringKeyDictionary<IEnumerable<WindsorExtension>>();

        public WindsorExtensionPointManager(IEnumerable<ExtensionPoint> extensionPoints,
            CompositeExtensionLoader extensionLoader, PluginXmlCache xmlCache, IXElementInfo elementInfoProvider)
            : base(extensionPoints ?? Enumerable.Empty<ExtensionPoint>())
        {
            ValidationExtensions.AssertNotNull(extensionLoader, nameof(extensionLoader));
            ValidationExtensions.AssertNotNull(xmlCache, nameof(xmlCache));
            ValidationExtensions.AssertNotNull(elementInfoProvider, nameof(elementInfoProvider));

            this.extensionLoader = extensionLoader;
            assemblyLoader = new AssemblyLoader();
            // Every DLL in the executable folder is registered up front, with no native
            // assemblies, before any plug-in is loaded.
            assemblyLoader.RegisterAssemblies(AssemblyReference.GetReferences(Directory.GetFiles(ApplicationDataPathSettings.ExecutableFolderPath, "*.dll")), null);
            this.xmlCache = xmlCache;
            this.elementInfoProvider = elementInfoProvider;
        }

        protected override IEnumerable<Extension> DoLoadExtensions(IPlugin plugin)
        {
            var extensions = new List<WindsorExtension>();

            PluginExtensionsLoader pluginExtensionsLoader = null;
            try
            {
                // If include expansion fails, the error is recorded against the plug-in and an
                // empty list is still stored and returned.
                pluginExtensionsLoader = LoadExtensionsLoader(plugin.ExtensionsPath);
            }
            catch (XmlIncludeException e)
            {
                pluginExtensionsLoader = null;
                LoadPluginValidationProvider.AddMessage(plugin.PluginId, ValidationMessageType.Error, ValidationMessageCode.XmlIncludeError, "Include file error", e);
            }
            if (pluginExtensionsLoader != null)
            {
                // Register the native assemblies included within the plugin
                var stopWatch = Stopwatch.StartNew();
                List<string> nativeAssemblies = null;
                if (pluginExtensionsLoader.NativeExtensions != null)
                {
                    nativeAssemblies = new List<string>();
                    // Only entries for the current process bitness pass, so a 64-bit process keeps
                    // x64 entries and skips x86 ones.
                    foreach (var nativeExtensionProp in pluginExtensionsLoader.NativeExtensions.Where(e => (int) e.Platform == (Environment.Is64BitProcess ? (int) Platform.x64 : (int) Platform.x86)))
                    {
                        // Find the assembly that corresponds to this native extension
                        var nativeAssemblyPath = plugin.AssemblyPaths.Where(p => p.EndsWithOrdinal(Path.Combine(nativeExtensionProp.Platform.ToString(), nativeExtensionProp.FileName), true))
                            .FirstOrDefault(p => File.Exists(p));
                        // A missing native file is only traced, and loading continues without it.
                        if (string.IsNullOrEmpty(nativeAssemblyPath))
                            TraceLogger.WriteLine("Native assembly " + Path.GetFileNameWithoutExtension(nativeExtensionProp.FileName) + " was not found!");
                        else
                            nativeAssemblies.Add(nativeAssemblyPath);
                    }
                }
                // nativeAssemblies is still null here when the plug-in declares no native
                // extensions at all.
                assemblyLoader.RegisterAssemblies(plugin.AssemblyReferences, nativeAssemblies);
                TraceLogger.WriteLine($"Assembly registration time for plug-in {plugin.PluginId}, Version {plugin.SemanticPackageVersion} was {stopWatch.Elapsed.TotalMilliseconds:0.###}ms");

                foreach (var extensionProps in pluginExtensionsLoader.Extensions)
                {
                    // Ids are prefixed with the plug-in id unless they already start with it, so
                    // "Ext" in plug-in "P" becomes "P.Ext".
                    if (!extensionProps.Id.StartsWithOrdinal(plugin.PluginId, true))
                        extensionProps.Id = plugin.PluginId + "." + extensionProps.Id; // For backwards compatibility
                    WindsorExtension extension = new WindsorExtension(plugin, extensionProps);
                    extensions.Add(extension);
                    // Adding the extension to the composite loader is the step that lets its
                    // components be found; unloading reverses it with RemoveLoader.
                    extensionLoader.AddLoader(extension);
                }
            }

            // Stored even when empty, and it replaces any earlier entry for the same path; plug-ins
            // load in parallel.
            lock (pluginExtensions)
                pluginExtensions[plugin.ExtensionsPath] = extensions;
            return extensions.AsReadOnly();
        }

        protected override bool DoUnloadExtensions(IPlugin plugin)
        {
            // When unregistering fails, nothing else is removed, and the stored extensions stay in
            // place for a later attempt.
            if (!assemblyLoader.TryUnregisterAssemblies(plugin.AssemblyReferences))
                return false;

            var extensionsPath = plugin.ExtensionsPath;
            IEnumerable<WindsorExtension> extensions;
            if (pluginExtensions.TryGetValue(extensionsPath, out extensions))
            {
                foreach (var extension in extensions)
                {
                    extensionLoader.RemoveLoader(extension);

                    // Only the first extension point whose service the extension provides is
                    // updated.
                    var point = ExtensionPoints.FirstOrDefault(x => extension.IsService(x.Service));
                    if (point != null)
                        point.RemoveExtension(extension);
                }
                // Removing the entry lets a reload of the same path start from an empty record.
                pluginExtensions.Remove(extensionsPath);
            }
            return true;
        }

        private PluginExtensionsLoader LoadExtensionsLoader(string filePath)
        {
            var sourceXml = this.xmlCache.ReadXml(filePath);
            // Includes resolve relative to the extension file's folder; an XmlIncludeException
            // raised here is handled by DoLoadExtensions.
            var xml = sourceXml.ExpandIncludes(Path.GetDirectoryName(filePath), this.elementInfoProvider, xmlCache);
            using (var xmlReader = xml.CreateReader())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PluginExtensionsLoader));
                // A null result leaves pluginExtensionsLoader null, so the caller registers no
                // assemblies and no extensions.
                return serializer.Deserialize(xmlReader) as PluginExtensionsLoader;
            }
        }
    }
}
