/*
 * Opens a session file, either from a path passed as the command parameter or from one picked in
 * an open-file dialog. Before opening, an active session goes through the save-changed command,
 * and its Abort stops the open. The replace transaction loads the file. If that fails, the user
 * may report the issue through the feedback service registered for the format picked in a report
 * view. The dialog settings are static, so all instances share them, including the last folder
 * used.
 */
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Views;
using System;
using System.Linq;
using DortaTor.Csa.Enumerations;
using System.Collections.Generic;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class OpenSessionCommand : CommandBase
    {
        /// <summary>
        /// Shared by every instance. InitialDirectory is updated after each successful pick so the
        /// next dialog starts in that folder.
        /// </summary>
        private static OpenFileDialogParameters dialogParameters = InitializeDialogParameters();

        /// <summary>
        /// Dialog service for opening files
        /// </summary>
        private readonly IFileDialogService dialogService;

        /// <summary>
        /// This command is executed if the current session is to be saved
        /// </summary>
        private readonly SaveChangedSessionCommand saveChangedSessionCommand;

        /// <summary>
        /// Maps the format chosen in the report view to the service that sends the report.
        /// </summary>
        private readonly Dictionary<ReportIssueFormat, IFeedbackService> feedbackServices;
        private readonly IMessageBoxService messageBoxService;

        private ISessionManager sessionManager;
        
        /// <summary>
        /// DoOpen sets its FilePath just before each run.
        /// </summary>
        private ReplaceSessionTransaction replaceTransaction;

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenSessionCommand(ISessionManager sessionManager, IFileDialogService dialogService, IMessageBoxService messageBoxService,
            IEnumerable<IFeedbackService> feedbackServices, SaveChangedSessionCommand saveChangedSessionCommand,
            ReplaceSessionTransaction replaceTransaction)
        {
            sessionManager.AssertNotNull("sessionManager");
            dialogService.AssertNotNull("dialogService");
            messageBoxService.AssertNotNull("messageBoxService");
            feedbackServices.AssertNotNull("feedbackService");
            saveChangedSessionCommand.AssertNotNull("saveChangedSessionCommand");
            replaceTransaction.AssertNotNull("replaceTransaction");

            this.sessionManager = sessionManager;
            this.dialogService = dialogService;
            this.saveChangedSessionCommand = saveChangedSessionCommand;
            this.replaceTransaction = replaceTransaction;
            this.messageBoxService = messageBoxService;
            // Keyed by each service's ReportIssueFormat. ToDictionary throws if two injected
            // services share a format, so construction fails in that case.
            this.feedbackServices = feedbackServices.ToDictionary(s => s.ReportIssueFormat);
        }

        public override bool CanExecute(object parameter)
        {
            // Does not require an active session; opening works with or without one.
            return sessionManager != null && replaceTransaction != null;
        }

        public override void Execute(object parameter)
        {
            // A non-string parameter yields null here, which leads to the file dialog just like an
            // empty path.
            string filePath = parameter as string;
            if (!CanExecute(parameter))
            {
                return;
            }

            CustomMetric metric = new CustomMetric("SessionUsage");
            metric.AddMeasure("Action", "OpenSession");
            UsageLogger.LogUsage(metric);

            // If this session has changed, the user needs to be prompted to save it
            if (sessionManager.HasActiveSession())
            {
                // Its Abort means the user cancelled, so the current session stays open and
                // nothing is loaded.
                this.saveChangedSessionCommand.Execute(null);
                if (this.saveChangedSessionCommand.Abort)
                {
                    return;
                }
            }

            // A non-empty parameter skips the dialog; DoOpen still checks that the path is
            // readable.
            if (!string.IsNullOrEmpty(filePath))
            {
                this.DoOpen(filePath);
            }
            else
            {
                // Let the user select the session file to open
                bool result = dialogService.ShowOpenFileDialog(dialogParameters);
                // Dismissing the dialog ends the command, after the current session has already
                // been through the save prompt.
                if (result)
                {
                    filePath = dialogParameters.FilePath;
                    // Remembers the chosen file's folder in the shared parameters for the next
                    // open.
                    dialogParameters.InitialDirectory = System.IO.Path.GetDirectoryName(dialogParameters.FilePath);
                    this.DoOpen(filePath);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                sessionManager = null;
                replaceTransaction = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs once, for the static field initializer. It sets filters for session files and all
        /// files and starts in the application's session folder.
        /// </summary>
        private static OpenFileDialogParameters InitializeDialogParameters()
        {
            // Configure open file dialog box parameters
            OpenFileDialogParameters dialogParameters = new OpenFileDialogParameters();
            dialogParameters.FilterEntries.Add(FilterEntries.Session);
            dialogParameters.FilterEntries.Add(FilterEntries.All);
            dialogParameters.InitialDirectory = ApplicationDataPathSettings.SessionFolder;
            dialogParameters.Title = "Open Session";
            return dialogParameters;
        }

        private void DoOpen(string filePath)
        {
            // Checked before the transaction, so a missing or unreadable file gives a plain error
            // message instead of a failed load.
            if (!FileSystem.CanReadFile(filePath, true))
            {
                this.messageBoxService.Show("The Session file does not exist or cannot be accessed!", "Open Session Failed!", MessageBoxButton.None, MessageBoxImage.Error);
                return;
            }

            // Open the new session
            this.replaceTransaction.FilePath = filePath;
            // Failures are reported through HasException rather than thrown.
            this.replaceTransaction.Command.Execute(null);

            // Determine if the open operation was successful
            if (this.replaceTransaction.HasException)
            {
                // Only a Yes answer leads to reporting; No ends the command with the load failed.
                if (this.messageBoxService.Show("Errors occurred while opening the session file, check required plug-ins are installed and the session file is not corrupt.\n\nWould you like to report the issue?",
                        "Open Session Failed!", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                {
                    ReportIssueView reportIssueView = new ReportIssueView();
                    reportIssueView.ShowDialog();

                    // None means the user left the report view without choosing a format.
                    if(reportIssueView.Result == ReportIssueFormat.None)
                    {
                        return;
                    }

                    IFeedbackService service;
                    // A format with no registered service is logged, and the user is asked to pick
                    // another way.
                    if (!feedbackServices.TryGetValue(reportIssueView.Result, out service))
                    {
                        TraceLogger.WriteLine("Error reporting issue: No reporting service found.");
                        this.messageBoxService.Show("Error reporting issue: " + Environment.NewLine + " Please choose another way to report issue.", "Error Reporting Issue", MessageBoxButton.None, MessageBoxImage.Error);
                        return;
                    }

                    // Only InvalidOperationException is caught and shown; other exceptions from
                    // the service propagate out of Execute.
                    try
                    {
                        // The failing session file's path is the only item passed to the report.
                        service.ReportIssue(new string[] { filePath });
                    }
                    catch (InvalidOperationException ex)
                    {
                        TraceLogger.WriteLine(string.Format("Error reporting issue:\r\n{0}", ex.ToString()));
                        this.messageBoxService.Show("Error reporting issue:\r\n" + ex.Message, "Error Reporting Issue", MessageBoxButton.None, MessageBoxImage.Error);
                    }
                }
            }
        }
    }
}
