namespace DortaTor.Csa.App.Wpf.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using DortaTor.Csa.App.UI;
    using DortaTor.Csa.App.UI.ViewModels;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Evaluation.UI.Controls;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Sessions;
    using DortaTor.Csa.UI.Commands;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// This view model represents the main user interface for the application.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Filename mask for searching for a user guide in the application data folder.
        /// </summary>
        private const string UserGuideFilenameMask = "ACE User Guide*.pdf";

        /// <summary>
        /// Filename of the remote control help file.
        /// </summary>
        private const string RemoteControlHelpFilename = "ACE Remoting API.chm";

        /// <summary>
        /// Wiki URL for ACE.
        /// </summary>
        private const string WikiUrl = "https://wiki.vendor.example/resources/tools-software/ace";

        /// <summary>
        /// Known issues wiki URL for ACE.
        /// </summary>
        private const string KnownIssuesWikiUrl = "https://wiki.vendor.example/resources/tools-software/ace/knownissues";

        /// <summary>
        /// Wiki URL for ACE remote control.
        /// </summary>
        private const string RemoteControlWikiUrl = "https://wiki.vendor.example/resources/tools-software/ace/remotecontrol";

        /// <summary>
        /// Support portal URL for ACE.
        /// </summary>
        private const string SupportPortalUrl = "https://support.vendor.example/servicedesk/customer/portal/4";

        /// <summary>
        /// MessageBox Service.
        /// </summary>
        private readonly IMessageBoxService messageBox;

        /// <summary>
        /// The base title of the application.
        /// </summary>
        private readonly string baseTitle = CsaApplication.GetBaseTitle();

        /// <summary>
        /// Holds the active session.
        /// </summary>
        private ISession activeSession;

        /// <summary>
        /// Indicates whether debug buttons are enabled.
        /// </summary>
        private bool debugButtonsEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        /// <param name="navigation">The navigation.</param>
        /// <param name="toolViewStore">The tool view store.</param>
        /// <param name="commandManager">The command manager.</param>
        /// <param name="sessionManager">The session manager.</param>
        /// <param name="statusBarIconTray">IconTray </param>
        /// <param name="progressIndicatorViewModel">The progress indicator view model.</param>
        public MainWindowViewModel(
            NavigationViewModel navigation,
            ToolViewStore toolViewStore,
            CommandManager commandManager,
            ISessionManager sessionManager,
            StatusBarIconTray statusBarIconTray,
            ProgressIndicatorViewModel progressIndicatorViewModel)
        {
            ExceptionHelpers.AssertParameterNotNull(navigation, nameof(navigation));
            ExceptionHelpers.AssertParameterNotNull(toolViewStore, nameof(toolViewStore));
            ExceptionHelpers.AssertParameterNotNull(commandManager, nameof(commandManager));
            ExceptionHelpers.AssertParameterNotNull(sessionManager, nameof(sessionManager));
            ExceptionHelpers.AssertParameterNotNull(statusBarIconTray, nameof(statusBarIconTray));
            ExceptionHelpers.AssertParameterNotNull(progressIndicatorViewModel, nameof(progressIndicatorViewModel));
            this.IconTray = statusBarIconTray;
            this.Navigation = navigation;
            this.ToolViewStore = toolViewStore;
            this.CommandManager = commandManager;
            this.SessionManager = sessionManager;
            this.ProgressIndicatorVm = progressIndicatorViewModel;
            this.IsExternalRelease = true;
            // activeSession starts null and is set only by this event. Title therefore stays the
            // base title until the manager raises ActiveSessionChanged, even if a session is
            // already active.
            this.SessionManager.ActiveSessionChanged += this.SessionManagerActiveSessionChanged;
            // Searches the executable folder and all its subfolders, and keeps the path that sorts
            // last as text. It is null when nothing matches. The sort is by characters, not
            // numbers, so "ACE User Guide 9.pdf" is chosen over "ACE User Guide 10.pdf".
            this.UserGuideFilePath = Directory.GetFiles(ApplicationDataPathSettings.ExecutableFolderPath, MainWindowViewModel.UserGuideFilenameMask, SearchOption.AllDirectories)
                .OrderByDescending(p => p)
                .FirstOrDefault();
            // Null when no file with this exact name exists under the executable folder or its
            // subfolders.
            this.RemoteControlHelpFilePath = Directory.GetFiles(
                ApplicationDataPathSettings.ExecutableFolderPath,
                MainWindowViewModel.RemoteControlHelpFilename,
                SearchOption.AllDirectories).FirstOrDefault(File.Exists);
        }

        /// <summary>
        /// Only this constructor sets the updater and the message box. The other constructor leaves
        /// both null.
        /// </summary>
        public MainWindowViewModel(
            NavigationViewModel navigation,
            ToolViewStore toolViewStore,
            CommandManager commandManager,
            ISessionManager sessionManager,
            StatusBarIconTray statusBarIconTray,
            ProgressIndicatorViewModel progressIndicatorViewModel,
            ApplicationUpdaterViewModel applicationUpdaterViewModel,
            IMessageBoxService messageBox)
            : this(navigation, toolViewStore, commandManager, sessionManager, statusBarIconTray, progressIndicatorViewModel)
        {
            ExceptionHelpers.AssertParameterNotNull(applicationUpdaterViewModel, nameof(applicationUpdaterViewModel));
            ExceptionHelpers.AssertParameterNotNull(messageBox, nameof(messageBox));

            this.ApplicationUpdaterViewModel = applicationUpdaterViewModel;
            this.messageBox = messageBox;
        }

        /// <summary>
        /// Gets the status bar icon tray.
        /// </summary>
        public StatusBarIconTray IconTray { get; }

        /// <summary>
        /// Gets the navigation view model.
        /// </summary>
        public NavigationViewModel Navigation { get; }

        /// <summary>
        /// Gets the tool view store.
        /// </summary>
        public ToolViewStore ToolViewStore { get; }

        /// <summary>
        /// Gets the command manager.
        /// </summary>
        public CommandManager CommandManager { get; }

        /// <summary>
        /// Gets or sets session manager.
        /// </summary>
        public ISessionManager SessionManager { get; private set; }

        /// <summary>
        /// Gets the progress indicator view model.
        /// </summary>
        public ProgressIndicatorViewModel ProgressIndicatorVm { get; }

        /// <summary>
        /// Gets the application updater ViewModel.
        /// </summary>
        public ApplicationUpdaterViewModel ApplicationUpdaterViewModel { get; }

        /// <summary>
        /// Gets the title of the window combining base title with the session title if one exists.
        /// </summary>
        public string Title
        {
            get
            {
                // With a session titled "Board A", the result is "Board A - " followed by the base
                // title.
                if (this.activeSession != null)
                {
                    // Combining user entered session title with the base title
                    return this.activeSession.GetTitleString() + " - " + this.baseTitle;
                }

                return this.baseTitle;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether debug buttons are enabled.
        /// </summary>
        public bool DebugButtonsEnabled
        {
            get
            {
                return this.debugButtonsEnabled;
            }

            set
            {
                this.debugButtonsEnabled = value;
                // The notification is raised on every set, even when the value has not changed.
                this.OnPropertyChanged(nameof(DebugButtonsEnabled));
            }
        }

        /// <summary>
        /// Gets the user guide file path, if the user guide has been installed, otherwise null.
        /// </summary>
        public string UserGuideFilePath { get; }

        /// <summary>
        /// Gets the remote control help file path, if the remote control help file has been installed, otherwise null.
        /// </summary>
        public string RemoteControlHelpFilePath { get; }

        /// <summary>
        /// Gets a value indicating whether IsExternalRelease.
        /// </summary>
        public bool IsExternalRelease { get; }

        /// <summary>
        /// Gets the wiki URL.
        /// </summary>
        public string AceWikiUrl { get; } = MainWindowViewModel.WikiUrl;

        /// <summary>
        /// Gets the known issues wiki URL.
        /// </summary>
        public string AceKnownIssuesWikiUrl { get; } = MainWindowViewModel.KnownIssuesWikiUrl;

        /// <summary>
        /// Gets the remote control wiki URL.
        /// </summary>
        public string AceRemoteControlWikiUrl { get; } = MainWindowViewModel.RemoteControlWikiUrl;

        /// <summary>
        /// Gets the support portal URL.
        /// </summary>
        public string AceSupportPortalUrl { get; } = MainWindowViewModel.SupportPortalUrl;

        /// <summary>
        /// Method to notify that a window is about to close.
        /// </summary>
        /// <param name="e">The cancel event argument.</param>
        public void NotifyClosing(CancelEventArgs e)
        {
            // A null updater, as left by the six-parameter constructor, counts as nothing to
            // cancel. This means messageBox, which is also null in that case, is never reached.
            if (this.ApplicationUpdaterViewModel?.CanCancel ?? false)
            {
                MessageBoxParameters messageBoxParameters = new MessageBoxParameters("Closing ACE now will cancel the update.", "Downloading ACE Update", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                MessageBoxResult userConfirmation = this.messageBox.ShowMessageBox(messageBoxParameters);
                // Only OK and Cancel are handled. Any other result leaves e.Cancel unchanged and
                // moves on to closing the session.
                switch (userConfirmation)
                {
                    case MessageBoxResult.OK:
                        e.Cancel = false;
                        break;
                    case MessageBoxResult.Cancel:
                        // Returning here skips the session close, so nothing is torn down when the
                        // user chooses to stay.
                        e.Cancel = true;
                        return;
                }
            }

            if (this.SessionManager.HasActiveSession())
            {
                this.CommandManager["Sessions.CloseSessionCommand"].Execute(null);
                // This check runs after the close command. If a session is still active at that
                // point, the window stays open. It also overwrites the false set when the update
                // prompt was confirmed.
                e.Cancel = this.SessionManager.HasActiveSession();
            }
        }

        /// <summary>
        /// See <see cref="DisposableObject.Dispose(bool)"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Each field is read once into a local, so the null check and the call use the
                    // same instance.
                    var sessionManager = this.SessionManager;
                    sessionManager?.RemoveEventHandlers();

                    var session = this.activeSession;
                    session?.RemoveEventHandlers();
                }
            }
            finally
            {
                // Runs even if removing handlers throws, so both fields are always cleared and
                // base disposal always happens.
                this.SessionManager = null;
                this.activeSession = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Handles the <see cref="ISessionManager.ActiveSessionChanged"/> event of the <see cref="SessionManager"/> view model.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void SessionManagerActiveSessionChanged(object sender, EventArgs e)
        {
            // Detach from the previous session first. Otherwise it could keep raising Title
            // changes, or be subscribed twice if it becomes active again.
            if (this.activeSession != null)
            {
                this.activeSession.FilePathChanged -= this.ActiveSessionFilePathChanged;
            }

            // This must come before the notification, because Title reads this field.
            this.activeSession = this.SessionManager.ActiveSession;

            this.OnPropertyChanged(nameof(Title));

            if (this.activeSession != null)
            {
                this.activeSession.FilePathChanged += this.ActiveSessionFilePathChanged;
            }
        }

        /// <summary>
        /// Handles the <see cref="ISession.FilePathChanged"/> event of the active session.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void ActiveSessionFilePathChanged(object sender, EventArgs e)
        {
            // Title is rebuilt from the session on every read, so raising the change is enough to
            // refresh the window title.
            this.OnPropertyChanged("Title");
        }
    }
}
