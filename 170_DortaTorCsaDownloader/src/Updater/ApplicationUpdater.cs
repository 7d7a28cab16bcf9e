using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using DortaTor.Csa.ApplicationUpdates;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Downloader.Updater
{
    /// <summary>
    /// Encapsulates functionality related to updating the application.
    /// </summary>
    public class ApplicationUpdater : IApplicationUpdater, IDisposable
    {
        private const string VersionFileName = "latest_version.ini";
        private const string InternalVersionFileName = "latest_version_internal.ini";
        private const string RcVersionFileName = "latest_version_rc.ini";

        private readonly object lockObject = new object();
        private readonly ManualResetEvent checking = new ManualResetEvent(false);
        private readonly IWebDownloader downloader;
        private readonly bool installSilently;
        
        private readonly IUpdaterSettings updaterSettings;

        /// <summary>
        /// The background worker for the download process.
        /// </summary>
        private readonly BackgroundWorker downloadUpdateWorker = new BackgroundWorker { WorkerSupportsCancellation = false };

        private bool isComputerInternal;
        
        private Timer checkTimer;

        /// <summary>
        /// The latest version info from the configured update source.
        /// </summary>
        private LatestVersionInfo latest;
    
        /// <summary>
        /// The latest release candidate version info, if RC checks are enabled.
        /// </summary>
        private LatestVersionInfo latestRc;

        private bool disposed;

        /// <summary>
        /// The local computer's version
        /// </summary>
        private Version currentVersion;

        private Version latestVersion;

        private string latestInstallFilename;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpdater" /> class.
        /// </summary>
        public ApplicationUpdater(IWebDownloader downloader, IUpdaterSettings updaterSettings)
        {
      downloader.AssertNotNull(nameof(downloader));
      updaterSettings.AssertNotNull(nameof(updaterSettings));

      this.downloader = downloader;
            this.updaterSettings = updaterSettings;

      ProductName = RuntimeEnvironment.ApplicationProductName;
      CheckInterval = Math.Max(
        1,
        ConfigurationManager.AppSettings["UpdaterCheckIntervalInMinutes"].SafeCast(10));

      installSilently = ConfigurationManager.AppSettings["UpdaterInstallSilently"].SafeCast(false);
      
      DownloadPath = Path.Combine(ApplicationDataPathSettings.AppDataFolder, "Updater");
      Status = UpdateStatus.Unknown;

      downloadUpdateWorker.DoWork += DownloadUpdateWorkerOnDoWork;

      FileSystem.EnsureDirectoryExists(DownloadPath);

      var waitToCheck = this.updaterSettings.DoNotCheckForUpdateAtStartup ? -1 : 5000;
      checkTimer = new Timer(CheckForUpdate, null, waitToCheck, -1);
    }

        /// <inheritdoc />
        public string ProductName { get; }

        /// <inheritdoc />
        public event EventHandler<EventArgs<UpdateStatus>> StatusChanged;

        /// <inheritdoc />
        public UpdateStatus Status { get; private set; }

        /// <inheritdoc />
        public string Source { get; private set; }

        /// <inheritdoc />
        public int CheckInterval { get; }

    /// <inheritdoc />
    public string LatestVersion => this.latestVersion?.ToString() ?? "Unknown";

        /// <inheritdoc />
        public string DownloadPath { get; }

        /// <inheritdoc />
        public string ErrorMessage { get; private set; }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public void CheckForUpdate()
        {
            if (this.checking.WaitOne(0))
            {
                return;
            }

            this.checkTimer.Change(0, -1);
        }

        /// <inheritdoc />
        public void StartDownload()
        {
            bool updateAvailable;
            lock (lockObject)
            {
                updateAvailable = !string.IsNullOrEmpty(latestInstallFilename) && (
                    Status == UpdateStatus.Available ||
                    Status == UpdateStatus.DownloadFailed);

                if (Status == UpdateStatus.Downloading)
                {
                    return;
                }

                if (!updateAvailable)
                {
                    throw new InvalidOperationException("No update is available");
                }

                Status = UpdateStatus.Downloading;
            }

            NotifyStatus(Status);

            StopTimer();

            ErrorMessage = null;
            downloadUpdateWorker.RunWorkerAsync();
        }

        /// <inheritdoc />
        public void CancelDownload()
        {
            lock (lockObject)
            {
                if (Status != UpdateStatus.Downloading)
                {
                    return;
                }

                Status = UpdateStatus.DownloadCanceled;
            }

            NotifyStatus(Status);

            try
            {
                downloader.CancelDownload();
            }
            catch (InvalidOperationException ex)
            {
                NotifyStatus(UpdateStatus.Downloading);
                TraceLogger.WriteLine($"Error cancelling download:{Environment.NewLine}{ex}");
            }
        }

        /// <inheritdoc />
        /// <param name="restart">Restart the application after the installation completes.</param>
        public void ApplyUpdate(bool restart)
        {
            lock (lockObject)
            {    // Signal updates can be applied
                if (Status != UpdateStatus.Downloaded &&
                    Status != UpdateStatus.InstallError)
                {
                    return;
                }
            }

      // Path to the setup file
      var setupFile = Path.Combine(DownloadPath, latestInstallFilename);

            if (!File.Exists(setupFile))
            {
                CheckForUpdate(null);
                return;
            }

            string appExePath;
            if (!RuntimeEnvironment.TryGetInstalledAceExecutablePath(true, out appExePath) &&
                !RuntimeEnvironment.TryGetInstalledAceExecutablePath(false, out appExePath))
            {
                ErrorMessage = $"Error resolving the {ProductName} installation location";
                NotifyStatus(UpdateStatus.InstallError);
                return;
            }

            NotifyStatus(UpdateStatus.Installing);

            var updateDirector = GetUpdateDirector();

            // Arguments used to inform the update director how to launch the upgraded
            // application on success and where to log any informational messages 
            var updateLog = Path.Combine(DownloadPath, "Update.log");
            var runExeSwitch = restart
                                   ? " /runExeOnSuccess=\"" + appExePath + "\""
                                   : string.Empty;

      // Signaled by the update director once the setup has started.
      // Any user is allowed to wait on and set this event.
      string startedEventName;
      EventWaitHandle startedEvent = CreateWaitHandle(out startedEventName);

      try
      {
        string elevationEventName;
        using (var elevationEvent = CreateWaitHandle(out elevationEventName))
        {

          // The arguments used to invoke the update director
          var updateArgs = "/setupExe=\"" + setupFile + "\"" +
          " /deleteSetupExe " +
          runExeSwitch +
          " /elevationRequiredEvent=\"" + elevationEventName + "\"" +
          " /startedEvent=\"" + startedEventName + "\"" +
          " /setupArgs=\"/D=" + Path.GetDirectoryName(appExePath) + "\"";

          // The start info for the UpdateDirector process
          var processStartInfo = new ProcessStartInfo(updateDirector) {
              WorkingDirectory = DownloadPath,
              Arguments = updateArgs,
              WindowStyle = ProcessWindowStyle.Hidden
          };

          // Delete the log file so it doesn't accumulate
          FileSystem.DeleteFile(updateLog, ExceptionAction.Log);

          Process setupProcess = null;

          try
          {
            // Run the update director
            setupProcess = Process.Start(processStartInfo);

            if (setupProcess == null)
            {
              throw new InvalidOperationException("Could not start update process");
            }

            // Wait for the process to exit, checking for permission errors
            while (!setupProcess.HasExited)
            {
              // The setup has started, so this application closes.
              if (startedEvent.WaitOne(100))
              {
                Environment.Exit(0);
              }

              // If the setup could not start because it needs to be run as
              // an administrator, set the ErrorMessage to display
              if (elevationEvent.WaitOne(100))
              {
                ErrorMessage = "You must provide administrator credentials to run the installer";
                return;
              }
            }

            throw new InvalidOperationException(
              $"Setup process exited with code {setupProcess.ExitCode}, see {updateLog}");
          }
          catch (InvalidOperationException ex)
          {
            ErrorMessage = ex.Message;
            TraceLogger.WriteLine($"Update install error: {ex}");
          }
          catch (Win32Exception ex)
          {
            ErrorMessage = ex.Message;
            TraceLogger.WriteLine($"Update install error: {ex}");
          }
          catch (NotSupportedException ex)
          {
            ErrorMessage = ex.Message;
            TraceLogger.WriteLine($"Update install error: {ex}");
          }
          finally
          {
            // Make sure the installer had time to wrap up
            setupProcess?.WaitForExit(2000);
            setupProcess?.Dispose();

            // Remove the update director files
            FileSystem.DeleteFile(updateDirector, ExceptionAction.Log);

            NotifyStatus(UpdateStatus.InstallError);
          }
        }
      }
      finally
      {
        startedEvent?.Dispose();
      }
    }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
              disposed = true;

              CancelDownload();

              lock (lockObject)
              {
                checkTimer.Dispose();
                checkTimer = null;
              }

              FileSystem.DeleteFile(Path.Combine(DownloadPath, "UpdateDirector.exe"), ExceptionAction.Log);
            }
    }

    private EventWaitHandle CreateWaitHandle(out string name)
    {
      var eventAccess = new EventWaitHandleAccessRule(
        new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
        EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify,
        AccessControlType.Allow);

      var security = new EventWaitHandleSecurity();
      security.AddAccessRule(eventAccess);

      // Create an event to detect permission errors when the 
      //  update director is invoked
      bool createdNew;
      EventWaitHandle startedEvent;

      // Multiple retries are needed here. Even though we have a unique name
      // we sometimes get an unauthorized error due to race condition with 
      // the main application
      do
      {
        name = "Global\\" + Guid.NewGuid();
        createdNew = false;

        startedEvent = new EventWaitHandle(false,
          EventResetMode.AutoReset,
          name,
          out createdNew,
          security);
      } while (!createdNew);

      return startedEvent;
    }

        private string GetUpdateDirector()
        {
            // Copy the update director to the DownloadPath
            var updateDirectorFullPath = Path.Combine(DownloadPath, "UpdateDirector.exe");

            File.Copy(
                Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "UpdateDirector.exe"),
                updateDirectorFullPath,
                true);
            return updateDirectorFullPath;
        }

        /// <summary>
        /// Stores and notifies of a change to the current update status.
        /// </summary>
        private void NotifyStatus(UpdateStatus status)
        {
            lock (lockObject)
            {
                Status = status;
            }

            new EventArgs<UpdateStatus>(status).Raise(this, ref StatusChanged);
        }

        private void DownloadUpdateWorkerOnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            var path = Path.Combine(DownloadPath, latestInstallFilename);

      try
      {
        var baseUrl = isComputerInternal
          ? $"{Source}/{latestInstallFilename}"
          : $"{Source}/{latestInstallFilename}?source=update";

        TraceLogger.WriteLine($"[ApplicationUpdater] Downloading update from: {baseUrl}");

        downloader.GetFile(new Uri(baseUrl), path);

        TraceLogger.WriteLine($"[ApplicationUpdater] Update downloaded successfully to: {path}");

        NotifyStatus(UpdateStatus.Downloaded);
      }
      catch (DownloadException ex)
      {
        TraceLogger.WriteLine("[ApplicationUpdater] ERROR: Failed to download update installer.");
        TraceLogger.WriteLine($"Application updater download error:{Environment.NewLine}{ex}");
        ErrorMessage = ex.Message;

        // Remove everything from the downloads since file verifications are needed
        // in order to continue
        FileSystem.ClearDirectory(DownloadPath, ExceptionAction.Log);

        if (Status == UpdateStatus.DownloadCanceled)
        {
          NotifyStatus(UpdateStatus.Available);
        }
        else
        {
          NotifyStatus(UpdateStatus.DownloadFailed);
        }
      }
      finally
      {
        // Always restart the timer
        StartTimer();
      }
    }

        private void CheckForUpdate(object state)
        {
            checking.Set();

            lock (lockObject)
            {
                this.isComputerInternal = RuntimeEnvironment.IsComputerInternal;

                bool computerInternalUpdate = this.isComputerInternal && (RuntimeEnvironment.Build != BuildConfiguration.Public);
                var checkFile = computerInternalUpdate ? InternalVersionFileName : VersionFileName;
                var versionFile = Path.Combine(DownloadPath, checkFile);

                try
                {
                    // Stop until this check is completed, and resume regardless below
                    StopTimer();

                    if (!isComputerInternal && (RuntimeEnvironment.Build != BuildConfiguration.Public))
                    {
                        TraceLogger.WriteLine($"ACE {RuntimeEnvironment.Build} cannot be updated if not connected to Fabrikam's network.");
                        NotifyStatus(UpdateStatus.Unknown);
                        return;
                    }

                    // Set the internal update source if the RuntimeEnvironment thinks we are
                    // on the internal network and we have a private build.
                    Source = computerInternalUpdate ? RuntimeEnvironment.ApplicationUpdateInternalSource : RuntimeEnvironment.ApplicationUpdatePublicSource;

                    TraceLogger.WriteLine($"[ApplicationUpdater] Checking for updates from: {Source}");
                    TraceLogger.WriteLine($"[ApplicationUpdater] Internal network: {isComputerInternal}, Internal update: {computerInternalUpdate}");

            ConfigureDownloaderCredentials();
                    
                    // Get the version information from the app updates source
                    var versionFileUri = new Uri(Source + "/" + checkFile);
                    TraceLogger.WriteLine($"[ApplicationUpdater] Downloading version file: {versionFileUri}");

            downloader.GetFile(versionFileUri, versionFile, 1000);
            
            latest = new LatestVersionInfo(versionFile);
                    TraceLogger.WriteLine($"[ApplicationUpdater] Successfully retrieved version info. Latest version: {latest.Version}");

                    // Check RC for a greater version, if enabled
                    if (!updaterSettings.DoNotCheckForRc)
                    {
                        var rcVersionFile = Path.Combine(DownloadPath, RcVersionFileName);
                        if (ExceptionExtensions.TryExecute(
                            () => this.downloader.GetFile(new Uri(RuntimeEnvironment.ApplicationUpdateRcSource + "/" + RcVersionFileName), rcVersionFile, 1000)))
                        {
                            this.latestRc = new LatestVersionInfo(rcVersionFile);
                          FileSystem.DeleteFile(rcVersionFile, ExceptionAction.Log);
                        }
                    }
                }
                catch (DownloadException ex)
                {
                    TraceLogger.WriteLine($"[ApplicationUpdater] ERROR: Failed to download version file from {Source}");
                    TraceLogger.WriteLine($"[ApplicationUpdater] This may indicate authentication failure if using Cloudsmith internal source.");
                    TraceLogger.WriteLine($"Error downloading latest version file:{Environment.NewLine}{ex}");
                    NotifyStatus(UpdateStatus.Unknown);
                    return;
                }
                catch (IOException ex)
                {
                    TraceLogger.WriteLine($"Error reading latest version file:{Environment.NewLine}{ex}");
                    NotifyStatus(UpdateStatus.Unknown);
                    return;
                }
                catch (InvalidDataException ex)
                {
                    TraceLogger.WriteLine($"Error parsing latest version information:{Environment.NewLine}{ex}");
                    NotifyStatus(UpdateStatus.Unknown);
                    return;
                }
                finally
                {
                  FileSystem.DeleteFile(versionFile, ExceptionAction.Log);

                    // We are finished with the version check, always restart.
                    StartTimer();

                    checking.Reset();
                }
            }

            // Clean up any downloaded setup files that aren't the latest
            // Check background to see if an update is available
            if (IsLatestAnUpdate())
            {
                var setupFile = Path.Combine(DownloadPath, latestInstallFilename);

                FileInfo[] files = null;
                if (new DirectoryInfo(DownloadPath).TryGetFiles("*.exe", SearchOption.TopDirectoryOnly, out files))
                {
                    files
                    .Select(f => f.FullName)
                    .Where(f => !f.EqualsIgnoreCase(setupFile))
                    .ToList()
                    .ForEach(f => FileSystem.DeleteFile(f, ExceptionAction.Log));
                }

                // If setup file already exists, it was already downloaded and ready to run.
                NotifyStatus(File.Exists(setupFile) ? UpdateStatus.Downloaded : UpdateStatus.Available);
            }
            else
            {
                NotifyStatus(UpdateStatus.UpToDate);
            }
        }

        private bool IsLatestAnUpdate()
        {
            var latestV = latest?.Version;
            
            // The latest version info is invalid
            if (latestV == null)
            {
                return false;
            }

            // Reset if local environment has changed
            this.latestInstallFilename = latest?.PreferredInstallFileName;
            this.latestVersion = latest?.Version;
            
            this.currentVersion = this.currentVersion ?? RuntimeEnvironment.CurrentApplicationVersion;

            // If the version is x.x.x then treat the revision number as 0
            // for Revision comparisons.
            if (this.currentVersion.Revision == 0)
            {
                latestV = new Version(latestV.Major, latestV.Minor, latestV.Build, 0);
            }

            // Treat local environment as wanting only the most significant version number
            if (this.updaterSettings.DoNotCheckForHotfix)
            {
                latestV = new Version(latestV.Major, latestV.Minor);
            }

            // Is the latest version an rc?
            if (updaterSettings.DoNotCheckForRc && latest.FullInstallFileName.Contains("rc", true))
            {
                return false;
            }

            // If the updates include RC's and the updater is configured so,
            // override it if higher than either the latest public version or latest version
            if (!updaterSettings.DoNotCheckForRc && latestRc != null && latestV.CompareTo(latestRc.Version) < 0)
            {
                latestV = latestRc.Version;
                this.latestInstallFilename = latestRc.PreferredInstallFileName;
                this.latestVersion = latestRc?.Version;

                // Ensure we download from the RC source
                Source = RuntimeEnvironment.ApplicationUpdateRcSource;
            }

            // Check if more up to date
            return latestV.CompareTo(this.currentVersion) > 0;
        }

        private void ConfigureDownloaderCredentials()
        {
        }

        private void StartTimer()
        {
            lock (lockObject)
            {
                checkTimer?.Change(
                    TimeSpan.FromMinutes(CheckInterval),
                    TimeSpan.FromMinutes(CheckInterval));
            }
        }

        /// <summary>
        /// Stops the check timer.
        /// </summary>
        private void StopTimer()
        {
            lock (lockObject)
            {
                checkTimer?.Change(-1, -1); // Stop the timer
            }
        }
    }
}
