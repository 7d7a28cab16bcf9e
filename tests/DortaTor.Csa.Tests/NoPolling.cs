/*
 * Implements IPollingManager with no behaviour. Start calls throw NotSupportedException so any
 * attempt to poll surfaces, stop calls do nothing, IsPolling is false for every task, and the
 * status event drops its handlers.
 */
using System;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// The transaction manager's polling manager where nothing polls (the program's needs WPF).
    /// </summary>
    internal sealed class NoPolling : IPollingManager
    {
        /// <summary>
        /// The empty accessors discard subscribers, so this event is never raised.
        /// </summary>
        public event EventHandler<PollingEventArgs> PollingStatusChanged { add { } remove { } }

        public int UIMilliInterval { get; set; }

        public int UILoadMillis => 0;

        public bool Enabled { get; set; }

        public int MaxLimitViolation { get; set; }

        public int StartUISafePolling(Transaction task, bool immediate) => throw new NotSupportedException();

        public int StartPolling(IPollingTask pollTask) => throw new NotSupportedException();

        public void StopPolling(Transaction task)
        {
        }

        public void StopPolling(int taskId)
        {
        }

        public bool IsPolling(Transaction task) => false;

        public bool IsPolling(int taskId) => false;
    }
}
