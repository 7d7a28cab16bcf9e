using System;
using System.IO;
using System.Reflection;

namespace DortaTor.IXNEBEX.PluginFinder {
    /// <summary>
    /// This is a wrapper class for looking up Assemblies.
    /// </summary>
    public class AssemblyReference
    {
        private Assembly assembly;
        /// <summary>
        /// Constructor takes the path to the dll to generate the Assembly reference.
        /// </summary>
        /// <param name="path">The path to the assembly</param>
        public AssemblyReference(string path)
        {
            try {
                // Reads only the assembly identity from the file header; the assembly is not
                // loaded into the domain until Assembly is first read.
                AssemblyName assemblyName = AssemblyName.GetAssemblyName(path);
                Name = assemblyName.Name;
                FullName = assemblyName.FullName;
                Path = path;
            } catch (BadImageFormatException) {
                // Rethrown unchanged so callers can tell a non-.NET file apart from other failures
                // and skip it.
                throw;
            } catch (Exception e) {
                // Any other failure, such as a missing or locked file, surfaces as
                // FileLoadException carrying the path.
                throw new FileLoadException("Could not load assembly " + path, path, e);
            }
        }
        /// <summary>
        /// Gets the name of the assembly
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the full name of the assembly.
        /// </summary>
        public string FullName { get; }

        /// <summary>
        /// Gets the path for the assembly.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets whether or not the assembly has been loaded yet.
        /// </summary>
        public bool IsLoaded { get { return assembly != null; } }

        /// <summary>
        /// Gets the Assembly.
        /// </summary>
        public Assembly Assembly {
            get
            {
                // Loads lazily and caches the result, so the file is loaded at most once per
                // reference.
                if (assembly == null)
                {
                    assembly = Assembly.LoadFrom(Path);
                }
                return assembly;
            }
        }
    }
}
