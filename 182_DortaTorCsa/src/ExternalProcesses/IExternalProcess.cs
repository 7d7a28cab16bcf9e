/*
 * Starts an executable with optional arguments, reports an ExternalProcessResult through
 * finishAction, and is disposable.
 */
using System;

namespace DortaTor.Csa.ExternalProcesses
{
    public interface IExternalProcess : IDisposable
    {
        void StartNew(Action<ExternalProcessResult> finishAction, string exePath, string arguments = null);

        // Can only cancel from ExternalProcessCancelCallback.
        void Cancel();
    }
}
