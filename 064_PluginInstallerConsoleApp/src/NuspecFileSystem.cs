/*
 * Searches of this physical file system return no results when the filter ends with the package
 * extension, so lookups see only other files, such as manifests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NuGet;

namespace PluginInstallerConsoleApp
{
    internal class NuspecFileSystem : PhysicalFileSystem
    {
        public NuspecFileSystem(string root) : base(root)
        {
        }

        public override IEnumerable<string> GetFiles(string path, string filter, bool recursive)
        {
            // An empty or null filter still goes to the base search.
            if (!String.IsNullOrEmpty(filter) && filter.EndsWith(Constants.PackageExtension, StringComparison.OrdinalIgnoreCase))
            {
                return Enumerable.Empty<string>();
            }
            return base.GetFiles(path, filter, recursive);
        }
    }
}
