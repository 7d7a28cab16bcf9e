/*
 * Describes one polling task: its transaction, its interval and duration figures in milliseconds,
 * its id, its UI-safety and its count of limit violations.
 */
namespace DortaTor.Csa.Transactions
{
    public interface IPollingTask
    {
        int MilliInterval { get; }
        int MaxMilliDuration { get; }
        int AvgMilliDuration { get; }
        Transaction WorkLoad { get; set; }
        bool UISafe { get; }
        int TaskId { get; }
        int LimitViolationCount { get; }
    }
}
