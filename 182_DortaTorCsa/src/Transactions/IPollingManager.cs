/*
 * Starts polling a transaction or a polling task and returns an int task id. Stopping and status
 * checks work either by that id or by the transaction. PollingStatusChanged reports changes, and
 * the interval, enabled state and violation limit are settable.
 */
using System;

namespace DortaTor.Csa.Transactions
{
    public interface IPollingManager
    {
        event EventHandler<PollingEventArgs> PollingStatusChanged;
        int UIMilliInterval { get; set;  }
        int UILoadMillis { get; }
        bool Enabled { get; set; }
        int MaxLimitViolation { get; set; }

        int StartUISafePolling(Transaction task, bool immediate);
        int StartPolling(IPollingTask pollTask);
        void StopPolling(Transaction task);
        void StopPolling(int taskId);
        bool IsPolling(Transaction task);
        bool IsPolling(int taskId);
    }
}
