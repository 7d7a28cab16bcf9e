/*
 * Builds NuGet packages into a local feed and checks which of them the package provider marks as
 * key plug-ins once the installed Support.Lexicon plug-in is loaded. The static constructor points
 * ALLUSERSPROFILE at a temporary root before any instance exists, and the feed lives under that
 * root. The test loads the plug-in into a repository that loads no extensions, packs two packages,
 * makes the feed the only enabled source, refreshes the provider and looks the available packages
 * up by ID.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using NuGet.Packaging;
using NuGet.Versioning;
using Xunit;
using PackageProviderConfiguration = DortaTor.Csa.PackageManagement.Package.PackageProviderConfiguration;
using NugetPackagePluginFactory = DortaTor.Csa.PackageManagement.Plugins.NugetPackagePluginFactory;
using PluginFolderInfo = DortaTor.Csa.PackageManagement.Plugins.PluginFolderInfo;
using PackageState = DortaTor.Csa.PackageManagement.Package.PackageState;

namespace Support.Lexicon.Tests
{
    /// <summary>
    /// The plug-in manager's package list after the program has loaded the installed Support.Lexicon plug-in.
    /// </summary>
    public sealed class KeyPluginTests : IDisposable
    {
        /// <summary>
        /// Static, so the environment variable and every instance share one root; Dispose deletes
        /// all of it, feed included.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "lexicon-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// CreateDirectory also creates Root again if an earlier Dispose removed it.
        /// </summary>
        private readonly string feed = Directory.CreateDirectory(Path.Combine(Root, "feed")).FullName;

        static KeyPluginTests()
        {
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Root);
        }

        public void Dispose() => Directory.Delete(Root, true);

        private void Pack(string id)
        {
            // Each package is version 1.0.0 with its ID as description, which gives the file name
            // id.1.0.0.nupkg used below.
            var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse("1.0.0"), Description = id };
            // PackageBuilder refuses to save a package that lists no author.
            builder.Authors.Add("tests");
            var manifest = Path.Combine(this.feed, id + ".extensions.xml");
            File.WriteAllText(manifest, "<Extensions />");
            // The package carries an empty extensions manifest as content, written first into the
            // feed folder as its source file.
            builder.Files.Add(new PhysicalPackageFile { SourcePath = manifest, TargetPath = "content/" + id + ".extensions.xml" });
            using (var stream = File.Create(Path.Combine(this.feed, id + ".1.0.0.nupkg")))
            {
                builder.Save(stream);
            }
        }

        [Fact]
        public void PackageOfTheKeyListIsKeyAndAnotherIsNot()
        {
            var cache = new PluginXmlCache();
            var repository = new PluginRepository(new NugetPackagePluginFactory(cache), new NugetPluginFolderInfoFactory(), new NoExtensions(), cache);
            var pluginFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "Plugins", "Support.Lexicon"));
            Assert.NotNull(repository.LoadPlugin(new PluginFolderInfo(pluginFolder)));

            this.Pack("Board.CsaControllers");
            this.Pack("Board.Alpha");
            var configuration = new PackageProviderConfiguration();
            var row = new ConfigurationSetting("Feed");
            row.AddItem(new ConfigurationSetting("Name", "Feed"));
            row.AddItem(new ConfigurationSetting("Source", this.feed));
            row.AddItem(new ConfigurationSetting("Enabled", bool.TrueString));
            configuration.Settings.Items.GetSetting("Custom Plug-in Sources").AddItem(row);
            // Saving commits the new source row; the main source is then disabled so only the
            // local feed stays enabled.
            configuration.PrepareForSave();
            configuration.CompleteSave();
            configuration.MainSource.IsEnabled = false;
            using (var licenses = new PackageLicenseManager(new RegistryPackageLicenseStore()))
            using (var provider = new PackageProvider(configuration, repository, licenses, cache))
            {
                // Blocks until the refresh of the enabled sources has finished.
                provider.Refresh(null).Wait();
                // ToDictionary throws on a duplicate package ID.
                var packages = provider.GetPackages(PackageState.Available, null, null, null).ToDictionary(p => p.PackageInfo.PackageId);

                Assert.True(packages["Board.CsaControllers"].IsKeyPlugin);
                Assert.False(packages["Board.Alpha"].IsKeyPlugin);
            }
        }

        /// <summary>
        /// Lets the repository load the plug-in without loading any extensions; unloading always
        /// reports success.
        /// </summary>
        private sealed class NoExtensions : ExtensionPointManager
        {
            protected override System.Collections.Generic.IEnumerable<Extension> DoLoadExtensions(IPlugin plugin) => Enumerable.Empty<Extension>();

            protected override bool DoUnloadExtensions(IPlugin plugin) => true;
        }
    }
}
