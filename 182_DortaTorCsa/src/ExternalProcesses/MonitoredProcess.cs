/*
 * Runs a target program through a ProcessMonitor helper and turns the helper's output into one
 * result. StartNew builds the helper's command line from the mutex name, the timeout, the quoted
 * program path and the caller's arguments. It then starts the helper through the wrapped
 * stdout-capturing process. OnStdOut rewrites the shared result field for each line the helper
 * prints. When the process ends, OnFinish swaps an OK exit for that stored result before calling
 * the caller's finish action.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DortaTor.Csa.ExternalProcesses
{
    public class MonitoredProcess : IExternalProcess
    {
        /// <summary>
        /// Resolved once per AppDomain from the directory of the executing assembly, so the helper
        /// must sit beside this assembly.
        /// </summary>
        private static readonly string MonitorPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ProcessMonitor.exe");
        /// <summary>
        /// Group 1 holds the error code word, which is compared with MutexError, and group 2 holds
        /// the message text.
        /// </summary>
        private readonly Regex errorRegex = new Regex(@"Error \[(\w+)\]: (.+)");
        private ExternalProcessResult result = ExternalProcessResult.OtherError;
        private IExternalProcessStdout wrappedProcess;
        private int timeoutMillis;
        private string mutexName;
        private Action<ExternalProcessResult> finishAction;
        private bool disposedValue = false;

        /// <summary>
        /// Constructs new instance using supplied arguments.
        /// </summary>
        /// <param name="processFactory">Factory used to generator external process</param>
        /// <param name="mutexName">Name of named mutex</param>
        /// <param name="timeoutMillis">Timeout of external process</param>
        public MonitoredProcess(IExternalProcessFactory processFactory, string mutexName, int timeoutMillis)
        {
            // One wrapped process is created per instance, reused by every StartNew call and
            // disposed along with this object.
            this.wrappedProcess = processFactory.GetExternalProcess();
            this.mutexName = mutexName;
            this.timeoutMillis = timeoutMillis;
        }

        /// <summary>
        /// Cancels external process
        /// </summary>
        public void Cancel()
        {
            wrappedProcess.Cancel();            
        }

        /// <summary>
        /// Starts a new external process
        /// </summary>
        /// <param name="finishAction">Action to take when process end</param>
        /// <param name="exePath">Full path to executable</param>
        /// <param name="arguments">Optional arguments to pass</param>
        public void StartNew(Action<ExternalProcessResult> finishAction, string exePath, string arguments = null)
        {
            // For example, mutex M, a timeout of 5000 and tool.exe with no arguments give M 5000
            // "tool.exe" followed by a trailing space.
            arguments = $"{mutexName} {timeoutMillis} \"{exePath}\" {arguments ?? string.Empty}";
            this.finishAction = finishAction;
            // Reset on each start, so a run that prints no recognised line ends as OtherError even
            // if it exits cleanly.
            result = ExternalProcessResult.OtherError;

            wrappedProcess.StartNew(OnFinish, OnStdOut, MonitorPath, arguments);            
        }

        #region Private Methods

        /// <summary>
        /// A Cancelled result from the wrapped process passes through unchanged. The parameter
        /// shadows the field, hence this.result.
        /// </summary>
        private void OnFinish(ExternalProcessResult result)
        {
            // Override result with our determination of outcome
            if(result == ExternalProcessResult.OK)
            {
                result = this.result;
            }

            this.finishAction?.Invoke(result);
        }

        /// <summary>
        /// Each line overwrites the result, so the last recognised line before exit decides the
        /// outcome. A null line means the output stream has ended and is ignored.
        /// </summary>
        private void OnStdOut(string output)
        {
            if(output == null)
            {
                return;
            }
            else if(output == "Success")
            {
                // No errors
                result = ExternalProcessResult.OK;
                return;
            }
            
            Match match = errorRegex.Match(output);

            // Unexpected response
            if(match?.Groups?.Count < 3)
            {
                result = ExternalProcessResult.LogicError;
                return;
            }
            
            // A mutex error from the helper is reported to the caller as AlreadyRunning.
            if (match.Groups[1].Value == "MutexError")
            {
                result = ExternalProcessResult.AlreadyRunning;
            }
            else
            {
                // Any other error
                result = ExternalProcessResult.OtherError;
            }            
        }

        #endregion Private Methods

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the managed wrapped process is released, and only on an explicit
                    // Dispose call.
                    wrappedProcess.Dispose();
                }

                disposedValue = true;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }
}
