/*
 * Disposable token that runs a callback, passing the token itself, on the first explicit Dispose;
 * a token that is finalized without being disposed runs nothing.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices
{
    public sealed class SuspendedBindingsToken : IDisposable
    {
        private Action<SuspendedBindingsToken> disposeAction;
        private bool disposed;

        public SuspendedBindingsToken(Action<SuspendedBindingsToken> disposeAction)
        {
            this.disposeAction = disposeAction;
        }

        ~SuspendedBindingsToken()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Nothing runs once disposed or while the runtime is shutting down. disposed is set in
            // finally, so a throwing callback is never retried.
            if (disposed || Environment.HasShutdownStarted)
            {
                return;
            }

            try
            {
                Dispose(true);
            }
            finally
            {
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            try
            {
                disposeAction?.Invoke(this);
            }
            finally
            {
                // Cleared so the token stops referencing the callback and whatever it captures.
                this.disposeAction = null;
            }
        }
    }
}
