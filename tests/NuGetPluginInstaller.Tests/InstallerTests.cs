/*
 * End-to-end tests of the plug-in installer. Each test writes packages into two folder feeds under
 * a per-instance temp root. It then starts the installer in a separate mono process, passing the
 * feeds joined by ';' and a destination folder. Finally it checks the exit code, the console text
 * and which id.version folders exist under the destination. The constructor does not create the
 * destination, so only the installer makes it, which the usage test relies on. Dispose removes the
 * whole root, feeds and installs alike.
 */
using System;
using System.Diagnostics;
using System.IO;
using NuGet;
using Xunit;

namespace NuGetPluginInstaller.Tests
{
    /// <summary>
    /// Runs the installer's own Main, as the command line does, on folder feeds whose packages the
    /// tests write with NuGet.Core.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The "npi-" prefixed GUID folder is new for every test instance, so no test sees another
        /// test's feeds or installs.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "npi-" + Guid.NewGuid().ToString("N"));
        private readonly string feedA, feedB, dest;

        public InstallerTests()
        {
            feedA = Directory.CreateDirectory(Path.Combine(root, "feedA")).FullName;
            feedB = Directory.CreateDirectory(Path.Combine(root, "feedB")).FullName;
            dest = Path.Combine(root, "dest");
            // Every package built by Pack carries this one file as its content, renamed after the
            // package id.
            File.WriteAllText(Path.Combine(root, "readme.txt"), "plug-in");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Writes id.version.nupkg into the feed. A dependency is given with no version range, so
        /// any version of it satisfies it. A null framework leaves its dependency set without a
        /// target framework, while a given framework name puts the dependency in that framework's
        /// group.
        /// </summary>
        private void Pack(string feed, string id, string version, string dependency = null, System.Runtime.Versioning.FrameworkName framework = null)
        {
            var builder = new PackageBuilder { Id = id, Version = SemanticVersion.Parse(version), Description = id };
            builder.Authors.Add("tests");
            if (dependency != null)
                builder.DependencySets.Add(new PackageDependencySet(framework, new[] { new PackageDependency(dependency) }));
            builder.Files.Add(new PhysicalPackageFile { SourcePath = Path.Combine(root, "readme.txt"), TargetPath = "content/" + id + ".txt" });
            using (var stream = File.Create(Path.Combine(feed, id + "." + version + ".nupkg")))
                builder.Save(stream);
        }

        // One run per process, as users start it: the program keeps its log file open until it exits.
        private (int code, string output) Run(params string[] args)
        {
            // The assembly that holds myLogger is the installer itself; LocalPath turns its
            // CodeBase file URI into a path mono can run.
            var exe = new Uri(typeof(myLogger).Assembly.CodeBase).LocalPath;
            // Each argument is wrapped in double quotes, so a feed list or folder containing
            // spaces reaches Main as one argument.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all makes Mono map Windows-style paths, with backslashes and differing
            // letter case, onto the file system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Standard output is drained asynchronously while waiting, so a full pipe cannot
                // block the child before it exits; standard error is read only afterwards.
                var output = process.StandardOutput.ReadToEndAsync();
                // After sixty seconds the assertion fails the test instead of letting it hang.
                Assert.True(process.WaitForExit(60000), "installer did not finish");
                return (process.ExitCode, output.Result + process.StandardError.ReadToEnd());
            }
        }

        /// <summary>
        /// Both feeds go to the installer as a single argument, separated by ';'.
        /// </summary>
        private string Feeds => feedA + ";" + feedB;

        /// <summary>
        /// A package counts as installed when its id.version folder exists under the destination.
        /// </summary>
        private bool Installed(string folder) => Directory.Exists(Path.Combine(dest, folder));

        [Fact]
        public void InstallsNewestBoardAndHardwarePackagesFromAllFeeds()
        {
            // Board.Alpha's newest version is in feedB and depends on Hardware.Base, which only
            // feedA holds, so the run must combine both feeds. The test expects Board.* and
            // Hardware.* ids to be installed, and Other.Thing not.
            Pack(feedA, "Board.Alpha", "1.0.0");
            Pack(feedB, "Board.Alpha", "1.1.0", "Hardware.Base");
            Pack(feedA, "Hardware.Base", "2.0.0");
            Pack(feedA, "Board.Beta", "1.0.0");
            Pack(feedB, "Board.Beta", "1.1.0-beta");
            Pack(feedB, "Hardware.Probe", "1.0.0");
            Pack(feedB, "Other.Thing", "1.0.0");

            var (code, output) = Run(Feeds, dest);

            Assert.Equal(0, code);
            Assert.True(Installed("Board.Alpha.1.1.0"), output);
            Assert.False(Installed("Board.Alpha.1.0.0"));
            Assert.True(Installed("Hardware.Base.2.0.0"));
            Assert.True(Installed("Hardware.Probe.1.0.0"));
            // Prerelease counts: the newest version of all is taken.
            Assert.True(Installed("Board.Beta.1.1.0-beta"));
            Assert.False(Installed("Other.Thing.1.0.0"));
            // Only the nuspec is kept, not the package file.
            Assert.True(File.Exists(Path.Combine(dest, "Board.Alpha.1.1.0", "Board.Alpha.1.1.0.nuspec")));
            Assert.False(File.Exists(Path.Combine(dest, "Board.Alpha.1.1.0", "Board.Alpha.1.1.0.nupkg")));
        }

