/*
 * Immutable event data for one model state: the message, whether to show progress, the OK and
 * Cancel captions (null where the state gives that button no action), and whether to offer issue
 * reporting.
 */
using System;

namespace Board.LegacyQevModules
{
    public class LegacyQevModelStateChangedEventArgs : EventArgs
    {
        public LegacyQevModelStateChangedEventArgs(string message, bool showProgress, string okButtonText, string cancelButtonText, bool showReportIssueButton)
        {
            Message = message;
            ShowProgress = showProgress;
            OkButtonText = okButtonText;
            CancelButtonText = cancelButtonText;
            ShowReportIssueButton = showReportIssueButton;
        }

        public string Message { get; }

        public bool ShowProgress { get; }

        public string OkButtonText { get; }

        public string CancelButtonText { get; }

        public bool ShowReportIssueButton { get; }
    }
}
