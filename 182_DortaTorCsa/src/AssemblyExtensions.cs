using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DortaTor.Csa
{
    public static class AssemblyExtensions
    {
        private static readonly string entryAssemblyProductName;
        private static readonly Version entryAssemblyVersion;

        public static string EntryAssemblyProductName
        {
            get { return entryAssemblyProductName; }
        }

        public static Version EntryAssemblyVersion
        {
            get { return entryAssemblyVersion; }
        }

        static AssemblyExtensions()
        {
            // Both values are null when there is no managed entry assembly, for example under some
            // test hosts.
            entryAssemblyProductName =
                Assembly.GetEntryAssembly()?.GetProductName();

            entryAssemblyVersion =
                Assembly.GetEntryAssembly()?.GetVersion();
        }

        public static string GetProductName(this Assembly assembly)
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(assembly, "assembly");

            var productName = string.Empty;
            var attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            // Returns an empty string, not null, when the attribute is absent.
            if (attributes.Length > 0)
            {
                productName = ((AssemblyProductAttribute)attributes[0]).Product;
            }

            return productName;
        }

        public static Version GetVersion(this Assembly assembly)
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(assembly, "assembly");

            var assemblyName = assembly.GetName();
            return assemblyName.Version;
        }

        /// <summary>
        /// Handles a check in multiple locations for plugin content.
        /// This is needed in order to handle some repositories, especially Python,
        /// that separate their content files from the binaries.  This eases
        /// versioning issues related to binary patching and also consolidates all
        /// configuration data into a single configuration file.
        /// </summary>
        /// <param name="assembly">The assembly to base the search off of.</param>
        /// <param name="name">Name of the file or directory to look for.</param>
        /// <param name="contentPath">The path to the content.  Valid only if the return result is true.</param>
        /// <returns>True if content is found.</returns>
        public static bool TryGetPluginContent(this Assembly assembly, string name, out string contentPath)
        {
            if (assembly == null || name == null)
            {
                contentPath = null;
                return false;
            }

            var assemblyPath = Path.GetDirectoryName(assembly.Location);
            // Example: an assembly in X\bin\plugin\ looks for X\content\name first. The name can
            // be a file or a directory.
            contentPath = Path.Combine(assemblyPath, @"..\..\content\", name);

            // Search the special content directory first.
            if (File.Exists(contentPath) || Directory.Exists(contentPath))
            {
                return true;
            }

            // Last ditch = search the assembly directory.
            contentPath = Path.Combine(assemblyPath, name);
            return File.Exists(contentPath) || Directory.Exists(contentPath);
        }

        public static IEnumerable<string> ExtractEmbeddedFiles(this Assembly source,
                                                               string nameSpaceFilter,
                                                               string targetDirectory)
        {
            source.AssertNotNull("source");
            nameSpaceFilter.AssertNotNull("nameSpaceFilter");
            targetDirectory.AssertNotNull("targetDirectory");

            var extracted = new List<string>();
            FileSystem.EnsureDirectoryExists(targetDirectory, ExceptionAction.Throw);

            foreach (var resourceName in source.GetManifestResourceNames().Where(r => r.StartsWithOrdinal(nameSpaceFilter)))
            {
                // The namespace prefix and its leading dots are stripped. Example: filter "A.B"
                // and resource "A.B.x.txt" give "x.txt".
                var resourceOutput = Path.Combine(targetDirectory, resourceName.Substring(nameSpaceFilter.Length).TrimStart('.'));

                // Files that already exist are never overwritten and are left out of the returned
                // list.
                if (!File.Exists(resourceOutput))
                {
                    using (var output = new FileStream(resourceOutput, FileMode.Create, FileAccess.Write))
                    {
                        using (var input = source.GetManifestResourceStream(resourceName))
                        {
                            // A null resource stream still leaves an empty file behind, and that
                            // file is still reported as extracted.
                            input?.CopyTo(output);
                            extracted.Add(resourceOutput);
                        }
                    }
                }
            }

            return extracted;
        }
    }
}
