/*
 * Holds the schedule and running statistics for one polled piece of work: its interval, duration
 * limit, UI-safe flag and id. The workload transaction is held only weakly, and LogDuration folds
 * each measured run into an integer running average and counts runs that exceed the limit.
 */
using System;

namespace DortaTor.Csa.Transactions
{
    public class PollingTask : IPollingTask
    {
        /// <summary>
        /// A weak reference does not keep the transaction alive; WorkLoad returns null once it has
        /// been collected.
        /// </summary>
        private readonly WeakReference workLoad = new WeakReference(null);

        private readonly int milliInterval = 1000;

        private readonly int maxMilliDuration = 10;

        private readonly bool uiSafe = true;

        private int taskId = -1;

        private int avgMilliDuration;

        private int limitViolationCount;

        private int runCount;

        public PollingTask(int milliInterval, int maxMilliDuration, bool uiSafe, int taskId)
        {
            this.milliInterval = milliInterval;
            this.maxMilliDuration = maxMilliDuration;
            // The average starts at half the limit, for example 5 for a limit of 10, but with
            // runCount at 0 the first LogDuration replaces it with that run's duration.
            this.avgMilliDuration = maxMilliDuration / 2;
            this.uiSafe = uiSafe;
            this.taskId = taskId;
        }

        public int MilliInterval
        {
            get { return this.milliInterval; }
        }

        public int MaxMilliDuration
        {
            get { return this.maxMilliDuration; }
        }

        public int AvgMilliDuration
        {
            get
            {
                return this.avgMilliDuration;
            }
        }

        public Transaction WorkLoad
        {
            get
            {
                return this.workLoad.Target as Transaction;
            }

            set
            {
                this.workLoad.Target = value;
            }
        }

        public bool UISafe
        {
            get { return this.uiSafe; }
        }

        public int TaskId
        {
            get
            {
                return this.taskId;
            }

            set
            {
                this.taskId = value;
            }
        }

        public int LimitViolationCount
        {
            get
            {
                return this.limitViolationCount;
            }
        }

        public void LogDuration(int milliDuration)
        {
            // Integer running mean that truncates; for example an average of 5 over 2 runs and a
            // new run of 9 gives (10 + 9) / 3 = 6.
            this.avgMilliDuration = ((this.avgMilliDuration * this.runCount) + milliDuration) / (this.runCount + 1);
            this.runCount++;
            // Only runs strictly longer than the limit count as violations; a run equal to the
            // limit does not.
            if (milliDuration > this.maxMilliDuration)
            {
                this.limitViolationCount++;
            }
        }
    }
}
