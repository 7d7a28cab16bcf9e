/*
 * Keeps the application up to date by polling an update source for a version file, downloading the
 * installer that file names, and handing installation to a helper process. A timer drives the
 * private CheckForUpdate, which downloads and parses the version file, deletes stale installers
 * and sets Status to None, UpdateAvailable or DownloadCompleted. StartDownload runs the installer
 * download on a BackgroundWorker, and CancelDownload can stop it by killing the wget process.
 * ApplyUpdate writes an embedded UpdateDirector.exe, starts it with the names of two global
 * events, and exits this process once the director signals that it has started. Status is read and
 * changed under lockObject, and each change after construction raises StatusChanged.
 */
namespace DortaTor.Csa.Downloader.Updater
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Threading;

    using DortaTor.Csa.Downloader;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.ApplicationUpdates;
    using DortaTor.Csa.Logging;

    public class WgetApplicationUpdater : IApplicationUpdater
    {
        private const string VersionFileName = "latest_version.ini";
        private readonly bool installSilently;
        /// <summary>
        /// Guards Status transitions and serializes version checks; StatusChanged is raised outside
        /// it.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Set while the private CheckForUpdate runs, so the public CheckForUpdate can return at
        /// once instead of queueing behind lockObject.
        /// </summary>
        private readonly ManualResetEvent checking = new ManualResetEvent(false);
        private readonly WgetDownloader downloader = new WgetDownloader();
        private readonly BackgroundWorker downloadUpdateWorker = new BackgroundWorker { WorkerSupportsCancellation = false };

        /// <summary>
        /// Starts as a one-shot timer. StartTimer and StopTimer change its schedule, and Dispose
        /// sets it to null so later calls to those methods do nothing.
        /// </summary>
        private Timer checkTimer;
        private LatestVersionInfo latest;
        private bool disposed;
        private global::NuGet.SemanticVersion currentVersion;

        public WgetApplicationUpdater()
        {
            this.ProductName = RuntimeEnvironment.ApplicationProductName;
            this.Source = RuntimeEnvironment.ApplicationUpdateSource;
            // Math.Max keeps the interval at least 1 minute, so a configured 0 or -5 becomes 1; 10
            // is the fallback handed to SafeCast.
            this.CheckInterval = Math.Max(1, ConfigurationManager.AppSettings["UpdaterCheckIntervalInMinutes"].SafeCast(10));
            this.installSilently = ConfigurationManager.AppSettings["UpdaterInstallSilently"].SafeCast(false);
            this.DownloadPath = Path.Combine(ApplicationDataPathSettings.AppDataFolder, "Updater");
            this.Status = UpdateStatus.CheckPending;
            this.downloadUpdateWorker.DoWork += this.DownloadUpdateWorkerOnDoWork;
            // The directory must exist before the version file or an installer is written into it.
            this.DownloadPath.EnsureDirectoryExists();
            // The first check fires once, 5 seconds after construction; the infinite period makes
            // it one-shot, and StartTimer sets the repeating CheckInterval schedule after each
            // check.
            this.checkTimer = new Timer(this.CheckForUpdate, null, 5000, Timeout.Infinite);
        }

        public event EventHandler<EventArgs<UpdateStatus>> StatusChanged;

        /// <summary>
        /// Gets the humanly readable product name to show to the user.
        /// </summary>
        public string ProductName
        {
            get;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public UpdateStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the source/location of the updates.
        /// </summary>
        public string Source
        {
            get;
        }

        /// <summary>
        /// Gets the update check interval in minutes.
        /// </summary>
        public int CheckInterval
        {
            get;
        }

        /// <summary>
        /// Null until a version file has been parsed successfully.
        /// </summary>
        public string LatestVersion => this.latest?.Version?.ToString();

        public string DownloadPath
        {
            get;
        }

        public string ErrorMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// Before any successful check the file name part is null, so the result is just Source
        /// followed by a slash.
        /// </summary>
        private string LatestInstaller => this.Source + "/" + this.latest?.PreferredInstallFileName;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Public entry for a manual check. It returns immediately if a check is already running;
        /// otherwise it runs one synchronously on the calling thread.
        /// </summary>
        public void CheckForUpdate()
        {
            // WaitOne(0) tests the event without blocking.
            if (this.checking.WaitOne(0))
            {
                return;
            }

            this.StopTimer();
            // The argument goes to the timer-callback overload, which does not read it.
            this.CheckForUpdate(this.Status);
        }

        public void StartDownload()
        {
            lock (this.lockObject)
            {
                if (this.Status == UpdateStatus.Downloading)
                {
                    return;
                }

                // DownloadFailed is accepted alongside UpdateAvailable so that a failed download
                // can be retried.
                if (string.IsNullOrEmpty(this.LatestInstaller) || (this.Status != UpdateStatus.UpdateAvailable && this.Status != UpdateStatus.DownloadFailed))
                {
                    throw new InvalidOperationException("No update is available");
                }

                // Set inside the lock so that a concurrent second call sees Downloading and
                // returns.
                this.Status = UpdateStatus.Downloading;
            }

            this.NotifyStatus(this.Status);
            // The timer stays off during the download so a periodic check can't overwrite
            // Downloading with its own result; the worker restarts the timer when it finishes.
            this.StopTimer();
            this.ErrorMessage = null;
            this.downloadUpdateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Acts only while Downloading. Killing wget makes the worker's GetFile throw, and the
        /// worker then sees DownloadCancelling and returns the status to UpdateAvailable.
        /// </summary>
        public void CancelDownload()
        {
            lock (this.lockObject)
            {
                if (this.Status != UpdateStatus.Downloading)
                {
                    return;
                }

                this.Status = UpdateStatus.DownloadCancelling;
            }

            this.NotifyStatus(this.Status);
            try
            {
                this.downloader.CancelDownload();
            }
            catch (InvalidOperationException x)
            {
                // If wget could not be killed, the download goes on, so the status goes back to
                // Downloading.
                this.NotifyStatus(UpdateStatus.Downloading);
                TraceLogger.WriteLine($"Error cancelling download:{Environment.NewLine}{x}");
            }
        }

        /// <summary>
        /// Runs only from DownloadCompleted or InstallFailed. If the director starts, this process
        /// exits. Every other path that reaches the launch ends with Status InstallFailed and
        /// ErrorMessage set, so the call can be repeated.
        /// </summary>
        public void ApplyUpdate(bool restart)
        {
            lock (this.lockObject)
            {
                if ((this.Status != UpdateStatus.DownloadCompleted) && (this.Status != UpdateStatus.InstallFailed))
                {
                    return;
                }
            }

            var setupFile = Path.Combine(this.DownloadPath, Path.GetFileName(this.LatestInstaller));
            if (!File.Exists(setupFile))
            {
                // The installer is gone, so a check runs again synchronously. The notify that
                // follows also covers a check that failed and returned without setting a status.
                this.CheckForUpdate(null);
                this.NotifyStatus(this.IsLatestAnUpdate() ? UpdateStatus.UpdateAvailable : UpdateStatus.None);
                return;
            }

            string executable;
            if (!RuntimeEnvironment.TryGetInstalledAceExecutablePath(out executable))
            {
                this.ErrorMessage = "Error resolving the " + this.ProductName + " installation location";
                this.NotifyStatus(UpdateStatus.InstallFailed);
                return;
            }

            this.NotifyStatus(UpdateStatus.Installing);
            // Extracts the director into DownloadPath from the assembly's embedded resource.
            var director = this.GetUpdateDirector();
            var logFile = Path.Combine(this.DownloadPath, "Update.log");
            string startedEventName;
            string elevationRequiredEventName;
            // Each event gets a fresh Global name. Only the names go to the director, and this
            // method waits on the handles.
            using (var startedEvent = this.CreateWaitHandle(out startedEventName))
            {
                using (var elevationRequiredEvent = this.CreateWaitHandle(out elevationRequiredEventName))
                {
                    // With restart true and an executable at C:\App\App.exe, options becomes
                    // /runExeOnSuccess="C:\App\App.exe" and outDir becomes /D=C:\App, which is
                    // passed inside /setupArgs.
                    var options = restart ? $" /runExeOnSuccess=\"{executable}\"" : string.Empty;
                    var outDir = $"/D={Path.GetDirectoryName(executable)}";
                    var args = $"/setupExe=\"{setupFile}\" /deleteSetupExe {options} /elevationRequiredEvent=\"{elevationRequiredEventName}\" /startedEvent=\"{startedEventName}\" /setupArgs=\"{outDir}\"";

                    var startInfo = new ProcessStartInfo(director)
                    {
                        WorkingDirectory = this.DownloadPath,
                        Arguments = args,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    };

                    // Removes any Update.log left by an earlier attempt; the exit-code error
                    // message points at this path.
                    logFile.DeleteFile();

                    Process updateProcess = null;
                    try
                    {
                        // Start the process.
                        updateProcess = Process.Start(startInfo);
                        if (updateProcess == null)
                        {
                            throw new InvalidOperationException("Could not start update process");
                        }

                        // Once the update process signals that it has started, this application must exit so the update can proceed.
                        while (!updateProcess.HasExited)
                        {
                            // Each pass waits up to 100 ms on each event, so the loop polls about
                            // every 200 ms until the director exits.
                            if (startedEvent.WaitOne(100))
                            {
                                Environment.Exit(0);
                            }

                            if (elevationRequiredEvent.WaitOne(100))
                            {
                                this.ErrorMessage = "You must provide administrator credentials to run the installer";
                                // Returning from the try still runs the finally, so Status ends as
                                // InstallFailed and this message is kept.
                                return;
                            }
                        }

                        // if we made it here the process exited already
                        throw new InvalidOperationException($"Setup process exited with code {updateProcess.ExitCode}, see {logFile}");
                    }
                    catch (InvalidOperationException x)
                    {
                        // InvalidOperationException, Win32Exception and NotSupportedException are
                        // each logged and reported through ErrorMessage. Win32Exception can come
                        // from Process.Start when it fails to run the director.
                        this.ErrorMessage = x.Message;
                        TraceLogger.WriteLine($"Update install error: {x}");
                        return;
                    }
                    catch (Win32Exception x)
                    {
                        this.ErrorMessage = x.Message;
                        TraceLogger.WriteLine($"Update install error: {x}");
                        return;
                    }
                    catch (NotSupportedException x)
                    {
                        this.ErrorMessage = x.Message;
                        TraceLogger.WriteLine($"Update install error: {x}");
                        return;
                    }
                    finally
                    {
                        // wait for the process to exit and release filesystem locks on files and do other cleanup - than notify the status
                        updateProcess?.WaitForExit(2000);
                        updateProcess?.Dispose();
                        director.DeleteFile();
                        // Reached on every path that leaves the try, including the
                        // elevation-required return.
                        this.NotifyStatus(UpdateStatus.InstallFailed);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once. The timer is set to null so that StartTimer and StopTimer calls from a worker
        /// or check still running become no-ops. CancelDownload does nothing unless a download is
        /// in progress.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                this.disposed = true;
                this.CancelDownload();
                this.checkTimer.Dispose();
                this.checkTimer = null;
                Path.Combine(this.DownloadPath, "UpdateDirector.exe").DeleteFile();
            }
        }

        /// <summary>
        /// Creates an auto-reset, initially unsignalled event in the Global namespace and returns
        /// its name so that another process can open it. BUILTIN\Users are granted Modify and
        /// Synchronize, which is enough to signal and wait on the event. The loop retries with a
        /// new GUID until the name was newly created, so the handle never refers to an event that
        /// already existed.
        /// </summary>
        private EventWaitHandle CreateWaitHandle(out string name)
        {
            var rule = new EventWaitHandleAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null), EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize, System.Security.AccessControl.AccessControlType.Allow);
            var security = new EventWaitHandleSecurity();
            security.AddAccessRule(rule);

            bool createdNew;
            EventWaitHandle handle;
            do
            {
                name = $@"Global\{Guid.NewGuid()}";
                createdNew = false;
                handle = new EventWaitHandle(false, EventResetMode.AutoReset, name, out createdNew, security);
            }
            while (!createdNew);

            return handle;
        }

        private string GetUpdateDirector()
        {
            var director = Path.Combine(this.DownloadPath, "UpdateDirector.exe");
            // The resource name is this type's namespace plus the file name:
            // DortaTor.Csa.Downloader.Updater.UpdateDirector.exe.
            var resource = this.GetType().Namespace + "." + Path.GetFileName(director);
            using (var input = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                if (input == null)
                {
                    // GetUpdateDirector is called outside ApplyUpdate's try, so this exception
                    // reaches ApplyUpdate's caller.
                    throw new InvalidOperationException();
                }

                using (var fileStream = new FileStream(director, FileMode.Create))
                {
                    // Copies one byte per iteration for input.Length bytes; FileMode.Create
                    // truncates any earlier copy.
                    for (var i = 0; i < input.Length; i++)
                    {
                        fileStream.WriteByte((byte)input.ReadByte());
                    }
                }
            }

            return director;
        }

        /// <summary>
        /// Status is written under the lock, but the event is raised after the lock is released, so
        /// handlers run without holding lockObject.
        /// </summary>
        private void NotifyStatus(UpdateStatus status)
        {
            lock (this.lockObject)
            {
                this.Status = status;
            }

            new EventArgs<UpdateStatus>(status).Raise(this, ref this.StatusChanged);
        }

        private void DownloadUpdateWorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // The file name is the URL's last segment, taken before the query string is added, so
            // ApplyUpdate and CheckForUpdate look for the installer at this same path.
            var setupFile = Path.Combine(this.DownloadPath, Path.GetFileName(this.LatestInstaller));
            try
            {
                this.downloader.GetFile(this.LatestInstaller + "?source=update", setupFile);
                this.NotifyStatus(UpdateStatus.DownloadCompleted);
            }
            catch (DownloadException x)
            {
                TraceLogger.WriteLine($"Application updater download error:{Environment.NewLine}{x}");
                this.ErrorMessage = x.Message;
                // Clearing DownloadPath leaves no partial installer that a later check could take
                // as DownloadCompleted.
                this.DownloadPath.ClearDirectory();
                // A kill requested by CancelDownload also arrives here as a DownloadException;
                // this status tells it apart from a real failure.
                if (this.Status == UpdateStatus.DownloadCancelling)
                {
                    this.NotifyStatus(UpdateStatus.UpdateAvailable);
                }
                else
                {
                    this.NotifyStatus(UpdateStatus.DownloadFailed);
                }
            }
            finally
            {
                // Restarts the timer that StartDownload stopped, whatever the outcome of the
                // download.
                this.StartTimer();
            }
        }

        /// <summary>
        /// Serves as the timer callback and as the body of every check; the lock makes checks run
        /// one at a time. On a download, read or parse failure it logs and returns, leaving latest
        /// and Status as they were.
        /// </summary>
        private void CheckForUpdate(object state)
        {
            // Set before taking the lock so that the public CheckForUpdate skips while this check
            // waits or runs.
            this.checking.Set();
            lock (this.lockObject)
            {
                var infoPath = Path.Combine(this.DownloadPath, VersionFileName);
                try
                {
                    // Stops the timer so it doesn't queue another check behind the lock during
                    // this one.
                    this.StopTimer();
                    this.downloader.GetFile(this.Source + "/" + VersionFileName, infoPath);
                    this.latest = new LatestVersionInfo(infoPath);
                }
                catch (DownloadException x)
                {
                    TraceLogger.WriteLine($"Error downloading latest version file:{Environment.NewLine}{x}");
                    return;
                }
                catch (IOException x)
                {
                    TraceLogger.WriteLine($"Error reading latest version file:{Environment.NewLine}{x}");
                    return;
                }
                catch (InvalidDataException x)
                {
                    TraceLogger.WriteLine($"Error parsing latest version information:{Environment.NewLine}{x}");
                    return;
                }
                finally
                {
                    // Runs on success and on each early return. The version file is not kept, the
                    // repeating schedule restarts, and checking is cleared.
                    infoPath.DeleteFile();
                    this.StartTimer();
                    this.checking.Reset();
                }
            }

            // The installer path is DownloadPath plus the file name the version file prefers.
            // Every other .exe in DownloadPath, including a leftover UpdateDirector.exe, is
            // deleted next.
            var setupFile = Path.Combine(this.DownloadPath, this.latest.PreferredInstallFileName);

            // remove old installers
            Directory.GetFiles(this.DownloadPath, "*.exe").Where(f => !f.EqualsIgnoreCase(setupFile)).ToList().ForEach(f => f.DeleteFile());

            if (this.IsLatestAnUpdate())
            {
                // An installer already on disk from an earlier download goes straight to
                // DownloadCompleted.
                this.NotifyStatus(File.Exists(setupFile) ? UpdateStatus.DownloadCompleted : UpdateStatus.UpdateAvailable);
                return;
            }

            this.NotifyStatus(UpdateStatus.None);
        }

        private bool IsLatestAnUpdate()
        {
            var latestVersion = this.latest?.Version;
            if (latestVersion == null)
            {
                return false;
            }

            // The running version is parsed once and then cached.
            this.currentVersion = this.currentVersion ?? new global::NuGet.SemanticVersion(RuntimeEnvironment.CurrentApplicationVersion);

            // When the current version has no 4th component, the 4th component of the latest version is ignored.
            if (this.currentVersion.Version.Revision == 0)
            {
                latestVersion = new global::NuGet.SemanticVersion(latestVersion.Version.Major, latestVersion.Version.Minor, latestVersion.Version.Build, 0);
            }

            return latestVersion.CompareTo(this.currentVersion) > 0;
        }

        private void StartTimer()
        {
            try
            {
                // The field is read once: null once disposed, and a timer disposed meanwhile is caught below.
                this.checkTimer?.Change(TimeSpan.FromMinutes(this.CheckInterval), TimeSpan.FromMinutes(this.CheckInterval));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void StopTimer()
        {
            try
            {
                // A value of -1 for both the due time and the period disables the timer until
                // StartTimer runs.
                this.checkTimer?.Change(-1, -1);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
