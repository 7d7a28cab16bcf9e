/*
 * Collects problem-report files into a zip archive at a path the user picks in a save dialog. The
 * files are gathered in a randomly named temp folder under ReportIssueDirectory: an exception file
 * when one is given, the developer log, the trace log, the session file and copies of any extra
 * attachments. The folder is then zipped and removed. ReportIssue and both ReportMajorError
 * overloads end in the same flow, and an empty chosen path ends it without writing anything.
 */
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Logging;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Sessions;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DortaTor.Csa.Preferences;
using System.Diagnostics.Contracts;

namespace DortaTor.Csa.App.UI.Services
{
    public class ZipFeedbackService : FeedbackServiceBase
    {
        #region Public constructors
        public ZipFeedbackService(ISessionManager sessionManager, IFileStreamProvider fileStreamProvider, IFileDialogService fileDialogService, IMessageBoxService messageBox)
                                    : base(sessionManager, fileStreamProvider)
        {
            // Dialog settings kept per instance; OverwritePrompt makes the dialog ask before an
            // existing file is chosen, so GetZipFilePath deletes that file without asking again.
            saveFileDialogParameters = new SaveFileDialogParameters
            {
                Title = "Save Zipped Logs",
                FilterEntries = { FilterEntries.Zip },
                OverwritePrompt = true,
                InitialDirectory = ApplicationDataPathSettings.DefaultExportDataFolder
            };

            ReportIssueFormat = Enumerations.ReportIssueFormat.Zip;

            this.fileDialogService = fileDialogService;
            this.messageBox = messageBox;
        }
        #endregion

        #region Public properties
        public override Enumerations.ReportIssueFormat ReportIssueFormat { get; }
        #endregion

        #region Private helper methods
        private string GetZipFilePath()
        {
            // The dialog's result is not checked; the path is read from the parameters, and an
            // empty path makes ReportMajorError stop.
            fileDialogService.ShowSaveFileDialog(saveFileDialogParameters);
            string zipFilePath = saveFileDialogParameters.FilePath;
            // An existing file is deleted first because CreateFromDirectory does not write over an
            // existing archive; if deletion fails, the report stops with an
            // InvalidOperationException.
            if (File.Exists(zipFilePath) && !ExceptionExtensions.TryExecute(() => { File.Delete(zipFilePath); }))
            {
                string msg = $"Error overwriting {zipFilePath} while reporting issue.";
                TraceLogger.WriteLine(msg);
                throw new InvalidOperationException(msg);
            }
            return zipFilePath;
        }

        private static void Zip(string filePath, Exception ex, params string[] attachments)
        {
            string tempDir = Path.Combine(ReportIssueDirectory, Path.GetRandomFileName() + @"\");
            // The exception file is written straight into the temp folder so that it ends up in
            // the archive.
            ex.RunIfNotNull(e => CreateExceptionFile(tempDir, e));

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
                    // The helpers' return values are ignored here; what matters is the file each
                    // one writes into the temp folder.
                    tempdirParam(tempDir);
                }
                catch(InvalidOperationException)
                {
                    //If generation of file fails for some reason, do not report.
                }
            }

            try
            {
                new Action(() =>
                {
                    // Attachments are copied by file name without overwrite, so two attachments
                    // with the same name, or one named like a log file, make File.Copy throw and
                    // the zip fails.
                    attachments?.ToList().ForEach(a => File.Copy(a, Path.Combine(tempDir, Path.GetFileName(a))));
                    // With includeBaseDirectory false the files sit at the root of the archive;
                    // Fastest favours speed over size.
                    ZipFile.CreateFromDirectory(tempDir, filePath, CompressionLevel.Fastest, includeBaseDirectory: false);
                }).ThrowOnError(inner =>
                {
                    TraceLogger.WriteLine("Error zipping report: {0}", inner);
                    return new InvalidOperationException("Could not zip issue report.", inner);
                });
            }
            finally
            {
                // Runs whether or not zipping succeeded, so the temp folder does not stay behind.
                ApplicationDataPathSettings.DeleteTempDirectory(tempDir);
            }
        }
        #endregion

        #region Public methods
        public override void ReportIssue(params string[] attachments)
        {
            // The named argument selects the overload without an exception, so an issue report is
            // the same archive as a major error without an exception file.
            ReportMajorError(attachments: attachments);
        }

        public override void ReportMajorError(params string[] attachments)
        {
            ReportMajorError(null, attachments);
        }

        public override void ReportMajorError(Exception ex, params string[] attachments)
        {
            string zipFilePath = GetZipFilePath();
            if(string.IsNullOrEmpty(zipFilePath))
            {
                return;
            }

            Zip(zipFilePath, ex, attachments);
        }
        #endregion

        #region Private fields
        private readonly IMessageBoxService messageBox;
        private IFileDialogService fileDialogService;
        private SaveFileDialogParameters saveFileDialogParameters;
        #endregion
    }
}
