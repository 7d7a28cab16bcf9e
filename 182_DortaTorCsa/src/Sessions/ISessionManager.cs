/*
 * Manages the active session and an observable list of recent sessions. A session can be opened by
 * default, from a path or from an existing session. Staging has matching overloads, plus calls to
 * unstage and to promote, and HasStaged reports staging. The active session can be closed, saved,
 * or saved under a new path, and ActiveSessionChanged signals when it changes.
 */
using System;
using System.Collections.ObjectModel;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Sessions
{
    public interface ISessionManager
    {
        event EventHandler ActiveSessionChanged;

        ISession ActiveSession { get; }

        bool HasStaged { get; }

        ObservableCollection<ISession> RecentSessions { get; }

        void OpenSession();
        void OpenSession(string filePath);
        void OpenSession(ISession session);

        void StageSession();
        void StageSession(string filePath);
        void StageSession(ISession session);
        void UnStageSession();

        void PromoteSession();

        void CloseActiveSession();

        void SaveActiveSessionAs(string filePath);
        void SaveActiveSession();

        void RemoveRecentSession(ISession session);
    }
}
