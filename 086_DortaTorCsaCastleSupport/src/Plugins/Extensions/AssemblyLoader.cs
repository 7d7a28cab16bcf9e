using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.CastleSupport.Plugins.Extensions
{
    /// <summary>
    /// Manages loading assemblies from custom locations, resolving managed and native assemblies registered as Plugins
    /// </summary>
    internal class AssemblyLoader
    {
        /// <summary>
        /// Keyed by simple assembly name with ordinal comparison, so there is one entry per simple
        /// name. Two full names that share a simple name, for example with different versions,
        /// collide.
        /// </summary>
        private readonly Dictionary<string, AssemblyReference> assemblyReferences = new Dictionary<string, AssemblyReference>(StringComparer.Ordinal);
        /// <summary>
        /// Keyed by the same simple name as assemblyReferences. It is only touched while the
        /// assemblyReferences lock is held.
        /// </summary>
        private readonly StringKeyDictionary<IEnumerable<string>> nativeDependencies = new StringKeyDictionary<IEnumerable<string>>();

        /// <summary>
        /// Constructor, <see cref="AssemblyLoader"/>
        /// </summary>
        internal AssemblyLoader()
        {
            //Register initial app referenced assemblies, the first loaded of each simple name, as versions loaded side by side share it
            RegisterAssemblies(AppDomain.CurrentDomain.GetAssemblies().Where(asm => !asm.IsDynamic).Select(asm => new AssemblyReference(asm)).GroupBy(r => r.Name).Select(g => g.First()));
            // The handlers are attached after the initial scan, so assemblies loaded from now on
            // are recorded by CurrentDomainAssemblyLoad.
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomainAssemblyLoad;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;
        }

        /// <summary>
        /// Walk path and register all managed and native assemblies, associated native assemblies will be resolved from the PathResolution within each respective <see cref="AssemblyReference"/>
        /// </summary>
        /// <param name="path"><see cref="string"/> path to walk.</param>
        internal void RegisterAssemblies(string path)
        {
            // Both .dll and .exe files in every subfolder are registered. EnumerateFiles is lazy,
            // so the directory is walked when GetReferences consumes it.
            var managedPaths = Directory.EnumerateFiles(path, "*.dll", SearchOption.AllDirectories);
            var nativePaths = Directory.EnumerateFiles(path, "*.exe", SearchOption.AllDirectories);
            RegisterAssemblies(managedPaths.Concat(nativePaths));
        }

        /// <summary>
        /// Registers managed and native AssemblyReferences indicated by <see cref="IEnumerable<string>"/> path(s), associated native assemblies will be resolved from the PathResolution within each respective <see cref="AssemblyReference"/>
        /// </summary>
        /// <param name="paths">String paths of managed and native assemblies to register.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="FileNotFoundException"/>
        /// <exception cref="BadImageFormatException"/>
        internal void RegisterAssemblies(IEnumerable<string> paths)
        {
            paths.AssertNotNull(nameof(paths));
            // References registered from paths get no native dependency list.
            RegisterAssemblies(AssemblyReference.GetReferences(paths), null);
        }

        /// <summary>
        /// Register managed and native AssemblyReferences indicated by <see cref="IEnumerable<AssemblyLoadInfo>"/> references and optionally apply a list of native assembly dependency paths.
        /// </summary>
        /// <param name="references"><see cref="IEnumerable<AssemblyLoadInfo>"/> managed and native assembly load info for references to register.</param>
        /// <param name="nativeDependencies">List of native assembly dependencies to load for each AssemblyLoadInfo</param>
        internal void RegisterAssemblies(IEnumerable<AssemblyReference> references, IEnumerable<string> nativeDependencies = null)
        {
            references.AssertNotNull(nameof(references));
            // This lock also guards nativeDependencies, because every access to it in this class
            // happens while it is held.
            lock (assemblyReferences)
            {
                foreach (var assemblyReference in references)
                {
                    assemblyReferences.TryGetValue(assemblyReference.Name, out AssemblyReference loadedAssemblyReference);
                    // A simple name that is already registered with a different full name throws.
                    // Entries added earlier in the same batch stay registered.
                    if (loadedAssemblyReference != null && !loadedAssemblyReference.FullName.EqualsOrdinal(assemblyReference.FullName))
                    {
                        throw new FileLoadException($"Assembly name collision between {loadedAssemblyReference.FullName} (used by {loadedAssemblyReference.Path.Split(Path.DirectorySeparatorChar).Last()}) and {assemblyReference.FullName} (used by {assemblyReference.Path.Split(Path.DirectorySeparatorChar).Last()})");
                    }
                    // An identical full name is ignored, so the first path and its native
                    // dependency list are kept.
                    if (loadedAssemblyReference == null)
                    {
                        assemblyReferences[assemblyReference.Name] = assemblyReference;
                        if (nativeDependencies != null)
                        {
                            // Every reference in this batch shares the same native dependency
                            // list.
                            this.nativeDependencies[assemblyReference.Name] = nativeDependencies;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walk path and unregister and release managed and native AssemblyReference(s), including native dependencies.
        /// </summary>
        /// <param name="path"><see cref="string"/> path for AssemblyReference(s) to unregister and release.</param>
        internal bool TryUnregisterAssemblies(string path)
        {
            var managedPaths = Directory.EnumerateFiles(path, "*.dll", SearchOption.AllDirectories);
            var nativePaths = Directory.EnumerateFiles(path, "*.exe", SearchOption.AllDirectories);
            return TryUnregisterAssemblies(managedPaths.Concat(nativePaths));
        }

        /// <summary>
        /// Unregister and release managed and native AssemblyReferences indicated by <see cref="IEnumerable<string>"/> path(s), including native dependencies. Only releases AssemblyReference(s) when all can be safely released.
        /// </summary>
        /// <param name="paths">String paths of managed and native assemblies to unregister and release.</param>
        /// <returns>bool</returns>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="FileNotFoundException"/>
        /// <exception cref="BadImageFormatException"/>
        internal bool TryUnregisterAssemblies(IEnumerable<string> paths)
        {
            return TryUnregisterAssemblies(AssemblyReference.GetReferences(paths));
        }

        /// <summary>
        /// Unregister and release all managed and native AssemblyReference(s), including native dependencies. Only releases AssemblyReference(s) when all AssemblyReference(s) can be safely released.
        /// </summary>
        /// <returns>bool</returns>
        internal bool TryUnregisterAssemblies(IEnumerable<AssemblyReference> references)
        {
            // This is all or nothing. Names that are not registered are skipped. If none are
            // found, All is true, so the method returns true and removes nothing.
            lock (assemblyReferences)
            {
                var foundPluginRefs = new List<AssemblyReference>();
                foreach (var reference in references)
                {
                    if (assemblyReferences.TryGetValue(reference.Name, out AssemblyReference foundPluginRef))
                    {
                        foundPluginRefs.Add(foundPluginRef);
                    }
                }

                //Can safely release all plugin references?
                bool isSafeToReleasePluginReferences = foundPluginRefs.All(r => r.IsLoaded == false);
                // If any found reference is already loaded, nothing is removed and false is
                // returned.
                if (isSafeToReleasePluginReferences)
                {
                    foundPluginRefs.ForEach(r =>
                    {
                        assemblyReferences.Remove(r.Name);
                        if (nativeDependencies.TryGetValue(r.Name, out IEnumerable<string> nativePaths))
                        {
                            nativePaths?.ForEach(path =>
                            {
                                // A failed native free is only logged, because the managed entry
                                // has already been removed.
                                if (!NativeAssemblyLoader.TryFreeNativeAssembly(path))
                                {
                                    TraceLogger.WriteLine($"Attempted to unload native assembly dll {Path.GetFileNameWithoutExtension(path)} failed!");
                                }
                            });
                            nativeDependencies.Remove(r.Name);
                        }
                    });
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Load assembly if AssemblyReference was originally registered by the AssemblyLoader, along with associated native dependencies.
        /// </summary>
        /// <param name="sender">Object sender.</param>
        /// <param name="args"><see cref="ResolveEventArgs"/> <see cref="ResolveEventArgs"/></param>
        /// <returns><see cref="Assembly"/></returns>
        private System.Reflection.Assembly CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var asmName = args.Name.Split(',').First().Trim();
            IEnumerable<string> nativePaths;
            AssemblyReference reference;
            lock (assemblyReferences)
            {
                // The fallback finds an entry whose full name starts with the requested simple
                // name but which is stored under a different key.
                if (!assemblyReferences.TryGetValue(asmName, out reference))
                {
                    // hack, sometime charp will load an asm declaring the class then reference the asm by file name, but actually using another file with the same asm name...
                    reference = assemblyReferences.Values.FirstOrDefault(a => a.FullName.Split(',').First().EqualsOrdinal(asmName));
                }

                // Native dependencies are looked up by the key of the entry that was found, which
                // may differ from the requested name when the fallback matched.
                nativeDependencies.TryGetValue(reference?.Name ?? asmName, out nativePaths);
            }
            if (reference == null)
            {
                // Returning null leaves the request to other resolve handlers or to the runtime's
                // normal load failure.
                return null;
            }

            // Native dependencies are loaded outside the lock and before the managed assembly
            // itself.
            nativePaths?.ForEach(path =>
            {
                if (!NativeAssemblyLoader.TryLoadNativeAssembly(path))
                {
                    TraceLogger.WriteLine($"Attempted to load dll {Path.GetFileNameWithoutExtension(path)} as native assembly failed, it was not found or this may not be the correct processor architecture");
                }
            });
            return reference.LoadAssembly();
        }

        /// <summary>
        /// If AssemblyReference was preregistered by the AssemblyLoader but didnt originally exist, this will update it as expected along with associated native dependencies.
        /// </summary>
        /// <param name="sender">Object sender.</param>
        /// <param name="args"><see cref="AssemblyLoadEventArgs"/> <see cref="AssemblyLoadEventArgs"/></param>
        private void CurrentDomainAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Dynamic assemblies are skipped because they have no file location.
            if (!args.LoadedAssembly.IsDynamic)
            {
                var loadedAssemblyRef = new AssemblyReference(args.LoadedAssembly);
                lock (assemblyReferences)
                {
                    if (assemblyReferences.TryGetValue(loadedAssemblyRef.Name, out AssemblyReference chachedAssemblyRef))
                    {
                        // only update if this is not an intermediate load
                        if (!chachedAssemblyRef.IsLoading)
                        {
                            // The entry is replaced by the assembly that actually loaded, even
                            // when its path differs. A path mismatch is only logged.
                            assemblyReferences[loadedAssemblyRef.Name] = loadedAssemblyRef;
                            if (!loadedAssemblyRef.Path.EqualsIgnoreCase(chachedAssemblyRef.Path))
                            {
                                string txt = $"Pre-registered assembly {loadedAssemblyRef.Name} loaded from unexpected path: {loadedAssemblyRef.Path}{Environment.NewLine}\tExpected: {chachedAssemblyRef.Path}";
                                TraceLogger.WriteLine(txt);
                            }
                            if (nativeDependencies.TryGetValue(loadedAssemblyRef.Name, out IEnumerable<string> nativeDependenciesForLoadedAssembly))
                            {
                                nativeDependenciesForLoadedAssembly?.ForEach(path =>
                                {
                                    if (!NativeAssemblyLoader.TryLoadNativeAssembly(path))
                                    {
                                        TraceLogger.WriteLine($"Attempted to load dll {Path.GetFileNameWithoutExtension(path)} as native assembly failed, it was not found or this may not be the correct processor architecture");
                                    }
                                });
                            }
                        }
                    }
                    else
                    {
                        // Assemblies that were not pre-registered are recorded as well, so a later
                        // registration with a conflicting full name throws.
                        assemblyReferences.Add(loadedAssemblyRef.Name, loadedAssemblyRef);
                    }
                }
            }
        }
    }
}
