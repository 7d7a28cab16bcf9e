/*
 * Presents a remote OData package feed as a read-only NuGet repository, fetching its XML with
 * WgetDownloader. GetPackages asks the feed for the absolute latest version of every package,
 * prereleases included and ordered by Id. It parses each entry's properties into a
 * WgetNugetPackage and skips entries that fail. Each instance owns a random folder under the
 * system temp directory, which Dispose tries to remove, and adding or removing packages throws.
 */
namespace DortaTor.Csa.Downloader.WgetNuget
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using DortaTor.Csa.Logging;

    using global::NuGet;

    public sealed class WgetNugetPackageRepository : IPackageRepository, IDisposable
    {
        private const string Name = "WgetNugetPackageRepository";

        /// <summary>
        /// Maps the atom, d and m prefixes used in XPath queries to the Atom and OData namespaces;
        /// built once and shared by all instances.
        /// </summary>
        private static readonly XmlNamespaceManager NamespaceManager = CreateNamespaceManager();

        private readonly string tempPath = CreateTempPath();
        /// <summary>
        /// Set to null by Dispose, after which any download attempt fails.
        /// </summary>
        private WgetDownloader downloader = new WgetDownloader();

        [Obsolete("This is no longer required, used for XP only")]
        public WgetNugetPackageRepository(string source)
        {
            this.Source = source;
            // Matches the includePrerelease=true query in GetAvailablePackages.
            this.SupportsPrereleasePackages = true;
        }

        public string Source { get; }

        public PackageSaveModes PackageSaveMode { get; set; }

        public bool SupportsPrereleasePackages { get; }

        public IQueryable<IPackage> GetPackages()
        {
            // GetAvailablePackages is an iterator, so nothing is downloaded until the result is
            // enumerated, and each enumeration downloads the feed again. Queries run in memory
            // over the parsed packages.
            return this.GetAvailablePackages().AsQueryable();
        }

        public void AddPackage(IPackage package)
        {
            throw new NotImplementedException("WgetNugetPackageRepository does not support adding packages");
        }

        public void RemovePackage(IPackage package)
        {
            throw new NotImplementedException("WgetNugetPackageRepository does not support removing packages");
        }

        public void Dispose()
        {
            try
            {
                this.downloader = null;
                // Directory.Delete without recursion fails on a non-empty folder. DeleteDirectory
                // turns that, like any failure, into an IOException, which is swallowed here.
                DeleteDirectory(this.tempPath);
            }
            catch (IOException)
            {
            }
        }

        private static string CreateTempPath()
        {
            // Path.GetRandomFileName gives each instance its own folder.
            var path = Path.Combine(Path.GetTempPath(), "WgetNugetClient", Path.GetRandomFileName());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        private static XmlNamespaceManager CreateNamespaceManager()
        {
            var namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("atom", "http://www.w3.org/2005/Atom");
            namespaceManager.AddNamespace("d", "http://schemas.microsoft.com/ado/2007/08/dataservices");
            namespaceManager.AddNamespace("m", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");
            return namespaceManager;
        }

        private IEnumerable<IPackage> GetAvailablePackages()
        {
            var content = this.GetContent("Packages()?includePrerelease=true&$orderby=Id%20asc&$filter=IsAbsoluteLatestVersion");

            // Selects the properties element of the root entry. The package reads its children by
            // local name, so the d prefix isn't needed here.
            foreach (var propertiesElement in XElement.Parse(content).XPathSelectElements("/atom:entry/m:properties", NamespaceManager))
            {
                WgetNugetPackage package;
                try
                {
                    package = new WgetNugetPackage(propertiesElement);
                }
                catch (Exception x)
                {
                    // A failing entry is logged and skipped rather than ending the enumeration.
                    TraceLogger.WriteLine(string.Format("Error creating package: {0}", x));
                    continue;
                }

                yield return package;
            }
        }

        private string GetContent(string path)
        {
            var localFile = Path.Combine(this.tempPath, Path.GetTempFileName());

            try
            {
                var sourcePath = this.Source + "/" + path;
                this.downloader.GetFile(sourcePath, localFile);
                // The downloaded file is read whole. Any failure is logged and rethrown as
                // InvalidOperationException naming the relative path.
                return File.ReadAllText(localFile);
            }
            catch (Exception x)
            {
                var ex = new InvalidOperationException("Error getting " + path, x);
                TraceLogger.WriteLine(ex.ToString());
                throw ex;
            }
            finally
            {
                // A failing delete is ignored so it can't replace the returned content or the
                // exception already in flight.
                try
                {
                    this.DeleteFile(localFile);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Any failure is logged and rethrown as IOException, which the callers in this class catch
        /// and ignore.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception x)
            {
                var ex = new IOException("Error deleting file " + path, x);
                TraceLogger.WriteLine(ex.ToString());
                throw ex;
            }
        }

        private void DeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path);
                }
            }
            catch (Exception x)
            {
                var ex = new IOException("Error deleting directory " + path, x);
                TraceLogger.WriteLine(ex.ToString());
                throw ex;
            }
        }
    }
}
