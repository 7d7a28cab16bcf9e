using DortaTor.Csa.Enumerations;
using System;

namespace DortaTor.Csa.Interfaces
{
    /// <summary>
    /// A class interface for providing feedback to the user via an external report.
    /// </summary>
    public interface IFeedbackService
    {
        /// <summary>
        /// Gets the report issue format.
        /// </summary>
        ReportIssueFormat ReportIssueFormat { get; }
        
        /// <summary>
        /// attachments are file paths included in the report.
        /// </summary>
        void ReportIssue(params string[] attachments);
        void ReportMajorError(params string[] attachments);
        /// <summary>
        /// Also includes the exception in the report.
        /// </summary>
        void ReportMajorError(Exception ex, params string[] attachments);
    }
}
