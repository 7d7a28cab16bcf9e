using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace DortaTor.Csa.ExternalProcesses
{
    /// <summary>
    /// Wraps a single Process. finishAction runs on the WPF dispatcher, at ApplicationIdle
    /// priority, after the process exits.
    /// </summary>
    public class ExternalProcess : IExternalProcessStdout
    {
        #region Private Fields

        private Action<ExternalProcessResult> finishAction;
        private Process process;
        private bool cancelled;
        private bool disposedValue = false;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Starts a new external process
        /// </summary>
        /// <param name="finishAction">Action to take when process complete</param>
        /// <param name="exePath">Full path to executable</param>
        /// <param name="arguments">Arguments</param>
        public void StartNew(Action<ExternalProcessResult> finishAction, string exePath, string arguments = null)
        {
            this.finishAction = finishAction;
            this.cancelled = false;

            if (process != null) { process.Exited -= Process_Exited; process.Dispose(); }
            process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.Arguments = arguments;
            // EnableRaisingEvents must be set, or Exited never fires and finishAction never runs.
            process.EnableRaisingEvents = true;
            process.Exited += Process_Exited;            
            process.Start();
        }

        /// <summary>
        /// Starts a new external process
        /// </summary>
        /// <param name="finishAction">Action to take when process end</param>
        /// <param name="stdOutAction">Action when stdout returns line</param>
        /// <param name="exePath">Full path to executable</param>
        /// <param name="arguments">Optional arguments to pass</param>
        public void StartNew(
            Action<ExternalProcessResult> finishAction,
            Action<string> stdOutAction,
            string exePath, 
            string arguments = null)
        {
            this.finishAction = finishAction;
            this.cancelled = false;

            if (process != null) { process.Exited -= Process_Exited; process.Dispose(); }
            process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            // Redirecting standard output requires UseShellExecute to be false.
            process.StartInfo.UseShellExecute = false;
            process.EnableRaisingEvents = true;
            process.Exited += Process_Exited;
            process.OutputDataReceived += (o, e) => stdOutAction(e.Data);
            process.Start();
            // Asynchronous reading has to begin after Start; each line arrives in stdOutAction,
            // and end of stream arrives as null.
            process.BeginOutputReadLine();
        }

        /// <summary>
        /// Cancels external process
        /// </summary>
        public void Cancel()
        {
            // The flag is set before Kill so the exit handler reports Cancelled instead of OK.
            this.cancelled = true;
            process.Kill();
        }

        #endregion Public Methods

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    process?.Dispose();
                }
                
                finishAction = null;
                disposedValue = true;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }        

        #endregion IDisposable

        private void Process_Exited(object sender, EventArgs e)
        {            
            // Waits until the redirected output has been read to its end, so every line reaches
            // stdOutAction before the finish action runs.
            ((Process)sender).WaitForExit();

            // The exit event arrives on a thread-pool thread, so the callback is marshalled to the
            // UI dispatcher; outside a WPF application it runs directly on that thread.
            var dispatcher = Utilities.DispatcherUtility.ApplicationDispatcher;
            if (dispatcher == null)
            {
                RunExitFunction();
                return;
            }

            dispatcher.BeginInvoke(new Action(RunExitFunction), DispatcherPriority.ApplicationIdle, null);
        }

        private void RunExitFunction()
        {
            finishAction?.Invoke(cancelled ? ExternalProcessResult.Cancelled : ExternalProcessResult.OK);            
        }
    }
}