        [Fact]
        public void FeedWithNothingNewerChangesNothingAndANewerVersionUpdates()
        {
            Pack(feedA, "Board.Alpha", "1.0.0");
            // The first run installs 1.0.0. The second run finds nothing newer and must print
            // neither Installing nor Updating.
            Assert.Equal(0, Run(Feeds, dest).code);

            var (code, output) = Run(Feeds, dest);
            Assert.Equal(0, code);
            Assert.DoesNotContain("Installing", output);
            Assert.DoesNotContain("Updating", output);

            // Version 1.2.0 in the other feed is newer than the installed 1.0.0, so the next run
            // replaces the old folder with the new one.
            Pack(feedB, "Board.Alpha", "1.2.0");
            (code, output) = Run(Feeds, dest);
            Assert.Equal(0, code);
            Assert.Contains("Updating Board.Alpha", output);
            Assert.True(Installed("Board.Alpha.1.2.0"));
            Assert.False(Installed("Board.Alpha.1.0.0"));
        }

        [Fact]
        public void UnresolvableDependencyFailsThatPackageOnlyAndReturnsMinusOne()
        {
            // Lib.Missing is in no feed, so only Board.Alpha fails. Board.Beta still installs, and
            // the exit code reports the failure.
            Pack(feedA, "Board.Alpha", "1.0.0", "Lib.Missing");
            Pack(feedA, "Board.Beta", "1.0.0");

            var (code, output) = Run(Feeds, dest);

            Assert.Equal(255, code); // -1, as the exit status of a process
            Assert.Contains("Failed to install Board.Alpha", output);
            Assert.False(Installed("Board.Alpha.1.0.0"));
            Assert.True(Installed("Board.Beta.1.0.0"));
        }

        [Fact]
        public void DependencyMissingFromAnInstalledPackageIsInstalledAgain()
        {
            Pack(feedA, "Board.Alpha", "1.0.0", "Lib.Common");
            Pack(feedB, "Lib.Common", "3.0.0");
            Assert.Equal(0, Run(Feeds, dest).code);
            // Removing the dependency's folder leaves Board.Alpha installed but incomplete; the
            // next run must notice this even though no package is newer.
            Directory.Delete(Path.Combine(dest, "Lib.Common.3.0.0"), true);

            var (code, output) = Run(Feeds, dest);

            Assert.Equal(0, code);
            Assert.Contains("Installing Missing Dependency Lib.Common 3.0.0", output);
            Assert.True(Installed("Lib.Common.3.0.0"));
        }

        [Fact]
        public void DependencyOfAFrameworkGroupMissingFromAnInstalledPackageIsInstalledAgain()
        {
            // The same case as above, with the dependency inside a .NET Framework 4.0 group
            // instead of a set without a framework.
            Pack(feedA, "Board.Alpha", "1.0.0", "Lib.Common", new System.Runtime.Versioning.FrameworkName(".NETFramework,Version=v4.0"));
            Pack(feedB, "Lib.Common", "3.0.0");
            Assert.Equal(0, Run(Feeds, dest).code);
            Directory.Delete(Path.Combine(dest, "Lib.Common.3.0.0"), true);

            var (code, output) = Run(Feeds, dest);

            Assert.Equal(0, code);
            Assert.True(Installed("Lib.Common.3.0.0"), output);
        }

        [Fact]
        public void MissingArgumentPrintsUsageAndReturnsOne()
        {
            // Only the feed argument is given; the destination is missing.
            var (code, output) = Run(feedA);

            Assert.Equal(1, code);
            Assert.True(output.StartsWith("Usage: "), output);
            // A run that ends in the usage message creates no destination folder.
            Assert.False(Directory.Exists(dest));
        }
    }
}
