/*
 * Builds a problem report as a mail message to the support address and saves it as an .eml file.
 * It attaches an exception file, the developer log, the trace log, the session file and any extra
 * files. The .eml file is then opened with the application associated with that type, and no mail
 * is sent directly. The crash, major-error and issue methods all lead into SendMail and differ
 * only in subject and in whether an exception is attached.
 */
using DortaTor.Csa.Preferences;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Sessions;

namespace DortaTor.Csa.App.UI.Services
{
    public class MailFeedbackService : FeedbackServiceBase
    {
        #region Constructors
        public MailFeedbackService(ISessionManager sessionManager, IFileStreamProvider fileStreamProvider)
                                            : base(sessionManager, fileStreamProvider)
        { }
        #endregion

        #region Public properties
        public override Enumerations.ReportIssueFormat ReportIssueFormat { get; }
        #endregion

        #region Public methods
        /// <summary>
        /// Static so it can be called on a fatal crash without an instance; it uses the same
        /// subject prefix as ReportMajorError.
        /// </summary>
        public static void ReportFatalCrash(Exception ex, params string[] attachments)
        {
            SendMail($"ACE Fatal Crash Report: {DateTime.Now}, {GetProductInfo()}", ex, attachments);
        }

        public override void ReportMajorError(params string[] attachments)
        {
            // Forwards with no exception, so no exception file is attached.
            ReportMajorError(null, attachments);
        }

        public override void ReportMajorError(Exception ex, params string[] attachments)
        {
            SendMail($"ACE Fatal Crash Report: {DateTime.Now}, {GetProductInfo()}", ex, attachments);
        }

        public override void ReportIssue(params string[] attachments)
        {
            SendMail($"ACE Issue Report: {DateTime.Now}, {GetProductInfo()}", null, attachments);
        }
        #endregion

        #region Private methods
        private static void SendMail(string subject, Exception ex, params string[] attachments)
        {
            // A randomly named folder under ReportIssueDirectory keeps one report's files apart
            // from others; the trailing backslash marks it as a directory.
            string tempDir = Path.Combine(ReportIssueDirectory, Path.GetRandomFileName() + @"\");
            var mailMessage = new MailMessage("unknown@unknown.com", RuntimeEnvironment.SupportEmailAddress, subject, SupportBodyText)
            {
                IsBodyHtml = false
            };

            // The exception is written to a file in the temp folder and attached only when ex is
            // not null.
            ex.RunIfNotNull(e => { mailMessage.Attachments.Add(new Attachment(CreateExceptionFile(tempDir, e))); });

            var tempdirParams = new List<Func<string, string>>()
            {
                GetDeveloperLog,
                GetTracelog,
                GetSessionFile
            };

            foreach (var tempdirParam in tempdirParams)
            {
                try
                {
                    // Each helper writes its file into the temp folder and returns the path; a
                    // path that does not exist is skipped, and an InvalidOperationException from a
                    // helper drops only that attachment.
                    string attachmentPath = tempdirParam(tempDir);
                    if (File.Exists(attachmentPath))
                    {
                        mailMessage.Attachments.Add(new Attachment(attachmentPath));
                    }
                }
                catch (InvalidOperationException)
                {
                    //If generation of file fails for some reason, do not report.
                }
            }

            // Extra attachments are added as given; a null array adds nothing.
            attachments?.ToList().ForEach(a => mailMessage.Attachments.Add(new Attachment(a)));

            new Action(() =>
            {
                string emlFilePath = Path.Combine(tempDir, Path.GetRandomFileName() + ".eml");
                mailMessage.Save(true, emlFilePath);
                // The user reviews and sends the opened message; a failure here or while saving is
                // logged and rethrown as an InvalidOperationException.
                Process.Start(emlFilePath);
            }).ThrowOnError(inner =>
            {
                TraceLogger.WriteLine("Error sending email: {0}", inner);
                return new InvalidOperationException("Could not send email, no email service available.", inner);
            });
        }

        /// <summary>
        /// Plain-text body that the user fills in.
        /// </summary>
        private const string SupportBodyText =
@"

What were you trying to do when the issue occurred?



We will endeavour to respond to your support request as soon as possible.

In the meantime, please consider checking our Known Issues page: https://wiki.vendor.example/resources/tools-software/ace/knownissues
Or posting your query to our EngineerZone community: https://community.vendor.example/ace-evaluation-software/f/q-a";
        #endregion
    }
}
