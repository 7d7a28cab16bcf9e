/*
 * Tests the plug-in installer console program against two temp folder feeds. Pack writes packages
 * with NuGet.Packaging, and Run starts the executable under mono, returning its exit code and
 * combined output. Installed looks for the nuspec that the installer leaves in each id.version
 * folder. Each test instance has its own root, which Dispose removes with everything in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using Xunit;

namespace PluginInstallerConsoleApp.Tests
{
    /// <summary>
    /// Runs the installer as its users do (mono PluginInstallerConsoleApp.exe "feeds" "plug-in folder") on
    /// folder feeds whose packages the tests write with NuGet.Packaging.
    /// </summary>
    public sealed class InstallerTests : IDisposable
    {
        /// <summary>
        /// The "pic-" prefixed GUID folder is new for every test instance, so feeds and plug-in
        /// folders are never shared between tests.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "pic-" + Guid.NewGuid().ToString("N"));
        private readonly string feedA, feedB, dest;

        public InstallerTests()
        {
            this.feedA = Directory.CreateDirectory(Path.Combine(this.root, "feedA")).FullName;
            this.feedB = Directory.CreateDirectory(Path.Combine(this.root, "feedB")).FullName;
            this.dest = Path.Combine(this.root, "Plugins");
            // This is the content every package ships, renamed to id.extensions.xml; its body is
            // an empty Extensions element.
            File.WriteAllText(Path.Combine(this.root, "manifest.xml"), "<Extensions />");
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        /// <summary>
        /// Writes id.version.nupkg into the feed. A dependency gets the range "1.0.0", which NuGet
        /// reads as version 1.0.0 or higher, in a group for any framework.
        /// </summary>
        private void Pack(string feed, string id, string version, string dependency = null)
        {
            var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse(version), Description = id };
            builder.Authors.Add("tests");
            if (dependency != null)
            {
                builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.AnyFramework, new[] { new PackageDependency(dependency, VersionRange.Parse("1.0.0")) }));
            }

            builder.Files.Add(new PhysicalPackageFile { SourcePath = Path.Combine(this.root, "manifest.xml"), TargetPath = "content/" + id + ".extensions.xml" });
            using (var stream = File.Create(Path.Combine(feed, id + "." + version + ".nupkg")))
            {
                builder.Save(stream);
            }
        }

        private (int code, string output) Run(params string[] args)
        {
            var exe = new Uri(typeof(PluginInstallerLogger).Assembly.CodeBase).LocalPath;
            // Each argument is quoted on its own and the pieces are joined with spaces, so the
            // feed list and the plug-in folder arrive as two arguments even if they contain
            // spaces.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all lets Mono accept Windows-style paths, with backslashes and any letter
            // case.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Standard output is drained asynchronously while waiting, so the child cannot
                // block on a full pipe; the wait gives up after 120 seconds and fails the test.
                var output = process.StandardOutput.ReadToEndAsync();
                Assert.True(process.WaitForExit(120000), "installer did not finish");
                return (process.ExitCode, output.Result + process.StandardError.ReadToEnd());
            }
        }

        /// <summary>
        /// The nuspec inside the id.version folder is named after the id alone:
        /// Board.Alpha.1.1.0/Board.Alpha.nuspec.
        /// </summary>
        private bool Installed(string id, string version) => File.Exists(Path.Combine(this.dest, id + "." + version, id + ".nuspec"));

        [Fact]
        public void InstallsNewestPluginPackagesWithDependenciesFromAllFeedsAndUpdatesThem()
        {
            // Board.Alpha 1.1.0 in feedB outranks 1.0.0 in feedA and pulls in Hardware.Base, which
            // only feedA has. Chip.Beta exists only as a prerelease and is still expected, while
            // Other.Thing is expected to be left out.
            this.Pack(this.feedA, "Board.Alpha", "1.0.0");
            this.Pack(this.feedB, "Board.Alpha", "1.1.0", "Hardware.Base");
            this.Pack(this.feedA, "Hardware.Base", "1.0.0");
            this.Pack(this.feedB, "Chip.Beta", "1.0.0-beta");
            this.Pack(this.feedB, "Other.Thing", "1.0.0");

            var (code, output) = this.Run(this.feedA + ";" + this.feedB, this.dest);

            Assert.Equal(0, code);
            Assert.True(this.Installed("Board.Alpha", "1.1.0"), output);
            Assert.True(this.Installed("Hardware.Base", "1.0.0"), output);
            Assert.True(this.Installed("Chip.Beta", "1.0.0-beta"), output);
            Assert.False(Directory.Exists(Path.Combine(this.dest, "Board.Alpha.1.0.0")));
            Assert.False(Directory.Exists(Path.Combine(this.dest, "Other.Thing.1.0.0")));
            // The run also leaves an ace.accessinfo file at the top of the plug-in folder.
            Assert.True(File.Exists(Path.Combine(this.dest, "ace.accessinfo")));

            // A newer Board.Alpha, now in feedA, replaces the 1.1.0 folder on the next run, while
            // Hardware.Base 1.0.0 stays in place.
            this.Pack(this.feedA, "Board.Alpha", "1.2.0", "Hardware.Base");
            (code, output) = this.Run(this.feedA + ";" + this.feedB, this.dest);

            Assert.Equal(0, code);
            Assert.True(this.Installed("Board.Alpha", "1.2.0"), output);
            Assert.False(Directory.Exists(Path.Combine(this.dest, "Board.Alpha.1.1.0")), output);
            Assert.True(this.Installed("Hardware.Base", "1.0.0"), output);
        }

        [Fact]
        public void APluginWhoseDependencyNoFeedHoldsIsReportedAsAFailure()
        {
            // No feed holds Hardware.Missing, so the dependency cannot be met.
            this.Pack(this.feedA, "Board.Alpha", "1.0.0", "Hardware.Missing");

            var (code, output) = this.Run(this.feedA, this.dest);

            // Any non-zero exit code passes; no specific code is required.
            Assert.NotEqual(0, code);
            Assert.False(this.Installed("Board.Alpha", "1.0.0"), output);
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndFails()
        {
            // One argument is given where the program needs two.
            var (code, output) = this.Run(this.feedA);

            Assert.Equal(1, code);
            Assert.Contains("Usage:", output);
        }
    }
}
