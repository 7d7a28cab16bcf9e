/*
 * Each test builds a session manager over one notes element, opens a session with notes in it, and
 * runs one of the two feedback services with a small session file as the attachment. The mail
 * service is checked through the draft it leaves under the shared temporary report folder. The zip
 * service is checked through the archive written at the path the file dialogs return. The report
 * folder is emptied before and after each test, so the one draft found belongs to this run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DortaTor.Csa.App.UI.Services;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Sessions;
using Xunit;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// Reporting an issue: the mail draft (saved, never sent) and the zipped report, each with a copy of the open
    /// session and the files the caller attaches.
    /// </summary>
    public sealed class FeedbackTests : IDisposable
    {
        /// <summary>
        /// A new folder per test instance, named from a fresh GUID, so runs do not share attachment
        /// or zip files.
        /// </summary>
        private readonly string folder = TestFolders.File("feedback-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Shared across tests rather than per instance, so it is deleted both in the constructor
        /// and in Dispose.
        /// </summary>
        private readonly string reportDirectory = Path.Combine(ApplicationDataPathSettings.TempDataFolder, "ReportIssue");
        private readonly NotesSessionElement notes = new NotesSessionElement();
        private readonly SessionManager manager;
        private readonly string attachment;

        public FeedbackTests()
        {
            Directory.CreateDirectory(this.folder);
            this.manager = new SessionManager(new SessionRootElement(new[] { this.notes }));
            this.manager.OpenSession();
            this.notes.Write("notes of the open session");
            this.attachment = Path.Combine(this.folder, "board.acesession");
            File.WriteAllText(this.attachment, "<Session />");
            // Clears drafts from an earlier run, because the mail test expects exactly one .eml
            // file under this folder.
            if (Directory.Exists(this.reportDirectory))
            {
                Directory.Delete(this.reportDirectory, true);
            }
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
            if (Directory.Exists(this.reportDirectory))
            {
                Directory.Delete(this.reportDirectory, true);
            }
        }

        [Fact]
        public void MailReportIsADraftToSupportWithTheSessionAndTheAttachedFile()
        {
            var service = new MailFeedbackService(this.manager, new FileStreamProvider());

            // The draft is handed to the desktop's mail program; with none here that step fails and says so.
            var error = Record.Exception(() => service.ReportIssue(this.attachment));
            // A missing mail program is accepted only as InvalidOperationException, and the draft
            // must already have been written by then.
            if (error != null)
            {
                Assert.IsType<InvalidOperationException>(error);
            }

            // Single() fails the test if no draft or more than one was found, subfolders included.
            var draft = File.ReadAllText(Directory.GetFiles(this.reportDirectory, "*.eml", SearchOption.AllDirectories).Single());
            Assert.Contains("X-Unsent: 1", draft);
            Assert.Contains("To: " + RuntimeEnvironment.SupportEmailAddress, draft);
            Assert.Contains("Subject: ACE Issue Report: ", draft);
            Assert.DoesNotContain("unknown@unknown.com", draft);
            Assert.Contains("What were you trying to do when the issue occurred?", draft);
            Assert.Contains("session.cso", draft);
            Assert.Contains("board.acesession", draft);
        }

        [Fact]
        public void ZipReportHoldsTheErrorTheSessionAndTheAttachedFileAndCancelWritesNothing()
        {
            var dialogs = new FileDialogs();
            var service = new ZipFeedbackService(this.manager, new FileStreamProvider(), dialogs, new MessageBoxes());

            // No path has been set on the dialogs yet, and the next line requires that this report
            // leaves no zip in the folder.
            service.ReportIssue(this.attachment);
            Assert.Empty(Directory.GetFiles(this.folder, "*.zip"));

            dialogs.Path = Path.Combine(this.folder, "report.zip");
            service.ReportMajorError(new InvalidOperationException("board lost"), this.attachment);

            // Entries are matched by Name, the file name without its folder, so the checks hold
            // wherever an entry sits in the archive.
            using (var zip = ZipFile.OpenRead(dialogs.Path))
            {
                var names = zip.Entries.Select(e => e.Name).ToList();
                Assert.Contains("board.acesession", names);
                Assert.Contains("session.cso", names);
                using (var reader = new StreamReader(zip.Entries.Single(e => e.Name == "exception.txt").Open()))
                {
                    Assert.Contains("board lost", reader.ReadToEnd());
                }

                using (var reader = new StreamReader(zip.Entries.Single(e => e.Name == "session.cso").Open()))
                {
                    Assert.Contains("notes of the open session", reader.ReadToEnd());
                }
            }
        }
    }
}
