/*
 * Builds a read-only NuGet IPackage from one OData properties element of a package feed entry. The
 * constructor reads each child element by local name, ignoring its namespace and skipping names it
 * does not know. It trims the text and converts it to the matching property, and properties with
 * no matching element keep their defaults. Parse errors from SemanticVersion, XmlConvert or Uri
 * propagate out of the constructor, and the repository catches them and skips the entry.
 */
namespace DortaTor.Csa.Downloader.WgetNuget
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Versioning;
    using System.Xml;
    using System.Xml.Linq;

    using global::NuGet;

    public class WgetNugetPackage : IPackage
    {
        public WgetNugetPackage(XElement data)
        {
            data.AssertNotNull("data");
            // Id starts as the text of a sibling element named title (case-insensitive) under the
            // same parent, which is the feed entry; an Id child element replaces it later.
            this.Id = data.Parent?.Elements()?.FirstOrDefault(e => e.Name.LocalName.EqualsIgnoreCase("title"))?.Value;
            // Framework and assembly references are set empty and are not read from the element.
            this.FrameworkAssemblies = Enumerable.Empty<FrameworkAssemblyReference>();
            this.PackageAssemblyReferences = new Collection<PackageReferenceSet>();
            this.AssemblyReferences = Enumerable.Empty<IPackageAssemblyReference>();
            this.MinClientVersion = null;
            // Listed is always true and MinClientVersion is always null, whatever the element
            // contains.
            this.Listed = true;

            foreach (var element in data.Elements())
            {
                // XElement.Value returns the element's text, which is empty rather than null when
                // there is none, so value is always a trimmed string.
                var value = element.Value?.Trim();
                var name = element.Name.LocalName;
                switch (name)
                {
                    case "Id":
                        this.Id = value;
                        break;
                    case "Version":
                        this.Version = SemanticVersion.Parse(value);
                        break;
                    case "Authors":
                        // An empty Authors element yields a single empty string; "a, b" yields "a"
                        // and "b".
                        this.Authors = value.Split(',').Select(x => x.Trim());
                        break;
                    case "Owners":
                        this.Owners = value.Split(',').Select(x => x.Trim());
                        break;
                    case "LicenseUrl":
                        // An empty URL leaves the property null. A non-empty value that isn't an
                        // absolute URI makes new Uri throw.
                        this.LicenseUrl = string.IsNullOrEmpty(value) ? this.LicenseUrl : new Uri(value);
                        break;
                    case "ProjectUrl":
                        this.ProjectUrl = string.IsNullOrEmpty(value) ? this.ProjectUrl : new Uri(value);
                        break;
                    case "IconUrl":
                        this.IconUrl = string.IsNullOrEmpty(value) ? this.IconUrl : new Uri(value);
                        break;
                    case "RequireLicenseAcceptance":
                        // XmlConvert.ToBoolean accepts only XML Schema booleans (true, false, 1,
                        // 0) and throws on anything else, including an empty element.
                        this.RequireLicenseAcceptance = XmlConvert.ToBoolean(value);
                        break;
                    case "DevelopmentDependency":
                        this.DevelopmentDependency = XmlConvert.ToBoolean(value);
                        break;
                    case "Description":
                        this.Description = value;
                        break;
                    case "Summary":
                        this.Summary = value;
                        break;
                    case "ReleaseNotes":
                        this.ReleaseNotes = value;
                        break;
                    case "Copyright":
                        this.Copyright = value;
                        break;
                    case "Language":
                        this.Language = value;
                        break;
                    case "Title":
                        this.Title = value;
                        break;
                    case "Tags":
                        this.Tags = value;
                        break;
                    case "ReportAbuseUrl":
                        this.ReportAbuseUrl = string.IsNullOrEmpty(value) ? this.ReportAbuseUrl : new Uri(value);
                        break;
                    case "DownloadCount":
                        this.DownloadCount = XmlConvert.ToInt32(value);
                        break;
                    case "IsAbsoluteLatestVersion":
                        this.IsAbsoluteLatestVersion = XmlConvert.ToBoolean(value);
                        break;
                    case "IsLatestVersion":
                        this.IsLatestVersion = XmlConvert.ToBoolean(value);
                        break;
                    case "Published":
                        // Parsed as local time and stored as a DateTimeOffset through implicit
                        // conversion.
                        this.Published = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);
                        break;
                    case "Dependencies":
                        var dependencies = new List<PackageDependency>();
                        // The value is a list of id:version pieces separated by '|'. For
                        // "A:1.0.0|B|C:x", A gets a VersionSpec built from 1.0.0, while B and C
                        // get no version constraint because C's x doesn't parse.
                        var dependsSplit = value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        for (var idx = 0; idx < dependsSplit.Length; idx++)
                        {
                            SemanticVersion versionInBounds;
                            // Empty pieces are dropped by both splits, so "B::" gives just ["B"].
                            var dependsComponents = dependsSplit[idx].Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            // Components after the second are ignored.
                            if (dependsComponents.Length > 1 && SemanticVersion.TryParse(dependsComponents[1], out versionInBounds))
                            {
                                dependencies.Add(new PackageDependency(dependsComponents[0], new VersionSpec(versionInBounds)));
                            }
                            else if (dependsComponents.Any())
                            {
                                dependencies.Add(new PackageDependency(dependsComponents[0]));
                            }
                        }

                        IEnumerable<PackageDependencySet> sets;
                        // All dependencies go into one set with a null target framework, and no
                        // dependencies give an empty sequence. A package with no Dependencies
                        // element keeps DependencySets null.
                        if (!dependencies.Any())
                        {
                            sets = Enumerable.Empty<PackageDependencySet>();
                        }
                        else
                        {
                            IEnumerable<PackageDependencySet> dependencySets = new[] { new PackageDependencySet(null, dependencies) };
                            sets = dependencySets;
                        }

                        this.DependencySets = sets;
                        break;
                }
            }
        }

        public string Id { get; }

        public SemanticVersion Version { get; }

        public string Title { get; }

        public IEnumerable<string> Authors { get; }

        public IEnumerable<string> Owners { get; }

        public Uri IconUrl { get; }

        public Uri LicenseUrl { get; }

        public Uri ProjectUrl { get; }

        public bool RequireLicenseAcceptance { get; }

        public bool DevelopmentDependency { get; }

        public string Description { get; }

        public string Summary { get; }

        public string ReleaseNotes { get; }

        public string Language { get; }

        public string Tags { get; }

        public string Copyright { get; }

        public IEnumerable<FrameworkAssemblyReference> FrameworkAssemblies { get; }

        public ICollection<PackageReferenceSet> PackageAssemblyReferences { get; }

        public IEnumerable<PackageDependencySet> DependencySets { get; }

        public Version MinClientVersion { get; }

        public Uri ReportAbuseUrl { get; }

        public int DownloadCount { get; }

        public bool IsAbsoluteLatestVersion { get; }

        public bool IsLatestVersion { get; }

        public bool Listed { get; }

        public DateTimeOffset? Published { get; }

        public IEnumerable<IPackageAssemblyReference> AssemblyReferences { get; }

        public IEnumerable<FrameworkName> GetSupportedFrameworks()
        {
            throw new NotImplementedException();
        }

        public Stream GetStream()
        {
            throw new NotImplementedException();
        }

        public void ExtractContents(IFileSystem fileSystem, string extractPath)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IPackageFile> GetFiles()
        {
            throw new NotImplementedException();
        }
    }
}
