/*
 * Presents a package described by a local nuspec file as NuGet search metadata, so local packages
 * can be listed and compared like feed results. Most properties read the CsaNuspecReader on every
 * access rather than caching. Identity comes from the nuspec, not from the identity passed to the
 * base PackageReference. Fields that only a remote feed could supply are fixed: zero downloads,
 * always listed, and no publish date, versions, deprecation or vulnerabilities. Summary falls back
 * to Description, and Title falls back to the package Id, when empty.
 */
namespace DortaTor.Csa.PackageManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DortaTor.Csa.Exceptions;
    using NuGet.Frameworks;
    using NuGet.Packaging;
    using NuGet.Packaging.Core;
    using NuGet.Protocol;
    using NuGet.Protocol.Core.Types;

    /// <summary>
    /// Provides package search metadata from a local repository.
    /// This retrieves the file path to the package, allowing to copy it to the cache. 
    /// </summary>
    public class CsaPackageSearchMetadata : PackageReference, IPackageSearchMetadata
    {
        private readonly CsaNuspecReader nuspecReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="CsaPackageSearchMetadata"/> class.
        /// </summary>
        /// <param name="identity">A package's identity.</param>
        /// <param name="framework">A package's framework.</param>
        /// <param name="nuspecReader">A nuspec reader.</param>
        public CsaPackageSearchMetadata(PackageIdentity identity, NuGetFramework framework, CsaNuspecReader nuspecReader)
            : base(identity, framework)
        {
            // All three arguments are required; identity and framework have already gone to the
            // base PackageReference before these checks run.
            ExceptionHelpers.AssertParameterNotNull(identity, nameof(identity));
            ExceptionHelpers.AssertParameterNotNull(framework, nameof(framework));
            ExceptionHelpers.AssertParameterNotNull(nuspecReader, nameof(nuspecReader));

            this.nuspecReader = nuspecReader;
        }

        /// <inheritdoc/>
        public string Authors => this.nuspecReader.GetAuthors();

        /// <inheritdoc/>
        public IEnumerable<PackageDependencyGroup> DependencySets => this.nuspecReader.GetDependencyGroups().ToArray();

        /// <inheritdoc/>
        public string Description => this.nuspecReader.GetDescription();

        /// <inheritdoc/>
        public long? DownloadCount => 0;

        /// <inheritdoc/>
        public Uri IconUrl => Convert(this.nuspecReader.GetIconUrl());

        /// <inheritdoc/>
        public PackageIdentity Identity => this.nuspecReader.GetIdentity();

        /// <inheritdoc/>
        public Uri LicenseUrl => Convert(this.nuspecReader.GetLicenseUrl());

        /// <inheritdoc/>
        public string Owners => this.nuspecReader.GetOwners();

        /// <inheritdoc/>
        public Uri ProjectUrl => Convert(this.nuspecReader.GetProjectUrl());

        /// <inheritdoc/>
        public DateTimeOffset? Published => null;

        /// <inheritdoc/>
        public Uri ReportAbuseUrl => null;

        /// <inheritdoc/>
        public bool RequireLicenseAcceptance => this.nuspecReader.GetRequireLicenseAcceptance();

        /// <inheritdoc/>
        public string Summary => !String.IsNullOrEmpty(nuspecReader.GetSummary()) ? nuspecReader.GetSummary() : this.Description;

        /// <inheritdoc/>
        public string Tags
        {
            get
            {
                // A missing tags value becomes an empty array. Splitting on spaces with empty
                // entries removed collapses runs of spaces, e.g. " net  tools " yields "net
                // tools", and null tags give an empty string.
                var tags = nuspecReader.GetTags()?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
                return string.Join(" ", tags);
            }
        }

        /// <inheritdoc/>
        public string Title => !string.IsNullOrEmpty(nuspecReader.GetTitle()) ? nuspecReader.GetTitle() : nuspecReader.GetId();

        /// <inheritdoc/>
        public bool IsListed => true;

        /// <inheritdoc/>
        public bool PrefixReserved => false;

        /// <inheritdoc/>
        public Uri ReadmeUrl => null;

        /// <inheritdoc/>
        public Uri PackageDetailsUrl => null;

        /// <inheritdoc/>
        public LicenseMetadata LicenseMetadata => this.nuspecReader.GetLicenseMetadata();

        /// <inheritdoc/>
        public IEnumerable<PackageVulnerabilityMetadata> Vulnerabilities => Enumerable.Empty<PackageVulnerabilityMetadata>();

        /// <inheritdoc/>
        public Task<IEnumerable<VersionInfo>> GetVersionsAsync() => Task.FromResult(Enumerable.Empty<VersionInfo>());

        /// <inheritdoc/>
        public Task<PackageDeprecationMetadata> GetDeprecationMetadataAsync() => Task.FromResult((PackageDeprecationMetadata)null);

        /// <summary>
        /// Turns a nuspec URL string into a Uri, returning null for null or empty input and for
        /// anything that is not a valid absolute URI, e.g. "docs/index.html" yields null.
        /// </summary>
        private static Uri Convert(string uri)
        {
            Uri result = null;
            if (!String.IsNullOrEmpty(uri))
            {
                // The return value is ignored because TryCreate sets result to null on failure,
                // which is the wanted fallback.
                Uri.TryCreate(uri, UriKind.Absolute, out result);
            }

            return result;
        }
    }
}
