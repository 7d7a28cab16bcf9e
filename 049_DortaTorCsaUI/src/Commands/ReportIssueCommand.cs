namespace DortaTor.Csa.UI.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Enumerations;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.UI.Views;

    /// <summary>
    /// Reports an issue: the user picks the way (a mail draft or a zip) in the report-issue dialog, and the
    /// feedback service of that way gathers the session and the log.
    /// </summary>
    public sealed class ReportIssueCommand : CommandBase
    {
        private readonly Dictionary<ReportIssueFormat, IFeedbackService> feedbackServices;
        private readonly IMessageBoxService messageBoxService;

        public ReportIssueCommand(IFeedbackService[] feedbackServices, IMessageBoxService messageBoxService)
        {
            feedbackServices.AssertNotNull(nameof(feedbackServices));
            messageBoxService.AssertNotNull(nameof(messageBoxService));
            this.feedbackServices = feedbackServices.ToDictionary(s => s.ReportIssueFormat);
            this.messageBoxService = messageBoxService;
        }

        public override void Execute(object parameter)
        {
            var reportIssueView = new ReportIssueView();
            reportIssueView.ShowDialog();
            this.Report(reportIssueView.Result);
        }

        /// <summary>
        /// Hands the report to the service of the chosen way; a closed dialog reports nothing.
        /// </summary>
        private void Report(ReportIssueFormat format)
        {
            if (format == ReportIssueFormat.None)
            {
                return;
            }

            if (!this.feedbackServices.TryGetValue(format, out IFeedbackService service))
            {
                TraceLogger.WriteLine("Error reporting issue: No reporting service found.");
                this.messageBoxService.Show("Error reporting issue: " + Environment.NewLine + " Please choose another way to report issue.", "Error Reporting Issue", MessageBoxButton.None, MessageBoxImage.Error);
                return;
            }

            try
            {
                service.ReportIssue();
            }
            catch (InvalidOperationException ex)
            {
                TraceLogger.WriteLine(string.Format("Error reporting issue:\r\n{0}", ex));
                this.messageBoxService.Show("Error reporting issue:\r\n" + ex.Message, "Error Reporting Issue", MessageBoxButton.None, MessageBoxImage.Error);
            }
        }
    }
}
