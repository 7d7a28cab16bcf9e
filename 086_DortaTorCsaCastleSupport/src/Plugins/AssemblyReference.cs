using System;
using System.IO;
using System.Reflection;

namespace DortaTor.Csa.CastleSupport.Plugins
{
    /// <summary>
    /// Represents a plug-in assembly that is loaded to be part of the system.
    /// </summary>
    public class AssemblyReference
    {
        private readonly string name;
        private readonly string fullName;
        private readonly string path;

        private Assembly assembly;

        /// <summary>
        /// Initializes a new instance of the <see cref="DortaTor.Csa.CastleSupport.Plugins.AssemblyReference" /> class by
        /// the specified relative path.
        /// </summary>
        /// <param name="path">The file path of the assembly to load, relative of application folder.</param>
        /// <exception cref="System.BadImageFormatException">The assembly is not a valid CLI assembly.</exception>
        /// <exception cref="System.IO.FileLoadException">An error occured loading the assembly file.</exception>
        public AssemblyReference(string path)
        {
            // GetAssemblyName reads only the manifest, so a bad path or image fails here without
            // loading the assembly into the application domain.
            try
            {
                var assemblyName = AssemblyName.GetAssemblyName(path);

                this.name = assemblyName.Name;
                this.fullName = assemblyName.FullName;
                this.path = path;
            }
            catch (BadImageFormatException)
            {
                // BadImageFormatException is rethrown unchanged so callers see the documented
                // type. Every other failure, such as a missing file or an access error, is wrapped
                // below in FileLoadException with the path and the inner exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Could not load assembly " + path, path, ex);
            }
        }

        /// <summary>
        /// Gets the assembly name of the referenced assembly.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets the full name of the referenced assembly.
        /// </summary>
        public string FullName
        {
            get { return this.fullName; }
        }

        /// <summary>
        /// Gets the relative path of the referenced assembly.
        /// </summary>
        public string Path
        {
            get { return this.path; }
        }

        /// <summary>
        /// Gets a value indicating whether the assembly referred to by this instance has been loaded into memory.
        /// </summary>
        public bool IsLoaded
        {
            // This stays false until the Assembly property is first read.
            get { return this.assembly != null; }
        }

        /// <summary>
        /// Gets the CLI assembly referred to by this instance, loading the referenced assembly into memory
        /// if it has not been loaded.
        /// </summary>
        public Assembly Assembly
        {
            // The assembly is loaded lazily with LoadFrom on first access and cached, so later
            // reads return the same Assembly instance.
            get { return this.assembly ?? (this.assembly = Assembly.LoadFrom(this.Path)); }
        }
    }
}
