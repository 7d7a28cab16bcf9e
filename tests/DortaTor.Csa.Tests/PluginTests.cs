/*
 * Tests the plug-in repository on plug-in folders that AddPlugin writes into a temporary folder
 * for each test. Each plug-in gets an id.version folder holding a nuspec built from the Nuspec
 * template, an optional extensions manifest, and a copy of the test assembly as its dll. The
 * repository is built over a recording extension point manager, which notes each manifest it is
 * asked to load, and a folder info factory for id.version folders. The tests cover choosing the
 * highest installed version, offering updates, plug-ins without a manifest, and signature checks
 * on unsigned and altered assemblies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Package;
using DortaTor.Csa.Security;
using Xunit;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// Stands in for the program's extension point manager (part 086, which reads the manifests into
    /// Windsor): it records the manifest of each plug-in it is asked to load.
    /// </summary>
    internal sealed class RecordingExtensionPointManager : ExtensionPointManager
    {
        /// <summary>
        /// Extensions path of each plug-in passed to DoLoadExtensions, in call order.
        /// </summary>
        public List<string> Manifests { get; } = new List<string>();

        protected override IEnumerable<Extension> DoLoadExtensions(IPlugin plugin)
        {
            this.Manifests.Add(plugin.ExtensionsPath);
            // Loading always succeeds, with an empty set of extensions.
            return Enumerable.Empty<Extension>();
        }

        /// <summary>
        /// Unloading reports success without doing anything.
        /// </summary>
        protected override bool DoUnloadExtensions(IPlugin plugin) => true;
    }

    /// <summary>
    /// Folder infos of installed package folders ("id.version"), as the package management (part 048) creates them.
    /// </summary>
    internal sealed class FolderInfoFactory : INugetPluginFolderInfoFactory
    {
        public INugetPluginFolderInfo CreateFolderInfo(string folderPath) => new PluginFolderInfo(folderPath);

        public INugetPluginFolderInfo CreateFolderInfo(DirectoryInfo folderInfo) => new PluginFolderInfo(folderInfo);

        public IEnumerable<INugetPluginFolderInfo> CreateFolderInfos(string parentFolderPath) => this.CreateFolderInfos(new DirectoryInfo(parentFolderPath));

        /// <summary>
        /// Every subfolder of the parent becomes a folder info, with no filter on its name.
        /// </summary>
        public IEnumerable<INugetPluginFolderInfo> CreateFolderInfos(DirectoryInfo parentFolderInfo) => parentFolderInfo.GetDirectories().Select(this.CreateFolderInfo);

        /// <summary>
        /// The cast expects every folder info to come from this factory.
        /// </summary>
        public INugetPluginFolderInfo GetHighestVersion(IEnumerable<INugetPluginFolderInfo> nugetPluginFolders) =>
            PluginFolderInfo.GetHighestVersion(nugetPluginFolders.Cast<PluginFolderInfo>());
    }

    public sealed class PluginTests : IDisposable
    {
        /// <summary>
        /// {0} is the id and {1} the version, both filled in by string.Format in AddPlugin. The
        /// title is what the tests read back as PackageTitle.
        /// </summary>
        private const string Nuspec =
            "<package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata>" +
            "<id>{0}</id><version>{1}</version><title>Test board</title><authors>DortaTor</authors>" +
            "<description>A board for the tests</description><tags>evaluation</tags></metadata></package>";

        /// <summary>
        /// The folder is created by the first AddPlugin call and removed by Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "csa-plugins-" + Guid.NewGuid().ToString("N"));
        private readonly RecordingExtensionPointManager extensions = new RecordingExtensionPointManager();
        private readonly PluginRepository repository;

        public PluginTests()
        {
            var cache = new PluginXmlCache();
            // One PluginXmlCache is shared by the package plug-in factory and the repository.
            this.repository = new PluginRepository(new NugetPackagePluginFactory(cache), new FolderInfoFactory(), this.extensions, cache);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private string AddPlugin(string id, string version, bool withManifest)
        {
            // CreateDirectory also creates the missing temporary parent folder and returns the
            // full path, which the tests compare with PluginPath.
            var pluginFolder = Directory.CreateDirectory(Path.Combine(this.folder, $"{id}.{version}")).FullName;
            File.WriteAllText(Path.Combine(pluginFolder, id + ".nuspec"), string.Format(Nuspec, id, version));
            if (withManifest)
            {
                File.WriteAllText(Path.Combine(pluginFolder, id + ".extensions.xml"), "<Extensions />");
            }

            // An unsigned assembly of the plug-in, named after it.
            File.Copy(typeof(PluginTests).Assembly.Location, Path.Combine(pluginFolder, id + ".dll"));
            return pluginFolder;
        }

        [Fact]
        public void RepositoryLoadsHighestVersionOfInstalledPluginWithItsManifest()
        {
            this.AddPlugin("Board.Test", "1.0.0", true);
            // Both folders have the same id, and only the 1.2.0 folder is expected to load.
            var newest = this.AddPlugin("Board.Test", "1.2.0", true);

            // Scanning the folder loads the plug-ins and their manifests.
            this.repository.SetPluginsFolder(this.folder);

            var plugin = this.repository.Plugins.Single();
            Assert.Equal("Board.Test", plugin.PluginId);
            Assert.Equal("1.2.0", plugin.SemanticPackageVersion);
            Assert.Equal("Test board", plugin.PackageTitle);
            Assert.Equal(newest, plugin.PluginPath);
            Assert.Equal(PluginLoadStatus.ExtensionsLoaded, plugin.LoadStatus);
            // The manager was called exactly once, with the manifest from the newest folder.
            Assert.Equal(Path.Combine(newest, "Board.Test.extensions.xml"), this.extensions.Manifests.Single());
            Assert.Equal(Path.Combine(newest, "Board.Test.dll"), plugin.AssemblyReferences.Single().Path);
        }

        [Fact]
        public void UpdateWithATwoDigitVersionPartIsOffered()
        {
            this.AddPlugin("Board.Test", "1.9.0", true);
            this.repository.SetPluginsFolder(this.folder);
            var feed = Path.Combine(this.folder, "feed");
            PackageTests.BuildPackage(feed, "Board.Test", "1.9.0");
            PackageTests.BuildPackage(feed, "Board.Test", "1.10.0");
            // Reads a built nupkg from the feed as a package with an empty source.
            Csa.Package.Package Read(string version) => new Csa.Package.Package(new PackageSource(), new NuGet.OptimizedZipPackage(Path.Combine(feed, $"Board.Test.{version}.nupkg")));

            // Passes the installed plug-in, its own 1.9.0 package, no further packages and one
            // update candidate.
            var package = new PluginPackage(this.repository.Plugins.Single(), Read("1.9.0"), new Csa.Package.Package[0], new[] { Read("1.10.0") });

            Assert.Equal(PackageState.UpdateAvailable, package.State);
            // 1.10.0 counts as newer than 1.9.0, so the version parts are compared as numbers.
            // Compared as text, 1.10 would sort before 1.9.
            Assert.Equal("1.10.0", package.Updates.Single().SemanticPackageVersion);
        }

        [Fact]
        public void FolderWithoutManifestGivesAnEmptyPlugin()
        {
            this.AddPlugin("Board.NoManifest", "1.0.0", false);

            this.repository.SetPluginsFolder(this.folder);

            var plugin = this.repository.Plugins.Single();
            Assert.Equal("Board.NoManifest", plugin.PluginId);
            Assert.Empty(plugin.Extensions);
            // With no manifest, the extension point manager is never asked to load anything.
            Assert.Empty(this.extensions.Manifests);
        }

        [Fact]
        public void UnsignedPluginIsReportedAsNotVerified()
        {
            this.AddPlugin("Board.Unsigned", "1.0.0", true);
            this.repository.SetPluginsFolder(this.folder);
            var plugin = this.repository.Plugins.Single();

            Assert.False(plugin.IsProperlySigned());
            Assert.Contains("not verified", plugin.GetSigningErrorMessage());
        }

        [Fact]
        public void SignedPluginChangedAfterSigningIsNotVerified()
        {
            var dll = Path.Combine(this.AddPlugin("Board.Signed", "1.0.0", true), "Board.Signed.dll");

            // Signs the plug-in's assembly with Mono's Authenticode tools, under a root that this user trusts
            // for the test.
            Run("makecert", $"-r -n \"CN=Plug-in Test Signer\" -sv \"{this.folder}/test.pvk\" \"{this.folder}/test.cer\"");
            Run("cert2spc", $"\"{this.folder}/test.cer\" \"{this.folder}/test.spc\"");
            Run("signcode", $"-spc \"{this.folder}/test.spc\" -v \"{this.folder}/test.pvk\" -a sha256 \"{dll}\"");
            var root = new X509Certificate2(Path.Combine(this.folder, "test.cer"));
            // Adding the root to the user's Root store makes the signature chain trusted during
            // the test. The finally block removes it again.
            var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(root);
            try
            {
                // Before the change, the signature is reported as signed.
                Assert.True(PluginSignatureValidator.GetCertificate(dll).IsSigned);

                // One byte of the signed image changes afterwards.
                var image = File.ReadAllBytes(dll);
                // XOR with 0xFF flips every bit of the middle byte, so the file no longer matches
                // its signed hash.
                image[image.Length / 2] ^= 0xFF;
                File.WriteAllBytes(dll, image);

                // The repository scans the folder again and picks up the changed file.
                this.repository.SetPluginsFolder(this.folder);
                Assert.False(this.repository.Plugins.Single().IsProperlySigned());
            }
            finally
            {
                store.Remove(root);
                store.Close();
            }
        }

        private static void Run(string tool, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Standard output is read to the end before waiting, so a tool that writes a lot
                // cannot block on a full pipe while the test waits for it to exit.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Any non-zero exit code fails the test.
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
