/*
 * Adds a StartNew overload that forwards standard output text to stdOutAction, alongside the
 * finish callback and optional arguments.
 */
using System;

namespace DortaTor.Csa.ExternalProcesses
{
    public interface IExternalProcessStdout : IExternalProcess, IDisposable
    {
        void StartNew(Action<ExternalProcessResult> finishAction,
                      Action<string> stdOutAction,
                      string exePath,
                      string arguments = null);
    }
}
