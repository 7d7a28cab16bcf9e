using System.IO;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions
{
    /// <summary>
    /// Encapsulates extended functionality for session object.
    /// </summary>
    public static class SessionsExtensions
    {
        /// <summary>
        /// Retrieves a formatted string suitable for user view.
        /// </summary>
        /// <param name="session">An <see cref="ISession"/>.</param>
        /// <returns>A string containing formatted title.</returns>
        public static string GetTitleString(this ISession session)
        {
            // Shown when the session has no file path, either null or empty.
            string sessionTitle = "(Untitled Session)";
            if (!string.IsNullOrEmpty(session.FilePath))
            {
                // Only the file name is shown, without folder or extension.
                sessionTitle = Path.GetFileNameWithoutExtension(session.FilePath);
            }

            return sessionTitle;
        }

        /// <summary>
        /// Indicates whether <see cref="ISessionManager"/> has an open <see cref="ISession"/>.
        /// </summary>
        /// <param name="sessionManager">An <see cref="ISessionManager"/>.</param>
        /// <returns>true if <see cref="ISessionManager"/> has an open <see cref="ISession"/>, otherwise false.</returns>
        public static bool HasActiveSession(this ISessionManager sessionManager)
        {
            // True only while the manager reports an active session.
            return sessionManager.ActiveSession != null;
        }
    }
}
