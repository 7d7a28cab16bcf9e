/*
 * Wraps an IApplicationUpdater for binding: the constructor subscribes to the updater's
 * StatusChanged event, each event is marshalled onto the UI dispatcher, and the status is
 * republished as Status together with derived text and Can* flags. Commands built in the
 * constructor drive checking, downloading, cancelling and installing, and several statuses open
 * the modal actions dialog on their own. On the first real status change while a main window
 * exists, the main window's Closing event is hooked so that a downloaded update can be offered at
 * shutdown. The setting flags write through to IUpdaterSettings, and Dispose unhooks both events
 * and disposes the commands.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using DortaTor.Csa.ApplicationUpdates;
using DortaTor.Csa.Logging;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Views;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;

namespace DortaTor.Csa.UI.ViewModels
{
    /// <summary>
    /// Provides a user interface for the application updater.
    /// </summary>
    public class ApplicationUpdaterViewModel : ViewModelBase
    {
        /// <summary>
        /// The actions dialog currently or last shown; StartDownload, CancelDownload and
        /// ApplyUpdate close it and clear this field before acting.
        /// </summary>
        private ApplicationUpdaterActionsView actionsView;
        private CommandManager commandManager;
        private UpdateStatus status;
        private bool disposed;
        /// <summary>
        /// Set once the main window Closing handler is attached, so the Status setter, which runs
        /// on every change, hooks it at most once.
        /// </summary>
        private bool closeHandled;
        /// <summary>
        /// While true, StatusChanged events from the updater are ignored; CheckForUpdate sets it
        /// for two seconds and then reads the status once itself.
        /// </summary>
        private bool freezeStatus;
        private IUpdaterSettings updaterConfigurationSettings;

        /// <summary>
        /// Creates a new view model
        /// </summary>
        /// <param name="updater">The updater to manage</param>
        /// <param name="commandManager">The command manager</param>
        /// <param name="updaterConfigurationSettings">A <see cref="IUpdaterSettings"/> implementation</param>
        public ApplicationUpdaterViewModel(IApplicationUpdater updater, CommandManager commandManager, IUpdaterSettings updaterConfigurationSettings)
        {
            // All three dependencies are required; nothing is wired up if any of them is null.
            updater.AssertNotNull(nameof(updater));
            commandManager.AssertNotNull(nameof(commandManager));
            updaterConfigurationSettings.AssertNotNull(nameof(updaterConfigurationSettings));
            
            Updater = updater;
            this.commandManager = commandManager;
            this.updaterConfigurationSettings = updaterConfigurationSettings;

            // Removed again in Dispose; until then the updater keeps this view model reachable.
            Updater.StatusChanged += UpdaterOnStatusChanged;

            // Re-checking is blocked only while a check is in progress; every other status,
            // including errors, allows it.
            CheckForUpdateCommand = new Command(this, o => Status != UpdateStatus.Checking, CheckForUpdate);

            ShowActionsCommand = new Command(this, o => CanShowActions, ShowOptionsView);

            DownloadUpdateCommand = new Command(this, o => CanDownload, o => StartDownload());

            CancelDownloadCommand = new Command(this, o => CanCancel, o => CancelDownload());

            // Starts whatever the updater reports as its DownloadPath as a new process, enabled
            // under the same statuses as applying the update.
            ShowInstallerCommand = new Command(this, o => CanInstall, o => Process.Start(Updater.DownloadPath));

            ApplyUpdateCommand = new Command(this, o => CanInstall, o => ApplyUpdate());
        }

        #region Public Interface

        /// <summary>
        /// Gets the status of the update process.
        /// </summary>
        public UpdateStatus Status
        {
            get => status;
            private set
            {
                // Repeating the same status raises no notifications and does not reopen the
                // actions dialog.
                if (status == value)
                {
                    return;
                }

                // The Closing hook is attached lazily, on the first real change when
                // Application.Current has a MainWindow, rather than in the constructor.
                if (Application.Current?.MainWindow != null && !closeHandled)
                {
                    closeHandled = true;
                    Application.Current.MainWindow.Closing += OnMainWindowClosing;
                }

                status = value;
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(StatusMessage));
                OnPropertyChanged(nameof(Instructions));
                OnPropertyChanged(nameof(CanShowActions));
                OnPropertyChanged(nameof(CanDownload));
                OnPropertyChanged(nameof(CanCancel));
                OnPropertyChanged(nameof(CanInstall));
                OnPropertyChanged(nameof(LatestVersion));
                // InErrorState is derived here and nowhere else, so it is true only for the two
                // error statuses.
                InErrorState = value == UpdateStatus.ErrorDownloadingUpdate || value == UpdateStatus.ErrorInstallingUpdate;
                OnPropertyChanged(nameof(InErrorState));
                // These four statuses each leave the user a choice, so the actions dialog opens.
                // Because ShowDialog is modal, the setter does not return until that dialog
                // closes, unless a dialog is already visible.
                switch (status)
                {
                    case UpdateStatus.UpdateAvailable:
                    case UpdateStatus.UpdateDownloaded:
                    case UpdateStatus.ErrorDownloadingUpdate:
                    case UpdateStatus.ErrorInstallingUpdate:
                        ShowActionsCommand.Execute(null);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not we're in an error state; flipping this will move us to error state
        /// and vice versa.
        /// </summary>
        public bool InErrorState { get; private set; }

        /// <summary>
        /// Gets the status message.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                // Any status not listed falls through to a generic message that names the raw enum
                // value.
                switch (Status)
                {
                    case UpdateStatus.Checking:
                        return $"Checking for {Product} update";

                    case UpdateStatus.UpToDate:
                        return $"{Product} is up to date";

                    case UpdateStatus.UpdateAvailable:
                        return $"{Product} update is available";

                    case UpdateStatus.Downloading:
                        return $"Downloading {Product} update";

                    case UpdateStatus.UpdateDownloaded:
                        return $"{Product} update was downloaded and is ready to install";

                    case UpdateStatus.CancellingDownload:
                        return $"Download of {Product} update is being cancelled";

                    case UpdateStatus.ErrorDownloadingUpdate:
                        return $"Downloading {Product} update failed: {Updater.ErrorMessage}";

                    case UpdateStatus.Installing:
                        return $"Installing {Product} update";

                    case UpdateStatus.ErrorInstallingUpdate:
                        return $"Installing {Product} update failed:\r\n{Updater.ErrorMessage}";
                }

                return $"Update status is {Status}";
            }
        }

        /// <summary>
        /// Gets the instructions.
        /// </summary>
        public string Instructions
        {
            get
            {
                switch (Status)
                {
                    case UpdateStatus.Checking:
                        return $"Checking for {Product} update...";

                    case UpdateStatus.UpToDate:
                        return $"{Product} version is up to date.  You can check for updates again if you'd like.";

                    // A failed download shares the "available" text because CanDownload also
                    // allows a retry from ErrorDownloadingUpdate.
                    case UpdateStatus.UpdateAvailable:
                    case UpdateStatus.ErrorDownloadingUpdate:
                        return
                            $"{Product} version {LatestVersion} is available to download.\r\nIt is highly recommended that you keep {Product} up to date.\r\n\r\nYou can download the update or close to ignore it for now.";

                    case UpdateStatus.Downloading:
                        return
                            $"{Product} version {LatestVersion} is currently being downloaded.\r\n\r\nYou can stop the download, but remember it is highly recommended that you keep {Product} up to date.";

                    case UpdateStatus.UpdateDownloaded:
                    case UpdateStatus.ErrorInstallingUpdate:
                        string message =
                            $"{Product} version {LatestVersion} has been downloaded successfully and is ready to install.\r\n\r\n";

                        // ShuttingDown is set only by OnMainWindowClosing, so the "install now"
                        // question appears only when the main window is closing with a downloaded
                        // update.
                        return !ShuttingDown
                            ? $"{message}You can restart {Product} and install it now, or wait to install it when you close {Product}."
                            : $"{message}Would you like to install the update now?";

                    case UpdateStatus.CancellingDownload:
                        return $"Download of {Product} version {LatestVersion} is being cancelled";
                }

                // Fallback for statuses with no specific instruction, such as the initial default
                // value.
                return $"You can check for {Product} updates if you are connected to the internet.";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to check for an update at application startup
        /// </summary>
        public bool DoNotCheckUpdateOnStartup
        {
            get => updaterConfigurationSettings.DoNotCheckForUpdateAtStartup;

            set
            {
                // Equal values skip the settings write. A failed write is logged and not thrown,
                // so the stored value can stay unchanged, and no change notification is raised
                // here.
                if (updaterConfigurationSettings.DoNotCheckForUpdateAtStartup == value)
                {
                    return;
                }

                ExceptionExtensions.TryExecute(() => { updaterConfigurationSettings.DoNotCheckForUpdateAtStartup = value; }, logException: true,
                    logMessage: "Failed to write update setting to configuration file");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to check for a hotfix
        /// </summary>
        public bool DoNotCheckForHotfix
        {
            get => updaterConfigurationSettings.DoNotCheckForHotfix;

            set
            {
                // Same write-through pattern as DoNotCheckUpdateOnStartup, for the hotfix setting.
                if (updaterConfigurationSettings.DoNotCheckForHotfix == value)
                {
                    return;
                }

                ExceptionExtensions.TryExecute(() => { updaterConfigurationSettings.DoNotCheckForHotfix = value; }, logException: true,
                    logMessage: "Failed to write hotfix update setting to configuration file");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to check for release candidate version
        /// </summary>
        public bool DoNotCheckForRc
        {
            get => updaterConfigurationSettings.DoNotCheckForRc;

            set
            {
                // Same write-through pattern, for the release-candidate setting.
                if (updaterConfigurationSettings.DoNotCheckForRc == value)
                {
                    return;
                }

                ExceptionExtensions.TryExecute(() => { updaterConfigurationSettings.DoNotCheckForRc = value; }, logException: true,
                    logMessage: "Failed to write RC update setting to configuration file");
            }
        }

        /// <summary>
        /// Always true, so the actions dialog can be opened under any status.
        /// </summary>
        public bool CanShowActions => true;

        /// <summary>
        /// Includes ErrorDownloadingUpdate so that a failed download can be retried.
        /// </summary>
        public bool CanDownload => Status == UpdateStatus.UpdateAvailable || Status == UpdateStatus.ErrorDownloadingUpdate;

        /// <summary>
        /// Cancelling is offered only during Downloading, not while a cancel is already in
        /// progress.
        /// </summary>
        public bool CanCancel => Status == UpdateStatus.Downloading;

        /// <summary>
        /// Includes ErrorInstallingUpdate so that a failed install can be retried with the already
        /// downloaded file.
        /// </summary>
        public bool CanInstall => Status == UpdateStatus.UpdateDownloaded || Status == UpdateStatus.ErrorInstallingUpdate;

        /// <summary>
        /// Gets a value indicating whether or not the whole application is shutting down.
        /// </summary>
        public bool ShuttingDown { get; private set; }

        /// <summary>
        /// Gets the product that's being updated.
        /// </summary>
        public string Product => Updater.ProductName;

        /// <summary>
        /// Gets the latest version available
        /// </summary>
        public string LatestVersion => Updater.LatestVersion;

        /// <summary>
        /// Gets the check for update command
        /// </summary>
        public Command CheckForUpdateCommand { get; private set; }

        /// <summary>
        /// Gets the show available actions command
        /// </summary>
        public Command ShowActionsCommand { get; private set; }

        /// <summary>
        /// Gets the download update command
        /// </summary>
        public Command DownloadUpdateCommand { get; private set; }

        /// <summary>
        /// Gets the cancel download command
        /// </summary>
        public Command CancelDownloadCommand { get; private set; }

        /// <summary>
        /// Gets the launch the downloaded update installer
        /// </summary>
        public Command ShowInstallerCommand { get; private set; }

        /// <summary>
        /// Gets the apply update command
        /// </summary>
        public Command ApplyUpdateCommand { get; private set; }

        /// <summary>
        /// Disposes of this instance
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes a second call skip the cleanup, though base.Dispose still
            // runs each time.
            if (disposing && !disposed)
            {
                disposed = true;
                // Both event subscriptions are removed before Updater is cleared, since the
                // unsubscribe lambda needs the updater reference.
                Application.Current?.MainWindow?.RunIfNotNull(w => w.Closing -= OnMainWindowClosing);
                Updater?.RunIfNotNull(u => u.StatusChanged -= UpdaterOnStatusChanged);

                Updater = null;
                commandManager = null;

                // Commands are disposed first and only then set to null, so their bindings see
                // null afterwards.
                CheckForUpdateCommand?.Dispose();
                ShowActionsCommand?.Dispose();
                DownloadUpdateCommand?.Dispose();
                CancelDownloadCommand?.Dispose();
                ApplyUpdateCommand?.Dispose();
                ShowInstallerCommand?.Dispose();


                CheckForUpdateCommand = null;
                ShowInstallerCommand = null;
                ShowActionsCommand = null;
                DownloadUpdateCommand = null;
                CancelDownloadCommand = null;
                ApplyUpdateCommand = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Interface

        /// <summary>
        /// Gets the current updater instance.
        /// </summary>
        internal IApplicationUpdater Updater { get; private set; }

        /// <summary>
        /// Handles the UpdateStatusChanged event of the Updater.
        /// </summary>
        private void UpdaterOnStatusChanged(object sender, EventArgs<UpdateStatus> eventArgs)
        {
            // Invoke blocks the updater's thread until the UI thread has applied the status at
            // DataBind priority. The current Updater.Status is read rather than the event
            // argument.
            if (!freezeStatus)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() => { Status = Updater.Status; }));
            }
        }

        /// <summary>
        /// Shows the options view
        /// </summary>
        private void ShowOptionsView(object _)
        {
            // A visible dialog is reused. Otherwise any earlier, hidden instance is closed and a
            // fresh one bound to this view model is shown modally.
            if (actionsView != null && actionsView.IsVisible)
            {
                return;
            }

            actionsView?.Close();

            actionsView = new ApplicationUpdaterActionsView()
            {
                DataContext = this
            };

            actionsView.ShowDialog();
        }

        /// <summary>
        /// Checks for updates.
        /// </summary>
        private void CheckForUpdate(object _)
        {
            // When run from the already visible actions dialog this returns at once; otherwise the
            // modal dialog is shown first, and the check starts only after it closes.
            ShowOptionsView(null);
            Status = UpdateStatus.Checking;

            // Freezing before the call means statuses raised during the check are not shown until
            // the timer fires.
            freezeStatus = true;
            Updater.CheckForUpdate();

            // Example: if the updater reports UpdateAvailable after half a second, the view keeps
            // Checking until the two-second tick, then reads UpdateAvailable once, which opens the
            // actions dialog through the Status setter. The timer stops itself, so it fires only
            // once.
            EventHandler finishFreeze = (sender, args) =>
            {
                (sender as DispatcherTimer)?.Stop();
                freezeStatus = false;
                Status = Updater.Status;
            };

            var finish = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Background, finishFreeze, Application.Current.Dispatcher);
            finish.Start();
        }

        /// <summary>
        /// Starts the update download.
        /// </summary>
        private void StartDownload()
        {
            // The dialog is closed before the download starts. Only InvalidOperationException from
            // the updater is logged and swallowed; any other exception propagates to the command.
            actionsView?.Close();
            actionsView = null;

            try
            {
                Updater.StartDownload();
            }
            catch (InvalidOperationException e)
            {
                TraceLogger.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Cancels the download of the update.
        /// </summary>
        private void CancelDownload()
        {
            // Same pattern as StartDownload: close the dialog, then ask the updater to cancel,
            // logging only InvalidOperationException.
            actionsView?.Close();
            actionsView = null;

            try
            {
                Updater.CancelDownload();
            }
            catch (InvalidOperationException e)
            {
                TraceLogger.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Applies the update.
        /// </summary>
        private void ApplyUpdate()
        {
            actionsView?.Close();
            actionsView = null;

            // While the application is still running, the session close command runs first when it
            // can execute. If it implements IAbortCommand and reports Abort, the update is not
            // applied.
            if (!ShuttingDown)
            {
                var closeCommand = commandManager["Sessions.CloseSessionCommand"];
                if (closeCommand.CanExecute(null))
                {
                    bool aborted = false;
                    closeCommand.Execute(null);
                    closeCommand.RunIfType<IAbortCommand>(command => aborted = command.Abort);

                    if (aborted)
                    {
                        // The user probably opted not to save changes, should probably not install the update
                        return;
                    }
                }
            }

            try
            {
                // The argument is true unless the main window is closing. Only
                // InvalidOperationException is logged and swallowed here.
                Updater.ApplyUpdate(!ShuttingDown);
            }
            catch (InvalidOperationException e)
            {
                TraceLogger.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Handles the Closing event of the MainWindow.
        /// </summary>
        private void OnMainWindowClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // Only a downloaded update, or one whose install failed, interrupts closing.
            var status = Status;
            if (status != UpdateStatus.UpdateDownloaded && status != UpdateStatus.ErrorInstallingUpdate)
            {
                return;
            }

            // The actions dialog opens modally inside the Closing handler, so closing waits for
            // it. The cancel flag is never set, so the window still closes afterwards unless the
            // dialog's own actions prevent it.
            ShuttingDown = true;
            OnPropertyChanged(nameof(ShuttingDown));
            ShowActionsCommand.Execute(null);
        }
        #endregion
    }
}
