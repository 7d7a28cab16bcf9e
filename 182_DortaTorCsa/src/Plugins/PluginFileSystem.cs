namespace DortaTor.Csa.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using NuGet;

    using Logging;

    /// <summary>
    /// Customizes NuGet's <see cref="PhysicalFileSystem"/> to automatically fill in version information on nuspec's that have
    /// the version set to $version$ using the plug-in's folder naming.
    /// </summary>
    internal class PluginFileSystem : PhysicalFileSystem
    {
        private const string VersionMarker = "$version$";
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = false, OmitXmlDeclaration = false };
        private PluginXmlCache xmlCache;

        public PluginFileSystem(string root, PluginXmlCache xmlCache = null)
            : base(root)
        {
            this.xmlCache = xmlCache;
        }

        /// <summary>
        /// Does not include any nupkg files in the retrieved files.
        /// </summary>
        /// <param name="path">The path of the folder to look in.</param>
        /// <param name="filter">The filter for files, i.e. '*'</param>
        /// <param name="recursive">Whether to search recursively.</param>
        /// <returns>A list of files that are not .nupkg's.</returns>
        public override IEnumerable<string> GetFiles(string path, string filter, bool recursive)
        {
            // Nupkg files are hidden so packages are read from their nuspec, where the version can
            // be filled in by OpenFile.
            if (!string.IsNullOrEmpty(filter) && filter.EndsWithOrdinal(Constants.PackageExtension, true))
            {
                return Enumerable.Empty<string>();
            }

            return base.GetFiles(path, filter, recursive);
        }

        /// <summary>
        /// Opens a file with this file system and puts the version in the stream if it is "$version$".
        /// </summary>
        /// <param name="path">The path to the file relative to the file system root.</param>
        /// <returns>A stream with the nuspec's version filled in if it is "$version$".</returns>
        /// <remarks>
        /// It tries to get the version by first checking the install folder's version number 
        /// then checking the plugin assembly version if the install folder version can't be found 
        /// or is the marker NuGet.SemanticNoVersion.
        /// </remarks>
        public override Stream OpenFile(string path)
        {
            // Only nuspec files are rewritten; every other file is returned unchanged.
            if (!path.EndsWithOrdinal(".nuspec"))
            {
                return base.OpenFile(path);
            }

            try
            {
                XElement nuspec = null;
                if (this.xmlCache == null)
                {
                    using (var stream = base.OpenFile(path))
                    {
                        nuspec = XElement.Load(stream);
                    }
                }
                else
                {
                    // With a cache the parsed XML comes from it by full path instead of reading
                    // the file again.
                    nuspec = this.xmlCache.ReadXml(this.GetFullPath(path));
                }

                var ns = new XmlNamespaceManager(new NameTable());
                // The nuspec must declare a default namespace, since XPath needs a prefix for it;
                // a nuspec without xmlns throws here and falls through to the unmodified file.
                ns.AddNamespace("nuspec", nuspec.Attribute("xmlns").Value);
                var idElement = nuspec.XPathSelectElement("nuspec:metadata/nuspec:id", ns);
                var versionElement = nuspec.XPathSelectElement("nuspec:metadata/nuspec:version", ns);
                if ((idElement != null) && (versionElement != null) && versionElement.Value.EqualsOrdinal(VersionMarker))
                {
                    string newVersion;
                    // The folder name is tried first and the assembly version only if it yields no
                    // version; if both fail the marker is left in place.
                    if (this.TryGetPluginVersion(Path.GetDirectoryName(path), out newVersion) || this.TryGetAssemblyVersion(idElement.Value, path, out newVersion))
                    {
                        versionElement.Value = newVersion;
                    }
                }

                // The edited XML is served from memory so the file on disk is never changed.
                var memoryStream = new MemoryStream();
                using (var writer = XmlWriter.Create(memoryStream, WriterSettings))
                {
                    nuspec.WriteTo(writer);
                }

                // Rewound so the caller reads from the start of the written XML.
                memoryStream.Position = 0;
                return memoryStream;
            }
            catch (Exception exception)
            {
                // Severe exceptions are rethrown; any other parse failure is logged and the
                // original file is returned instead.
                if (exception.RequiresThrow())
                {
                    throw;
                }

                TraceLogger.WriteLine("Bad nuspec found that could not be parsed: {0}{1}{2}", path, Environment.NewLine, exception);
            }

            return base.OpenFile(path);
        }

        private bool TryGetPluginVersion(string folder, out string version)
        {
            version = new PluginFolderInfo(folder).Version.ToString();
            // A folder without a version parses to the no-version marker, which counts as failure.
            return version != PluginUtility.NoVersionString;
        }

        private bool TryGetAssemblyVersion(string id, string path, out string version)
        {
            // Finds the first DLL named exactly after the package id in the nuspec's folder or
            // below, matched case-insensitively with a leading backslash so "Foo.dll" does not
            // match "MyFoo.dll".
            var assembly = Directory.GetFiles(Path.Combine(this.Root, Path.GetDirectoryName(path) ?? path), "*.dll", SearchOption.AllDirectories).FirstOrDefault(x => x.EndsWithOrdinal($@"\{id}.dll", true));
            version = assembly == null ? null : AssemblyName.GetAssemblyName(assembly).Version.ToString();
            return (version != null) && (version != PluginUtility.NoVersionString);
        }
    }
}
