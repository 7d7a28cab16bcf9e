/*
 * Tests the package provider end to end. Each test packs .nupkg files into a fresh folder feed
 * with NuGet's PackageBuilder. That folder is registered as an enabled custom source while the
 * main source is disabled. The test then refreshes the provider and installs, updates, replaces or
 * uninstalls through PerformAction, checking the results as folders under
 * PluginPaths.PluginInstallPath. The static constructor sets ALLUSERSPROFILE to a temporary root
 * before any instance exists, so every provider built here installs beneath it. Licence tests
 * capture the licences the provider raises through UpdatedLicenses and answer them with
 * AcceptLicense.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using Xunit;
using IPackageLicense = DortaTor.Csa.Package.IPackageLicense;
using NugetPackagePluginFactory = DortaTor.Csa.PackageManagement.Plugins.NugetPackagePluginFactory;
using PackageProviderAction = DortaTor.Csa.PackageManagement.Package.PackageProviderAction;
using PackageProviderConfiguration = DortaTor.Csa.PackageManagement.Package.PackageProviderConfiguration;
using PackageState = DortaTor.Csa.PackageManagement.Package.PackageState;
using PluginPackage = DortaTor.Csa.PackageManagement.Plugins.PluginPackage;

namespace DortaTor.Csa.PackageManagement.Tests
{
    /// <summary>
    /// Stands in for the program's extension point manager (part 086): it loads no extensions.
    /// </summary>
    internal sealed class NoExtensionPointManager : ExtensionPointManager
    {
        /// <summary>
        /// Returning an empty sequence lets the repository load each plug-in without finding any
        /// extensions in it.
        /// </summary>
        protected override IEnumerable<Extension> DoLoadExtensions(IPlugin plugin) => Enumerable.Empty<Extension>();

        /// <summary>
        /// Reporting success lets uninstall and update paths go on, since there is nothing to
        /// release.
        /// </summary>
        protected override bool DoUnloadExtensions(IPlugin plugin) => true;
    }

    /// <summary>
    /// The package provider as the plug-in manager drives it, on a folder feed whose packages the tests
    /// write with NuGet.Packaging, installing into the program's plug-in folder (under a temporary root).
    /// </summary>
    public sealed class PackageProviderTests : IDisposable
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so Root has its value
        /// when it is written to ALLUSERSPROFILE. All instances of the class share it.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each test instance gets its own feed folder under Root. It is created in the field
        /// initializer, so it already exists when the constructor registers it as a source.
        /// </summary>
        private readonly string feed = Directory.CreateDirectory(Path.Combine(Root, "feed-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The same licence manager is handed to every provider built here. The licence test also
        /// queries it directly through CheckLicense.
        /// </summary>
        private readonly PackageLicenseManager licenses = new PackageLicenseManager(new RegistryPackageLicenseStore());
        /// <summary>
        /// Shared by the provider and every provider NewProvider builds, so a provider made later
        /// sees the same sources.
        /// </summary>
        private readonly PackageProviderConfiguration configuration = new PackageProviderConfiguration();
        private readonly PackageProvider provider;

        /// <summary>
        /// Runs once before the first instance is made, so the variable is in place before any test
        /// builds a provider.
        /// </summary>
        static PackageProviderTests()
        {
            // The plug-in folder lies under %ALLUSERSPROFILE% (the GlobalRoot setting's default).
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Root);
        }

        public PackageProviderTests()
        {
            // Adding the source first means the configuration already lists the feed when the
            // provider is built from it.
            this.AddSource("Custom Plug-in Sources", "CustomPluginSource", this.feed);
            this.provider = this.NewProvider();
        }

        /// <summary>
        /// A provider over the program's plug-in folder, as the program makes one when it starts.
        /// </summary>
        private PackageProvider NewProvider()
        {
            // The same cache object is passed to the plug-in factory, the repository and the
            // provider.
            var cache = new PluginXmlCache();
            var repository = new PluginRepository(new NugetPackagePluginFactory(cache), new NugetPluginFolderInfoFactory(), new NoExtensionPointManager(), cache);
            // Each call makes an independent provider over the shared configuration and licence
            // manager. The restart test relies on this.
            return new PackageProvider(this.configuration, repository, this.licenses, cache);
        }

        /// <summary>
        /// Adds a source as the settings page saves it. The main repository is a feed on the internet:
        /// the tests use their own sources alone.
        /// </summary>
        private void AddSource(string group, string rowName, string source)
        {
            // The row carries Name, Source and Enabled child settings, and Enabled is always
            // "True".
            var row = new ConfigurationSetting(rowName);
            row.AddItem(new ConfigurationSetting("Name", rowName));
            row.AddItem(new ConfigurationSetting("Source", source));
            row.AddItem(new ConfigurationSetting("Enabled", bool.TrueString));
            // GetSetting(group) picks the group by name. Folder feeds go under "Custom Plug-in
            // Sources" and .acezip archives under "Zipped Plug-in Sources".
            this.configuration.Settings.Items.GetSetting(group).AddItem(row);
            // The two save steps are called in order after the row is added, as a save from the
            // settings page would do.
            this.configuration.PrepareForSave();
            this.configuration.CompleteSave();
            // Set after the save steps on every call, so the main source stays disabled after each
            // AddSource.
            this.configuration.MainSource.IsEnabled = false;
        }

        public void Dispose()
        {
            // The provider and licence manager are disposed before any folder is deleted.
            this.provider.Dispose();
            this.licenses.Dispose();
            Directory.Delete(this.feed, true);
            // Every installed plug-in folder is removed so the next test starts with nothing
            // installed. Root itself is left in place.
            foreach (var folder in Directory.GetDirectories(PluginPaths.PluginInstallPath))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Writes &lt;id&gt;.&lt;version&gt;.nupkg into the feed. It holds an &lt;Extensions /&gt;
        /// manifest under content and the test assembly as lib/net48/&lt;id&gt;.dll, and optionally
        /// a dependency, tags and a licence. For example, Pack("Board.Alpha", "1.0.0",
        /// "Hardware.Base") gives Board.Alpha.1.0.0.nupkg, which depends on Hardware.Base at 1.0.0
        /// or later.
        /// </summary>
        private void Pack(string id, string version, string dependency = null, string license = null, string tags = null)
        {
            var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse(version), Description = id };
            if (tags != null)
            {
                // The whole string goes in as one tags entry, such as "Obsolete
                // ReplacedBy:Board.New".
                builder.Tags.Add(tags);
            }

            builder.Authors.Add("tests");
            if (dependency != null)
            {
                // The dependency group targets any framework, so the dependency applies whatever
                // framework is resolved.
                builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.AnyFramework, new[] { new PackageDependency(dependency, VersionRange.Parse("1.0.0")) }));
            }

            // The manifest is staged in the feed folder beside the .nupkg files. This is why the
            // zip test filters on .nupkg.
            var manifest = Path.Combine(this.feed, id + ".extensions.xml");
            File.WriteAllText(manifest, "<Extensions />");
            builder.Files.Add(new PhysicalPackageFile { SourcePath = manifest, TargetPath = "content/" + id + ".extensions.xml" });
            // An unsigned assembly of the plug-in, named after it.
            builder.Files.Add(new PhysicalPackageFile { SourcePath = typeof(PackageProviderTests).Assembly.Location, TargetPath = "lib/net48/" + id + ".dll" });
            if (license != null)
            {
                var licenseFile = Path.Combine(this.feed, id + ".LICENSE.txt");
                File.WriteAllText(licenseFile, license);
                builder.Files.Add(new PhysicalPackageFile { SourcePath = licenseFile, TargetPath = "LICENSE.txt" });
                builder.LicenseUrl = new Uri("file:///LICENSE.txt");
            }

            // The <id>.<version>.nupkg name is how a folder feed holds each package.
            using (var stream = File.Create(Path.Combine(this.feed, id + "." + version + ".nupkg")))
            {
                builder.Save(stream);
            }
        }

        private List<PluginPackage> Packages(PackageState state)
        {
            // The refresh must finish before listing, so packages written to the feed since the
            // last refresh are seen.
            this.provider.Refresh(null).Wait();
            return this.provider.GetPackages(state, null, null, null).ToList();
        }

        /// <summary>
        /// For example, Installed("Board.Alpha", "1.0.0") is &lt;install
        /// path&gt;\Board.Alpha.1.0.0.
        /// </summary>
        private static string Installed(string id, string version) => Path.Combine(PluginPaths.PluginInstallPath, id + "." + version);

        [Fact]
        public void InstallsPluginWithItsDependencyFromFolderFeedAndUpdatesIt()
        {
            this.Pack("Hardware.Base", "1.0.0");
            // Board.Alpha depends on Hardware.Base, so installing Board.Alpha alone must also
            // bring Hardware.Base in.
            this.Pack("Board.Alpha", "1.0.0", "Hardware.Base");

            var offered = this.Packages(PackageState.Available);
            this.provider.PerformAction(PackageProviderAction.Install, offered.Where(p => p.PackageInfo.PackageId == "Board.Alpha"));

            Assert.True(File.Exists(Path.Combine(Installed("Board.Alpha", "1.0.0"), "content", "Board.Alpha.extensions.xml")));
            Assert.True(File.Exists(Path.Combine(Installed("Hardware.Base", "1.0.0"), "Hardware.Base.nuspec")));
            // The install is expected to leave the provider asking for a restart.
            Assert.True(this.provider.IsRestartRequired);

            // Packing 1.1.0 into the same feed makes Board.Alpha the single update, since
            // Hardware.Base has no newer version.
            this.Pack("Board.Alpha", "1.1.0", "Hardware.Base");
            var updates = this.Packages(PackageState.Updates);
            Assert.Equal("Board.Alpha", Assert.Single(updates).PackageInfo.PackageId);
            Assert.True(this.provider.AreUpdatesAvailable);

            this.provider.PerformAction(PackageProviderAction.Update, updates);

            Assert.True(Directory.Exists(Installed("Board.Alpha", "1.1.0")));
            // The update replaces the 1.0.0 folder rather than sitting beside it.
            Assert.False(Directory.Exists(Installed("Board.Alpha", "1.0.0")));
            Assert.Empty(this.Packages(PackageState.Updates));
        }

        [Fact]
        public void UninstallAndReplaceRemovesThePluginAndInstallsTheOneItsTagsName()
        {
            // ShowObsolete is set so the package tagged Obsolete can be listed and installed.
            // ReplacedBy:Board.New names what UninstallAndReplace puts in its place.
            this.Pack("Board.Old", "1.0.0", tags: "Obsolete ReplacedBy:Board.New");
            this.Pack("Board.New", "2.0.0");
            this.provider.ShowObsolete = true;
            this.provider.PerformAction(PackageProviderAction.Install, this.Packages(PackageState.Available).Where(p => p.PackageInfo.PackageId == "Board.Old"));

            // Only Board.Old is installed at this point, so the Installed list passed here holds
            // it alone.
            this.provider.PerformAction(PackageProviderAction.UninstallAndReplace, this.Packages(PackageState.Installed));

            Assert.False(Directory.Exists(Installed("Board.Old", "1.0.0")));
            Assert.True(Directory.Exists(Installed("Board.New", "2.0.0")));
            Assert.Equal("Board.New", Assert.Single(this.Packages(PackageState.Installed)).PackageInfo.PackageId);
        }

        [Fact]
        public void PackageWithAnUnacceptedLicenceIsInstalledOnlyOnceItIsAcceptedAndAnAlteredLicenceIsNoLongerAccepted()
        {
            // The GUID makes the licence text differ on every run, so it matches no licence
            // accepted before.
            this.Pack("Board.Licensed", "1.0.0", license: "Licence " + Guid.NewGuid());

            // Nobody answers the licence: the package is not installed.
            this.provider.PerformAction(PackageProviderAction.Install, this.Packages(PackageState.Available));
            Assert.False(Directory.Exists(Installed("Board.Licensed", "1.0.0")));

            List<IPackageLicense> asked = null;
            // The handler keeps the licences the provider raises for acceptance.
            this.provider.UpdatedLicenses += (s, e) => asked = e.Data;
            this.provider.PerformAction(PackageProviderAction.Install, this.Packages(PackageState.Available));
            var license = Assert.Single(asked);
            // Declining leaves the package uninstalled and removes the licence file the provider
            // staged for the question.
            this.provider.AcceptLicense(license, false);
            Assert.False(Directory.Exists(Installed("Board.Licensed", "1.0.0")));
            Assert.False(File.Exists(license.LicenseUri.LocalPath));

            asked = null;
            // A second install after a decline raises the same single licence again. Only
            // accepting it completes the held install.
            this.provider.PerformAction(PackageProviderAction.Install, this.Packages(PackageState.Available));
            license = Assert.Single(asked);
            Assert.False(Directory.Exists(Installed("Board.Licensed", "1.0.0")));
            this.provider.AcceptLicense(license, true);
            Assert.True(Directory.Exists(Installed("Board.Licensed", "1.0.0")));

            // CheckLicense is run against the installed copy of LICENSE.txt under the accepted
            // licence's id. Appending text makes the check fail, so an altered licence counts as
            // not accepted.
            var installed = new PackageLicense(license.Id, new Uri(Path.Combine(Installed("Board.Licensed", "1.0.0"), "LICENSE.txt")));
            Assert.True(this.licenses.CheckLicense(installed));
            File.AppendAllText(installed.LicenseUri.LocalPath, " altered");
            Assert.False(this.licenses.CheckLicense(installed));
        }

        [Fact]
        public void PackageHeldForItsLicenceIsOfferedAgainAfterARestart()
        {
            this.Pack("Board.Held", "1.0.0", license: "Licence " + Guid.NewGuid());
            // No handler is attached, so the install is held for its licence.
            this.provider.PerformAction(PackageProviderAction.Install, this.Packages(PackageState.Available));

            // A second provider over the same configuration and licence manager stands for the
            // program after a restart. Refreshing it raises the held licence again, and accepting
            // it installs the package.
            using (var restarted = this.NewProvider())
            {
                List<IPackageLicense> asked = null;
                restarted.UpdatedLicenses += (s, e) => asked = e.Data;
                restarted.Refresh(null).Wait();
                restarted.AcceptLicense(Assert.Single(asked), true);
            }

            Assert.True(Directory.Exists(Installed("Board.Held", "1.0.0")));
        }

        [Fact]
        public void ZippedSourceOffersThePackagesItHolds()
        {
            this.Pack("Board.Zipped", "1.0.0");
            // CreateZip takes only the feed's .nupkg files, without recursing. Deleting the loose
            // package afterwards leaves the archive as the only place Board.Zipped can come from.
            var zip = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".acezip");
            new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(zip, this.feed, false, @"\.nupkg$");
            File.Delete(Path.Combine(this.feed, "Board.Zipped.1.0.0.nupkg"));

            this.AddSource("Zipped Plug-in Sources", "ZipPluginSource", zip);

            Assert.Equal("Board.Zipped", Assert.Single(this.Packages(PackageState.Available)).PackageInfo.PackageId);
        }

        [Fact]
        public void FeedPasswordIsStoredEncryptedAndReadBack()
        {
            // The source is only constructed, so nothing is sent to the URL. The test checks only
            // how the password is stored.
            var source = new CsaPackageSource("http://127.0.0.1:1/index.json", "Private", "user", "secret key");

            Assert.NotEqual("secret key", source.SerializedPassword);
            // A new source given only the serialized username and password recovers the key, so
            // the stored form round-trips.
            Assert.Equal("secret key", new CsaPackageSource { SerializedUsername = "user", SerializedPassword = source.SerializedPassword }.ApiKey);
            Assert.Equal("secret key", source.CreateCredential().Password);
        }

        [Fact]
        public void InstalledUnsignedPluginReportsSignatureErrors()
        {
            // Pack puts the test assembly in as the plug-in's dll, and the assertions expect it to
            // report signature errors once installed.
            this.Pack("Board.Unsigned", "1.0.0");
            this.provider.PerformAction(PackageProviderAction.Install, this.Packages(PackageState.Available));

            var installed = Assert.Single(this.Packages(PackageState.Installed));

            Assert.True(installed.PluginHasSignatureErrors);
            Assert.NotEmpty(installed.PluginSignatureErrors);
        }
    }
}
