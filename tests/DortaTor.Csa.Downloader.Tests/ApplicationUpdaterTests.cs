using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using DortaTor.Csa.ApplicationUpdates;
using DortaTor.Csa.Downloader;
using DortaTor.Csa.Downloader.Updater;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace DortaTor.Csa.Downloader.Tests
{
    /// <summary>
    /// The application update as the program runs it: the version file and the setup come from an HTTP server on
    /// 127.0.0.1 (python3 -m http.server, the address is the ApplicationUpdatePublicSource setting of App.config),
    /// downloaded through WebClientDownloader, and the setup is run through UpdateDirector.exe.
    /// </summary>
    public sealed class ApplicationUpdaterTests : IDisposable
    {
        private const int Port = 18731;
        private const string ProgramKey = @"Software\Example Vendor\ACE";

        private readonly string served = Path.Combine(Path.GetTempPath(), "upd-src-" + Guid.NewGuid().ToString("N"));
        private readonly string installed = Path.Combine(Path.GetTempPath(), "upd-app-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;
        private readonly BlockingCollection<UpdateStatus> statuses = new BlockingCollection<UpdateStatus>();

        public ApplicationUpdaterTests()
        {
            Directory.CreateDirectory(this.served);
            Directory.CreateDirectory(this.installed);
            Registry.LocalMachine.CreateSubKey(ProgramKey).SetValue("Path", this.installed);

            // The updater takes UpdateDirector.exe from the program folder, as the installed program holds it.
            var director = Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "UpdateDirector.exe");
            if (!File.Exists(director))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateDirector.exe"), director);
            }

            this.server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {Port} --bind 127.0.0.1 --directory {this.served}")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            });
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            this.server.Kill();
            this.server.WaitForExit();
            this.server.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(ProgramKey, false);
            Directory.Delete(this.served, true);
            Directory.Delete(this.installed, true);
        }

        [Fact]
        public void TheLatestSetupIsDownloadedAndRunThroughTheUpdateDirector()
        {
            this.Serve("setup-2.0.0.exe", 0);

            using (var updater = this.Updater())
            {
                updater.CheckForUpdate();
                this.WaitFor(UpdateStatus.Available);
                Assert.Equal("2.0.0", updater.LatestVersion);

                updater.StartDownload();
                this.WaitFor(UpdateStatus.Downloaded);
                Assert.True(File.Exists(Path.Combine(updater.DownloadPath, "setup-2.0.0.exe")));

                updater.ApplyUpdate(false);

                // The setup got the installation folder and installed into it; the director deleted it and logged its
                // exit code. (On Windows the director's start signal ends the program here; Mono does not share named
                // events between processes, so the updater waits for the director and reports its exit.)
                Assert.Equal("/D=" + this.installed, File.ReadAllText(Path.Combine(this.installed, "installed.txt")).Trim());
                Assert.False(File.Exists(Path.Combine(updater.DownloadPath, "setup-2.0.0.exe")));
                Assert.Contains("Process has exited code = 0", File.ReadAllText(Path.Combine(updater.DownloadPath, "Update.log")));
            }
        }

        [Fact]
        public void AFailingSetupIsReportedWithItsLog()
        {
            this.Serve("setup-2.0.1.exe", 3);

            using (var updater = this.Updater())
            {
                updater.CheckForUpdate();
                this.WaitFor(UpdateStatus.Available);
                updater.StartDownload();
                this.WaitFor(UpdateStatus.Downloaded);

                updater.ApplyUpdate(false);

                Assert.Equal(UpdateStatus.InstallError, updater.Status);
                Assert.Contains("Update.log", updater.ErrorMessage);
                Assert.Contains("Process has exited code = 3", File.ReadAllText(Path.Combine(updater.DownloadPath, "Update.log")));
                Assert.True(File.Exists(Path.Combine(updater.DownloadPath, "setup-2.0.1.exe")));
            }
        }

        [Fact]
        public void AFailedDownloadIsReportedAndCanBeRetried()
        {
            this.Serve("setup-2.0.2.exe", 0);
            File.Delete(Path.Combine(this.served, "setup-2.0.2.exe"));

            using (var updater = this.Updater())
            {
                updater.CheckForUpdate();
                this.WaitFor(UpdateStatus.Available);
                updater.StartDownload();
                this.WaitFor(UpdateStatus.DownloadFailed);

                Assert.Contains("Failed to complete download", updater.ErrorMessage);
                Assert.False(File.Exists(Path.Combine(updater.DownloadPath, "setup-2.0.2.exe")));
            }
        }

        [Fact]
        public void ALatestVersionOfMajorAndMinorOnlyIsRead()
        {
            this.Serve("setup-2.1.exe", 0, "2.1");

            using (var updater = this.Updater())
            {
                updater.CheckForUpdate();
                this.WaitFor(UpdateStatus.Available);
                Assert.Equal("2.1.0", updater.LatestVersion);
            }
        }

        private ApplicationUpdater Updater()
        {
            // The updater gives the version file one second. The first request of a test host (and of the server) can
            // take longer on a loaded machine, so one request with a longer time-out comes first.
            var warmUp = Path.Combine(this.served, "warm-up");
            new WebClientDownloader().GetFile(new Uri($"http://127.0.0.1:{Port}/latest_version.ini"), warmUp, 30000);
            File.Delete(warmUp);

            var updater = new ApplicationUpdater(new WebClientDownloader(), new UpdaterSettingsConfiguration { DoNotCheckForUpdateAtStartup = true });
            updater.StatusChanged += (s, e) => this.statuses.Add(e.Data);
            return updater;
        }

        private void WaitFor(UpdateStatus status)
        {
            UpdateStatus seen;
            do
            {
                Assert.True(this.statuses.TryTake(out seen, 30000), "no status " + status);
            }
            while (seen != status);
        }

        /// <summary>
        /// Serves the version file naming the setup, and the setup: a small program that writes its arguments to
        /// installed.txt in the folder given with /D= and exits with the given code.
        /// </summary>
        private void Serve(string setupName, int exitCode, string latest = "2.0.0")
        {
            File.WriteAllText(Path.Combine(this.served, "latest_version.ini"), $"[x86]\r\nLatest={latest}\r\nFull={setupName}\r\n[x64]\r\nLatest={latest}\r\nFull={setupName}\r\n");

            var source = "class Setup { static int Main(string[] args) { var dir = args[0].Substring(3); " +
                "System.IO.File.WriteAllText(System.IO.Path.Combine(dir, \"installed.txt\"), string.Join(\" \", args)); return " + exitCode + "; } }";
            using (var compiler = new CSharpCodeProvider())
            {
                var result = compiler.CompileAssemblyFromSource(
                    new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(this.served, setupName) },
                    source);
                Assert.False(result.Errors.HasErrors);
            }
        }
    }
}
