/*
 * Drives the legacy-module model through its prompts by calling Init and Ok, taking each
 * StateChanged event from a blocking queue with a 30-second wait per event. A loopback
 * HttpListener, answered on a background thread, serves files from the site subfolder of a
 * per-test temp folder and answers 404 for anything absent. LocalModules points the version-file
 * and installer downloads at that server and into a downloads subfolder, while the version
 * comparison stays with a real QuikEvalFunctionality. Each test writes its version file first and
 * then builds the model; Dispose closes the server and deletes the whole folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DortaTor.Csa.ExternalProcesses;
using Xunit;

namespace Board.LegacyQevModules.Tests
{
    /// <summary>
    /// The legacy-module model with its downloader, file system and process starter, against an HTTP server on
    /// 127.0.0.1 that serves the update files from a folder. The module lookup and the update source (registry
    /// keys and the update site in QuikEvalFunctionality) are given by <see cref="LocalModules"/>; the version rules
    /// are QuikEvalFunctionality's own.
    /// </summary>
    public sealed class LegacyQevModulesModelTests : IDisposable
    {
        /// <summary>
        /// Class id passed to Init and used as the version file name, software/version/D2315.txt on
        /// the site.
        /// </summary>
        private const string ClassId = "D2315";

        /// <summary>
        /// A new GUID-named folder for each test instance, so runs do not share files; it holds the
        /// site tree, the module script, its marker file and the downloads.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qev-test-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener server = new HttpListener();
        private readonly string site;
        private readonly Thread serving;
        /// <summary>
        /// Filled by the model's StateChanged handler and drained by Next, so a test can wait for
        /// events raised on other threads.
        /// </summary>
        private readonly BlockingCollection<LegacyQevModelStateChangedEventArgs> states = new BlockingCollection<LegacyQevModelStateChangedEventArgs>();

        public LegacyQevModulesModelTests()
        {
            // The version folder must exist before a test writes into it; its place under site
            // matches the software/version/ URL path that LocalModules requests.
            Directory.CreateDirectory(Path.Combine(this.folder, "site", "software", "version"));
            // Port 0 lets the system pick a free loopback port; the TcpListener is stopped at once
            // so the HttpListener can bind that port under the prefix built from it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            this.site = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            this.server.Prefixes.Add(this.site);
            this.server.Start();
            this.serving = new Thread(this.Serve) { IsBackground = true };
            this.serving.Start();
        }

        public void Dispose()
        {
            // Closing the listener ends the serving loop (IsListening turns false or GetContext
            // throws) before the folder and the files it serves are deleted.
            this.server.Close();
            Directory.Delete(this.folder, true);
        }

        private void Serve()
        {
            while (this.server.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request arrives; an HttpListenerException, as when
                    // the listener is closed, ends the thread.
                    context = this.server.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }

                var file = Path.Combine(this.folder, "site", context.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(file))
                {
                    var bytes = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // No installer file is ever written, so the missing-module test gets this 404.
                    context.Response.StatusCode = 404;
                }

                context.Response.Close();
            }
        }

        /// <summary>
        /// A module program that leaves a marker file, as the registry would name it.
        /// </summary>
        private string Module()
        {
            // The script creates the ran marker when it is executed, and chmod makes it runnable,
            // so these tests need sh and chmod on the machine.
            var module = Path.Combine(this.folder, "module.sh");
            File.WriteAllText(module, "#!/bin/sh\ntouch \"" + Path.Combine(this.folder, "ran") + "\"\n");
            Process.Start("chmod", "+x \"" + module + "\"").WaitForExit();
            return module;
        }

        private LegacyQevModulesModel Model(string modulePath)
        {
            // Real process, downloader and file-system factories, so the model downloads over HTTP
            // and starts the script for real.
            var model = new LegacyQevModulesModel(new LocalModules(this.site, this.folder, modulePath), new ExternalProcessFactory(), new DownloaderFactory(), new FileSystem());
            model.StateChanged += (sender, e) => this.states.Add(e);
            return model;
        }

        private LegacyQevModelStateChangedEventArgs Next()
        {
            Assert.True(this.states.TryTake(out var state, TimeSpan.FromSeconds(30)), "No state change");
            return state;
        }

        [Fact]
        public void FoundModuleIsCheckedForUpdatesOnTheSiteAndRun()
        {
            // Three comma-separated fields: a version, the installer URL on this site and a last
            // version field; only the last field differs from the next test, where it turns
            // NoUpdatesMessage into GuDownloadUpdatePrompt.
            File.WriteAllText(Path.Combine(this.folder, "site", "software", "version", ClassId + ".txt"), "002.0000.0000.013," + this.site + "ins2315.msi,0.0.0");
            using (var model = this.Model(this.Module()))
            {
                model.Init(ClassId);
                var prompt = this.Next();
                Assert.Equal(LegacyQevModulesModel.GuCheckUpdatePrompt, prompt.Message);
                Assert.Equal(("Yes", "No"), (prompt.OkButtonText, prompt.CancelButtonText));

                model.Ok();
                // The first state after Ok shows progress while the version file downloads.
                Assert.True(this.Next().ShowProgress);
                Assert.Equal(LegacyQevModulesModel.NoUpdatesMessage, this.Next().Message);
                // The downloaded version file and its folder are gone.
                Assert.Empty(Directory.GetDirectories(Path.Combine(this.folder, "downloads")));

                model.Ok();
                Assert.Equal(LegacyQevModulesModel.RunPrompt, this.Next().Message);
                model.Ok();
                Assert.Equal(LegacyQevModulesModel.RunningMessage, this.Next().Message);
                // Started through ProcessMonitor; when it ends, the model offers to run it again.
                Assert.Equal(LegacyQevModulesModel.RunPrompt, this.Next().Message);
                Assert.True(File.Exists(Path.Combine(this.folder, "ran")));
            }
        }

        [Fact]
        public void SiteVersionNewerThanTheModuleFileIsOfferedForDownload()
        {
            File.WriteAllText(Path.Combine(this.folder, "site", "software", "version", ClassId + ".txt"), "002.0000.0000.013," + this.site + "ins2315.msi,0.0.1");
            using (var model = this.Model(this.Module()))
            {
                model.Init(ClassId);
                // Next discards the check prompt here and the progress state after Ok, so the
                // third event is the result of the comparison.
                this.Next();
                model.Ok();
                this.Next();
                Assert.Equal(LegacyQevModulesModel.GuDownloadUpdatePrompt, this.Next().Message);
            }
        }

        [Fact]
        public void InvalidVersionFileEndsInTheErrorStateWithTheReportIssueButton()
        {
            // A single field with no commas makes the invalid version file.
            File.WriteAllText(Path.Combine(this.folder, "site", "software", "version", ClassId + ".txt"), "0.0.1");
            using (var model = this.Model(this.Module()))
            {
                model.Init(ClassId);
                this.Next();
                model.Ok();
                this.Next();
                var error = this.Next();
                Assert.StartsWith(LegacyQevModulesModel.ErrorMessage, error.Message);
                Assert.Contains("the downloaded version file was invalid", error.Message);
                Assert.True(error.ShowReportIssueButton);
            }
        }

        [Fact]
        public void MissingModuleIsOfferedForDownloadAndAFailedDownloadEndsInTheErrorState()
        {
            // With a null module path FindModule finds nothing, so the model starts on the
            // download prompt instead of the update check.
            using (var model = this.Model(null))
            {
                model.Init(ClassId, "LTC2315");
                Assert.Equal(LegacyQevModulesModel.DownloadPrompt, this.Next().Message);

                // The site has no installer for it.
                model.Ok();
                Assert.Equal(LegacyQevModulesModel.DownloadingMessage, this.Next().Message);
                var error = this.Next();
                // The 404 from Serve reaches the message through the downloader's error text.
                Assert.StartsWith(LegacyQevModulesModel.ErrorMessage + "\r\nError was: Error downloading software.", error.Message);
                Assert.Contains("(404)", error.Message);

                // OK starts over.
                model.Ok();
                Assert.Equal(LegacyQevModulesModel.DownloadPrompt, this.Next().Message);
            }
        }

        /// <summary>
        /// The registry and update site of QuikEvalFunctionality, on this machine: the module found (or not), the
        /// guided updater, and the site on 127.0.0.1. The version rules are QuikEvalFunctionality's.
        /// </summary>
        private sealed class LocalModules : IQuikEvalFunctionality
        {
            /// <summary>
            /// Real instance for the members passed through: mutex timeout, new-version URL,
            /// updater lookup and version comparison.
            /// </summary>
            private readonly QuikEvalFunctionality functionality = new QuikEvalFunctionality();
            private readonly string site;
            private readonly string downloads;
            private readonly string module;

            public LocalModules(string site, string folder, string module)
            {
                this.site = site;
                this.downloads = Path.Combine(folder, "downloads");
                this.module = module;
            }

            public int MutexTimeoutMs => this.functionality.MutexTimeoutMs;

            /// <summary>
            /// Returns the given path for any class id, null included in the missing-module test.
            /// </summary>
            public string FindModule(string classId) => this.module;

            /// <summary>
            /// Ignores the class id and name; the site never holds this file.
            /// </summary>
            public DownloadSourceAndDestination GetInstallerUrlAndPath(string classId) => this.Download("quikeval/ins2315.msi");

            public DownloadSourceAndDestination GetInstallerUrlAndPath(string classId, string qevName) => this.GetInstallerUrlAndPath(classId);

            public DownloadSourceAndDestination GetNewVersionUrlAndPath(string classId, string versionText) => this.functionality.GetNewVersionUrlAndPath(classId, versionText);

            public DownloadSourceAndDestination GetVersionFileUrlAndPath(string classId) => this.Download("software/version/" + classId + ".txt");

            public UpdaterType GetUpdaterType(string classId) => UpdaterType.Generic;

            public string MuFindUpdater(string modulePath) => this.functionality.MuFindUpdater(modulePath);

            public bool NewVersionAvailable(string modulePath, string versionText) => this.functionality.NewVersionAvailable(modulePath, versionText);

            /// <summary>
            /// Each download goes into its own random subfolder of downloads under the file name
            /// from the URL path, e.g. software/version/D2315.txt lands at
            /// downloads/&lt;random&gt;/D2315.txt; the first test asserts that such folders are
            /// gone after the check.
            /// </summary>
            private DownloadSourceAndDestination Download(string path) =>
                new DownloadSourceAndDestination(new Uri(this.site + path), Path.Combine(this.downloads, Path.GetRandomFileName(), Path.GetFileName(path)));
        }
    }
}
