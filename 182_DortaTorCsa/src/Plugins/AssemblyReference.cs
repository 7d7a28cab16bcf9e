using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Security;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Represents an assembly of a plug-in, read by name without loading it until it is asked for.
    /// </summary>
    public class AssemblyReference
    {
        private Assembly assembly;
        private CertificateInfo certificate;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyReference" /> class.
        /// </summary>
        /// <param name="path">The file path of the assembly.</param>
        /// <exception cref="BadImageFormatException">The file is not a CLI assembly.</exception>
        /// <exception cref="FileLoadException">The assembly name could not be read.</exception>
        public AssemblyReference(string path)
        {
            try
            {
                var assemblyName = AssemblyName.GetAssemblyName(path);
                this.Name = assemblyName.Name;
                this.FullName = assemblyName.FullName;
                this.Path = path;
            }
            catch (BadImageFormatException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Could not load assembly " + path, path, ex);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyReference" /> class for an assembly that is already loaded.
        /// </summary>
        /// <param name="assembly">The loaded assembly.</param>
        public AssemblyReference(Assembly assembly)
        {
            this.assembly = assembly;
            this.Name = assembly.GetName().Name;
            this.FullName = assembly.FullName;
            this.Path = assembly.Location;
        }

        public string Name { get; }

        public string FullName { get; }

        public string Path { get; }

        public bool IsLoaded => this.assembly != null;

        /// <summary>
        /// Gets a value indicating whether the assembly is being loaded right now.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// Gets the assembly, loading it on first access.
        /// </summary>
        public Assembly Assembly => this.assembly ?? this.LoadAssembly();

        /// <summary>
        /// Gets the signing certificate of the assembly file, read on first access.
        /// </summary>
        public CertificateInfo Certificate => this.certificate ?? (this.certificate = PluginSignatureValidator.GetCertificate(this.Path));

        /// <summary>
        /// Loads the assembly if it is not loaded yet.
        /// </summary>
        /// <returns>The loaded assembly.</returns>
        public Assembly LoadAssembly()
        {
            if (this.assembly == null)
            {
                this.IsLoading = true;
                try
                {
                    this.assembly = Assembly.LoadFrom(this.Path);
                }
                finally
                {
                    this.IsLoading = false;
                }
            }

            return this.assembly;
        }

        /// <summary>
        /// Creates references for the given paths, skipping files that are not CLI assemblies (native libraries).
        /// </summary>
        /// <param name="paths">The assembly file paths.</param>
        /// <returns>One reference for each managed assembly.</returns>
        public static IEnumerable<AssemblyReference> GetReferences(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                AssemblyReference reference = null;
                try
                {
                    reference = new AssemblyReference(path);
                }
                catch (BadImageFormatException)
                {
                    TraceLogger.WriteLine("Skipping native assembly {0}", path);
                }

                if (reference != null)
                {
                    yield return reference;
                }
            }
        }
    }
}
