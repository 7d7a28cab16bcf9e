/*
 * Runs a state machine that takes a UI from identifying the software for an eval board, through
 * downloading and installing it or checking for updates, to launching it. The UI calls Init and
 * then answers each prompt with Ok or Cancel. Every transition goes through SetState, which
 * records the state and raises StateChanged with the text and buttons to show. Downloads and
 * external processes finish through callbacks that dispose their worker, clear its field and call
 * SetState again. Because of this, currentState, downloader, externalProcess, installerPath and
 * checkedUpdates are shared across those asynchronous steps.
 */
using DortaTor.Csa;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ExternalProcesses;
using DortaTor.Csa.Logging;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace Board.LegacyQevModules
{
    public class LegacyQevModulesModel : IDisposable
    {

        /// <summary>
        /// Fixed prompt and status texts. Each is shown through StateChanged by the SetState case
        /// for its state, and ErrorMessage begins every report built by ReportError.
        /// </summary>
        public const string DownloadPrompt = "The software is not present on your system.\r\n" +
                                      "Would you like to download and install it?";
        public const string DownloadingMessage = "Downloading.";
        public const string InstallingMessage = "The software was downloaded successfully and is now being installed.\r\n" +
                                         "Please follow the directions of the installer wizard to complete installation";
        public const string RetryDownloadPrompt = "The download was cancelled.\r\n" +
                                           "Would you like to retry?";

        public const string GuCheckUpdatePrompt = "Would you like to check for a newer version of the software?";
        public const string GuCheckingUpdatesMessage = "Checking for a newer version of the software";
        public const string GuDownloadUpdatePrompt = "A newer version of the software is available.\r\n" +
                                              "Would you like to download and install it?";

        public const string RunPrompt = "The software was found on your system.\r\nPress OK to run it.";

        public const string MuUpdatingMessage = "The Updater for this software is being run.\r\n" +
                                         "You may be prompted for information in a separate window.\r\n" +
                                         "After any updates finish, return to this window to run the software.";
        public const string RetryUpdatePrompt = "The update was cancelled.\r\n" +
                                         "Would you like to retry?";

        public const string NoUpdatesMessage = "You have the latest version of this software.";

        public const string ErrorMessage = "An error occured. Press OK to start over and try again.";
        public const string HardwareErrorMessage = "There was an error communicating with the eval board or controller board\r\n" +
                                            "Please correct any hardware issues, close this tab, then unplug and re-plug the USB cable of the controller board.";

        public const string RunningMessage = "The software is now running in a separate window.";

        /// <summary>
        /// Each value has a case in SetState that sets the visible text. Ok and Cancel accept only
        /// the values listed in their switches and throw on any other.
        /// </summary>
        private enum State
        {
            Start,
            DownloadSoftwarePrompt,
            DownloadingSoftware,
            InstallingSoftware,
            DownloadSoftwareCancelled,
            GuCheckUpdatePrompt,
            GuCheckingUpdates,
            GuDownloadNewVersionPrompt,
            GuDownloadingNewVersion,
            GuInstallingNewVersion,
            GuUpdateCancelled,
            GuNoUpdates,
            MuUpdating,
            MuUpdateCancelled,
            RunSoftwarePrompt,
            SoftwareRunning,
            Error,
        }

        /// <summary>
        /// The same name identifies the mutex in namedMutex and is handed to MonitoredProcess in
        /// StartModule together with qev.MutexTimeoutMs.
        /// </summary>
        const string MutexName = @"AceLegacyQuikEvalModuleMutex";

        public event EventHandler<LegacyQevModelStateChangedEventArgs> StateChanged;
        public event EventHandler<LegacyQevModelProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Stays Error until Init runs. If Ok is pressed first, Error moves to Start, which finds
        /// classId null and returns to Error with a message asking for an eval board.
        /// </summary>
        private State currentState = State.Error;

        /// <summary>
        /// Created with initialOwner false, so constructing the model opens or creates the named
        /// mutex without acquiring it.
        /// </summary>
        private Mutex namedMutex = new Mutex(false, MutexName);

        private IQuikEvalFunctionality qev;
        private IExternalProcessFactory externalProcessFactory;
        private IExternalProcess externalProcess;

        private IDownloaderFactory downloaderFactory;
        private IDownloader downloader;

        private IFileSystem fileSystem;

        private string classId;
        private string name;

        /// <summary>
        /// Cached once qev.FindModule returns a path. While it is still null, each Start asks
        /// again, which is how a freshly installed module is picked up.
        /// </summary>
        private string modulePath;

        /// <summary>
        /// Shared by the first-time install and the generic update paths. It is set when the
        /// download starts, run by the installer step, then deleted with its directory and reset to
        /// null in the finish callbacks.
        /// </summary>
        private string installerPath;
        private string muUpdaterPath;
        /// <summary>
        /// Once true, Start skips updater selection and goes straight to RunSoftwarePrompt. Set
        /// when the user declines or finishes an update, when no update exists, or when no updater
        /// applies.
        /// </summary>
        private bool checkedUpdates = false;

        private string versionFilePath;
        /// <summary>
        /// Kept after the version file is deleted, because StartNewVersionDownload passes it to
        /// qev.GetNewVersionUrlAndPath.
        /// </summary>
        private string versionFileText;

        private bool disposedValue = false;

        /// <summary>
        /// Only stores the collaborators; nothing runs until Init.
        /// </summary>
        public LegacyQevModulesModel(IQuikEvalFunctionality qev, IExternalProcessFactory externalProcessFactory,
                                     IDownloaderFactory downloaderFactory, IFileSystem fileSystem)
        {
            this.qev = qev;
            this.externalProcessFactory = externalProcessFactory;
            this.downloaderFactory = downloaderFactory;
            this.fileSystem = fileSystem;
        }

        #region PublicMethods

        /// <summary>
        /// Neither modulePath nor checkedUpdates is reset here, so a later Init keeps the module
        /// path and update decision found earlier.
        /// </summary>
        public void Init(string classId)
        {
            this.classId = classId;
            SetState(State.Start);
        }

        /// <summary>
        /// name is read only by StartInstallerDownload, so it must be set before the user accepts
        /// the download prompt; assigning it before Init(classId) ensures that.
        /// </summary>
        public void Init(string classId, string name)
        {
            this.name = name;
            Init(classId);
        }

        /// <summary>
        /// Advances from a prompt to the step the affirmative button stands for. The states listed
        /// are exactly those whose StateChanged event carried a non-null OK caption. Pressing OK in
        /// any other state, such as while downloading, throws InvalidOperationException.
        /// </summary>
        public void Ok()
        {
            switch (currentState)
            {
                case State.DownloadSoftwarePrompt:
                    SetState(State.DownloadingSoftware);
                    break;
                case State.DownloadSoftwareCancelled:
                    SetState(State.Start);
                    break;
                case State.RunSoftwarePrompt:
                    SetState(State.SoftwareRunning);
                    break;
                case State.GuNoUpdates:
                    SetState(State.RunSoftwarePrompt);
                    break;
                // Retrying a cancelled generic update starts again from the version-file download,
                // whichever step was cancelled.
                case State.GuUpdateCancelled:
                    SetState(State.GuCheckingUpdates);
                    break;
                case State.MuUpdateCancelled:
                    SetState(State.Start);
                    break;
                case State.GuCheckUpdatePrompt:
                    SetState(State.GuCheckingUpdates);
                    break;
                case State.GuDownloadNewVersionPrompt:
                    SetState(State.GuDownloadingNewVersion);
                    break;
                case State.Error:
                    SetState(State.Start);
                    break;
                default:
                    throw new InvalidOperationException("Unexpected State for OK/Yes button");
            }
        }

        /// <summary>
        /// In the running states (the downloads and MuUpdating) this only asks the worker to stop;
        /// the state changes later, when its finish callback reports cancellation. In the prompts
        /// it marks updates as checked and goes to RunSoftwarePrompt. States whose event had a null
        /// Cancel caption are not handled and throw.
        /// </summary>
        public void Cancel()
        {
            switch (currentState)
            {
                case State.DownloadingSoftware:
                    downloader.CancelAsync();
                    break;
                case State.MuUpdating:
                    externalProcess.Cancel();
                    break;
                case State.MuUpdateCancelled:
                    checkedUpdates = true;
                    SetState(State.RunSoftwarePrompt);
                    break;
                case State.GuCheckUpdatePrompt:
                    checkedUpdates = true;
                    SetState(State.RunSoftwarePrompt);
                    break;
                case State.GuCheckingUpdates:
                    downloader.CancelAsync();
                    break;
                case State.GuUpdateCancelled:
                    checkedUpdates = true;
                    SetState(State.RunSoftwarePrompt);
                    break;
                // Declining a found update does not set checkedUpdates, so a later Start offers
                // the update check again.
                case State.GuDownloadNewVersionPrompt:
                    SetState(State.RunSoftwarePrompt);
                    break;
                case State.GuDownloadingNewVersion:
                    downloader.CancelAsync();
                    break;
                default:
                    throw new InvalidOperationException("Unexpected State for Cancel/No button");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Once disposedValue is set, SetState ignores every call, so callbacks arriving afterwards
        /// from the cancelled download or the process cause no transitions or events.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    namedMutex.Dispose();
                    externalProcess?.Dispose();
                    downloader?.CancelAsync();
                    downloader?.Dispose();
                }

                disposedValue = true;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// currentState is written before the state's action runs, because actions such as Start
        /// call SetState again and the innermost call must leave the final value. Only
        /// Exception&lt;QevExceptionArgs&gt; is caught, and it turns into the Error state carrying
        /// that exception. Other exception types propagate to the caller of Init, Ok or Cancel, or
        /// to the callback that invoked SetState.
        /// </summary>
        private void SetState(State state, Exception<QevExceptionArgs> error = null)
        {
            if (disposedValue)
            {
                return;
            }

            currentState = state;

            try
            {
                switch (state)
                {
                    case State.Start:
                        Start();
                        break;
                    case State.DownloadSoftwarePrompt:
                        OnStateChange(DownloadPrompt, false, "Yes", null, false);
                        break;
                    // The message is raised before the download begins, so progress events never
                    // precede the state that displays them.
                    case State.DownloadingSoftware:
                        OnStateChange(DownloadingMessage, true, null, "Cancel", false);
                        StartInstallerDownload();
                        break;
                    case State.InstallingSoftware:
                        OnStateChange(InstallingMessage, false, null, null, false);
                        externalProcess = externalProcessFactory.GetExternalProcess();
                        externalProcess.StartNew(SoftwareInstallFinished, installerPath, null);
                        break;
                    case State.DownloadSoftwareCancelled:
                        OnStateChange(RetryDownloadPrompt, false, "OK", null, false);
                        break;
                    case State.GuCheckUpdatePrompt:
                        OnStateChange(GuCheckUpdatePrompt, false, "Yes", "No", false);
                        break;
                    // Here the download starts before the message. If locating or preparing the
                    // version file throws, the checking text is never shown and the Error state is
                    // reported instead.
                    case State.GuCheckingUpdates:
                        StartVersionFileDownload();
                        OnStateChange(GuCheckingUpdatesMessage, true, null, "Cancel", false);
                        break;
                    case State.GuDownloadNewVersionPrompt:
                        OnStateChange(GuDownloadUpdatePrompt, false, "Yes", "No", false);
                        break;
                    case State.GuDownloadingNewVersion:
                        OnStateChange(DownloadingMessage, true, null, "Cancel", false);
                        StartNewVersionDownload();
                        break;
                    case State.GuInstallingNewVersion:
                        OnStateChange(InstallingMessage, false, null, null, false);
                        externalProcess = externalProcessFactory.GetExternalProcess();
                        externalProcess.StartNew(GuUpdateFinished, installerPath, null);
                        break;
                    case State.GuUpdateCancelled:
                        OnStateChange(RetryDownloadPrompt, false, "Yes", "No", false);
                        break;
                    case State.GuNoUpdates:
                        checkedUpdates = true;
                        OnStateChange(NoUpdatesMessage, false, "OK", null, false);
                        break;
                    // The updater process is started before its message is raised;
                    // MuUpdateFinished later chooses between the retry prompt and
                    // RunSoftwarePrompt.
                    case State.MuUpdating:
                        externalProcess = externalProcessFactory.GetExternalProcess();
                        externalProcess.StartNew(MuUpdateFinished, muUpdaterPath, "quikeval");
                        OnStateChange(MuUpdatingMessage, false, null, "Cancel", false);
                        break;
                    case State.MuUpdateCancelled:
                        OnStateChange(RetryUpdatePrompt, false, "Yes", "No", false);
                        break;
                    case State.RunSoftwarePrompt:
                        OnStateChange(RunPrompt, false, "OK", null, false);
                        break;
                    case State.SoftwareRunning:
                        StartModule();
                        OnStateChange(RunningMessage, false, null, null, false);
                        break;
                    case State.Error:
                        ReportError(error);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown visual state");
                }
            }
            catch (Exception<QevExceptionArgs> e)
            {
                SetState(State.Error, e);
            }
        }

        /// <summary>
        /// okText and cancelText are null for a button the state gives no action, and
        /// ShowReportIssueButton is true only from ReportError. With no subscribers the event is
        /// not raised.
        /// </summary>
        private void OnStateChange(string message, bool showProgress, string okText, string cancelText, bool showReportIssueButton)
        {
            LegacyQevModelStateChangedEventArgs eventArgs = new LegacyQevModelStateChangedEventArgs(message, showProgress, okText, cancelText, showReportIssueButton);

            StateChanged?.Invoke(this, eventArgs);
        }

        private void OnProgressChange(int progress)
        {
            LegacyQevModelProgressChangedEventArgs eventArgs = new LegacyQevModelProgressChangedEventArgs(progress);

            ProgressChanged?.Invoke(this, eventArgs);
        }

        private void Start()
        {
            // Without a class id no module can be looked up, so this goes straight to Error with
            // an explanatory message and never calls qev.
            if (classId == null)
            {
                Exception<QevExceptionArgs> error = new Exception<QevExceptionArgs>(new QevExceptionArgs(),
                                                                                    "This plug-in requires an eval-board in order to identify and run the appropriate software.", null);
                SetState(State.Error, error);
                return;
            }

            if (modulePath == null)
            {
                modulePath = qev.FindModule(classId);
            }

            // No module was found, so the user is offered the download and install.
            if (modulePath == null)
            {
                SetState(State.DownloadSoftwarePrompt);
            }
            else
            {
                // Chooses how to check for updates from the preferred updater type and whether the
                // module has its own updater. Generic, or Unspecified with no module updater, asks
                // about the generic check. Module, or Unspecified with a module updater, runs that
                // updater. None skips checking. For example, Unspecified with muUpdaterPath set
                // goes to MuUpdating.
                if (!checkedUpdates)
                {
                    UpdaterType preferred = qev.GetUpdaterType(classId);

                    muUpdaterPath = qev.MuFindUpdater(modulePath);

                    if (preferred == UpdaterType.Generic || (preferred == UpdaterType.Unspecified && muUpdaterPath == null))
                    {
                        SetState(State.GuCheckUpdatePrompt);
                    }
                    else if (preferred == UpdaterType.Module || (preferred == UpdaterType.Unspecified && muUpdaterPath != null))
                    {
                        // Module was preferred but MuFindUpdater found nothing, so the check is
                        // logged and skipped rather than failing.
                        if (muUpdaterPath == null)
                        {
                            TraceLogger.WriteLine("Legacy Qev Updater Registry Key set to Module but no module specific updater found, not checking for updates");
                            checkedUpdates = true;
                            SetState(State.RunSoftwarePrompt);
                        }
                        else
                        {
                            SetState(State.MuUpdating);
                        }
                    }
                    else if (preferred == UpdaterType.None)
                    {
                        checkedUpdates = true;
                        SetState(State.RunSoftwarePrompt);
                    }
                }
                else
                {
                    SetState(State.RunSoftwarePrompt);
                }
            }
        }

        /// <summary>
        /// The destination directory is created before the download because the file is written
        /// straight into it.
        /// </summary>
        private void StartInstallerDownload()
        {
            DownloadSourceAndDestination urlAndPath = qev.GetInstallerUrlAndPath(classId, name);
            installerPath = urlAndPath.DestinationPath;
            string directory = Path.GetDirectoryName(installerPath);

            fileSystem.EnsureDirectoryExists(directory);
            StartDownload(urlAndPath.Source, installerPath, UpdateProgress, SoftwareDownloadFinished);
        }

        private void StartVersionFileDownload()
        {
            DownloadSourceAndDestination urlAndPath = qev.GetVersionFileUrlAndPath(classId);
            versionFilePath = urlAndPath.DestinationPath;
            string directory = Path.GetDirectoryName(versionFilePath);

            fileSystem.EnsureDirectoryExists(directory);

            StartDownload(urlAndPath.Source, versionFilePath, UpdateProgress, VersionFileDownloadFinished);
        }

        private void StartNewVersionDownload()
        {
            DownloadSourceAndDestination urlAndPath = qev.GetNewVersionUrlAndPath(classId, versionFileText);
            installerPath = urlAndPath.DestinationPath;
            string directory= Path.GetDirectoryName(installerPath);

            fileSystem.EnsureDirectoryExists(directory);
            StartDownload(urlAndPath.Source, installerPath, UpdateProgress, NewVersionDownloadFinished);
        }

        /// <summary>
        /// Each download gets a new downloader from the factory, stored in the field so Cancel can
        /// stop it; the finish handlers dispose and clear it. ResolveProxy runs first so the proxy
        /// choice applies to this request.
        /// </summary>
        private void StartDownload(Uri uri, string filename, ProgressChangedEventHandler progressHandler, AsyncCompletedEventHandler finishHander)
        {
            downloader = downloaderFactory.GetDownloader();
            downloader.ResolveProxy(uri);
            downloader.DownloadFileAsync(uri, filename, progressHandler, finishHander);
        }

        /// <summary>
        /// Shared by all three downloads; forwards the percentage unchanged to ProgressChanged.
        /// </summary>
        private void UpdateProgress(object sender, ProgressChangedEventArgs e)
        {
            OnProgressChange(e.ProgressPercentage);
        }

        /// <summary>
        /// The downloader is released first in every outcome. Cancellation is checked before Error,
        /// so a cancelled download shows the retry prompt. A failure wraps e.Error as the inner
        /// exception so ReportError can show its type and message.
        /// </summary>
        private void SoftwareDownloadFinished(object sender, AsyncCompletedEventArgs e)
        {
            downloader.Dispose();
            downloader = null;

            if (e.Cancelled)
            {
                SetState(State.DownloadSoftwareCancelled);
            }
            else if (e.Error != null)
            {
                Exception<QevExceptionArgs> error = new Exception<QevExceptionArgs>(new QevExceptionArgs(), "Error downloading software.", e.Error);
                SetState(State.Error, error);
            }
            else
            {
                SetState(State.InstallingSoftware);
            }
        }

        private void VersionFileDownloadFinished(object sender, AsyncCompletedEventArgs e)
        {
            downloader.Dispose();
            downloader = null;

            if (e.Cancelled)
            {
                SetState(State.GuUpdateCancelled);
            }
            else if (e.Error != null)
            {
                Exception<QevExceptionArgs> error = new Exception<QevExceptionArgs>(new QevExceptionArgs(), "Error downloading version file.", e.Error);
                SetState(State.Error, error);
            }
            else
            {
                // The version text is read, and the file and its directory removed, before
                // versions are compared. A Qev exception from these steps or from
                // NewVersionAvailable ends in Error instead of leaving the model in
                // GuCheckingUpdates.
                try
                {
                    versionFileText = fileSystem.ReadFile(versionFilePath);
                    fileSystem.DeleteFile(versionFilePath);

                    string directory = Path.GetDirectoryName(versionFilePath);
                    fileSystem.DeleteDirectory(directory);

                    versionFilePath = null;

                    if (qev.NewVersionAvailable(modulePath, versionFileText))
                    {
                        SetState(State.GuDownloadNewVersionPrompt);
                    }
                    else
                    {
                        SetState(State.GuNoUpdates);
                    }
                }
                catch (Exception<QevExceptionArgs> error)
                {
                    SetState(State.Error, error);
                }
            }
        }

        /// <summary>
        /// Same shape as the other download callbacks. A cancellation here leads to
        /// GuUpdateCancelled, whose retry starts again from the version check.
        /// </summary>
        private void NewVersionDownloadFinished(object sender, AsyncCompletedEventArgs e)
        {
            downloader.Dispose();
            downloader = null;

            if (e.Cancelled)
            {
                SetState(State.GuUpdateCancelled);
            }
            else if (e.Error != null)
            {
                Exception<QevExceptionArgs> error = new Exception<QevExceptionArgs>(new QevExceptionArgs(), "Error downloading new software version.", e.Error);
                SetState(State.Error, error);
            }
            else
            {
                SetState(State.GuInstallingNewVersion);
            }
        }

        /// <summary>
        /// MonitoredProcess wraps the launch with the shared mutex name and timeout;
        /// SoftwareFinished reports its AlreadyRunning result as an error.
        /// </summary>
        private void StartModule()
        {
            externalProcess = new MonitoredProcess(externalProcessFactory, MutexName, qev.MutexTimeoutMs);
            externalProcess.StartNew(SoftwareFinished, modulePath, null);
        }

        /// <summary>
        /// Whatever the installer's result, the installer file and its directory are deleted,
        /// installerPath is cleared and Start runs again. Because modulePath is still null, Start
        /// asks qev.FindModule afresh. A completed install therefore leads into the update check,
        /// and an abandoned one back to the download prompt.
        /// </summary>
        private void SoftwareInstallFinished(ExternalProcessResult result)
        {
            externalProcess.Dispose();
            externalProcess = null;

            fileSystem.DeleteFile(installerPath);

            string directory = Path.GetDirectoryName(installerPath);
            fileSystem.DeleteDirectory(directory);

            installerPath = null;

            SetState(State.Start);
        }

        /// <summary>
        /// Only a cancelled run offers a retry. Any other result, failures included, counts as
        /// checked, so the next step is RunSoftwarePrompt.
        /// </summary>
        private void MuUpdateFinished(ExternalProcessResult result)
        {
            externalProcess.Dispose();
            externalProcess = null;

            if (result == ExternalProcessResult.Cancelled)
            {
                SetState(State.MuUpdateCancelled);
            }
            else
            {
                checkedUpdates = true;
                SetState(State.RunSoftwarePrompt);
            }
        }

        /// <summary>
        /// The downloaded installer and its directory are removed before the result is examined, so
        /// both the retry path and the run path start without it.
        /// </summary>
        private void GuUpdateFinished(ExternalProcessResult result)
        {
            externalProcess.Dispose();
            externalProcess = null;
           
            fileSystem.DeleteFile(installerPath);

            string directory = Path.GetDirectoryName(installerPath);
            fileSystem.DeleteDirectory(directory);

            installerPath = null;

            if (result == ExternalProcessResult.Cancelled)
            {
                SetState(State.GuUpdateCancelled);
            }
            else
            {
                checkedUpdates = true;
                SetState(State.RunSoftwarePrompt);
            }
        }

        private void SoftwareFinished(ExternalProcessResult result)
        {
            externalProcess.Dispose();
            externalProcess = null;

            Exception<QevExceptionArgs> error = null;

            // Only the three listed results become errors; any other result leaves error null.
            switch (result)
            {
                case ExternalProcessResult.AlreadyRunning:
                    error = new Exception<QevExceptionArgs>(new QevExceptionArgs(), "A legacy QuikEval module is already running");
                    break;
                case ExternalProcessResult.LogicError:
                    error = new Exception<QevExceptionArgs>(new QevExceptionArgs(), "An internal software error caused the software to be run incorrectly");
                    break;
                case ExternalProcessResult.OtherError:
                    error = new Exception<QevExceptionArgs>(new QevExceptionArgs(), "An unknown error occurred while running the software");
                    break;
            }

            // A normal exit returns to Start. With modulePath cached and checkedUpdates true this
            // lands on RunSoftwarePrompt again; otherwise the update check is offered once more.
            if (error == null)
            {
                SetState(State.Start);
            }
            else
            {
                SetState(State.Error, error);
            }
        }

        /// <summary>
        /// Builds the message shown with OK and the report-issue button. It starts with
        /// ErrorMessage, then adds the exception's own message if it has one, then the inner
        /// exception's type and message. For a failed installer download this reads ErrorMessage,
        /// then "Error was: Error downloading software.", then "Original Error was" followed by the
        /// inner type, such as System.Net.WebException, and its message.
        /// </summary>
        private void ReportError(Exception<QevExceptionArgs> error)
        {
            string errorMessage = LegacyQevModulesModel.ErrorMessage;

            if (!string.IsNullOrWhiteSpace(error.Message))
            {
                errorMessage += "\r\nError was: " + error.Message;
            }
            if (error.InnerException != null)
            {
                errorMessage += string.Format("\r\nOriginal Error was {0}: {1}", error.InnerException.GetType(), error.InnerException.Message);
            }

            OnStateChange(errorMessage, false, "OK", null, true);
        }

        #endregion
    }
}
