/*
 * Tests the package layer on real NuGet packages written to a temporary folder for each test. It
 * covers an overlay repository stacked over an installed repository, and the installer that
 * unpacks an archive of packages into the plug-in cache. BuildPackage is shared with the plug-in
 * tests and writes a package holding one text file named after its id. Tests that install into the
 * plug-in cache or install path write to shared folders outside the temporary folder, so they
 * delete what they created in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using ICSharpCode.SharpZipLib.Zip;
using NuGet;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class PackageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, which
        /// Dispose removes with all its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "csa-packages-" + Guid.NewGuid().ToString("N"));

        public PackageTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Writes id.version.nupkg into the folder, holding one text file and depending on the given ids.
        /// </summary>
        internal static void BuildPackage(string folder, string id, string version, params string[] dependencies)
        {
            var builder = new PackageBuilder
            {
                Id = id,
                Version = new SemanticVersion(version),
                Description = "A package for the tests",
                Tags = { "AppVersion:1.0" }
            };
            builder.Authors.Add("DortaTor");
            // The text file is written under folder/files and packed at content/id.txt, which is
            // where the tests look for it after installing.
            var file = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "files")).FullName, id + ".txt");
            File.WriteAllText(file, id);
            builder.Files.Add(new PhysicalPackageFile { SourcePath = file, TargetPath = "content/" + id + ".txt" });
            if (dependencies.Any())
            {
                // A null target framework makes the dependency set apply to any framework. Without
                // ids, no set is added at all.
                builder.DependencySets.Add(new PackageDependencySet(null, dependencies.Select(d => new PackageDependency(d))));
            }

            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, $"{id}.{version}.nupkg")))
            {
                builder.Save(stream);
            }
        }

        [Fact]
        public void OverlayListsInstalledPackagesInstallsNewOnesAndKeepsRemovals()
        {
            var source = Path.Combine(this.folder, "source");
            var installedPath = Path.Combine(this.folder, "installed");
            var cache = Path.Combine(this.folder, "cache");
            BuildPackage(source, "Board.Test", "1.0.0", "Lib.Test");
            BuildPackage(source, "Lib.Test", "1.0.0");
            var sourceRepository = new LocalPackageRepository(source);
            var installed = new OptimizedLocalPackageRepository(new DefaultPackagePathResolver(installedPath), new PhysicalFileSystem(installedPath), true)
            {
                PackageSaveMode = PackageSaveModes.Nuspec
            };
            // Lib.Test is installed below the overlay beforehand, so the overlay starts with a
            // package to list.
            installed.AddPackage(sourceRepository.FindPackage("Lib.Test", new SemanticVersion("1.0.0")));

            // New packages land in cache, while packages in installed stay visible through the
            // overlay.
            var overlay = new OverlayPackageRepository(cache, installed);
            // Packages kept as their nuspec are found by id.
            Assert.Equal("1.0.0", overlay.FindPackagesById("Lib.Test").Single().Version.ToString());

            // The package manager uses the overlay's resolver, file system and repository, so both
            // the installation and the dependency check go through the overlay.
            new PackageManager(sourceRepository, overlay.Resolver, overlay.FileSystem, overlay).InstallPackage("Board.Test");

            // The board goes into the overlay as its nuspec and files; its dependency is already installed below it.
            Assert.True(File.Exists(Path.Combine(cache, "Board.Test.1.0.0", "Board.Test.1.0.0.nuspec")));
            Assert.True(File.Exists(Path.Combine(cache, "Board.Test.1.0.0", "content", "Board.Test.txt")));
            Assert.False(Directory.Exists(Path.Combine(cache, "Lib.Test.1.0.0")));
            Assert.NotNull(overlay.FindPackage("Board.Test", new SemanticVersion("1.0.0")));

            // A removed package that is still installed below stays hidden, also for a new instance.
            overlay.RemovePackage(installed.FindPackage("Lib.Test", new SemanticVersion("1.0.0")));
            var restarted = new OverlayPackageRepository(cache, installed);
            Assert.Empty(restarted.FindPackagesById("Lib.Test"));
            Assert.False(restarted.Exists("Lib.Test", new SemanticVersion("1.0.0")));
        }

        [Fact]
        public void ZippedBoardPackagesAreInstalledIntoThePluginCache()
        {
            var content = Path.Combine(this.folder, "zip");
            BuildPackage(content, "Board.Zipped", "1.0.0", "Lib.Zipped");
            BuildPackage(content, "Lib.Zipped", "1.0.0");
            var archive = Path.Combine(this.folder, "boards.acezip");
            // With recursion off, only the two .nupkg files are packed, not the files subfolder
            // that BuildPackage also wrote.
            new FastZip().CreateZip(archive, content, false, null);

            using (var installer = new ZippedPluginsInstaller(archive))
            {
                installer.Install();
            }

            // The plug-in cache is a shared path, so the finally block removes both package
            // folders.
            var board = Path.Combine(PluginPaths.PluginCachePath, "Board.Zipped.1.0.0");
            var library = Path.Combine(PluginPaths.PluginCachePath, "Lib.Zipped.1.0.0");
            try
            {
                Assert.True(File.Exists(Path.Combine(board, "Board.Zipped.1.0.0.nuspec")));
                Assert.True(File.Exists(Path.Combine(board, "content", "Board.Zipped.txt")));
                // Both packages in the archive land in the cache, each in its own id.version
                // folder with its content file.
                Assert.True(File.Exists(Path.Combine(library, "content", "Lib.Zipped.txt")));
            }
            finally
            {
                Directory.Delete(board, true);
                Directory.Delete(library, true);
            }
        }

        [Fact]
        public void ZippedBoardOlderThanTheInstalledOneIsSkipped()
        {
            var content = Path.Combine(this.folder, "zip");
            BuildPackage(content, "Board.Older", "1.0.0");
            // Version 2.0.0 is written outside the zip folder, so the archive holds only 1.0.0.
            BuildPackage(this.folder, "Board.Older", "2.0.0");
            var archive = Path.Combine(this.folder, "boards.acezip");
            new FastZip().CreateZip(archive, content, false, null);

            // Version 2.0.0 is installed as the plug-in folders keep packages: its nuspec in "id.version".
            var installedPath = PluginPaths.PluginInstallPath;
            var installed = new OptimizedLocalPackageRepository(new DefaultPackagePathResolver(installedPath), new PhysicalFileSystem(installedPath), false)
            {
                PackageSaveMode = PackageSaveModes.Nuspec
            };
            // Puts the 2.0.0 package into the real plug-in install path.
            installed.AddPackage(new OptimizedZipPackage(Path.Combine(this.folder, "Board.Older.2.0.0.nupkg")));
            var cached = Path.Combine(PluginPaths.PluginCachePath, "Board.Older.1.0.0");
            try
            {
                using (var installer = new ZippedPluginsInstaller(archive))
                {
                    installer.Install();
                }

                // Because 2.0.0 is installed, the 1.0.0 board from the archive is skipped and no
                // cache folder appears.
                Assert.False(Directory.Exists(cached));
            }
            finally
            {
                // The install path is shared, so the 2.0.0 folder is always deleted. The cache
                // folder is deleted only if it was created.
                Directory.Delete(Path.Combine(installedPath, "Board.Older.2.0.0"), true);
                if (Directory.Exists(cached))
                {
                    Directory.Delete(cached, true);
                }
            }
        }

        [Fact]
        public void ZipWithoutPackagesOrMissingZipIsRefused()
        {
            var archive = Path.Combine(this.folder, "empty.acezip");
            File.WriteAllText(Path.Combine(this.folder, "readme.txt"), "no packages");
            // The readme filter zips only readme.txt, which leaves the archive with no package in
            // it.
            new FastZip().CreateZip(archive, this.folder, false, "readme");

            using (var installer = new ZippedPluginsInstaller(archive))
            {
                // The refusal comes from Install, not from the constructor, and its message starts
                // with a fixed prefix.
                var error = Assert.Throws<InvalidOperationException>(() => installer.Install());
                Assert.StartsWith("ACEZIP installation error", error.Message);
            }

            // A missing archive already fails in the constructor, with FileLoadException.
            Assert.Throws<FileLoadException>(() => new ZippedPluginsInstaller(Path.Combine(this.folder, "missing.acezip")));
        }
    }
}
