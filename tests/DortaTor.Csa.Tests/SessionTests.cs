/*
 * Defines NotesSessionElement, which stores one text as the value of its XML element. It is used
 * under a SessionManager to check the session life cycle against a temporary .acesession file that
 * Dispose deletes. Write marks the element changed, and the Do overrides map close, new, open and
 * save onto the text. The tests follow a session through opening, saving, closing, reopening,
 * copying and a failed open.
 */
using System;
using System.IO;
using System.Xml.Linq;
using DortaTor.Csa.Sessions;
using Xunit;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// A session element holding one text, as the program's parts add theirs (scripts, boards, views).
    /// </summary>
    internal sealed class NotesSessionElement : SessionElementBase
    {
        public NotesSessionElement() : base("Notes", 0)
        {
        }

        public string Text { get; private set; }

        public void Write(string text)
        {
            this.Text = text;
            // Setting HasChanged is what makes the active session report unsaved changes.
            this.HasChanged = true;
        }

        protected override void DoClose() => this.Text = null;

        protected override void DoNew() => this.Text = string.Empty;

        protected override void DoOpen(XElement element) => this.Text = element.Value;

        /// <summary>
        /// DoSave and DoOpen carry the text through the element value, which is how a reopened
        /// session gets its text back.
        /// </summary>
        protected override void DoSave(XElement element) => element.Value = this.Text;
    }

    public sealed class SessionTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".acesession");
        private readonly NotesSessionElement notes = new NotesSessionElement();
        private readonly SessionManager manager;

        public SessionTests()
        {
            this.manager = new SessionManager(new SessionRootElement(new[] { this.notes }));
        }

        public void Dispose()
        {
            File.Delete(this.file);
        }

        [Fact]
        public void NewSessionIsSavedClosedAndOpenedAgain()
        {
            this.manager.OpenSession();
            this.notes.Write("board settings");
            Assert.True(this.manager.ActiveSession.HasChanged);

            this.manager.SaveActiveSessionAs(this.file);
            this.manager.CloseActiveSession();
            // After closing there is no active session, and the element itself is no longer open.
            Assert.Null(this.manager.ActiveSession);
            Assert.False(this.notes.IsOpen);

            this.manager.OpenSession(this.file);

            Assert.Equal("board settings", this.notes.Text);
            // The reopened session holds the full path of the file, starts without changes and is
            // the single entry in RecentSessions.
            Assert.Equal(Path.GetFullPath(this.file), this.manager.ActiveSession.FilePath);
            Assert.False(this.manager.ActiveSession.HasChanged);
            Assert.Same(this.manager.ActiveSession, Assert.Single(this.manager.RecentSessions));
        }

        [Fact]
        public void FileThatIsNoSessionLeavesActiveSessionOpen()
        {
            this.manager.OpenSession();
            var active = this.manager.ActiveSession;
            File.WriteAllText(this.file, "<Workspace />");

            // The file's root is not a session, so opening throws InvalidDataException, while the
            // active session and its element stay open.
            Assert.Throws<InvalidDataException>(() => this.manager.OpenSession(this.file));

            Assert.Same(active, this.manager.ActiveSession);
            Assert.True(this.notes.IsOpen);
        }

        [Fact]
        public void ACopyOfTheOpenSessionOpensLikeItAndLeavesItUnsaved()
        {
            this.manager.OpenSession();
            this.notes.Write("issue report");

            ((Session)this.manager.ActiveSession).Copy(this.file, new DortaTor.Csa.IOSupport.FileStreamProvider());

            Assert.True(this.manager.ActiveSession.HasChanged);
            // A copy does not attach the session to a file: FilePath stays empty, changes remain
            // and RecentSessions stays empty. The copied file still reopens with the written text.
            Assert.Equal(string.Empty, this.manager.ActiveSession.FilePath);
            Assert.Empty(this.manager.RecentSessions);
            this.manager.CloseActiveSession();
            this.manager.OpenSession(this.file);
            Assert.Equal("issue report", this.notes.Text);
        }

        [Fact]
        public void NewSessionHasNoFileToSaveTo()
        {
            this.manager.OpenSession();

            // A session opened without a file has no path to save to, so SaveActiveSession throws
            // until a path is given through SaveActiveSessionAs.
            Assert.Throws<InvalidOperationException>(() => this.manager.SaveActiveSession());
        }
    }
}
