using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Sessions
{
    /// <summary>
    /// Opens, saves and closes the sessions of the program. A session file holds the XML that the
    /// <see cref="SessionRootElement"/> writes for all session elements. Once a session has been opened from a file,
    /// the actions that it requires (<see cref="ISessionRequiredAction"/>, as the installers register them) are run.
    /// </summary>
    public class SessionManager : ISessionManager
    {
        internal const string SessionElementName = "Session";

        private readonly SessionRootElement root;
        private readonly IEnumerable<ISessionRequiredAction> requiredActions;
        private Session activeSession;
        private Session stagedSession;
        private XElement stagedElement;

        public SessionManager(SessionRootElement root, IEnumerable<ISessionRequiredAction> requiredActions = null)
        {
            root.AssertParameterNotNull(nameof(root));
            this.root = root;
            this.requiredActions = requiredActions ?? Enumerable.Empty<ISessionRequiredAction>();
        }

        public event EventHandler ActiveSessionChanged;

        public ISession ActiveSession => this.activeSession;

        public bool HasStaged => this.stagedSession != null;

        public ObservableCollection<ISession> RecentSessions { get; } = new ObservableCollection<ISession>();

        /// <summary>
        /// Replaces the active session with a new, empty one.
        /// </summary>
        public void OpenSession()
        {
            this.StageSession();
            this.PromoteSession();
        }

        public void OpenSession(string filePath)
        {
            this.StageSession(filePath);
            this.PromoteSession();
        }

        public void OpenSession(ISession session)
        {
            session.AssertParameterNotNull(nameof(session));
            this.OpenSession(session.FilePath);
        }

        /// <summary>
        /// Prepares a new, empty session to replace the active one on <see cref="PromoteSession"/>.
        /// </summary>
        public void StageSession()
        {
            this.stagedSession = new Session(this.root, string.Empty);
            this.stagedElement = null;
        }

        /// <summary>
        /// Reads a session file to replace the active session on <see cref="PromoteSession"/>.
        /// </summary>
        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        /// <exception cref="InvalidDataException">The file is no session of this program.</exception>
        public void StageSession(string filePath)
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));
            var element = XElement.Load(filePath);
            if (element.Name.LocalName != SessionElementName || !this.root.Validate(element))
            {
                throw new InvalidDataException($"{filePath} is not a valid session file.");
            }

            this.stagedSession = new Session(this.root, Path.GetFullPath(filePath));
            this.stagedElement = element;
        }

        public void StageSession(ISession session)
        {
            session.AssertParameterNotNull(nameof(session));
            if (string.IsNullOrEmpty(session.FilePath))
            {
                this.StageSession();
            }
            else
            {
                this.StageSession(session.FilePath);
            }
        }

        public void UnStageSession()
        {
            this.stagedSession = null;
            this.stagedElement = null;
        }

        /// <summary>
        /// Closes the active session and opens the staged one in its place.
        /// </summary>
        public void PromoteSession()
        {
            if (this.stagedSession == null)
            {
                throw new InvalidOperationException("No session is staged.");
            }

            var session = this.stagedSession;
            var element = this.stagedElement;
            this.UnStageSession();

            this.CloseSession();
            if (element == null)
            {
                this.root.Open();
            }
            else
            {
                this.root.Open(element);
                this.root.RestoreData(element);
                this.AddRecentSession(session);
            }

            session.IsOpen = true;
            this.activeSession = session;
            TraceLogger.WriteLine("Opened session {0}", session.GetTitleString());
            this.OnActiveSessionChanged();
            if (element != null)
            {
                foreach (var action in this.requiredActions)
                {
                    action.Execute();
                }
            }
        }

        public void CloseActiveSession()
        {
            if (this.CloseSession())
            {
                this.OnActiveSessionChanged();
            }
        }

        public void SaveActiveSessionAs(string filePath)
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));
            if (this.activeSession == null)
            {
                throw new InvalidOperationException("There is no open session to save.");
            }

            var element = new XElement(SessionElementName);
            this.root.Save(element);
            element.Save(filePath);

            this.activeSession.FilePath = Path.GetFullPath(filePath);
            this.AddRecentSession(this.activeSession);
        }

        /// <summary>
        /// Saves the active session to the file it was opened from or last saved to.
        /// </summary>
        /// <exception cref="InvalidOperationException">The session has no file yet (use <see cref="SaveActiveSessionAs"/>).</exception>
        public void SaveActiveSession()
        {
            if (string.IsNullOrEmpty(this.activeSession?.FilePath))
            {
                throw new InvalidOperationException("The session has no file to save to.");
            }

            this.SaveActiveSessionAs(this.activeSession.FilePath);
        }

        public void RemoveRecentSession(ISession session)
        {
            this.RecentSessions.Remove(session);
        }

        private bool CloseSession()
        {
            if (this.activeSession == null)
            {
                return false;
            }

            this.root.Close();
            this.activeSession.IsOpen = false;
            this.activeSession = null;
            return true;
        }

        private void AddRecentSession(ISession session)
        {
            foreach (var recent in this.RecentSessions.Where(s => s.FilePath.EqualsIgnoreCase(session.FilePath)).ToList())
            {
                this.RecentSessions.Remove(recent);
            }

            this.RecentSessions.Insert(0, session);
        }

        private void OnActiveSessionChanged()
        {
            new EventArgs().Raise(this, ref this.ActiveSessionChanged);
        }
    }
}
