/*
 * Shared base for issue and error reporting. Subclasses decide how a report is sent and in what
 * format. The static helpers copy diagnostic material into a directory and return each file's
 * path: exception text, the developer log, the trace log and the active session. The constructor
 * records the newest instance in a static field, so GetSessionFile uses the session manager and
 * file stream provider of whichever subclass was constructed last, and needs one to exist. The
 * session manager is held only through a weak reference, so reporting never keeps it alive.
 */
using System;
using System.IO;

using DortaTor.Csa.Enumerations;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Sessions;

namespace DortaTor.Csa.App.UI.Services
{
    public abstract class FeedbackServiceBase : IFeedbackService
    {
        /// <summary>
        /// Overwritten by every constructor call; read only by GetSessionFile, which is static and
        /// so has no instance of its own.
        /// </summary>
        private static FeedbackServiceBase current;

        /// <summary>
        /// Target becomes null once the session manager is collected; GetSessionFile treats that
        /// the same as having no session.
        /// </summary>
        private readonly WeakReference weakSessionManager;
        private readonly IFileStreamProvider fileStreamProvider;

        public abstract ReportIssueFormat ReportIssueFormat { get; }

        public FeedbackServiceBase(ISessionManager sessionManager, IFileStreamProvider fileStreamProvider)
        {
            sessionManager.AssertNotNull(nameof(sessionManager));
            fileStreamProvider.AssertNotNull(nameof(fileStreamProvider));

            current = this;
            this.weakSessionManager = new WeakReference(sessionManager);
            this.fileStreamProvider = fileStreamProvider;
        }

        protected static string ReportIssueDirectory
        {
            get
            {
                // Report material is gathered in a ReportIssue subfolder of the application's
                // temporary data folder.
                return Path.Combine(ApplicationDataPathSettings.TempDataFolder, "ReportIssue");
            }
        }

        public abstract void ReportIssue(params string[] attachments);

        public abstract void ReportMajorError(params string[] attachments);

        public abstract void ReportMajorError(Exception ex, params string[] attachments);

        /// <summary>
        /// Produces the product name followed by the application version, with " (x64)" appended
        /// when running as a 64-bit process.
        /// </summary>
        protected static string GetProductInfo()
        {
            if (RuntimeEnvironment.IsRunning64bit)
            {
                return string.Format(
                    "{0} {1} (x64)",
                    AssemblyExtensions.EntryAssemblyProductName,
                    RuntimeEnvironment.CurrentApplicationVersion);
            }

            return string.Format(
                "{0} {1}",
                AssemblyExtensions.EntryAssemblyProductName,
                RuntimeEnvironment.CurrentApplicationVersion);
        }

        protected static string CreateExceptionFile(string directory, Exception ex)
        {
            // Directory.CreateDirectory does nothing if the folder exists, and WriteAllText
            // replaces any earlier exception.txt there.
            var path = Path.Combine(directory, "exception.txt");
            Directory.CreateDirectory(directory);                   // ensure directory exists
            File.WriteAllText(path, ex.ToString());
            return path;
        }

        protected static string GetDeveloperLog(string directory)
        {
            return ExceptionExtensions.ThrowOnError(() =>
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var path = Path.Combine(directory, Path.GetFileName(DeveloperLog.LogPath));
                // File.Copy is called without overwrite, so a log file of the same name already in
                // the directory makes this throw, which the factory below turns into an
                // InvalidOperationException.
                File.Copy(DeveloperLog.LogPath, path);
                return path;
            },
                ex => new InvalidOperationException("Application is in a state that prevents creating a developer log snapshot.", ex));
        }

        protected static string GetTracelog(string directory)
        {
            return ExceptionExtensions.ThrowOnError(() => TraceLogger.SnapShotToFile(directory, ""),
                                  ex => new InvalidOperationException("Application is in a state that prevents creating a tracelog snapshot.", ex));
        }

        protected static string GetSessionFile(string directory)
        {
            return ExceptionExtensions.ThrowOnError(() =>
            {
                // The path is returned on every branch, even when nothing was written, so callers
                // must check that the file exists before attaching it.
                var path = Path.Combine(directory, "session.cso");
                var sessionManager = current.weakSessionManager.Target as ISessionManager;
                if (sessionManager == null)
                {
                    return path;
                }

                var session = sessionManager.ActiveSession;
                if (session == null)
                {
                    return path;
                }

                // The copy happens only when the active session is a concrete Session; any other
                // ISession is skipped silently.
                session.RunIfType<Session>(s => s.Copy(path, current.fileStreamProvider));
                return path;
            },
                ex => new InvalidOperationException("Application is in a state that prevents creating a session snapshot.", ex));
        }
    }
}
