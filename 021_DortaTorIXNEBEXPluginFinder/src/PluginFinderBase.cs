/*
 * Scans plugin repository folders into a process-wide table of assemblies keyed by simple name,
 * then lets each finder instance load the assemblies whose name starts with its prefix and hand
 * every newly seen exported type to a subclass. The static path set and reference table are shared
 * by all finders, so AddPluginRepositories must run before a finder is built for its assemblies to
 * be visible. Paths added afterwards are not picked up by existing finders unless RegisterPlugins
 * runs again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DortaTor.IXNEBEX.PluginFinder {
    public abstract class PluginFinderBase {
        /// <summary>
        /// Static, so repositories registered once apply to every finder regardless of its plugin
        /// interface.
        /// </summary>
        private static readonly HashSet<string> PluginRepositoryPaths = new HashSet<string>();
        private static readonly Dictionary<string, AssemblyReference> AssemblyReferences = new Dictionary<string, AssemblyReference>(StringComparer.Ordinal);
        /// <summary>
        /// Per instance; stops a repeated RegisterPlugins call from handing the same type to
        /// RegisterPluginInstance twice.
        /// </summary>
        private readonly HashSet<Type> cachedPluginsType = new HashSet<Type>();
        private readonly string pluginsDllNamePrefix;

        public PluginFinderBase(string dllNamePrefix, object[] injectedParameters = null) {
            pluginsDllNamePrefix = dllNamePrefix;
            InjectedParameters = injectedParameters;
        }

        protected object[] InjectedParameters { get; }
        protected abstract void RegisterPluginInstance(Type pluginType);

        public static void AddPluginRepositories(IEnumerable<string> repositoryPaths) {
            // This filter is lazy and runs again in UnionWith, so the paths must be scanned before
            // they are added to the set; reversed, the second pass would see them all as known.
            var newRepositoryPaths = repositoryPaths.Where(r => !PluginRepositoryPaths.Contains(r));
            RegisterAssemblies(newRepositoryPaths);
            PluginRepositoryPaths.UnionWith(newRepositoryPaths);
        }

        protected void RegisterPlugins() {
            // Keys are simple assembly names, so prefix "Acme.Plugin" matches "acme.plugins.x"
            // because of the case-insensitive comparison.
            var assemblies =
                AssemblyReferences.Where(kv => kv.Key.StartsWith(pluginsDllNamePrefix, StringComparison.OrdinalIgnoreCase))
                    .Select(kv => kv.Value);
            foreach (var currentAssembly in assemblies) {
                // The first access loads the file with Assembly.LoadFrom; later finders reuse the
                // loaded assembly.
                var assembly = currentAssembly.Assembly;
                if (assembly == null) {
                    continue;
                }
                foreach (var pluginType in assembly.ExportedTypes.Where(t => !cachedPluginsType.Contains(t))) {
                    cachedPluginsType.Add(pluginType);
                    RegisterPluginInstance(pluginType);
                }
            }
        }

        private static void RegisterAssemblies(IEnumerable<string> paths) {
            foreach (var path in paths) {
                // Both searches recurse into all subfolders.
                var dlls = Directory.EnumerateFiles(path, "*.dll", SearchOption.AllDirectories);
                var exes = Directory.EnumerateFiles(path, "*.exe", SearchOption.AllDirectories);
                foreach (var assemblyPath in dlls.Concat(exes)) {
                    AssemblyReference reference = null;
                    AssemblyReference existingReference;
                    try {
                        reference = new AssemblyReference(assemblyPath);
                    }
                    catch (BadImageFormatException e) {
                        Trace.WriteLine("Attempted to load dll " + assemblyPath +
                                        " failed, this may not be a .NET dll\n " + e.Message +
                                        "\n" + e.StackTrace);
                        continue;
                    }
                    catch (FileLoadException e) {
                        Trace.WriteLine("Attempted to load dll " + assemblyPath +
                                        " failed, the file could not be loaded\n " + e.Message +
                                        "\n" + e.StackTrace);
                        continue;
                    }
                    // The first file registered under a name wins. A later file with a different
                    // full name (for example version 2.0 after 1.0) is only traced, and one with
                    // an identical full name is silently ignored.
                    AssemblyReferences.TryGetValue(reference.Name, out existingReference);
                    if (existingReference != null && !existingReference.FullName.Equals(reference.FullName, StringComparison.Ordinal)) {
                        Trace.WriteLine("Assembly name collision between " + existingReference.FullName +
                                        " (used by " + existingReference.Path.Split(Path.DirectorySeparatorChar).Last() +
                                        ") and " + reference.FullName + " (used by " +
                                        reference.Path.Split(Path.DirectorySeparatorChar).Last() + ")");
                    }
                    else if (existingReference == null) {
                        AssemblyReferences[reference.Name] = reference;
                    }
                }
            }
        }
    }
}
