/*
 * Mutable holder pairing two integer levels and a Stopwatch with a thread ID, with no logic.
 */
using System.Diagnostics;

namespace DortaTor.Csa.Transactions
{
    internal class TransactionMonitor
    {
        public int ExecutionLevel { get; set; }

        public int StickySilenceLevel { get; set; }

        public Stopwatch Counter { get; set; }

        public int ThreadId { get; set; }
    }
}
