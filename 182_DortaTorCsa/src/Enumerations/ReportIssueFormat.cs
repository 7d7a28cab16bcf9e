namespace DortaTor.Csa.Enumerations
{
    /// <summary>
    /// Specifies the report format when reporting an issue.
    /// </summary>
    public enum ReportIssueFormat
    {
        /// <summary>
        /// The email to format in which email is created with attachments specified by the issue target.
        /// </summary>
        Email = 0,

        /// <summary>
        /// The zip format in which a zip file location where log files and attachments are copied to is specified.
        /// </summary>
        Zip = 1,

        /// <summary>
        /// No report is produced.
        /// </summary>
        None = 2,

        /// <summary>
        /// The report issue view closed without a choice; the same as <see cref="None"/>.
        /// </summary>
        Cancel = None
    }
}
