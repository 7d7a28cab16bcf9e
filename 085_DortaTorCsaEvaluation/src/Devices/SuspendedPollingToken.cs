/*
 * Turns the shared polling manager off while any token is alive. Tokens share a static count
 * across devices: the first records whether polling was on, and disposing the last restores that
 * state.
 */
using System;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// Holds polling off while a device is busy (a data capture); polling comes back when the last token is disposed.
    /// </summary>
    public sealed class SuspendedPollingToken : IDisposable
    {
        private static readonly object SyncRoot = new object();
        private static int activeTokens;
        private static bool wasEnabled;
        private bool isDisposed;

        public SuspendedPollingToken(IDevice device)
        {
            this.Device = device;
            lock (SyncRoot)
            {
                var polling = TransactionManager.PollingManager;
                // Example: with polling on, token 1 saves true and disables polling; token 2 only
                // counts. Disposing token 1 leaves the count at 1, and disposing token 2 brings it
                // to 0 and restores true.
                if (activeTokens++ == 0 && polling != null)
                {
                    wasEnabled = polling.Enabled;
                    polling.Enabled = false;
                }
            }
        }

        public IDevice Device { get; }

        public void Dispose()
        {
            lock (SyncRoot)
            {
                // Disposing twice does not decrement the count again.
                if (this.isDisposed)
                {
                    return;
                }

                this.isDisposed = true;
                var polling = TransactionManager.PollingManager;
                if (--activeTokens == 0 && polling != null)
                {
                    polling.Enabled = wasEnabled;
                }
            }
        }
    }
}
